/*
 * Checks how a paid order becomes an inventory and how its products are handed out and mailed
 * under api/Orders and api/Transaction. The orderID from PaidOrder's result is used as the
 * InventoryID of every later call. An unpaid order confirmed beside it shows that only the paid
 * order turns into inventory. Users and group members are set inactive first, so the lists can be
 * checked against who should still receive a product.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class InventoryTests : ApiTest
    {
        public InventoryTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task InventoryListsThePaidProducts()
        {
            var company = await SignUp();
            var order = await PaidOrder(company);
            // A second order is confirmed but not paid, so the single-inventory check below shows
            // unpaid orders are left out.
            await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);

            await Refused("GET api/Orders/GetInventory");
            var inventory = (await Get(company.Client, $"api/Orders/GetInventory?CompanyID={company.CompanyId}")).Single();
            // The inventory id is the paid order's id.
            Assert.Equal(order["orderID"], inventory["inventoryID"]);
            // Quantities follow the order lines: 2 of the first product, 1 of the second.
            Assert.Equal(new[] { 2, 1 }, inventory["product"].Select(x => (int)x["quantity"]));
            // GetInventoryList takes no company id and finds the same single inventory.
            var list = (await Get(company.Client, "api/Transaction/GetInventoryList")).Single();
            Assert.EndsWith("coffee.png", (string)list["product"][0]["logoPath"]);
        }

        [Fact]
        public async Task ProductsAreGivenToUsersAndGroups()
        {
            var company = await SignUp();
            var inventory = (await PaidOrder(company))["orderID"];
            var ids = await AddEmployees(company, "Bob", "Cara", "Dan");
            var group = await Post(company.Client, "api/Group/AddGroup", $"CompanyID={company.CompanyId}&GroupName=Sales&UserIds={ids[1]}&UserIds={ids[2]}");
            // Dan is made inactive inside the group, so giving to the group should reach only
            // Cara.
            await Post(company.Client, $"api/Group/ActivateOrDeActivateGroupUser?groupId={group["groupID"]}&isActive=false&userId={ids[2]}");

            var add = $"api/Transaction/AddProductsToInventory";
            await Refused("POST " + add, "POST api/Transaction/ActiveDeActiveInventoryUser");
            // A product can be given straight to one user by UserID, or to a whole group by
            // GroupId on the next call.
            Assert.True((bool)(await Post(company.Client, add, $"InventoryID={inventory}&productId={Coffee}&UserID={ids[0]}"))["success"]);
            Assert.True((bool)(await Post(company.Client, add, $"InventoryID={inventory}&productId={Coffee}&GroupId={group["groupID"]}"))["success"]);
            // Without productId the call is refused with a message asking for a product.
            Assert.Equal("please select atleast any 1 product", (string)(await Post(company.Client, add, $"InventoryID={inventory}&UserID={ids[0]}"))["message"]);
            // Without a UserID or GroupId there is no receiver, so the call is refused.
            Assert.Equal("please select atleast any User or Group", (string)(await Post(company.Client, add, $"InventoryID={inventory}&productId={Coffee}"))["message"]);
            // Each '1' in the Coffee id is swapped for '9' to make an id the inventory does not
            // hold, and that grant fails.
            Assert.False((bool)(await Post(company.Client, add, $"InventoryID={inventory}&productId={ApiTest.Coffee.Replace('1', '9')}&UserID={ids[0]}"))["success"]);

            var receivers = await Get(company.Client, $"api/Transaction/GetOrderedProducts?InventoryID={inventory}");
            // Receivers are Bob directly and Cara through the group; Dan is missing because he is
            // inactive in the group.
            Assert.Equal(new[] { "Bob", "Cara" }, receivers.Select(x => (string)x["firstName"]));
            // Bob's grant is switched off for this inventory and product only.
            Assert.True((bool)(await Post(company.Client, "api/Transaction/ActiveDeActiveInventoryUser", $"InventoryID={inventory}&ProductID={Coffee}&UserID={ids[0]}&IsActive=false"))["success"]);
            var overview = await Post(company.Client, "api/Transaction/GetInventoryListOverView", $"InventoryID={inventory}&ProductID={Coffee}");
            // assigned counts active receivers: with Bob off, only Cara remains, so 1.
            Assert.Equal(1, (int)overview["assigned"]);
            // Bob is still listed, as inactive, before Cara.
            Assert.Equal(new[] { false, true }, overview["users"].Select(x => (bool)x["isActive"]));
        }

        [Fact]
        public async Task GiftCardsAreMailedToActiveUsersAndListed()
        {
            var company = await SignUp();
            var inventory = (await PaidOrder(company))["orderID"];
            var bob = Unique("bob");
            var cara = Unique("cara");
            // ListUser entries bind by index; Cara is sent with IsActive=false.
            var send = $"InventoryID={inventory}&ProductID={Coffee}&ProductName=Coffee&UnitPrice=25" +
                       $"&ListUser[0].FirstName=Bob&ListUser[0].EmailID={bob}&ListUser[0].IsActive=true&ListUser[1].FirstName=Cara&ListUser[1].EmailID={cara}&ListUser[1].IsActive=false";

            await Refused("POST api/Transaction/SendMailToInventoryUser");
            Assert.True((bool)(await Post(company.Client, "api/Transaction/SendMailToInventoryUser", send))["success"]);
            // Bob's mail holds a gift-card link carrying his address.
            Assert.Contains("gift-card?email=" + bob, Mail(bob));
            // No mail is found for Cara, whose entry was inactive.
            Assert.Null(Mail(cara));
            // A request without any ListUser is refused with a message.
            Assert.Equal("Please select a users to send Gift Card", (string)(await Post(company.Client, "api/Transaction/SendMailToInventoryUser", $"InventoryID={inventory}"))["message"]);
            // Only Bob's send is recorded, so the transaction list has one row, for his address,
            // with the Coffee logo.
            var sent = (await Get(company.Client, "api/Transaction/GetTransactionList")).Single();
            Assert.Equal(bob, (string)sent["emailID"]);
            Assert.EndsWith("coffee.png", (string)sent["logoPath"]);
        }
    }
}
