// Stand-in for Plaid's token exchange (POST /item/public_token/exchange) and Stripe bank account token
// (POST /processor/stripe/bank_account_token/create): checks client id and secret against the Plaid settings,
// makes and remembers an access token for each public token, and gives a bank account token only for an
// access token it made.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

public static class PlaidStub
{
    private static readonly ConcurrentDictionary<string, string> accessTokens = new();

    public static void Map(WebApplication app)
    {
        app.MapPost("/item/public_token/exchange", async (HttpRequest request) =>
        {
            var (body, refusal) = await Read(app, request);
            if (refusal != null) return refusal;
            var publicToken = (string)body["public_token"];
            if (string.IsNullOrEmpty(publicToken)) return Error("INVALID_PUBLIC_TOKEN", "provided public token is in an invalid format");
            var accessToken = accessTokens.GetOrAdd(publicToken, _ => "access-sandbox-" + Guid.NewGuid());
            return Results.Json(new { access_token = accessToken, item_id = "item-" + accessToken[15..], request_id = Guid.NewGuid().ToString("N") });
        });

        app.MapPost("/processor/stripe/bank_account_token/create", async (HttpRequest request) =>
        {
            var (body, refusal) = await Read(app, request);
            if (refusal != null) return refusal;
            var accessToken = (string)body["access_token"];
            // Plaid requires account_id on this call; this stub only logs it and answers even when
            // it is missing.
            if (accessToken == null || !accessTokens.Values.Contains(accessToken)) return Error("INVALID_ACCESS_TOKEN", "provided access token is in an invalid format");
            var token = "btok_" + Guid.NewGuid().ToString("N")[..14];
            app.Logger.LogInformation("Plaid bank account token {Token} for {AccessToken}, account {AccountId}", token, accessToken, (string)body["account_id"]);
            return Results.Json(new { stripe_bank_account_token = token, request_id = Guid.NewGuid().ToString("N") });
        });
    }

    private static async Task<(JsonNode, IResult)> Read(WebApplication app, HttpRequest request)
    {
        var body = await JsonNode.ParseAsync(request.Body);
        if ((string)body["client_id"] != app.Configuration["Plaid:ClientId"] || (string)body["secret"] != app.Configuration["Plaid:Secret"])
        {
            return (null, Error("INVALID_API_KEYS", "invalid client_id or secret provided"));
        }
        return (body, null);
    }

    private static IResult Error(string code, string message) =>
        Results.Json(new { error_type = "INVALID_INPUT", error_code = code, error_message = message, display_message = (string)null, request_id = Guid.NewGuid().ToString("N") }, statusCode: 400);
}
