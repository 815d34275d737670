<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Http" %>
<%@ Import Namespace="System.Web.Http.Dispatcher" %>
<%@ Import Namespace="Lanmeria.TP.Web.Http" %>
<%@ Import Namespace="System.Web.Http.WebHost" %>
<%@ Import Namespace="System.Web.Routing" %>
<%@ Import Namespace="System.Web.SessionState" %>
<%@ Import Namespace="System.Runtime.Remoting.Messaging" %>
<%@ Import Namespace="Ufida.T.EAP.Aop.Session" %>
<%@ Import Namespace="Ufida.T.EAP.DataStruct.Context" %>
<script runat="server">
    // Web API controllers (TApiControllerBase) answer api/{controller}/{action}; api/rest and api/v1/ stay with 015's RestHandlerFactory (web.config).
    void Application_Start(object sender, EventArgs e)
    {
        RouteTable.Routes.Ignore("api/v1/{*path}");
        RouteTable.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}").RouteHandler = new SessionRouteHandler();
        GlobalConfiguration.Configuration.Services.Replace(typeof(IHttpControllerSelector), new TApiControllerSelector(GlobalConfiguration.Configuration));
        // JSON by property name, also of a [Serializable] type (the pages read EnumItem's Name, not its backing field)
        GlobalConfiguration.Configuration.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new Newtonsoft.Json.Serialization.DefaultContractResolver { IgnoreSerializableAttribute = true };
        GlobalConfiguration.Configuration.EnsureInitialized();
    }

    // Each request starts from its own session: a pooled thread may still hold the session slots of an earlier call
    // (015's REST authorization, the sign-in, a worker of Parallel.ForEach).
    void Application_BeginRequest(object sender, EventArgs e)
    {
        CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
        CallContext.FreeNamedDataSlot("SimiloginCuid");
    }

    // A signed-in session is the request's call context, which its worker threads copy (037 OptionSettingApiController), and its
    // user the request's principal (051's list print footer). The thread may hold a slot another call left there: the request's own
    // session decides.
    void Application_PostAcquireRequestState(object sender, EventArgs e)
    {
        CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
        UserInfo user = Context.Session == null ? null : SessionManager.GetUserInfo();
        if (user != null) { CallContext.SetData(SessionManager.SessionSlot, Context.Session.SessionID); Context.User = user; }
    }

    // No request leaves its session slot on the thread for the next.
    void Application_EndRequest(object sender, EventArgs e)
    {
        CallContext.FreeNamedDataSlot(SessionManager.SessionSlot);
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
