/*
 * Builds an HTML mail body from a template file and sends it through SendGrid, blocking until the
 * send completes. Both public methods read the template at the request's path, replace
 * {PropertyName} placeholders with the request object's values through Fill, and pass the result
 * to Send. Send builds a new client for each call from the request's API key and a host read from
 * configuration.
 */
using System.IO;
using System.Linq;
using Jalrono.CorporateAPI;
using Jalrono.Entities;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SendGrid;
using SendGrid.Helpers.Mail;

namespace Jalrono.Common.Helper
{
    public static class SendEmail
    {
        public static Response SendMailBySendGrid(SendVerificationMailReq req)
        {
            var body = Fill(File.ReadAllText(req.MailTempPath), req);
            // Invoice mails get a second pass: the first invoice row fills order-level
            // placeholders, and {InvoiceRows} becomes one table row per item. With no rows the
            // branch is skipped and those placeholders stay in the body as written.
            if (req.MethodName == "GetSendInvoiceEmail" && req.InvoiceData.Count > 0)
            {
                body = Fill(body, req.InvoiceData[0]).Replace("{InvoiceRows}", string.Concat(req.InvoiceData.Select(x =>
                    $"<tr><td>{x.ProductName}</td><td>{x.Quantity}</td><td>{x.UnitPrice}</td><td>{x.TotalAmount}</td></tr>")));
            }
            return Send(req.ApiKey, req.FromMail, req.ToEmailID, req.Subject, body);
        }

        public static Response SendGiftCardByMail(SendGiftardMailReq req)
        {
            return Send(req.ApiKey, req.FromMail, req.ToEmailID, req.Subject, Fill(File.ReadAllText(req.MailTempPath), req));
        }

        /// <summary>
        /// Puts each property of values in place of {PropertyName} in the template.
        /// </summary>
        private static string Fill(string template, object values)
        {
            // Replacement is literal, once per public property, in reflection order; a property
            // whose value is null removes its placeholder, because Replace with a null new value
            // deletes the match.
            return values.GetType().GetProperties().Aggregate(template, (text, property) =>
                text.Replace("{" + property.Name + "}", property.GetValue(values)?.ToString()));
        }

        private static Response Send(string apiKey, string fromMail, string toEmailID, string subject, string body)
        {
            // Send needs a live HTTP request, since configuration comes from the current request's
            // services.
            var configuration = MyHttpContext.Current.RequestServices.GetRequiredService<IConfiguration>();
            var client = new SendGridClient(new SendGridClientOptions { ApiKey = apiKey, Host = configuration.GetValue<string>("SendMail:SendGridUrl") });
            var message = MailHelper.CreateSingleEmail(new EmailAddress(fromMail), new EmailAddress(toEmailID), subject, null, body);
            // Blocks the calling thread on the async send and returns SendGrid's response as is;
            // the status code is not checked here.
            return client.SendEmailAsync(message).GetAwaiter().GetResult();
        }
    }
}
