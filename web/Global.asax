<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Http" %>
<%@ Import Namespace="System.Web.Http.Dispatcher" %>
<%@ Import Namespace="Lanmeria.TP.Web.Http" %>
<%@ Import Namespace="System.Web.Http.WebHost" %>
<%@ Import Namespace="System.Web.Routing" %>
<%@ Import Namespace="System.Web.SessionState" %>
<script runat="server">
    // Web API controllers (TApiControllerBase) answer api/{controller}/{action}; api/rest and api/v1/ stay with 015's RestHandlerFactory (web.config).
    void Application_Start(object sender, EventArgs e)
    {
        RouteTable.Routes.Ignore("api/v1/{*path}");
        RouteTable.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}").RouteHandler = new SessionRouteHandler();
        GlobalConfiguration.Configuration.Services.Replace(typeof(IHttpControllerSelector), new TApiControllerSelector(GlobalConfiguration.Configuration));
        GlobalConfiguration.Configuration.EnsureInitialized();
    }

    // The controllers read the user's session (TPContext, SessionManager): their handler asks for it.
    class SessionRouteHandler : HttpControllerRouteHandler
    {
        protected override IHttpHandler GetHttpHandler(RequestContext requestContext) { return new SessionControllerHandler(requestContext.RouteData); }
    }

    class SessionControllerHandler : HttpControllerHandler, IRequiresSessionState
    {
        public SessionControllerHandler(RouteData routeData) : base(routeData) { }
    }
</script>
