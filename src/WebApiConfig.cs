/*
 * Sets up Web API routing and enables cross-origin calls; Global.asax runs Register once at
 * start-up.
 */
using System.Web.Http;
using System.Web.Http.Cors;

namespace RBSApi
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            // Web API configuration and services
            config.MapHttpAttributeRoutes();

            // After attribute routes, the URL itself names controller and action, and the trailing
            // id may be left off.
            config.Routes.MapHttpRoute(
                name: "DefaultApi",
                routeTemplate: "api/{controller}/{action}/{id}",
                defaults: new { id = RouteParameter.Optional }
            );

            // Allows any origin, header and method.
            var cors = new EnableCorsAttribute("*", "*", "*");
            config.EnableCors(cors);
        }
    }
    }
