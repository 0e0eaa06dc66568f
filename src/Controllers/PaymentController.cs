/*
 * Exchanges a client-supplied public token for an access token through PlaidClient, then passes
 * that access token and the request's account id to StripeTokenAsync. The client id and secret
 * come from the injected PlaidCredentials options, and the exchanged access token is written back
 * onto that same options object. The PlaidClient is built per request from the Util.Environment
 * value. Both responses derive from ResponseBase, whose StatusCode decides which one is returned.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Jalrono.CorporateAPI.Util;
using Jalrono.Entities;
using System;
using System.Net;
using System.Net.Http;

namespace Jalrono.CorporateAPI.Controllers
{
    public class PaymentController : BaseController
    {
        private readonly IHttpClientFactory _clientFactory;
        private readonly IConfiguration _configuration;
        private readonly PlaidCredentials _credentials;

        public PaymentController(IConfiguration configuration, IHttpClientFactory clientFactory, IOptions<PlaidCredentials> credentials)
        {
            this._configuration = configuration;
            this._clientFactory = clientFactory;
            _credentials = credentials.Value;
        }

        [HttpPost]
        [Authorize]
        public IActionResult GetAccessToken(Util.Environment environment, [FromBody] PlaidEntity metadata)
        {
            var client = new PlaidClient(environment, _configuration);
           
            // .Result blocks until the exchange finishes, so its AccessToken exists before the
            // second call reads it.
            var result = client.ExchangeTokenAsync(new ExchangeTokenRequest { Secret = _credentials.Secret, ClientId = _credentials.ClientId, PublicToken = metadata.PublicToken }).Result;
            _credentials.AccessToken = result.AccessToken;
            var result2 = client.StripeTokenAsync(new StripeTokenRequest { Secret = _credentials.Secret, ClientId = _credentials.ClientId, AccountId = metadata.AccountId, AccessToken = result.AccessToken }).Result;
            // Both calls run before this check. A 200 from the exchange returns the second
            // response; any other status returns the exchange response with its status and
            // Exception details.
            return Ok(result.IsSuccessStatusCode ? (ResponseBase)result2 : result);
        }
    }

    public class ExchangeTokenResponse : ResponseBase
    {
        [JsonProperty("item_id")]
        public string ItemId { get; set; }
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
    }

    public abstract class ResponseBase
    {
        [JsonProperty("request_id")]
        public string RequestId { get; set; }
        public PlaidExceptionEntity Exception;
        public HttpStatusCode StatusCode { get; internal set; }
        /// <summary>
        /// Only an exact 200 counts, so a 201 or 204 also yields false.
        /// </summary>
        public bool IsSuccessStatusCode => StatusCode == HttpStatusCode.OK;
    }
}
