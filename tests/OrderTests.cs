/*
 * Checks orders, charges, saved cards and invoices under api/Orders for a freshly signed-up
 * company. OrderLines is a form of indexed listOrderRequest fields whose first line is 2 at 25 for
 * 50, and the grand totals below are derived from it. Charges go through CorporateCharge and Pay,
 * and one test opens the SQLite database named by an environment variable to read the payment log
 * directly. A second company's Client shows that saved cards stay with their owner.
 */
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class OrderTests : ApiTest
    {
        public OrderTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task OrdersAreConfirmedUpdatedAndRead()
        {
            var company = await SignUp();
            var order = await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);
            // Purchase order ids are PO, then eight digits, then six letters or digits.
            Assert.Matches("^PO[0-9]{8}[A-Za-z0-9]{6}$", (string)order["purchaseOrderID"]);
            Assert.StartsWith("INV", (string)order["invoiceNumber"]);
            // The whole order totals 105, so the lines after the first add up to 55.
            Assert.Equal(105m, (decimal)order["grandTotal"]);

            // The Replace swaps the first line's quantity 2 and total 50 for 4 and 100; the rest
            // of OrderLines is sent unchanged along with the OrderID.
            var updated = await Post(company.Client, "api/Orders/UpdateConfirmOrder", $"OrderID={order["orderID"]}&" + OrderLines.Replace("Quantity=2&listOrderRequest[0].UnitPrice=25&listOrderRequest[0].TotalAmount=50", "Quantity=4&listOrderRequest[0].UnitPrice=25&listOrderRequest[0].TotalAmount=100"));
            // 105 minus 50 plus 100 gives 155, so the total is recomputed from the new lines.
            Assert.Equal(155m, (decimal)updated["grandTotal"]);
            var confirmed = await Post(company.Client, $"api/Orders/GetConfirmedOrders?OrderID={order["orderID"]}");
            // Updating keeps the invoice number from the first confirmation.
            Assert.Equal(order["invoiceNumber"], confirmed["invoiceNumber"]);
            Assert.Equal(new[] { 4, 1 }, confirmed["product"].Select(x => (int)x["quantity"]));
            Assert.EndsWith("coffee.png", (string)confirmed["product"][0]["logoPath"]);
        }

        [Fact]
        public async Task CorporateChargePaysLogsAndMailsTheInvoice()
        {
            // Refused is checked before any company exists.
            await Refused("POST api/Orders/CorporateCharge");
            var company = await SignUp();
            var order = await PaidOrder(company);

            // GetInvoice needs no company id and lists exactly the one paid order, with status
            // true.
            var invoice = (await Get(company.Client, "api/Orders/GetInvoice")).Single();
            Assert.Equal(order["invoiceNumber"], invoice["invoiceNumber"]);
            Assert.True((bool)invoice["status"]);
            var mail = Mail(company.Email);
            Assert.Contains((string)order["invoiceNumber"], mail);
            // The invoice mail lists each product name and quantity as adjacent table cells.
            Assert.Contains("<td>Coffee Card</td><td>2</td>", mail);
            Assert.Contains("<td>Book Card</td><td>1</td>", mail);
            using (var db = new SqliteConnection(System.Environment.GetEnvironmentVariable("AppSettings__ConnectionString")))
            {
                // QuerySingle throws unless exactly one log row exists for the company's user, so
                // the one charge writes one row.
                var log = db.QuerySingle("SELECT RefID, Amount, Paid FROM PaymentLog WHERE UserId = @UserId", new { company.UserId });
                Assert.StartsWith("ch_", (string)log.RefID);
                // The log keeps 10500 for the 105 charge, that is the amount times 100.
                Assert.Equal(10500L, (long)log.Amount);
            }
        }

        [Fact]
        public async Task CorporateChargeRefusesMissingCardsAndRefusedCharges()
        {
            var company = await SignUp();
            var order = await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);
            // The form ends with Token= so each call below appends its own token and card fields.
            var charge = $"cardDetails.OrderID={order["orderID"]}&cardDetails.Charge.Amount=105&cardDetails.Charge.Currency=usd&cardDetails.Card.Token=";

            // A valid token without CardDetails.Last4 is refused as missing card details.
            Assert.Equal("Please Enter the Card Details", (string)(await Post(company.Client, "api/Orders/CorporateCharge", charge + "tok_visa"))["message"]);
            // With Last4 given but an unknown token, the charge itself fails.
            Assert.Equal("Error in payment processing", (string)(await Post(company.Client, "api/Orders/CorporateCharge", charge + "unknown&cardDetails.CardDetails.Last4=4242"))["message"]);
            // Neither failure marks the order paid.
            Assert.False((bool)(await Post(company.Client, $"api/Orders/GetConfirmedOrders?OrderID={order["orderID"]}"))["status"]);
        }

        [Fact]
        public async Task SavedCardIsListedChargedAndDeleted()
        {
            var company = await SignUp();
            var order = await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);
            // ToSaveCard=true keeps the card after the charge, with its last four digits and
            // brand.
            await Post(company.Client, "api/Orders/CorporateCharge",
                $"cardDetails.OrderID={order["orderID"]}&cardDetails.ToSaveCard=true&cardDetails.CardDetails.Last4=4242&cardDetails.CardDetails.Brand=Visa&cardDetails.Charge.Amount=105&cardDetails.Charge.Currency=usd&cardDetails.Card.Token=tok_visa");

            var card = (await Get(company.Client, "api/Orders/GetSavedCardDetails")).Single();
            Assert.Equal("4242", (string)card["last4"]);
            // Pay charges the saved card through its customerId rather than a token.
            var form = $"Charge.Amount=10&Charge.Currency=usd&Charge.CustomerId={card["customerId"]}&ListOrderRequest[0].Quantity=1";
            // A different company sending the same customerId is told the card was not found.
            Assert.Equal("Card not found", (string)(await Post((await SignUp()).Client, "api/Orders/Pay", form))["message"]);
            Assert.True((bool)(await Post(company.Client, "api/Orders/Pay", form))["success"]);
            // The confirmed order and the order made by Pay make two.
            Assert.Equal(2, (await Get(company.Client, "api/Orders/GetOrders")).Count());
            Assert.True((bool)(await Post(company.Client, $"api/Orders/DeleteSavedCard?customerId={card["customerId"]}"))["success"]);
            // After deletion no saved card is listed.
            Assert.Empty(await Get(company.Client, "api/Orders/GetSavedCardDetails"));
        }

        [Fact]
        public async Task OrdersLinesAndInvoicesAreListed()
        {
            var company = await SignUp();
            var order = await PaidOrder(company);
            await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);

            await Refused("GET api/Orders/GetOrders", "GET api/Orders/GetOrderDetails", "GET api/Orders/GetSendInvoiceEmail", "POST api/Orders/GetConfirmedOrders");
            // One paid and one unpaid order give two orders.
            Assert.Equal(2, (await Get(company.Client, $"api/Orders/GetOrders?CompanyID={company.CompanyId}")).Count());
            // Two orders with two lines each give four detail rows.
            Assert.Equal(4, (await Get(company.Client, $"api/Orders/GetOrderDetails?CompanyID={company.CompanyId}")).Count());
            var rows = await Get(company.Client, $"api/Orders/GetSendInvoiceEmail?orderID={order["orderID"]}");
            // Invoice rows keep the order's line order: Coffee Card, then Book Card.
            Assert.Equal(new[] { "Coffee Card", "Book Card" }, rows.Select(x => (string)x["productName"]));
        }
    }
}
