using System;
using System.Linq;
using System.Threading;
using System.Web;
using System.IO;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.UIP.SetupAccount;
using Ufida.T.SM.UIP.SetupAccount.CreateAccount;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>
    /// An account made as a user makes it with the wizard (J098: number, the year 2026 in one period, the modules ticked, its
    /// administrator, as the system's administrator makes it), in the data folder the test uses, and its administrator signed in to it; no row of it is written by the test.
    /// </summary>
    public static class Wizard
    {
        /// <summary>Makes account <paramref name="num"/> with the modules (e.g. "GL", "Member"); answers its data source.</summary>
        public static string MakeAccount(int num, string admin, string password, params string[] modules)
        {
            // the system's administrator, signed in to the installation's first account, which offers the modules (J098's functions step)
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,AccountID,cState,version,IDDBInstance) select 1,'演示账套','acc001','a1',0,'30',1 where not exists (select 1 from EAP_Account where cAcc_Num=1)");
            foreach (string module in modules)
            {
                DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into eap_accInformation(name) select @p0 where not exists (select 1 from eap_accInformation where name=@p0);update eap_accInformation set value='1',OptionType=1 where name=@p0", new System.Data.SqlClient.SqlParameter("@p0", module));
            }
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "admin", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0" });
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
            Assert.Equal(1, new BaseInfoController().NextStepMethod(new AccountStruct { AccountNum = num, AccountName = "账套" + num }, ""));
            var ctx = new AjaxActionContext();
            ctx.RequestData["Year"] = "2026"; ctx.RequestData["EnablePeriod"] = "1"; ctx.RequestData["PeriodList"] = "[\"1,2026-01-01,2026-12-31,true\"]";
            new CreateAccountDurationEditController().NextStepAction(ctx);
            ctx = new AjaxActionContext();
            ctx.RequestData["EnableList"] = "[" + string.Join(",", modules.Select(m => "\"true#" + m + "#1\"")) + "]";
            new SetupAccountFunctionEnabledSetController().NextStepAction(ctx);
            var manager = new CreateManagerController();
            string key = manager.CreateAccount(admin, admin, password, "1", "", "", "", "", "", ""), result = "";
            for (int i = 0; i < 300 && result == ""; i++) { Thread.Sleep(100); result = manager.GetResult(key); }
            Assert.Contains("'state':'true'", result);
            return Convert.ToString(DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select DsName from EAP_Account where cAcc_Num=" + num));
        }

        /// <summary>Signs the administrator in to the account, as Login.ashx does.</summary>
        public static void SignIn(int num, string admin, string password)
        {
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum(admin, password, num.ToString(), "browser", "s" + num, DateTime.Today);
        }
    }
}
