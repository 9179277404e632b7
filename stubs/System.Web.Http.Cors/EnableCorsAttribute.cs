// Stand-in for Microsoft.AspNet.WebApi.Cors (System.Web.Http.Cors): only the members that
// WebApiConfig calls. EnableCors adds a message handler that answers the OPTIONS preflight and
// adds the Access-Control-Allow-* headers for the origins, headers and methods given.
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace System.Web.Http.Cors
{
    public class EnableCorsAttribute : Attribute
    {
        /// <summary>
        /// Only origins, headers and methods are kept, while the library's attribute also offers
        /// exposed headers, credentials and a preflight max age.
        /// </summary>
        private readonly string[] origins;
        private readonly string[] headers;
        private readonly string[] methods;

        public EnableCorsAttribute(string origins, string headers, string methods)
        {
            this.origins = Split(origins);
            this.headers = Split(headers);
            this.methods = Split(methods);
        }

        private static string[] Split(string list)
        {
            return (list ?? "").Split(',').Select(item => item.Trim()).Where(item => item.Length > 0).ToArray();
        }

        private static bool Allows(string[] allowed, string value)
        {
            return allowed.Contains("*") || allowed.Contains(value, StringComparer.OrdinalIgnoreCase);
        }

        internal string AllowOrigin(string origin)
        {
            if (origins.Contains("*"))
            {
                return "*";
            }
            return Allows(origins, origin) ? origin : null;
        }

        internal bool AllowsMethod(string method)
        {
            return Allows(methods, method);
        }

        internal bool AllowsHeaders(string[] requested)
        {
            return requested.All(header => Allows(headers, header));
        }
    }

    public static class CorsHttpConfigurationExtensions
    {
        public static void EnableCors(this HttpConfiguration httpConfiguration, EnableCorsAttribute defaultPolicy)
        {
            // This stub applies only this default policy, to every request, and nothing reads an
            // EnableCors attribute placed on a controller or action. In Web API, such attributes
            // override the default.
            httpConfiguration.MessageHandlers.Add(new CorsMessageHandler(defaultPolicy));
        }
    }

    public class CorsMessageHandler : DelegatingHandler
    {
        private readonly EnableCorsAttribute policy;

        public CorsMessageHandler(EnableCorsAttribute policy)
        {
            this.policy = policy;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            if (!request.Headers.Contains("Origin"))
            {
                return await base.SendAsync(request, cancellationToken);
            }
            string allowOrigin = policy.AllowOrigin(request.Headers.GetValues("Origin").First());

            if (request.Method == HttpMethod.Options && request.Headers.Contains("Access-Control-Request-Method"))
            {
                string method = request.Headers.GetValues("Access-Control-Request-Method").First();
                string[] requestedHeaders = request.Headers.Contains("Access-Control-Request-Headers")
                    ? string.Join(",", request.Headers.GetValues("Access-Control-Request-Headers")).Split(',').Select(h => h.Trim()).Where(h => h.Length > 0).ToArray()
                    : new string[0];
                if (allowOrigin == null || !policy.AllowsMethod(method) || !policy.AllowsHeaders(requestedHeaders))
                {
                    return request.CreateResponse(HttpStatusCode.BadRequest);
                }
                HttpResponseMessage preflight = request.CreateResponse(HttpStatusCode.OK);
                preflight.Headers.Add("Access-Control-Allow-Origin", allowOrigin);
                preflight.Headers.Add("Access-Control-Allow-Methods", method);
                if (requestedHeaders.Length > 0)
                {
                    preflight.Headers.Add("Access-Control-Allow-Headers", string.Join(",", requestedHeaders));
                }
                return preflight;
            }

            HttpResponseMessage response = await base.SendAsync(request, cancellationToken);
            if (allowOrigin != null)
            {
                response.Headers.Add("Access-Control-Allow-Origin", allowOrigin);
            }
            return response;
        }
    }
}
