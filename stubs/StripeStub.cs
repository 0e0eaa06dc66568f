// Stand-in for Stripe's customers and charges API (POST /v1/customers, /v1/charges, form-encoded):
// checks the secret key and the fields, keeps its customers in memory, logs each charge, and refuses a charge
// without a known source or customer in Stripe's error shape. It never collects money: every charge it
// makes answers unpaid (paid false).
using System.Collections.Concurrent;

public static class StripeStub
{
    private static readonly ConcurrentDictionary<string, string> customers = new();

    public static void Map(WebApplication app)
    {
        app.MapPost("/v1/customers", async (HttpRequest request) =>
        {
            var (form, refusal) = await Read(app, request);
            if (refusal != null) return refusal;
            // A customer without a tok_ source is refused here; Stripe itself creates a customer
            // with no parameters at all.
            if (!IsToken(form["source"])) return Error(400, "resource_missing", "source", $"No such token: '{form["source"]}'");
            var id = "cus_" + Guid.NewGuid().ToString("N")[..14];
            customers[id] = form["source"];
            return Results.Json(new { id, @object = "customer", description = (string)form["description"], default_source = (string)form["source"] });
        });

        app.MapPost("/v1/charges", async (HttpRequest request) =>
        {
            var (form, refusal) = await Read(app, request);
            if (refusal != null) return refusal;
            // Any positive amount passes; Stripe also enforces a minimum charge per currency.
            if (!long.TryParse(form["amount"], out var amount) || amount <= 0) return Error(400, "parameter_missing", "amount", "Must provide a positive amount.");
            if (string.IsNullOrEmpty(form["currency"])) return Error(400, "parameter_missing", "currency", "Missing required param: currency.");
            string customer = form["customer"];
            if (customer != null ? !customers.ContainsKey(customer) : !IsToken(form["source"]))
            {
                return customer != null
                    ? Error(400, "resource_missing", "customer", $"No such customer: '{customer}'")
                    : Error(400, "resource_missing", "source", $"No such token: '{form["source"]}'");
            }
            var id = "ch_" + Guid.NewGuid().ToString("N")[..14];
            var charge = new
            {
                id, @object = "charge", amount, currency = (string)form["currency"], customer,
                description = (string)form["description"], paid = false, status = "pending",
                failure_message = (string)null, receipt_number = (string)null,
                outcome = new { network_status = "not_sent_to_network", risk_level = "normal", seller_message = "Not collected: this is a stand-in.", type = "manual_review" }
            };
            app.Logger.LogInformation("Stripe charge {Id}: {Amount} {Currency}", id, amount, charge.currency);
            return Results.Json(charge);
        });
    }

    /// <summary>
    /// Any tok_ value counts and may be reused; Stripe lets a token be used only once.
    /// </summary>
    private static bool IsToken(string source) => source != null && source.StartsWith("tok_") && source.Length > 4;

    private static async Task<(IFormCollection, IResult)> Read(WebApplication app, HttpRequest request)
    {
        if (request.Headers.Authorization != "Bearer " + app.Configuration["StripeApiKey"])
        {
            return (null, Results.Json(new { error = new { type = "invalid_request_error", message = "Invalid API Key provided." } }, statusCode: 401));
        }
        return (await request.ReadFormAsync(), null);
    }

    private static IResult Error(int status, string code, string param, string message) =>
        Results.Json(new { error = new { type = "invalid_request_error", code, param, message } }, statusCode: status);
}
