using System;
using System.IO;
using Newtonsoft.Json;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.UIP;
using Ufida.T.SM.UIP.SetupAccount.CreateAccount;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J098, J099, J102, J105, J108: 037's account jobs, called as the web app calls them.</summary>
    public class AccountJobsTests
    {
        public AccountJobsTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "smacc-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,AccountID,cState,version,IDDBInstance) values(1,'演示账套','acc001','a1',0,'30',1)");
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into eap_accInformation(name,value) values('GL','0')");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0", CardNo = "C001", CDKey = "K001" });
        }

        [Fact]
        public void J098_the_wizard_keeps_its_steps_and_an_unbought_module_is_refused()
        {
            Assert.Equal(1, new Ufida.T.SM.UIP.SetupAccount.BaseInfoController().NextStepMethod(new AccountStruct { AccountNum = 2, AccountName = "新账套" }, ""));
            var ctx = new AjaxActionContext();
            ctx.RequestData["Year"] = "2026"; ctx.RequestData["EnablePeriod"] = "1";
            ctx.RequestData["PeriodList"] = "[\"1,2026-01-01,2026-01-31,true\"]";
            new CreateAccountDurationEditController().NextStepAction(ctx);
            Assert.Equal(2026, (int)((AccountStruct)AccountValue.GetAccount(AccountEnum.BaseModel)).Year);
            Assert.Contains("\"isBuy\":false", JsonConvert.SerializeObject(new SetupAccountFunctionEnabledSetController().IsBuyModel("GL@")));
        }

        [Fact]
        public void J099_a_card_without_a_purchase_is_refused()
        {
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/", ""), new System.Web.HttpResponse(TextWriter.Null));
            Assert.Contains("没有购买信息", JsonConvert.SerializeObject(new CreateAccountController().ValidateSelectCard("C001", "K001")));
        }

        [Fact]
        public void J102_no_backup_without_a_backup_configuration()
        {
            Assert.False(new OrgMaintenanceAccountController().BackAccount("1", "演示账套", "2026", "/tmp/"));
        }

        [Fact]
        public void J105_a_point_in_time_copy_is_handed_to_the_cloud_tool()
        {
            Type t = typeof(CreateAccountController).Assembly.GetType("Ufida.T.SM.UIP.WebApi.RestoreAccountController");
            Assert.Contains("\"type\":1", JsonConvert.SerializeObject(t.GetMethod("RecoverDbHistoryAccount").Invoke(Activator.CreateInstance(t, true), new object[] { "acc001", "2026-12-01" })));
        }

        [Fact]
        public void J108_a_reserved_carry_forward_is_queued_listed_and_cancelled()
        {
            var api = new Ufida.T.SM.UIP.WebApi.CarryForwardController();
            var reserved = new Lanmeria.TP.EAP.Cloud.DTO.CarryForwardDTO { accnum = 1, carryforwardtype = 1, newaccnum = "2", orderStartTime = new DateTime(2026, 12, 13, 21, 0, 0), orderEndTime = new DateTime(2026, 12, 14, 7, 0, 0) };
            Assert.Contains("保存成功", JsonConvert.SerializeObject(api.SaveCarryForward(reserved)));
            Assert.Contains("已有未完成的期间结转", JsonConvert.SerializeObject(api.SaveCarryForward(reserved)));
            Assert.Contains("\"status\":2,\"progress\":\"等待结转\"", JsonConvert.SerializeObject(api.GetCurrentCarryForward()));
            Assert.Contains("取消完成", JsonConvert.SerializeObject(api.CancelCarryForward(1)));
            Assert.Equal(4L, DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select status from SM_CarryForward where id=1"));
        }

        // J169, J176, J181, J188: carried forward now, every module's carry-forward processor runs on the account (logistics empties its
        // deliver tool first); the copy of 047's member and store tables names SQL Server's system tables, which the SQL stand-in has not: the run fails there
        [Fact]
        public void J181_a_carry_forward_now_runs_the_modules_processors_and_a_failed_one_runs_again()
        {
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,AccountID,IDDBInstance) values(2,'新年度','acc002','a2',1)");
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into LM_DeliverTool(id) values (1)");
            var api = new Ufida.T.SM.UIP.WebApi.CarryForwardController();
            api.SaveCarryForward(new Lanmeria.TP.EAP.Cloud.DTO.CarryForwardDTO { accnum = 1, carryforwardtype = 0, newaccnum = "2" });
            Assert.Equal(0L, DBSessionFactory.getDBSession("acc001").findValue("select count(*) from LM_DeliverTool"));
            Assert.Equal("1 结转失败 SQLite error\r\nno such table: syscolumns", DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select status || ' ' || progress || ' ' || message from SM_CarryForward"));
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into LM_DeliverTool(id) values (2)");
            api.RecoverFailedAccount(1);
            Assert.Equal(0L, DBSessionFactory.getDBSession("acc001").findValue("select count(*) from LM_DeliverTool"));
        }
    }
}
