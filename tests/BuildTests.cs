/*
 * Checks wiring across the whole app: the Swagger page and document list every controller, carry a
 * comment summary and declare a Bearer apiKey scheme, and request and response logging writes both
 * sides to the newest file under Logs while an upload still stores its bytes unchanged.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class BuildTests : ApiTest
    {
        public BuildTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task SwaggerListsEveryControllerWithCommentsAndBearer()
        {
            Assert.True((await Client.GetAsync("swagger/index.html")).IsSuccessStatusCode);
            var doc = await Get(Client, "swagger/v1/swagger.json");
            var paths = ((JObject)doc["paths"]).Properties().Select(x => x.Name).ToList();
            foreach (var controller in new[] { "Auth", "Group", "Orders", "Organisation", "Payment", "Product", "Transaction" })
            {
                Assert.Contains(paths, x => x.StartsWith($"/api/{controller}"));
            }
            // The summary must match the action's comment text exactly, leading quote and spelling
            // included.
            Assert.Equal("'API fo postman test", (string)doc["paths"]["/api/Auth/test"]["get"]["summary"]);
            Assert.Equal("apiKey", (string)doc["components"]["securitySchemes"]["Bearer"]["type"]);
        }

        [Fact]
        public async Task RequestsAndResponsesAreLoggedAndLeftIntact()
        {
            var probe = Guid.NewGuid().ToString("N");
            // GetStringAsync, not Get, because this reply is plain text rather than JSON.
            Assert.Equal("test", await Client.GetStringAsync($"api/Auth/test?probe={probe}"));
            // The probe is the file content, so the stored file can be compared with exactly that
            // text.
            var upload = await Upload(Client, "api/Organisation/UploadCompanyImages", Encoding.ASCII.GetBytes(probe), "logo.png");

            Assert.True((bool)upload["success"]);
            Assert.Equal(probe, File.ReadAllText(Path.Combine("wwwroot", "CompanyImages", (string)upload["companyImage"])));
            // Relative to src, the current directory set by ApiFixture.
            var logFile = new DirectoryInfo("Logs").GetFiles().OrderByDescending(x => x.LastWriteTimeUtc).First();
            // FileShare.ReadWrite lets the file be read while the app's logger may still hold it
            // open for writing.
            using (var reader = new StreamReader(new FileStream(logFile.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                var log = reader.ReadToEnd();
                Assert.Contains($"Request GET /api/Auth/test?probe={probe}", log);
                Assert.Contains("Response 200 test", log);
                Assert.Contains("Request POST /api/Organisation/UploadCompanyImages", log);
                // The stored name must appear in the log, showing the response body was logged as
                // well.
                Assert.Contains((string)upload["companyImage"], log);
            }
        }
    }
}
