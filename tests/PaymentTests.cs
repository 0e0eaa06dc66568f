using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class PaymentTests : ApiTest
    {
        public PaymentTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task PublicTokenIsExchangedForAnAccessToken()
        {
            var result = await PostJson(Client, "api/Payment?environment=Sandbox", new { PublicToken = "public-sandbox-" + System.Guid.NewGuid(), AccountId = "account-1" });
            Assert.Equal(200, (int)result["statusCode"]);
            Assert.StartsWith("access-sandbox-", (string)result["access_token"]);
            Assert.NotNull((string)result["item_id"]);
        }

        [Fact]
        public async Task EmptyPublicTokenAnswersThePlaidError()
        {
            var result = await PostJson(Client, "api/Payment?environment=Sandbox", new { PublicToken = "", AccountId = "account-1" });
            Assert.Equal(400, (int)result["statusCode"]);
            Assert.Equal("INVALID_PUBLIC_TOKEN", (string)result["exception"]["error_code"]);
        }
    }
}
