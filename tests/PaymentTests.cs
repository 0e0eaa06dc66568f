/*
 * Checks api/Payment in the Sandbox environment, which trades a Plaid public token for a Stripe
 * bank account token and reports the outcome through statusCode and exception fields.
 */
using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class PaymentTests : ApiTest
    {
        public PaymentTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task PublicTokenIsExchangedForABankAccountToken()
        {
            await Refused("POST api/Payment?environment=Sandbox");
            var result = await PostJson((await SignUp()).Client, "api/Payment?environment=Sandbox", new { PublicToken = "public-sandbox-" + System.Guid.NewGuid(), AccountId = "account-1" });
            Assert.Equal(200, (int)result["statusCode"]);
            Assert.StartsWith("btok_", (string)result["stripe_bank_account_token"]);
            // The reply carries no access_token field.
            Assert.Null(result["access_token"]);
        }

        [Fact]
        public async Task EmptyPublicTokenAnswersThePlaidError()
        {
            var result = await PostJson((await SignUp()).Client, "api/Payment?environment=Sandbox", new { PublicToken = "", AccountId = "account-1" });
            // An empty public token gives statusCode 400 with the error code INVALID_PUBLIC_TOKEN.
            Assert.Equal(400, (int)result["statusCode"]);
            Assert.Equal("INVALID_PUBLIC_TOKEN", (string)result["exception"]["error_code"]);
        }
    }
}
