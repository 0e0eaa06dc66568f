// Stand-ins for the outside servers the corporate API calls: SendGrid, Stripe and Plaid (see README).
var app = WebApplication.CreateBuilder(args).Build();
SendGridStub.Map(app);
StripeStub.Map(app);
PlaidStub.Map(app);
app.Run();
