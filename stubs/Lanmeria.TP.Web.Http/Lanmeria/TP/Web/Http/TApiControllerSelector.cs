// Stand-in for Lanmeria.TP.Web.Http: finds the web app's controllers for the route api/{controller}/{action}:
// every TApiControllerBase class of the loaded assemblies, public or not, named without its "Controller" suffix.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dispatcher;

namespace Lanmeria.TP.Web.Http
{
    public class TApiControllerSelector : IHttpControllerSelector
    {
        private readonly Lazy<Dictionary<string, HttpControllerDescriptor>> controllers;

        public TApiControllerSelector(HttpConfiguration configuration)
        {
            controllers = new Lazy<Dictionary<string, HttpControllerDescriptor>>(() => AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(TApiControllerBase).IsAssignableFrom(t) && !t.IsAbstract)
                .ToDictionary(t => t.Name.EndsWith("Controller") ? t.Name.Substring(0, t.Name.Length - 10) : t.Name,
                    t => new HttpControllerDescriptor(configuration, t.Name, t), StringComparer.OrdinalIgnoreCase));
        }

        public HttpControllerDescriptor SelectController(HttpRequestMessage request)
        {
            HttpControllerDescriptor descriptor;
            if (controllers.Value.TryGetValue(request.GetRouteData().Values["controller"] as string ?? "", out descriptor)) return descriptor;
            throw new HttpResponseException(request.CreateErrorResponse(HttpStatusCode.NotFound, "No controller " + request.RequestUri.AbsolutePath));
        }

        public IDictionary<string, HttpControllerDescriptor> GetControllerMapping()
        {
            return controllers.Value;
        }
    }
}
