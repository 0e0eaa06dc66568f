/*
 * Checks the employee endpoints under api/Organisation by driving them over HTTP as a freshly
 * signed-up company and reading the JSON replies. Each test starts from its own SignUp, so user
 * lists belong to that new company and counts stay small and exact. Addresses come from Unique,
 * and Mail reads what was sent to an address, so temporary passwords and keys can be followed from
 * a reply into the mailed text. Lists are compared in order, so the tests also pin the order in
 * which the server returns rows.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ClosedXML.Excel;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class EmployeeTests : ApiTest
    {
        public EmployeeTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task AddUserToCompanyMailsEachNewUserAndRefusesAKnownAddress()
        {
            var company = await SignUp();
            var bob = new { CompanyId = company.CompanyId, FirstName = "Bob", EmailID = Unique("bob") };
            var cara = new { CompanyId = company.CompanyId, FirstName = "Cara", EmailID = Unique("cara") };
            await Refused("POST api/Organisation/AddUserToCompany");
            // Both users go in one UserList, and the reply holds one entry per user in the same
            // order, which the loop and the later index checks rely on.
            var added = await PostJson(company.Client, "api/Organisation/AddUserToCompany", new { UserList = new[] { bob, cara } });

            // Every entry must report success; a failure for either new address stops the test
            // before any mail is read.
            Assert.All(added, x => Assert.True((bool)x["success"]));
            foreach (var user in added)
            {
                // The temporary password in the reply must appear verbatim in that user's mail, so
                // reply and mail carry the same value.
                Assert.Contains($"Your temporary password: {user["tempPassword"]}", Mail((string)user["emailID"]));
                // The verification link carries emailTempKey as its key query value; changing how
                // the key is put into the link breaks this match.
                Assert.Contains("verify-user?key=" + user["emailTempKey"], Mail((string)user["emailID"]));
            }
            var dan = new { CompanyId = company.CompanyId, FirstName = "Dan", EmailID = Unique("dan") };
            // Bob is sent again beside the new Dan: the known address must be refused at index 0
            // while Dan at index 1 is still added, so one refusal does not stop the rest of the
            // list.
            var again = await PostJson(company.Client, "api/Organisation/AddUserToCompany", new { UserList = new[] { bob, dan } });
            Assert.False((bool)again[0]["success"]);
            Assert.True((bool)again[1]["success"]);
        }

        [Fact]
        public async Task FilledSampleFileAddsUsersAndOtherFilesAreRefused()
        {
            var company = await SignUp();
            // DownloadSampleFile answers with a link to the template in the message field rather
            // than with the file itself.
            var url = (string)(await Post(company.Client, "api/Organisation/DownloadSampleFile"))["message"];
            Assert.StartsWith("http://127.0.0.1:", url);
            // Only the path and query are kept, so the fetch goes through Client whatever host and
            // port the returned link names.
            var sample = await Client.GetByteArrayAsync(new System.Uri(url).PathAndQuery);

            // The untouched template has no user rows, so the server asks for at least one user.
            Assert.Equal("please enter atleast one user", (string)(await Upload(company.Client, "api/Organisation/FileUpload", sample, "users.xlsx"))[0]["message"]);
            // A single byte is not a workbook, so reading fails and the generic upload error comes
            // back.
            Assert.Equal("there is a error in File Upload", (string)(await Upload(company.Client, "api/Organisation/FileUpload", new byte[] { 1 }, "users.xlsx"))[0]["message"]);
            // The same valid bytes under a .csv name are refused, so the check goes by the file
            // name's extension.
            Assert.Equal("please upload a valid Excel File", (string)(await Upload(company.Client, "api/Organisation/FileUpload", sample, "users.csv"))[0]["message"]);
            using (var workbook = new XLWorkbook(new MemoryStream(sample)))
            using (var filled = new MemoryStream())
            {
                var sheet = workbook.Worksheet(1);
                // The C1 header is checked so that the addresses written to column C land under
                // EmailID; the values in columns A, E and F follow the same template layout.
                Assert.Equal("EmailID", sheet.Cell("C1").GetString());
                sheet.Cell("A2").SetValue("Eve"); sheet.Cell("C2").SetValue(Unique("eve")); sheet.Cell("E2").SetValue("1990-01-02"); sheet.Cell("F2").SetValue("F");
                sheet.Cell("A3").SetValue("Finn"); sheet.Cell("C3").SetValue(Unique("finn")); sheet.Cell("E3").SetValue("1985-03-04"); sheet.Cell("F3").SetValue("M");
                // The edited workbook is saved into a fresh stream, and those bytes are uploaded
                // under a .xlsx name.
                workbook.SaveAs(filled);
                var upload = await Upload(company.Client, "api/Organisation/FileUpload", filled.ToArray(), "users.xlsx");
                Assert.Equal("users were added Successfully", (string)upload[0]["message"]);
            }
            var users = await Get(company.Client, $"api/Organisation/GetAllUsersByCompany?CompanyId={company.CompanyId}");
            // Rows come back in the order they were written, Eve before Finn.
            Assert.Equal(new[] { "Eve", "Finn" }, users.Select(x => (string)x["firstName"]));
            // Users added from a file also get a mail, as users added through AddUserToCompany do.
            Assert.NotNull(Mail((string)users[0]["emailID"]));
        }

        [Fact]
        public async Task UsersAreListedByFirstLetterAndReadOneByOne()
        {
            var company = await SignUp();
            // The lookup below relies on ids[0] being Bob's id.
            var ids = await AddEmployees(company, "Bob", "Cara", "Carl");
            await Refused("GET api/Organisation/GetAllUsersByCompany", "GET api/Organisation/GetUserById");

            // Alphabet=C keeps only first names starting with C: Cara and Carl match, Bob does
            // not.
            var withC = await Get(company.Client, $"api/Organisation/GetAllUsersByCompany?CompanyId={company.CompanyId}&Alphabet=C");
            Assert.Equal(new[] { "Cara", "Carl" }, withC.Select(x => (string)x["firstName"]));
            // GetUserById takes the company as well as the user id.
            var bob = await Get(company.Client, $"api/Organisation/GetUserById?userId={ids[0]}&CompanyId={company.CompanyId}");
            Assert.Equal("Bob", (string)bob["firstName"]);
        }

        [Fact]
        public async Task SearchedUsersAreMappedToAnotherCompany()
        {
            var first = await SignUp();
            var second = await SignUp();
            // A random prefix of "Zo" plus eight hex digits keeps other tests' users out of the
            // search results.
            var name = "Zo" + System.Guid.NewGuid().ToString("N").Substring(0, 8);
            var ids = await AddEmployees(first, name + "a", name + "b");

            // The second company searches for users it does not own; both users of the first
            // company match the prefix, in the order of ids.
            var found = await Get(second.Client, $"api/Organisation/SearchUser?userName={name}&companyId={second.CompanyId}");
            Assert.Equal(ids, found.Select(x => (string)x["userID"]));
            // Repeating userId in the query string sends a list, and each mapping gets its own
            // result entry.
            var mapped = await Post(second.Client, $"api/Organisation/SearchUserMapToCompany?companyId={second.CompanyId}&userId={ids[0]}&userId={ids[1]}");
            Assert.All(mapped, x => Assert.True((bool)x["success"]));
            // Mapping ids[0] a second time fails because that user is already mapped to the second
            // company.
            Assert.False((bool)(await Post(second.Client, $"api/Organisation/SearchUserMapToCompany?companyId={second.CompanyId}&userId={ids[0]}"))[0]["success"]);
            // The second company now lists exactly the two mapped users.
            Assert.Equal(2, (await Get(second.Client, $"api/Organisation/GetAllUsersByCompany?CompanyId={second.CompanyId}")).Count());
            // An empty companyId is caught and reported in the first entry's message.
            var empty = await Post(second.Client, $"api/Organisation/SearchUserMapToCompany?companyId=&userId={ids[0]}");
            Assert.Equal("Company Should not be Empty", (string)empty[0]["message"]);
        }

        [Fact]
        public async Task DeactivatedUserShowsInTheLists()
        {
            var company = await SignUp();
            var ids = await AddEmployees(company, "Bob", "Cara");

            await Refused("POST api/Organisation/ActivateOrDeActivateUser");
            Assert.True((bool)(await Post(company.Client, $"api/Organisation/ActivateOrDeActivateUser?userId={ids[0]}&companyId={company.CompanyId}&isActive=false"))["success"]);
            var users = await Get(company.Client, $"api/Organisation/GetAllUsersByCompany?CompanyId={company.CompanyId}");
            // The deactivated user is still listed, with isActive false, ahead of the active one.
            Assert.Equal(new[] { false, true }, users.Select(x => (bool)x["isActive"]));
        }
    }
}
