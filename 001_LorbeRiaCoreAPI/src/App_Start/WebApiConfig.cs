/*
 * Configures Web API. A Unity container resolves controller dependencies and builds a new
 * BrilabexAPIRepository each time an IBrilabexAPIRepository is needed. BSON is added as an extra
 * response format, and routes are taken from route attributes only.
 */
using LorbeRia.Repository.Interfaces;
using LorbeRia.Repository.Repositories;
using Microsoft.Practices.Unity;
using System.Net.Http.Formatting;
using System.Web.Http;
using Unity.WebApi;

namespace LorbeRia.CoreAPI
{
    public static class WebApiConfig
    {
        public static void Register(HttpConfiguration config)
        {
            var container = new UnityContainer();
            container.RegisterType<IBrilabexAPIRepository, BrilabexAPIRepository>();
            config.DependencyResolver = new UnityDependencyResolver(container);
            config.Formatters.Add(new BsonMediaTypeFormatter());

            config.MapHttpAttributeRoutes();
        }
    }
}
