/*
 * Three property-only classes for Plaid: API credentials with an access token, a public token with
 * its account id, and an error body whose snake_case names match Plaid's JSON error fields.
 */
namespace Jalrono.Entities
{
    public class PlaidCredentials
    {
        public string ClientId { get; set; }
        public string Secret { get; set; }
        public string AccessToken { get; set; }
    }

    public class PlaidEntity
    {
        public string PublicToken { get; set; }
        public string AccountId { get; set; }
    }

    public class PlaidExceptionEntity
    {
        public string error_type { get; set; }
        public string error_code { get; set; }
        public string error_message { get; set; }
        public string display_message { get; set; }
    }
}
