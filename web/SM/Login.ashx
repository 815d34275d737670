<%@ WebHandler Language="C#" Class="Login" %>
// Stand-in for the program's login page (not in the repo): signs a user of eap_user into this browser session through the
// sign-in service, as the page does (LoginManager.CheckPassword, the session id as token). GET or POST: userName, password,
// accNum, date (yyyy-MM-dd, default today); force=1 pushes out the user's other session on the account (ILogin.ReLogin).
using System;
using System.Web;
using System.Web.SessionState;
using Newtonsoft.Json;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.Login.UIP;

public class Login : IHttpHandler, IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext context)
    {
        HttpRequest request = context.Request;
        context.Response.ContentType = "application/json";
        try
        {
            DateTime date = string.IsNullOrEmpty(request["date"]) ? DateTime.Today : DateTime.Parse(request["date"]);
            try
            {
                new LoginManager().CheckPassword(request["accNum"], request["userName"], request["password"], date.Year, date.Month, date.Day, "", "", "", "", "", "", "", "browser");
            }
            catch (LoginedException)
            {
                if (request["force"] != "1") throw;
                ServiceFactory.getService<ILogin>().ReLogin(request["accNum"], request["userName"], context.Session.SessionID);
            }
            UserInfo user = TPContext.Current.User;
            context.Response.Write(JsonConvert.SerializeObject(new { Result = true, user.UserID, user.UserName, user.IsAdmin, user.DataSource, user.OrgId,
                CurrentMarketOrg = user.CurrentMarketOrg == null ? null : user.CurrentMarketOrg.ID }));
        }
        catch (Exception ex)
        {
            context.Response.Write(JsonConvert.SerializeObject(new { Result = false, Msg = ex.Message }));
        }
    }
}
