/*
 * At start-up, registers routes and CORS through WebApiConfig, then replaces every formatter with
 * one JSON formatter, so request and response bodies are handled only as JSON.
 */
using System.Net.Http.Formatting;
using System.Web;
using System.Web.Http;
using System.Web.Routing;


namespace RBSApi
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            GlobalConfiguration.Configure(WebApiConfig.Register);

            GlobalConfiguration.Configuration.Formatters.Clear();
            GlobalConfiguration.Configuration.Formatters.Add(new JsonMediaTypeFormatter());
        }
    }
  
}
