/*
 * Tests company profile endpoints with a signed-up company's authorized client: details read by
 * id, an update that needs a token, a logo upload whose returned URL serves the same bytes, and
 * the look-up lists for industries and employee counts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class CompanyTests : ApiTest
    {
        public CompanyTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task CompanyDetailsAreUpdatedAndTheLogoIsServed()
        {
            var company = await SignUp();
            Assert.Equal("Acme", (string)(await Get(company.Client, $"api/Organisation/GetCompanyByCompanyID?CompanyID={company.CompanyId}"))["companyName"]);

            // Without a bearer token the update must answer 401 before any change is attempted.
            await Refused("POST api/Organisation/UpdateCompanyDetails");
            var update = await PostJson(company.Client, "api/Organisation/UpdateCompanyDetails", new { CompanyID = company.CompanyId, CompanyName = "Acme Ltd", City = "Oslo", IndustryID = 3 });
            Assert.True((bool)update["success"]);
            var logo = await Upload(company.Client, "api/Organisation/UploadCompanyImage", new byte[] { 7, 8, 9 }, "logo.jpg");
            Assert.True((bool)logo["success"]);
            // message holds an absolute URL; only its path and query are fetched, through the test
            // client of the in-memory server.
            Assert.Equal(new byte[] { 7, 8, 9 }, await Client.GetByteArrayAsync(new Uri((string)logo["message"]).PathAndQuery));

            var details = await Get(company.Client, "api/Organisation/GetCompanyByCompanyIDs");
            // IndustryID 3 must come back named Technology from the industry rows.
            Assert.Equal(new object[] { "Acme Ltd", "Oslo", "Technology" }, new object[] { (string)details["companyName"], (string)details["city"], (string)details["industryName"] });
            // image holds the stored name; both the upload URL and companyImagePath must end with
            // it.
            Assert.EndsWith((string)details["image"], (string)logo["message"]);
            Assert.EndsWith((string)details["image"], (string)details["companyImagePath"]);
        }

        [Fact]
        public async Task LookUpListsAnswerTheirRows()
        {
            Assert.Contains("Retail", (await Get(Client, "api/Organisation/GetIndustryList")).Select(x => (string)x["industryName"]));
            // Each list is checked only for one known row, not its full contents.
            Assert.Contains("1-10", (await Get(Client, "api/Organisation/GetNoOfCompanyEmployeeDropDown")).Select(x => (string)x["noOfEmployee"]));
        }
    }
}
