/*
 * Tests the corporate dashboard summary and graph endpoints against activity of known size built
 * by CompanyWithActivity. Figures must count only the caller's company and put today's values into
 * today's point of each graph.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class DashboardTests : ApiTest
    {
        public DashboardTests(ApiFixture factory) : base(factory) { }

        /// <summary>
        /// Two employees in one group, one paid order of 105 (2 coffee cards at 25, 1 book card at 50, fee 5),
        /// one unpaid order, one coffee gift card of 25 sent.
        /// </summary>
        private async Task<Company> CompanyWithActivity()
        {
            var company = await SignUp();
            var ids = await AddEmployees(company, "Bob", "Cara");
            // The group holds only the first employee.
            await Post(company.Client, "api/Group/AddGroup", $"CompanyID={company.CompanyId}&GroupName=Sales&UserIds={ids[0]}");
            var order = await PaidOrder(company);
            // A second confirmed order that is never charged.
            await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);
            // Sends one coffee card worth 25 to Bob, drawn from the paid order.
            await Post(company.Client, "api/Transaction/SendMailToInventoryUser",
                $"InventoryID={order["orderID"]}&ProductID={Coffee}&ProductName=Coffee&UnitPrice=25&ListUser[0].UserID={ids[0]}&ListUser[0].EmailID={Unique("bob")}&ListUser[0].IsActive=true");
            return company;
        }

        [Fact]
        public async Task SummaryCountsThatCompanyAlone()
        {
            // A first company with identical activity makes miscounting visible: counting both
            // would give 4 employees and 210 spent.
            await CompanyWithActivity();
            var company = await CompanyWithActivity();

            var summary = await Get(company.Client, "api/Organisation/GetCorporateDashboardSummary");
            // Expected: 2 employees (the owner not counted), 1 group, 1 order since the unpaid one
            // is excluded, 105 spent, 1 card worth 25.
            Assert.Equal(new decimal[] { 2, 1, 1, 105, 1, 25 }, new[] { "totalEmployees", "totalGroups", "totalOrders", "totalSpent", "totalGiftCardsSent", "totalGiftCardAmount" }.Select(x => (decimal)summary[x]));
        }

        [Fact]
        public async Task GraphsPutTodaysFiguresInTheirPoints()
        {
            var company = await CompanyWithActivity();
            // UTC, so the labels below are compared with today's UTC date.
            var today = DateTime.UtcNow;

            var day = await Get(company.Client, "api/Organisation/GetCorporateGraphDataForToday");
            Assert.Equal(105m, (decimal)day["totalSpent"]);
            // Sorted by name as name:quantity:amount: 1 book card for 50, 2 coffee cards totalling
            // 50.
            Assert.Equal(new[] { "Book Card:1:50", "Coffee Card:2:50" }, day["productWiseData"].Select(x => $"{x["productName"]}:{x["quantity"]}:{(decimal)x["amount"]}"));
            Assert.All(day["productWiseData"], x => Assert.EndsWith((string)x["productLogoName"], (string)x["productLogoFullPath"]));
            // Week has 7 points labelled yyyy-MM-dd, Month one per day labelled dd (30 in a 30-day
            // month), Year 12 labelled MM.
            foreach (var (period, points, label) in new[] { ("Week", 7, today.ToString("yyyy-MM-dd")), ("Month", DateTime.DaysInMonth(today.Year, today.Month), today.ToString("dd")), ("Year", 12, today.ToString("MM")) })
            {
                var graph = (await Get(company.Client, "api/Organisation/GetCorporateGraphDataFor" + period))["points"];
                Assert.Equal(points, graph.Count());
                var point = graph.Single(x => (string)x["label"] == label);
                // Today's point holds the one paid order, its 105 and the one card.
                Assert.Equal("1 105 1", $"{point["orders"]} {(decimal)point["amount"]} {point["giftCards"]}");
                // The total over all points is 105, so nothing lands in another point.
                Assert.Equal(105m, graph.Sum(x => (decimal)x["amount"]));
            }
            var inventory = await Get(company.Client, "api/Organisation/GetCorporateInventoryDataForToday");
            // 25 is the one coffee card sent.
            Assert.Equal(25m, (decimal)inventory["totalAmount"]);
            Assert.EndsWith("coffee.png", (string)inventory["productWiseData"].Single()["productLogoFullPath"]);
        }
    }
}
