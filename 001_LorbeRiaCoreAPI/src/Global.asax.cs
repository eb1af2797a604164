/*
 * At application start, registers MVC areas first, then the Web API configuration, then the MVC
 * default route, so the catch-all route is added last.
 */
using System.Web.Http;
using System.Web.Mvc;
using System.Web.Routing;

namespace LorbeRia.CoreAPI
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
            GlobalConfiguration.Configure(WebApiConfig.Register);
            RouteConfig.RegisterRoutes(RouteTable.Routes);
        }
    }
}
