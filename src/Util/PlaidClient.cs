/*
 * Sends JSON POSTs to two Plaid endpoints and turns each reply into a typed response. Each public
 * method names only its path and result type, and PostAsync does the work: it serializes the
 * request with Newtonsoft, posts it to the base URL read once in the constructor plus the path,
 * and parses the body. A success body becomes the whole result, while a failure body fills only
 * Exception; either way StatusCode is stamped on afterwards. Requests carry client id and secret
 * through PlaidRequest.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Jalrono.CorporateAPI.Controllers;
using Jalrono.Entities;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;

namespace Jalrono.CorporateAPI.Util
{
    /// <summary>
    /// Posts to the Plaid endpoints of one Environment; the address of each comes from PlaidUrls:{Environment}.
    /// </summary>
    public class PlaidClient
    {
        /// <summary>
        /// Static, so every PlaidClient instance shares one HttpClient and its connection pool.
        /// </summary>
        private static readonly HttpClient httpClient = new HttpClient();
        private readonly string baseUrl;

        public PlaidClient(Environment environment, IConfiguration configuration)
        {
            // The key is "PlaidUrls:" followed by environment's string form; GetValue gives null
            // when that key is absent.
            baseUrl = configuration.GetValue<string>("PlaidUrls:" + environment);
        }

        public Task<ExchangeTokenResponse> ExchangeTokenAsync(ExchangeTokenRequest request)
        {
            return PostAsync<ExchangeTokenResponse>("/item/public_token/exchange", request);
        }

        public Task<StripeTokenResponse> StripeTokenAsync(StripeTokenRequest request)
        {
            return PostAsync<StripeTokenResponse>("/processor/stripe/bank_account_token/create", request);
        }

        /// <summary>
        /// new() lets the failure branch create an empty T, and ResponseBase supplies the Exception
        /// and StatusCode members set below.
        /// </summary>
        private async Task<T> PostAsync<T>(string path, object request) where T : ResponseBase, new()
        {
            var response = await httpClient.PostAsync(baseUrl + path, new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json"));
            var json = await response.Content.ReadAsStringAsync();
            // IsSuccessStatusCode covers 200 to 299; any other status reads the body as a Plaid
            // error, leaving the other fields of T at their defaults.
            var result = response.IsSuccessStatusCode
                ? JsonConvert.DeserializeObject<T>(json)
                : new T { Exception = JsonConvert.DeserializeObject<PlaidExceptionEntity>(json) };
            result.StatusCode = response.StatusCode;
            return result;
        }
    }

    /// <summary>
    /// Base for every request: serialized as client_id and secret, the names Plaid authenticates
    /// by.
    /// </summary>
    public class PlaidRequest
    {
        [JsonProperty("client_id")]
        public string ClientId { get; set; }
        [JsonProperty("secret")]
        public string Secret { get; set; }
    }

    public class ExchangeTokenRequest : PlaidRequest
    {
        [JsonProperty("public_token")]
        public string PublicToken { get; set; }
    }

    public class StripeTokenRequest : PlaidRequest
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        [JsonProperty("account_id")]
        public string AccountId { get; set; }
    }

    /// <summary>
    /// The bank account token that Plaid returns for a Plaid access token and account id.
    /// </summary>
    public class StripeTokenResponse : ResponseBase
    {
        [JsonProperty("stripe_bank_account_token")]
        public string StripeBankAccountToken { get; set; }
    }
}
