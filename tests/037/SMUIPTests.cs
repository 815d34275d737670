using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using Lanmeria.TP.Web.Http;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.UIP;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J098-J112: 037's system-management pages and Web API controllers, called as the web app calls them.</summary>
    public class SMUIPTests
    {
        public SMUIPTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "smuip-" + Guid.NewGuid().ToString("N")));
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'演示账套','acc001')");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0" });
        }

        [Fact]
        public void J104_the_web_api_finds_internal_controllers_and_the_one_without_the_suffix()
        {
            var map = new TApiControllerSelector(new HttpConfiguration()).GetControllerMapping();
            Assert.True(new[] { "Backup2OssSet", "RestoreAccount", "DevVoucherMessageSet", "SMNortaRixntroller", "OptionSettingApi" }.All(map.ContainsKey));
            object oss = Activator.CreateInstance(map["Backup2OssSet"].ControllerType, true);
            dynamic result = oss.GetType().GetMethod("VerifyUrl").Invoke(oss, new object[] { "http://127.0.0.1/oss", "id", "key", "bucket" });
            Assert.Null(result.Data); // the OSS check is the backup service's (a stand-in here)
        }

        [Fact]
        public void J101_the_account_count_check_refuses_over_the_limit()
        {
            Assert.True(new MaintenanceAccountController().CheckAccountCount2());
        }

        [Fact]
        public void J106_the_online_upgrade_needs_a_service_period()
        {
            Assert.False(new TServiceControler().CanUpgrade());
        }

        [Fact]
        public void J137_restoring_for_upgrade_asks_the_app_server_for_the_backup_then_refuses_over_the_account_limit()
        {
            SystemToolsTests.OnTaskServer("<schedules/>", () =>
                Assert.Equal(new[] { "1", "Account1476" }, new Ufida.T.SM.UIP.Upgrade.UpgradeControler().RestoreUpgradeValidate("UFDATA_031.zip")));
        }

        [Fact]
        public void J107_clearing_an_account_by_its_data_source_runs_the_clear_operators_for_a_signed_in_administrator()
        {
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('1','zhang','pw',0),('9','admin','pw',1)");
            SignIn("zhang");
            Assert.Equal("没有调用此接口的权限！", Assert.Throws<Exception>(() => new Ufida.T.SM.UIP.Tool.AccountClearControler().ExecClear("1", "演示账套", "/tmp", "acc001", false)).Message);
            SignIn("admin");
            Assert.Equal("True", new Ufida.T.SM.UIP.Tool.AccountClearControler().ExecClear("1", "演示账套", "/tmp", "acc001", false));
        }

        private static void SignIn(string user)
        {
            ServiceFactory.getService<ILogin>().UnRegister("s037", "browser");
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum(user, "pw", "1", "browser", "s037", new DateTime(2026, 12, 13));
        }

        [Fact]
        public void J110_on_premises_an_unbought_module_is_not_enabled()
        {
            Environment.SetEnvironmentVariable("TPLUS_DeploymentType", "OnPremises");
            try { Assert.Contains("\"IsSync\":false", Newtonsoft.Json.JsonConvert.SerializeObject(new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().CheckBuyModel("GL"))); }
            finally { Environment.SetEnvironmentVariable("TPLUS_DeploymentType", null); }
        }

        [Fact]
        public void J110_switching_a_module_off_on_the_function_enable_page_runs_its_validators()
        {
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_accInformation(name,value,OptionType) values('Promotion','1',1); insert into PR_SalesPromotion(id) values(1)");
            var ctx = new Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext();
            ctx.RequestData["DataList"] = "[\"false#Promotion#1\"]";
            Assert.Equal("Promotion: PRPRValidator", Assert.Throws<Exception>(() => new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().SaveAction(ctx)).Message);
            DBSessionFactory.getDBSession().executeNonQuery("delete from PR_SalesPromotion");
            new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().SaveAction(ctx);
            Assert.Equal("0", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='Promotion'"));
        }

        [Fact]
        public void J173_enabling_distribution_on_the_option_page_is_refused_while_store_sales_reports_exist()
        {
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_accInformation(name,value,OptionType) values('Distribution','0',1); insert into DI_StockSalesReport(id) values(1)");
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1/tplus/api/OptionSettingApi/SetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            var views = new System.Collections.Generic.List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "Distribution", Value = "1" } };
            Assert.Contains("\"State\":1,\"Message\":\"DI25", api.SetAccInfos(views).ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("0", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='Distribution'"));
        }

        [Fact]
        public void J111_account_options_are_saved_through_the_option_service()
        {
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1/tplus/api/OptionSettingApi/SetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            var views = new System.Collections.Generic.List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "IsMultiCurrency", Value = "1" } };
            Assert.Equal("{\"State\":0,\"Message\":\"\"}", api.SetAccInfos(views).ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("1", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='IsMultiCurrency'"));
        }

        [Fact]
        public void J112_a_posted_company_class_is_saved_through_the_multi_company_service()
        {
            Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassDTO saved = null;
            Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.SM.Interface.MultiCompany.IMultiCompanyClass), Ufida.T.Tests.UIP.Fake.Of<Ufida.T.SM.Interface.MultiCompany.IMultiCompanyClass>((m, a) => { saved = (Ufida.T.SM.DTO.MultiCompany.MultiCompanyClassDTO)((object[])a[0])[0]; return "7"; }));
            try
            {
                dynamic result = new Ufida.T.SM.UIP.MultiCompany.MultiCompanyClassController().Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "01", Name = "华东", ShowIndex = 1 });
                Assert.Equal("01", saved.Code);
                Assert.Contains("\"Data\":\"7\"", Newtonsoft.Json.JsonConvert.SerializeObject(result));
            }
            finally { Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.SM.Interface.MultiCompany.IMultiCompanyClass), null); }
        }

        [Fact]
        public void J109_the_periods_of_a_year_are_saved_and_the_page_told_so()
        {
            var ctx = new Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext();
            ctx.RequestData["PeriodList"] = "[\"1,2026-01-01,2026-01-31,true\",\"2,2026-02-01,2026-02-28,true\"]";
            ctx.RequestData["Year"] = "2026";
            // the period service of the platform (a stand-in: no test's fake calendar)
            Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.SM.PeriodSetting.Interface.IPeriodService), Ufida.T.Stubs.ServiceStandIn.Create(typeof(Ufida.T.SM.PeriodSetting.Interface.IPeriodService)));
            new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController().SaveAction(ctx);
            Assert.Equal(true, ctx.ResponseData.Infomation["IsSave"]);
            ctx.RequestData["StartPeriod"] = "3"; // a start after the account's enable period (1) is refused
            Assert.Contains("不小于1", Assert.ThrowsAny<Exception>(() => new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController().SaveAction(ctx)).Message);
            Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.SM.PeriodSetting.Interface.IPeriodService), null);
        }

        [Fact]
        public void J100_unbinding_buy_info_from_a_card_is_refused_without_a_purchase()
        {
            Environment.SetEnvironmentVariable("TPLUS_ProductLine", "Saas");
            try { Assert.Contains("not bought", Newtonsoft.Json.JsonConvert.SerializeObject(new CreateAccountController().UnBindBuyInfo("C001", "K001", "u1", "100", "pw"))); }
            finally { Environment.SetEnvironmentVariable("TPLUS_ProductLine", null); }
        }

        [Fact]
        public void J103_a_backup_plan_id_is_checked_through_the_backup_service()
        {
            Assert.False(new DataBackUpPlanListController().CheckExistID("plan-1"));
        }
    }
}
