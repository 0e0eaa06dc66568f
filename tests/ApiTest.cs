/*
 * Shared plumbing for the integration tests. ApiFixture, one instance for every class in the "api"
 * collection, hosts the app's Startup in memory with src as content root and a new database file
 * per test run. ApiTest gives each test an anonymous client plus helpers that post forms, JSON or
 * uploads and parse every reply as JSON. Higher-level helpers chain these: SignUp signs a company
 * up and logs in, AddEmployees and PaidOrder use that company's authorized client, and Mail reads
 * what the SendGrid stub wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Jalrono.CorporateAPI;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    /// <summary>
    /// The real Startup over a fresh temporary database; the stubs must be running on 127.0.0.1:5100.
    /// </summary>
    public class ApiFixture : WebApplicationFactory<Startup>
    {
        /// <summary>
        /// With the usual bin/&lt;configuration&gt;/&lt;framework&gt; output folder under tests,
        /// four levels up reaches the folder holding tests, src and stubs.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../.."));

        /// <summary>
        /// Runs once before the fixture is first used, so the settings below are in place before
        /// the host is built.
        /// </summary>
        static ApiFixture()
        {
            // Makes relative paths such as wwwroot and Logs, read in BuildTests, resolve under
            // src.
            Directory.SetCurrentDirectory(Path.Combine(Root, "src"));
            // WebApplicationFactory reads ASPNETCORE_TEST_CONTENTROOT_ plus the app assembly name
            // with dots as underscores as the content root.
            System.Environment.SetEnvironmentVariable("ASPNETCORE_TEST_CONTENTROOT_JALRONO_CORPORATEAPI", Directory.GetCurrentDirectory());
            // The double underscore maps to AppSettings:ConnectionString in configuration; all
            // tests of one run share this file, so tests must not rely on an empty database.
            System.Environment.SetEnvironmentVariable("AppSettings__ConnectionString", "Data Source=" + Path.Combine(Path.GetTempPath(), $"corporate-{Guid.NewGuid():N}.db"));
        }
    }

    /// <summary>
    /// xUnit creates one ApiFixture for all classes in this collection and runs those classes one
    /// after another.
    /// </summary>
    [CollectionDefinition("api")]
    public class ApiCollection : ICollectionFixture<ApiFixture> { }

    public record Company(HttpClient Client, string Email, string CompanyId, string UserId);

    [Collection("api")]
    public abstract class ApiTest
    {
        /// <summary>
        /// Ids of the two products the orders use; DashboardTests expects them to report as Coffee
        /// Card and Book Card.
        /// </summary>
        public const string Coffee = "6f1c0a52-1d1e-4c55-9a0e-3b7a4c2f0001", Book = "6f1c0a52-1d1e-4c55-9a0e-3b7a4c2f0002";
        protected readonly ApiFixture Factory;
        protected readonly HttpClient Client;

        protected ApiTest(ApiFixture factory)
        {
            Factory = factory;
            Client = factory.CreateClient();
        }

        protected static string Unique(string name) => $"{name}-{Guid.NewGuid():N}@test.example";

        /// <summary>
        /// Every reply must be JSON; a plain-text body makes JToken.Parse throw.
        /// </summary>
        protected static async Task<JToken> Read(HttpResponseMessage response) => JToken.Parse(await response.Content.ReadAsStringAsync());

        protected static async Task<JToken> Get(HttpClient client, string url) => await Read(await client.GetAsync(url));

        protected static StringContent Form(string form) => new StringContent(form, Encoding.UTF8, "application/x-www-form-urlencoded");

        protected static async Task<JToken> Post(HttpClient client, string url, string form = "") => await Read(await client.PostAsync(url, Form(form)));

        protected static async Task<JToken> PostJson(HttpClient client, string url, object body) =>
            await Read(await client.PostAsync(url, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json")));

        protected static async Task<JToken> Upload(HttpClient client, string url, byte[] bytes, string fileName)
        {
            // The upload goes in a multipart part named "file" with the given file name.
            var content = new MultipartFormDataContent { { new ByteArrayContent(bytes), "file", fileName } };
            return await Read(await client.PostAsync(url, content));
        }

        /// <summary>
        /// The newest mail the SendGrid stub wrote to this address.
        /// </summary>
        protected static string Mail(string to) =>
            new DirectoryInfo(Path.Combine(ApiFixture.Root, "stubs", "outbox")).GetFiles().OrderByDescending(x => x.LastWriteTimeUtc)
                .Select(x => File.ReadAllText(x.FullName)).FirstOrDefault(x => x.StartsWith($"To: {to}\n"));

        /// <summary>
        /// Asserts that each call ("GET url" or "POST url") without a token answers 401.
        /// </summary>
        protected async Task Refused(params string[] calls)
        {
            // Each call splits on a space into method and URL, so URLs must contain no space.
            foreach (var call in calls.Select(x => x.Split(' ')))
            {
                // Sent with the anonymous Client, which carries no bearer token.
                Assert.Equal(HttpStatusCode.Unauthorized, (await Client.SendAsync(new HttpRequestMessage(new HttpMethod(call[0]), call[1]))).StatusCode);
            }
        }

        protected async Task<JToken> Authenticate(string email, string password) =>
            await Post(Client, "api/Auth/corporateauthenticate", $"UserName={email}&Password={password}");

        /// <summary>
        /// Signs a new company up and returns a client that carries its user's bearer token.
        /// </summary>
        protected async Task<Company> SignUp(string password = "secret1")
        {
            var email = Unique("owner");
            // IndustryID 1 and the names Acme, Ann, Lee are fixed; only the address varies.
            var signUp = await PostJson(Client, "api/Organisation/CorporateSignUp", new { CompanyName = "Acme", FirstName = "Ann", LastName = "Lee", EmailID = email, Password = password, IndustryID = 1 });
            Assert.True((bool)signUp["success"]);
            var client = Factory.CreateClient();
            // The login's token becomes the default bearer for every request this client sends.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)(await Authenticate(email, password))["token"]);
            return new Company(client, email, (string)signUp["companyID"], (string)signUp["userID"]);
        }

        protected async Task<string[]> AddEmployees(Company company, params string[] firstNames)
        {
            // Each employee gets a unique address, last name Doe, in the caller's company.
            var users = firstNames.Select(x => new { CompanyId = company.CompanyId, FirstName = x, LastName = "Doe", EmailID = Unique(x) });
            var added = await PostJson(company.Client, "api/Organisation/AddUserToCompany", new { UserList = users });
            // The reply is an array whose items each carry a userID.
            return added.Select(x => (string)x["userID"]).ToArray();
        }

        /// <summary>
        /// Orders two coffee cards and one book card (admin fee 5) and pays it with a card token.
        /// </summary>
        protected async Task<JToken> PaidOrder(Company company)
        {
            var order = await Post(company.Client, "api/Orders/ConfirmOrder", OrderLines);
            // Amount 105 is the two line totals of 50 plus one admin fee of 5; tok_visa passes the
            // Stripe stub's tok_ check.
            var charge = await Post(company.Client, "api/Orders/CorporateCharge",
                $"cardDetails.OrderID={order["orderID"]}&cardDetails.CardDetails.Last4=4242&cardDetails.Charge.Amount=105&cardDetails.Charge.Currency=usd&cardDetails.Card.Token=tok_visa");
            Assert.True((bool)charge["success"]);
            return order;
        }

        protected const string OrderLines =
            "listOrderRequest[0].ProductID=" + Coffee + "&listOrderRequest[0].Quantity=2&listOrderRequest[0].UnitPrice=25&listOrderRequest[0].TotalAmount=50&listOrderRequest[0].AdminFee=5" +
            "&listOrderRequest[1].ProductID=" + Book + "&listOrderRequest[1].Quantity=1&listOrderRequest[1].UnitPrice=50&listOrderRequest[1].TotalAmount=50&listOrderRequest[1].AdminFee=5";
    }
}
