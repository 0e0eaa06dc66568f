/*
 * Integration tests of sign-up, image upload, login, password setting and token refresh, run
 * through the ApiTest helpers against the app. Each test makes its own unique address, so tests
 * sharing one database don't collide. Mail is checked through the files the SendGrid stub writes.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace Jalrono.CorporateAPI.Tests
{
    public class AccountTests : ApiTest
    {
        public AccountTests(ApiFixture factory) : base(factory) { }

        [Fact]
        public async Task SignUpMailsTheVerificationLinkAndRefusesATakenAddress()
        {
            // A fresh address each run, since the address must not already be signed up for the
            // first call to succeed.
            var email = Unique("owner");
            var request = new { CompanyName = "Acme", FirstName = "Ann", EmailID = email, Password = "pw" };
            var signUp = await PostJson(Client, "api/Organisation/CorporateSignUp", request);

            Assert.True((bool)signUp["success"]);
            // The link in the mail must carry the same emailTempKey the sign-up response returned.
            Assert.Contains("verify-company?key=" + signUp["emailTempKey"], Mail(email));
            // The identical request, same address, must now fail: an address signs up only once.
            var again = await PostJson(Client, "api/Organisation/CorporateSignUp", request);
            Assert.False((bool)again["success"]);
        }

        [Fact]
        public async Task UploadCompanyImagesRefusesAnEmptyFileOrAPage()
        {
            // An empty .png is refused.
            var upload = await Upload(Client, "api/Organisation/UploadCompanyImages", new byte[0], "logo.png");
            Assert.Equal("Please Select a Image", (string)upload["message"]);
            // One byte is sent here, so only the .html name can cause the refusal, with the same
            // message as an empty file.
            Assert.Equal("Please Select a Image", (string)(await Upload(Client, "api/Organisation/UploadCompanyImages", new byte[] { 1 }, "logo.html"))["message"]);
        }

        [Fact]
        public async Task AuthenticateAnswersTokensAndNamesOrNotFound()
        {
            var logo = await Upload(Client, "api/Organisation/UploadCompanyImages", new byte[] { 1 }, "logo.png");
            // Identical bytes and name uploaded twice get different stored names, so one image
            // never replaces another.
            Assert.NotEqual((string)logo["companyImage"], (string)(await Upload(Client, "api/Organisation/UploadCompanyImages", new byte[] { 1 }, "logo.png"))["companyImage"]);
            var email = Unique("owner");
            await PostJson(Client, "api/Organisation/CorporateSignUp", new { CompanyName = "Acme", FirstName = "Ann", LastName = "Lee", EmailID = email, Password = "pw", CompanyImage = logo["companyImage"] });

            var token = await Authenticate(email, "pw");
            Assert.NotNull((string)token["token"]);
            Assert.NotNull((string)token["refreshToken"]);
            Assert.Equal("Lee", (string)token["lastName"]);
            // profileImage is a longer path or URL ending in the stored name the upload returned.
            Assert.EndsWith((string)logo["companyImage"], (string)token["profileImage"]);
            // A wrong password answers 404 rather than a success flag, with the message checked
            // below.
            var wrong = await Client.PostAsync("api/Auth/corporateauthenticate", Form($"UserName={email}&Password=other"));
            Assert.Equal(HttpStatusCode.NotFound, wrong.StatusCode);
            Assert.Equal("Username or password is incorrect", (string)(await Read(wrong))["message"]);
        }

        [Fact]
        public async Task SetPasswordReplacesThePasswordAndRefreshAnswersNewTokens()
        {
            var company = await SignUp("first");
            // The key is the hex digits after key= in the sign-up mail.
            var key = Regex.Match(Mail(company.Email), "key=([0-9a-f]+)").Groups[1].Value;

            Assert.True((bool)(await Post(Client, "api/Organisation/SetPassword", $"EmailTempKey={key}&NewPassword=second"))["success"]);
            Assert.False((bool)(await Post(Client, "api/Organisation/SetPassword", "EmailTempKey=unknown&NewPassword=third"))["success"]);
            // After the reset the old password no longer logs in.
            Assert.False((bool)(await Authenticate(company.Email, "first"))["success"]);
            var tokens = await Authenticate(company.Email, "second");
            Assert.True((bool)tokens["success"]);
            // company.Client still carries the access token issued before the password change, and
            // Refresh answers 401 to it.
            Assert.Equal(HttpStatusCode.Unauthorized, (await company.Client.PostAsync("api/Auth/Refresh", null)).StatusCode);
            var client = Factory.CreateClient();
            // A separate client sends the refresh token as bearer, which Refresh accepts and
            // answers with a new token.
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (string)tokens["refreshToken"]);
            var refresh = await Post(client, "api/Auth/Refresh");
            Assert.True((bool)refresh["success"]);
            Assert.NotNull((string)refresh["token"]);
        }
    }
}
