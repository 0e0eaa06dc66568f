// Stand-in for SendGrid's mail send API (POST /v3/mail/send): checks the bearer key against the
// SendGridKey setting and writes each mail (to, from, subject, body) as a file in outbox/.
using System.Text.Json.Nodes;

public static class SendGridStub
{
    public static void Map(WebApplication app)
    {
        var outbox = Path.Combine(app.Environment.ContentRootPath, "outbox");
        app.MapPost("/v3/mail/send", async (HttpRequest request) =>
        {
            if (request.Headers.Authorization != "Bearer " + app.Configuration["SendGridKey"])
            {
                return Results.Json(new { errors = new[] { new { message = "The provided authorization grant is invalid, expired, or revoked" } } }, statusCode: 401);
            }
            var mail = await JsonNode.ParseAsync(request.Body);
            var personalization = mail["personalizations"][0];
            var text = $"To: {personalization["to"][0]["email"]}\nFrom: {mail["from"]["email"]}\n" +
                       $"Subject: {mail["subject"] ?? personalization["subject"]}\n\n{mail["content"][0]["value"]}\n";
            Directory.CreateDirectory(outbox);
            File.WriteAllText(Path.Combine(outbox, $"{DateTime.UtcNow:yyyyMMddHHmmssfff}-{Guid.NewGuid():N}.eml"), text);
            return Results.Accepted();
        });
    }
}
