<%@ Application Language="C#" %>
<%@ Import Namespace="System.Web.Http" %>
<%@ Import Namespace="System.Web.Routing" %>
<%@ Import Namespace="System.Web.SessionState" %>
<script runat="server">
    // Web API controllers (TApiControllerBase) answer api/{controller}/{action}; api/rest and api/v1/ stay with 015's RestHandlerFactory (web.config).
    void Application_Start(object sender, EventArgs e)
    {
        RouteTable.Routes.Ignore("api/v1/{*path}");
        GlobalConfiguration.Configure(config => config.Routes.MapHttpRoute("DefaultApi", "api/{controller}/{action}"));
    }

    // The controllers read the user's session (TPContext, SessionManager).
    void Application_PostAuthorizeRequest(object sender, EventArgs e)
    {
        if (Request.AppRelativeCurrentExecutionFilePath.StartsWith("~/api/", StringComparison.OrdinalIgnoreCase))
            Context.SetSessionStateBehavior(SessionStateBehavior.Required);
    }
</script>
