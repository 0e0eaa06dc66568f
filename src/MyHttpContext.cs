/*
 * Gives code that has no injected services a static route to the current request's HttpContext.
 * UseHttpContext must run at startup to capture the accessor before Current or AppBaseUrl are
 * read; outside a request Current is null.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Jalrono.CorporateAPI
{
    public static class MyHttpContext
    {
        private static IHttpContextAccessor httpContextAccessor;

        public static HttpContext Current => httpContextAccessor.HttpContext;

        /// <summary>
        /// Scheme, host and path base of the current request.
        /// </summary>
        public static string AppBaseUrl => $"{Current.Request.Scheme}://{Current.Request.Host}{Current.Request.PathBase}";

        public static IApplicationBuilder UseHttpContext(this IApplicationBuilder app)
        {
            // GetRequiredService throws when no IHttpContextAccessor is registered, so the
            // accessor must be added during service setup.
            httpContextAccessor = app.ApplicationServices.GetRequiredService<IHttpContextAccessor>();
            return app;
        }
    }
}
