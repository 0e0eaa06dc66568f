/*
 * Middleware that writes each request and its response to the Serilog file log without consuming
 * either body. The request body is buffered, read, and rewound before the next component runs. The
 * response stream is swapped for a memory stream so that downstream writes can be read back and
 * then copied to the real stream. That copy runs in finally, so the response is logged and
 * forwarded even when the pipeline throws.
 */
using System.IO;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

namespace Jalrono.Common.Logging
{
    /// <summary>
    /// Logs each request (method, path, query, body) and its response (status, body), leaving both intact.
    /// </summary>
    public class RequestResponseCapture
    {
        private readonly RequestDelegate next;

        public RequestResponseCapture(RequestDelegate next)
        {
            this.next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            var request = context.Request;
            // Buffering makes the body seekable; without it the rewind below would fail and later
            // readers would find the body already consumed.
            request.EnableBuffering();
            var requestBody = await new StreamReader(request.Body, leaveOpen: true).ReadToEndAsync();
            request.Body.Position = 0;
            SerilogLogging.Logger.Information("Request {Method} {Path}{Query} {Body}", request.Method, request.Path, request.QueryString, requestBody);

            var originalBody = context.Response.Body;
            using (var responseBody = new MemoryStream())
            {
                // The whole response is held in memory until the pipeline returns.
                context.Response.Body = responseBody;
                try
                {
                    await next(context);
                }
                finally
                {
                    responseBody.Position = 0;
                    var text = await new StreamReader(responseBody, leaveOpen: true).ReadToEndAsync();
                    SerilogLogging.Logger.Information("Response {StatusCode} {Body}", context.Response.StatusCode, text);
                    responseBody.Position = 0;
                    await responseBody.CopyToAsync(originalBody);
                    // The original stream is restored so components outside this middleware write
                    // to the real response.
                    context.Response.Body = originalBody;
                }
            }
        }
    }
}
