/*
 * Runs the account jobs as the web app runs them. The creation wizard's controllers are called in
 * page order (base info, periods, enabled functions, options, manager), and CreateAccount then
 * works in the background while GetResult is polled. Each test gets its own temp data folder,
 * seeded with account 1 (data source acc001) and a signed-in administrator. Dispose clears the
 * ambient HttpContext and the site path variable. Some tests go through a started site with
 * AjaxPro and Web API calls, and some reach the restore controller by reflection. The RealProxy
 * classes wrap services registered in ServiceFactory, and each registration is undone in a
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.UIP;
using Ufida.T.SM.UIP.SetupAccount;
using Ufida.T.SM.UIP.SetupAccount.CreateAccount;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J098, J099, J102, J105, J108: 037's account jobs, called as the web app calls them.</summary>
    public class AccountJobsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets a new folder name and its
        /// database files start empty.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "smacc-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The data folder is set first because every session opened after it keeps its database
        /// files there. Account 1 with version '30' and GL switched off are the rows later tests
        /// read back. The signed-in user's UserID and CardNo are used by the card and token checks.
        /// </summary>
        public AccountJobsTests()
        {
            DBSessionFactory.UseDataFolder(folder);
            // Account number 1 being taken here is why the wizard's first screen proposes 000002,
            // and why a wizard run asking for number 1 answers 0.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,AccountID,cState,version,IDDBInstance) values(1,'演示账套','acc001','a1',0,'30',1)");
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into eap_accInformation(name,value,OptionType,Caption) values('GL','0',1,'总账')");
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0", CardNo = "C001" });
        }

        /// <summary>
        /// Clears the HttpContext and the site path variable that single tests set, so a later test
        /// in the same process starts without them.
        /// </summary>
        public void Dispose()
        {
            HttpContext.Current = null;
            Environment.SetEnvironmentVariable("TPLUS_SitePath", null);
        }

        /// <summary>
        /// Reads the first value of sql from dsName's database as a string. Convert.ToString turns
        /// a null into "", so a missing value compares equal to "".
        /// </summary>
        private static string Value(string dsName, string sql)
        {
            return Convert.ToString(DBSessionFactory.getDBSession(dsName).findValue(sql));
        }

        [Fact]
        public void J098_the_wizard_makes_the_account_its_data_source_and_its_administrator()
        {
            // NextStepMethod answers 0 for a number already in EAP_Account and 1 when it accepts
            // the number. The accepted struct also carries the company name, tax number, taxpayer
            // kind and tax rate checked further down.
            Assert.Equal(0, new BaseInfoController().NextStepMethod(new AccountStruct { AccountNum = 1, AccountName = "重复账套" }, "")); // the number is taken
            Assert.Equal(1, new BaseInfoController().NextStepMethod(new AccountStruct { AccountNum = 2, AccountName = "新账套", CompanyName = "八六商贸有限公司", TaxNum = "91110108MA0086", TaxCate = 2, TaxRate = "3" }, ""));
            var ctx = new AjaxActionContext();
            // EnablePeriod 2 picks the second of the two periods below as the first period in use,
            // which is why the check further down reads SM_Period's row for period 2.
            ctx.RequestData["Year"] = "2026"; ctx.RequestData["EnablePeriod"] = "2";
            // Each period is a JSON string holding number, begin date, end date and a boolean,
            // joined by commas.
            ctx.RequestData["PeriodList"] = "[\"1,2026-01-01,2026-01-31,true\",\"2,2026-02-01,2026-12-31,true\"]";
            new CreateAccountDurationEditController().NextStepAction(ctx);
            ctx = new AjaxActionContext();
            // Entries read flag#module#period: GL is enabled from period 2, and the account later
            // shows GL set to 1 with idEnablePeriod 2.
            ctx.RequestData["EnableList"] = "[\"true#GL#2\"]";
            new SetupAccountFunctionEnabledSetController().NextStepAction(ctx);
            // the accounting step: the industries to choose, the options the enabled functions bring (GL's, not SA's)
            DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("insert into Eap_IndustryType(Code,Name,StepLength,IndexOrder,Disabled) values('01','工业企业','4-2-2',1,0),('02','旧行业','4',2,1);" +
                "insert into SM_FunctionSetName values('GL','IsBookkeepOnlyWhenVoucherAudit'),('SA','DocType')");
            // The GetIndustryTypes entry of LoadData is cast to a list of IndustryTypeDTO; only
            // the enabled '01' may appear, with its step length.
            Assert.Equal("01 工业企业 4-2-2", string.Join(";", ((System.Collections.Generic.IList<Ufida.T.SM.IndustryType.DTO.IndustryTypeDTO>)new CreateFIOptionsController().LoadData()["GetIndustryTypes"]).Select(t => t.Code + " " + t.Name + " " + t.StepLength)));
            // Industry '01' is chosen here, and it shows up as the account's TradeKind option
            // under FI.
            new CreateFIOptionsController().NextStepMethod(true, false, false, "1", "4-2-2", "01");
            // The first three arguments are the base currency's code, name and symbol, which
            // GetNative returns once signed in to the new account.
            new CreateBizOptionsController().NextStepMethod("CNY", "人民币", "¥", false, false, false, false, "1", true, "", "", "", "", "", "", "2", "", "2", "", "", "2", "6", "", "", "", "2"); // the base currency
            var manager = new CreateManagerController();
            // A current request under /tplus/ exists before CreateAccount runs, as it would inside
            // the web app.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
            // CreateAccount returns a key at once and the work goes on in the background; result
            // starts as "" because the loop treats "" as not yet finished.
            string key = manager.CreateAccount("zhang", "张三", "pw3", "1", "", "", "", "", "", ""), result = "";
            // At most 200 polls, 100 ms apart, so about 20 seconds; if the run never finishes,
            // result stays "" and the next assert fails.
            for (int i = 0; i < 200 && result == ""; i++) { Thread.Sleep(100); result = manager.GetResult(key); }
            Assert.Contains("'state':'true'", result);
            string ds = Value("CALVERIXSystem", "select DsName from EAP_Account where cAcc_Num=2");
            // The data source name is 'uftdata', six digits, an underscore and the account number
            // padded to six: account 2 gives '_000002'.
            Assert.Matches("^uftdata\\d{6}_000002$", ds);
            // The new account's database is a file in the data folder named after its data source.
            Assert.True(File.Exists(Path.Combine(folder, ds + ".db")));
            // Four values joined by '|': the enable year, the enable period, the begin date of
            // period 2, and the period from which GL holds value 1, which is 2 as posted in
            // EnableList.
            Assert.Equal("2026|2|2026-02-01|2", Value(ds, "select (select value from eap_accInformation where name='EnableYear') || '|' || (select value from eap_accInformation where name='EnablePeriod') || '|' || date(begindate) || '|' || (select idEnablePeriod from eap_accInformation where name='GL' and value='1') from SM_Period where currentperiod=2"));
            // The administrator's row keeps the password as posted and isAdmin 1.
            Assert.Equal("pw3|1", Value("CALVERIXSystem", "select password || '|' || isAdmin from eap_user where name='zhang'"));
            // The account is mapped, through EAP_MultiCompanyClassMap, to the class whose code is
            // 999.
            Assert.Equal("999", Value("CALVERIXSystem", "select c.code from EAP_MultiCompanyClassMap m join EAP_MultiCompanyClass c on c.id=m.ClassId join EAP_Account a on a.AccountID=m.AccId where a.cAcc_Num=2"));
            // group_concat joins the matching options with ','. ifnull drops the space and SysID
            // when SysID is null, so mbmessagechannel shows only '=' and its empty value. DocType
            // is absent because SA was not enabled.
            Assert.Equal("IsBookkeepOnlyWhenVoucherAudit=1 FI,TradeKind=01 FI,mbmessagechannel=", Value(ds, "select group_concat(name || '=' || value || ifnull(' ' || SysID,''),',') from eap_accInformation where name in ('IsBookkeepOnlyWhenVoucherAudit','DocType','TradeKind','mbmessagechannel')"));
            // The plan's name is the account number followed by its name, and the plan holds
            // account 2.
            Assert.Equal("2新账套 2", Value("CALVERIXSystem", "select p.plan_Name || ' ' || a.cAcc_Num from EAP_BackupPlan p join EAP_BackupPlanAccount a on a.plan_ID=p.plan_ID")); // its backup plan
            // J098: the company's tax number and taxpayer kind are kept, its tax rate is the default of the account's rates
            Assert.Equal("八六商贸有限公司 91110108MA0086 2", Value("CALVERIXSystem", "select CompanyName || ' ' || CompanyTax || ' ' || CompanyTaxCatelog from EAP_Account where cAcc_Num=2"));
            // The tax rate 3 from the base info becomes the TaxRate enum's code, marked as the
            // default with DefaultValue 1.
            Assert.Equal("3 1", Value(ds, "select group_concat(code || ' ' || DefaultValue) from eap_enum where enumType='TaxRate'"));
            Assert.EndsWith("\\SM\\SetupAccount\\images\\index.jpg", Value("CALVERIXSystem", "select ImagePath from EAP_Account where cAcc_Num=2")); // the wizard's logo
            // A lock row for account 2 is written straight into eap_mutex, with the version string
            // the account list filters on.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_mutex(UseLogID,UserName,Acaa_Num,Version) values('u1','zhang',2,'UFIDA_T_PLUS')"); // J122: a task in it, listed in the task page's account box (accounts of the edition)
            // GetAccountAllCategory(true) returns a table; the rows are joined as number and name,
            // and only account 2 is expected.
            Assert.Equal("2 新账套", string.Join(";", Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>().GetAccountAllCategory(true).DataTable.Rows.Cast<System.Data.DataRow>().Select(r => r["acaa_Num"] + " " + r["cAcc_Name"])));
            // signed in to the new account, its administrator is one (a function right passes) and its user list shows him, under the id he signed in with
            Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.Login.Interface.ILogin>().SimulationLoginByAccNum("zhang", "pw3", "2", "browser", "s098", DateTime.Today);
            // GL0101 Read passes for the account's administrator.
            Assert.True(Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService>().IsHasAuth("", "GL0101", "Read"));
            var native = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.AA.Interface.ICurrencyService>().GetNative(); // its base currency
            Assert.Equal("1 CNY 人民币", native.ID + " " + native.Code + " " + native.Name);
            var list = new AjaxActionContext { RequestData = { { "PageIndex", 0 }, { "PageSize", 20 } } };
            // UserList's LoadDataAction asks for page 0 of 20 rows. The only row expected is the
            // signed-in user's id with the name given to CreateAccount.
            Assert.Equal(TPContext.Current.User.UserID + " zhang", string.Join(";", ((Ufida.T.EAP.Data.UFTable)new Ufida.T.SM.UIP.Privilege.UserList().RunAjaxAction("LoadDataAction", list).ResponseData.Data).DataTable.Rows.Cast<System.Data.DataRow>().Select(r => r["id"] + " " + r["name"])));
        }

        [Fact] // J098, J004, J160: the modules offered and left unticked are off in the new account, also in the second one made in the session;
        // J122, J110: the lock time the task page saved to account 1 is an option there, no module: a new account has the default
        public void J098_a_module_offered_and_left_unticked_is_off_in_each_new_account()
        {
            // Account 1 has StdAccount and Stock switched on. Each new account must still hold
            // those options with value 0, so no value is copied from account 1.
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into eap_accInformation(name,value,OptionType,SysID) values('StdAccount','1',1,'GL'),('Stock','1',1,'SM')");
            // Account 1's row gets the version string the task page lists accounts by, plus a lock
            // row for user 1, before the page saves a timeout.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("update EAP_Account set version='UFIDA_T_PLUS';insert into eap_mutex(UseLogID,UserID,State,Acaa_Num,Version) values('u1','1',0,1,'UFIDA_T_PLUS')");
            var task = new Ufida.T.SM.UIP.TaskManage.TaskManageController();
            // A timeout of 45 is saved for 'All', while account 1 is the only account, so the
            // accounts made afterwards read the default 30.
            task.RunAjaxAction("SaveAction", new AjaxActionContext { RequestData = { { "TimeoutValue", "45" }, { "account", "All" } } });
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
            // Accounts 2 and 3 are made one after the other in one process, so anything the first
            // run leaves behind would show in the second.
            foreach (int num in new[] { 2, 3 })
            {
                new BaseInfoController().NextStepMethod(new AccountStruct { AccountNum = num, AccountName = "账套" + num }, "");
                var ctx = new AjaxActionContext();
                // One period covering the year, which is period 1; GL is enabled from period 1
                // below.
                ctx.RequestData["Year"] = "2026"; ctx.RequestData["EnablePeriod"] = "1"; ctx.RequestData["PeriodList"] = "[\"1,2026-01-01,2026-12-31,true\"]";
                new CreateAccountDurationEditController().NextStepAction(ctx);
                ctx = new AjaxActionContext();
                ctx.RequestData["EnableList"] = "[\"true#GL#1\"]";
                new SetupAccountFunctionEnabledSetController().NextStepAction(ctx);
                var manager = new CreateManagerController();
                string key = manager.CreateAccount("u" + num, "管理员", "pw", "1", "", "", "", "", "", ""), result = "";
                for (int i = 0; i < 200 && result == ""; i++) { Thread.Sleep(100); result = manager.GetResult(key); }
                string ds = Value("CALVERIXSystem", "select DsName from EAP_Account where cAcc_Num=" + num);
                // GetTimeOut answers 45 for account 1 as saved and 30 for the new account.
                Assert.Equal("45 30", task.GetTimeOut("1") + " " + task.GetTimeOut(num.ToString()));
                // A count of 1 shows the wizard wrote its value into the preset row and did not
                // add a second Stock row.
                Assert.Equal("1", Value(ds, "select count(*) from eap_accInformation where name='Stock'")); // one row: the preset one with the wizard's value
                // Rows with OptionType 1 are ordered by name and joined. GL is 1 with a null SysID
                // shown as '-' and period 1, while StdAccount and Stock are 0 with their SysID and
                // no period.
                Assert.Equal("GL=1 - 1,StdAccount=0 GL ,Stock=0 SM ", Value(ds, "select group_concat(name || '=' || value || ' ' || ifnull(SysID,'-') || ' ' || ifnull(idEnablePeriod,''),',') from (select * from eap_accInformation where OptionType=1 order by name)"));
                // GetAccValue returns an object, which is cast to bool here.
                Assert.False((bool)Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccValue(ds, "StdAccount")); // as 046's templates read it
            }
        }

        [Fact]
        public void J098_the_first_screen_proposes_the_next_number_and_the_base_currency_needs_a_code()
        {
            // LoadBaseInfoData(false) returns its values keyed by the name of the call that
            // produced each one.
            var first = new BaseInfoController().LoadBaseInfoData(false);
            // Expected values in order: the highest allowed number, the proposed next number
            // 000002, the first existing account shown as its number in brackets and its name, and
            // the data folder with a trailing '/'.
            Assert.Equal("999999 000002 [000001] 演示账套 " + folder + "/", string.Join(" ", first["GetAccountMaxNum"], first["GetCurrentAccountNum"], ((System.Collections.Generic.List<Ufida.T.EAP.Domains.EnumItem>)first["GetExistAccounts"])[0].Name, first["GetDataBasePath"]));
            // CheckCurrency returns null when the currency is accepted.
            Assert.Null(new CreateBizOptionsController().CheckCurrency("RMB", "人民币", "￥"));
            // A code made only of blanks counts as missing and is answered with the
            // CurrencyCodeIsNull key.
            Assert.Equal("CurrencyCodeIsNull", new CreateBizOptionsController().CheckCurrency(" ", "人民币", "￥"));
        }

        [Fact]
        public void J098_J111_the_accounts_base_info_and_tax_rate_are_kept_and_the_page_loads_them()
        {
            // An administrator in the system database, so the site below can be signed in to.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1)");
            var site = Ufida.T.Tests.Platform.WebSessionTests.Site.Start(Path.Combine(folder, "site"), folder); // the page's AjaxPro call on the web app (its logo path is the site's)
            // The sign-in sets up the site session that the following AjaxPro calls run in.
            site.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=1&date=2026-12-13");
            Directory.CreateDirectory(Path.Combine(folder, "site", "SM", "SetupAccount", "images"));
            // The logo that the save names as '../images/logo1.png' exists under the site's
            // SetupAccount images folder.
            File.WriteAllText(Path.Combine(folder, "site", "SM", "SetupAccount", "images", "logo1.png"), "png");
            // The AjaxPro body maps its keys to Save's parameters accInfo and logo; ajaxMethod
            // names the method.
            site.Send("ajaxpro/Ufida.T.SM.UIP.SetupAccount.BaseInfoController,Ufida.T.SM.UIP.ashx", "{\"accInfo\":{\"AccountNum\":1,\"AccountName\":\"新名\",\"CompanyName\":\"演示公司\",\"TaxNum\":\"91110000X\",\"TaxCate\":1,\"TaxRate\":3,\"DsName\":\"acc001\"},\"logo\":\"../images/logo1.png\"}", ajaxMethod: "Save");
            // EAP_Account holds only account 1 here, so the query needs no where clause.
            Assert.Equal("新名 演示公司 91110000X 1", Value("CALVERIXSystem", "select cAcc_Name || ' ' || CompanyName || ' ' || CompanyTax || ' ' || CompanyTaxCatelog from EAP_Account"));
            Assert.Equal("3 1", Value("acc001", "select code || ' ' || DefaultValue from eap_enum where enumType='TaxRate'"));
            Assert.False(File.Exists(Path.Combine(folder, "logs", "CreateAccount.log"))); // the save logged no error
            // The load is asked with isFromPortal true, the case in which it must answer the kept
            // values.
            var load = JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JObject>(site.Send("ajaxpro/Ufida.T.SM.UIP.SetupAccount.BaseInfoController,Ufida.T.SM.UIP.ashx", "{\"isFromPortal\":true}", ajaxMethod: "LoadBaseInfoData"));
            var info = load["GetAccountInfo"];
            Assert.Equal("演示公司 91110000X 1", info["CompanyName"] + " " + info["TaxNum"] + " " + info["TaxCate"]); // J111: the page's load from the portal answers what it kept
            Assert.Equal("/tplus/SM/SetupAccount/images/logo1.png", (string)load["GetImageUrl"]); // and the logo the save named
        }

        // J111: a save that fails (here: posted without a logo) answers the failure, which AjaxPro hands the page as its error
        [Fact]
        public void J111_a_base_info_save_that_fails_answers_the_failure()
        {
            // Save with a null logo throws, and the account row is left unchanged.
            Assert.ThrowsAny<Exception>(() => new BaseInfoController().Save(new AccountStruct { AccountNum = 1, AccountName = "新名", DsName = "acc001" }, null));
            Assert.Equal("演示账套", Value("CALVERIXSystem", "select cAcc_Name from EAP_Account")); // nothing was saved
        }

        [Fact]
        public void J098_an_unbought_module_is_refused()
        {
            // The code 'GL@' is checked, and the serialized answer carries isBuy false.
            Assert.Contains("\"isBuy\":false", JsonConvert.SerializeObject(new SetupAccountFunctionEnabledSetController().IsBuyModel("GL@")));
        }

        [Fact]
        public void J099_a_card_without_a_purchase_is_refused()
        {
            // A current request exists before ValidateSelectCard, as it would inside the web app.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/", ""), new System.Web.HttpResponse(TextWriter.Null));
            // With no purchase registered for card C001, the serialized answer carries the
            // no-purchase message.
            Assert.Contains("没有购买信息", JsonConvert.SerializeObject(new CreateAccountController().ValidateSelectCard("C001", "K001")));
            // the cloud line's account from a card: its version asked, then its organisation, which no purchase gives
            Environment.SetEnvironmentVariable("TPLUS_ProductLine", "Cloud");
            try { Assert.Contains("没有购买信息", Assert.Throws<Exception>(() => new CreateAccountController().SimulationAdmin(new Ufida.T.SM.DTO.BusinessInfo { CardNo = "C001", CDKey = "K001", UserName = "u1" }, "0", "a1")).Message); }
            finally { Environment.SetEnvironmentVariable("TPLUS_ProductLine", null); }
        }

        [Fact]
        public void J102_a_backup_zips_the_data_source_on_the_configured_server_and_none_is_made_without_a_configuration()
        {
            // With no database configuration and no site path yet, BackAccount returns false and
            // no zip is made.
            Assert.False(new OrgMaintenanceAccountController().BackAccount("1", "演示账套", "2026", folder + "/bak/"));
            Directory.CreateDirectory(Path.Combine(folder, "config"));
            Directory.CreateDirectory(Path.Combine(folder, "bak"));
            // The configuration names a server for the system data source; this test expects it
            // under the site path's config folder.
            File.WriteAllText(Path.Combine(folder, "config", "DataBaseConfig.xml"), "<config><db dsname='CALVERIXSystem'><server>127.0.0.1</server></db></config>");
            // The site path points at the test folder, whose config subfolder now holds the file;
            // Dispose clears it.
            Environment.SetEnvironmentVariable("TPLUS_SitePath", folder);
            Assert.True(new OrgMaintenanceAccountController().BackAccount("1", "演示账套", "2026", folder + "/bak/"));
            // The zip's name starts with the account number and name, and Single also asserts
            // exactly one such zip.
            string zip = Directory.GetFiles(Path.Combine(folder, "bak"), "1演示账套*.zip").Single();
            // The archive holds only the account's database file, named after its data source.
            Assert.Equal(new[] { "acc001.db" }, new ICSharpCode.SharpZipLib.Zip.ZipFile(zip).Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name));
            // An empty target folder sends the zip to the data folder.
            Assert.True(new OrgMaintenanceAccountController().BackAccount("1", "演示账套", "2026", "")); // no folder given: the data folder
            // Both backups are recorded in EAP_BackupHistory; their paths are joined with ';' in
            // insert order, the given folder first.
            Assert.Equal(folder + "/bak/;" + folder + "/", Value("CALVERIXSystem", "select group_concat(BackupPath,';') from EAP_BackupHistory where DsName='acc001'")); // both kept in the history
            // Exactly one zip lands in the data folder, so the first backup did not also write
            // there.
            Assert.Single(Directory.GetFiles(folder, "1演示账套*.zip"));
        }

        // J102: the account list's backup is the administrator's: a plain user's call is refused
        [Fact]
        public void J102_a_plain_user_may_not_back_up_an_account()
        {
            // The page object is built while the current user is still an administrator.
            var page = new MaintenanceAccountController(); // the page as an administrator opened it
            // The flag is cleared after construction, so the refusal must come from a check at
            // call time.
            TPContext.Current.User.IsAdmin = false;
            Assert.Throws<Ufida.T.EAP.ErrorInfo.SessionException>(() => page.BackAccountForReal("1", "演示账套", "2026", folder + "/bak/"));
        }

        // J102: the account's additional XML (the file a backup carries, which the restore's UploadXml takes) is zipped where the page's answer
        // says, the site's DBServer\data beside its folder
        [Fact]
        public void J102_the_additional_xml_of_an_account_is_written_where_the_page_reads_it()
        {
            // An administrator in the system database, so the site below can be signed in to.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1)");
            var site = Ufida.T.Tests.Platform.WebSessionTests.Site.Start(Path.Combine(folder, "site"), folder);
            site.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=1&date=2026-12-13");
            // The answer is a two-item array: the folder and the zip's name without '.zip'.
            string[] answer = JsonConvert.DeserializeObject<string[]>(site.Send("ajaxpro/Ufida.T.SM.UIP.MaintenanceAccountController,Ufida.T.SM.UIP.ashx", "{\"dsName\":\"acc001\",\"accNum\":\"1\",\"accName\":\"演示账套\"}", ajaxMethod: "BackupAdditionalXml"));
            // The folder is DBServer\data under the test folder, given with backslashes.
            Assert.Equal((folder + "/DBServer/data/").Replace('/', '\\'), answer[0]);
            // The path is joined from both parts and turned back to '/' before the zip is opened.
            var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile((answer[0] + answer[1] + ".zip").Replace('\\', '/'));
            Assert.Equal(new[] { "AdditionalXml.xml" }, zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name));
            var xml = new System.Xml.XmlDocument();
            // The first entry is the XML; its root's AccountNum, AccountName and DsName children
            // must match account 1.
            xml.Load(zip.GetInputStream(0));
            Assert.Equal("1|演示账套|acc001", xml.DocumentElement["AccountNum"].InnerText + "|" + xml.DocumentElement["AccountName"].InnerText + "|" + xml.DocumentElement["DsName"].InnerText);
            // Only 'data' is left under DBServer, so the folder the XML was written in has been
            // removed.
            Assert.Equal(new[] { "data" }, Directory.GetFileSystemEntries(Path.Combine(folder, "DBServer")).Select(Path.GetFileName)); // the XML's folder is gone
        }

        [Fact]
        public void J105_a_point_in_time_copy_is_asked_of_the_cloud_tool_at_its_setting()
        {
            // Binding to port 0 lets the system pick a free port, which is read and released so
            // the cloud tool object can listen on it.
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            using (var tool = new Ufida.T.Stubs.CloudToolStandIn(port, null).Start())
            {
                // The eap_SystemOption row 'tctool' holds the URL the controller sends its cloud
                // calls to.
                DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_SystemOption(cName,cValue) values('tctool','" + tool.Url + "')");
                // The controller is reached by name from CreateAccountController's assembly; the
                // true argument lets Activator use a non-public constructor.
                Type t = typeof(CreateAccountController).Assembly.GetType("Ufida.T.SM.UIP.WebApi.RestoreAccountController");
                // DownloadHistoryAccount's answer is serialized and must carry type 1.
                Assert.Contains("\"type\":1", JsonConvert.SerializeObject(t.GetMethod("DownloadHistoryAccount").Invoke(Activator.CreateInstance(t, true), new object[] { "acc001", "2026-12-01" })));
                // Waits up to about 10 seconds for two requests, since the status request may
                // arrive after the call returns.
                for (int i = 0; i < 100 && tool.Requests.Count < 2; i++) Thread.Sleep(100);
                // First the download is asked for the data source and time, then its task status
                // under the id 'downloaddb-', data source and time. The token is the user name, a
                // ';' and the password, which is empty here.
                Assert.Equal(new[] { "GET /cloudapp/downloadDb?dsName=acc001&downloadTime=2026-12-01 token=demo;", "GET /cloudapp/describeTaskStatus?id=downloaddb-acc001-2026-12-01&taskName=downloaddb token=demo;" }, tool.Requests.Take(2));
            }
        }

        // J105: the download copy's additional info is the account's XML (its EAP_Account row) zipped as <name>_附加信息.zip
        [Fact]
        public void J105_the_additional_info_of_a_download_copy_is_the_accounts_xml_zipped()
        {
            Type t = typeof(CreateAccountController).Assembly.GetType("Ufida.T.SM.UIP.WebApi.RestoreAccountController");
            // The third argument is the backup's URL. The zip's file name is the last segment of
            // that URL without '.bak', followed by the suffix.
            var answer = (System.Net.Http.HttpResponseMessage)t.GetMethod("GetDownloadXmlUrl").Invoke(Activator.CreateInstance(t, true), new object[] { "acc001", "2026-12-01", "http://oss.example/b/hins1_20261201.bak" });
            Assert.Equal("hins1_20261201_附加信息.zip", answer.Content.Headers.ContentDisposition.FileName);
            // The response content is read synchronously through .Result and opened as a zip.
            using (var zip = new ICSharpCode.SharpZipLib.Zip.ZipFile(answer.Content.ReadAsStreamAsync().Result))
            {
                Assert.Equal(new[] { "acc001.xml" }, zip.Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name));
                var xml = new System.Xml.XmlDocument();
                xml.Load(zip.GetInputStream(0));
                // The XML's AccountNum, AccountName, DsName and Version children must match
                // account 1's row, including version '30'.
                Assert.Equal("1|演示账套|acc001|30", string.Join("|", new[] { "AccountNum", "AccountName", "DsName", "Version" }.Select(n => xml.DocumentElement[n].InnerText)));
            }
            // GetDownloadXmlUrl leaves a Templates folder under the base directory, which is
            // deleted here.
            Directory.Delete(AppDomain.CurrentDomain.BaseDirectory + "Templates", true); // the action's Templates folder
        }

        // J105: activating an account by id when the session no longer holds the card step's business info (e.g. it expired): refused, the account not deleted
        [Fact]
        public void J105_a_restore_by_id_without_the_card_steps_info_is_refused_and_deletes_nothing()
        {
            // The proxy is built before it is registered, so its field holds the service that was
            // in place before.
            var deletes = new Deletes();
            // From now on, every IAccountService lookup returns the counting proxy.
            Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.SM.Interface.IAccountService), deletes.GetTransparentProxy());
            try
            {
                // The session id is changed to one for which no card step has run.
                TPContext.Current.User.SessionID = "s-expired"; // no business info kept for this session
                Assert.Contains("\"msg\":\"账套恢复错误：会话超时，请重新登录\"", JsonConvert.SerializeObject(new CreateAccountController().RestoreAccountById("a1")));
                // No call to DeleteRestoreErrorAccount was made.
                Assert.Equal(0, deletes.Count);
            }
            finally { Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.SM.Interface.IAccountService), null); }
        }

        /// <summary>The platform's account service, its DeleteRestoreErrorAccount calls counted (a test's own).</summary>
        private class Deletes : System.Runtime.Remoting.Proxies.RealProxy
        {
            /// <summary>
            /// Captured when the proxy is constructed, before the registration, so calls go to the
            /// earlier service and not back into this proxy.
            /// </summary>
            private readonly object real = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.Interface.IAccountService));
            public int Count;

            public Deletes() : base(typeof(Ufida.T.SM.Interface.IAccountService)) { }

            /// <summary>
            /// Every call is forwarded by reflection to the captured service with the same
            /// arguments and returned as a ReturnMessage with no out arguments; only
            /// DeleteRestoreErrorAccount calls raise Count.
            /// </summary>
            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
                if (call.MethodName == "DeleteRestoreErrorAccount") Count++;
                return new System.Runtime.Remoting.Messaging.ReturnMessage(((System.Reflection.MethodInfo)call.MethodBase).Invoke(real, call.Args), null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>The cloud's answer for card C001: its purchase of the product (app 30331), a test's own (the stand-in answers none); else as the stand-in.</summary>
        private class Bought : System.Runtime.Remoting.Proxies.RealProxy
        {
            /// <summary>
            /// The service registered before this proxy; every call that is not answered below goes
            /// to it.
            /// </summary>
            private readonly object standIn = Ufida.T.Stubs.ServiceStandIn.Create(typeof(Lanmeria.TP.EAP.Cloud.Interface.ICloudService));

            public Bought() : base(typeof(Lanmeria.TP.EAP.Cloud.Interface.ICloudService)) { }

            public override System.Runtime.Remoting.Messaging.IMessage Invoke(System.Runtime.Remoting.Messaging.IMessage msg)
            {
                var call = (System.Runtime.Remoting.Messaging.IMethodCallMessage)msg;
                // Only GetOrgSubscribesByCardNo for card C001 is answered here: org-1 with a
                // subscription to app 30331, licence 5 and an end date. Every other call,
                // including other cards, is forwarded.
                object ret = call.MethodName == "GetOrgSubscribesByCardNo" && (string)call.Args[0] == "C001"
                    ? new Lanmeria.TP.EAP.Cloud.DTO.OrgSubscribeInfo { orgId = "org-1", entSubApps = { new Lanmeria.TP.EAP.Cloud.DTO.EntSubApp { appId = "30331", license = "5", endDate = "2027-12-31" } } }
                    : ((System.Reflection.MethodInfo)call.MethodBase).Invoke(standIn, call.Args);
                return new System.Runtime.Remoting.Messaging.ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
            }
        }

        /// <summary>A request of the web app posting a file as the browser's form does (multipart/form-data, field "file").</summary>
        private class Upload : System.Web.Hosting.SimpleWorkerRequest
        {
            /// <summary>
            /// The whole multipart body, built once in the constructor and handed to ASP.NET as
            /// preloaded.
            /// </summary>
            private readonly byte[] body;

            /// <summary>
            /// The request targets api/RestoreAccount under the /tplus application, with the temp
            /// folder as physical path and output discarded.
            /// </summary>
            public Upload(string query, string xml) : base("/tplus", Path.GetTempPath(), "api/RestoreAccount", query, TextWriter.Null)
            {
                // One part, the form field 'file' named b.xml, carrying the XML; the boundary 'B'
                // must match the Content-Type header, and '--B--' closes the body.
                body = System.Text.Encoding.UTF8.GetBytes("--B\r\nContent-Disposition: form-data; name=\"file\"; filename=\"b.xml\"\r\nContent-Type: text/xml\r\n\r\n" + xml + "\r\n--B--\r\n");
            }

            /// <summary>
            /// POST with the whole body preloaded, so ASP.NET reads the posted file from these
            /// bytes and asks for no more.
            /// </summary>
            public override string GetHttpVerbName() { return "POST"; }
            public override byte[] GetPreloadedEntityBody() { return body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override string GetKnownRequestHeader(int index)
            {
                // The boundary named here is the 'B' used in the body.
                if (index == HeaderContentType) return "multipart/form-data; boundary=B";
                // The length is the UTF-8 byte count of the body, not its character count.
                if (index == HeaderContentLength) return body.Length.ToString();
                return base.GetKnownRequestHeader(index);
            }
        }

        [Fact]
        public void J105_an_uploaded_backup_is_checked_then_restored_by_the_cloud_tool_for_the_card_of_the_card_step()
        {
            var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            free.Start();
            int port = ((System.Net.IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            // The purchase proxy is registered before the card step, which reads the purchase
            // through ICloudService.
            Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Lanmeria.TP.EAP.Cloud.Interface.ICloudService), new Bought().GetTransparentProxy());
            try
            {
                using (var tool = new Ufida.T.Stubs.CloudToolStandIn(port, null).Start())
                {
                    DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_SystemOption(cName,cValue) values('tctool','" + tool.Url + "')");
                    // With a password set, the tool's token becomes 'demo;pw', as checked in the
                    // restore request below.
                    TPContext.Current.User.Password = "pw"; // as signed in: the tool's token is the user's name and password
                    HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
                    // The card step finds C001's purchase through the proxy and keeps the card in
                    // the session, where the restore reads it.
                    new CreateAccountController().ValidateSelectCard("C001", "K001");
                    Assert.Equal("C001", TPContext.Current.Session["cardno"]); // the card step keeps the card whose purchase it found
                    Type t = typeof(CreateAccountController).Assembly.GetType("Ufida.T.SM.UIP.WebApi.RestoreAccountController");
                    object restore = Activator.CreateInstance(t, true);
                    // Each UploadXml call reads the file from the current request, so a new
                    // HttpContext is set for every upload.
                    HttpContext.Current = new HttpContext(new Upload("targetVersion=13.0", "<backup><CCBackupId>cc1</CCBackupId><CCFunctions>GL,BCRetail</CCFunctions></backup>"));
                    string checkedXml = JsonConvert.SerializeObject(t.GetMethod("UploadXml").Invoke(restore, new object[] { "13.0" }));
                    Assert.Contains("\"type\":\"1\"", checkedXml); // the tool read the backup's XML
                    // The XML's CCBackupId and CCFunctions are answered under lower-case keys.
                    Assert.Contains("\"ccbackupid\":\"cc1\",\"ccfunctions\":\"GL,BCRetail\"", checkedXml);
                    HttpContext.Current = new HttpContext(new Upload("", "<backup><AccountNum>1</AccountNum></backup>"));
                    // A backup XML without those elements gives empty strings.
                    Assert.Contains("\"ccbackupid\":\"\",\"ccfunctions\":\"\"", JsonConvert.SerializeObject(t.GetMethod("UploadXml").Invoke(restore, new object[] { "13.0" })));
                    HttpContext.Current = new HttpContext(new Upload("", "<backup><CCBackupId>cc1</CCBackupId></backup>"));
                    // Restore's arguments are the account name r1, the backup URL, an id, the
                    // target version and one more id; the answer is type 2 with the message 'r1
                    // restoring'.
                    Assert.Contains("\"type\":2,\"message\":\"r1 restoring\"", JsonConvert.SerializeObject(t.GetMethod("Restore").Invoke(restore, new object[] { "r1", "http://127.0.0.1/oss/b.zip", "g1", "13.0", "c1" })));
                    // The tool request carries the name, the target version and the card kept by
                    // the card step; the token includes the password set above.
                    Assert.Contains("POST /CloudApp/Restore?cacc_name=r1&targetVersion=13.0&regionNo=aliyun4&cardNo=C001 token=demo;pw", tool.Requests);
                }
            }
            finally { Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Lanmeria.TP.EAP.Cloud.Interface.ICloudService), null); }
        }

        [Fact]
        public void J108_a_reserved_carry_forward_is_queued_listed_and_cancelled()
        {
            var api = new Ufida.T.SM.UIP.WebApi.CarryForwardController();
            // carryforwardtype 1 with a start and end time, so the run is reserved for later and
            // only queued.
            var reserved = new Lanmeria.TP.EAP.Cloud.DTO.CarryForwardDTO { accnum = 1, carryforwardtype = 1, newaccnum = "2", orderStartTime = new DateTime(2026, 12, 13, 21, 0, 0), orderEndTime = new DateTime(2026, 12, 14, 7, 0, 0) };
            Assert.Contains("保存成功", JsonConvert.SerializeObject(api.SaveCarryForward(reserved)));
            // A second save of the same account is refused while the first one is unfinished.
            Assert.Contains("已有未完成的期间结转", JsonConvert.SerializeObject(api.SaveCarryForward(reserved)));
            // The queued carry-forward is reported as status 2 with its waiting progress text.
            Assert.Contains("\"status\":2,\"progress\":\"等待结转\"", JsonConvert.SerializeObject(api.GetCurrentCarryForward()));
            Assert.Contains("取消完成", JsonConvert.SerializeObject(api.CancelCarryForward(1)));
            // After the cancel, row 1's status is 4; SQLite hands the integer back as a long.
            Assert.Equal(4L, DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select status from SM_CarryForward where id=1"));
        }

        // J108, J101: whether an account uses logistics is that account's own option LM
        [Fact]
        public void J108_an_account_using_logistics_is_told_from_one_that_does_not()
        {
            // The write opens the acc002 data source and sets its LM option to 1.
            DBSessionFactory.getDBSession("acc002").executeNonQuery("insert into eap_accInformation(name,value,OptionType) values('LM','1',1)");
            // IsLM answers "1" for acc002 and "0" for acc001, which has no LM row.
            Assert.Equal("1", new OrgMaintenanceAccountController().IsLM("acc002"));
            Assert.Equal("0", new OrgMaintenanceAccountController().IsLM("acc001"));
        }

        // J108, J101, J107: whether an account opened the BC retail is its own option OpenBCRetailStatus; the CC app, a purchase, is not opened, so the carry-forward is not refused
        [Fact]
        public void J108_an_account_without_the_cc_app_may_be_carried_forward_and_its_bc_retail_is_its_option()
        {
            // The OpenBCRetailStatus option of acc002 is set to 1.
            DBSessionFactory.getDBSession("acc002").executeNonQuery("update eap_accInformation set value='1' where name='OpenBCRetailStatus'");
            // An empty string means the carry-forward check raises nothing.
            Assert.Equal("", new MaintenanceAccountController().CheckCarryForward("acc001"));
            // The two answers are joined as strings: True for acc002, False for acc001.
            Assert.Equal("True False", new OrgMaintenanceAccountController().IsOpenBCRetail("acc002") + " " + new OrgMaintenanceAccountController().IsOpenBCRetail("acc001"));
            Assert.False(new Ufida.T.SM.UIP.Tool.AccountClearControler().GetisInitBCRetail("1"));
        }

        // J108, J169: the carry-forward page offers the account's closed periods, for the new account the period after the last of them, and the ledger's carry-forward with the ledger enabled
        [Fact]
        public void J108_the_carry_forward_page_offers_the_closed_periods_and_the_next_one()
        {
            // Periods 1 and 2 are closed on both sides and period 3 is open; StdAccount 1 is read
            // back as IsGL 1.
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState) values" +
                "(1,2026,1,'2026-01-01','2026-01-31',1,1),(2,2026,2,'2026-02-01','2026-02-28',1,1),(3,2026,3,'2026-03-01','2026-12-31',0,0); insert into eap_accInformation(name,value,OptionType) values('StdAccount','1',1)");
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('9','admin','pwA',1)");
            // the page's GET through the web app (its Web API as web/Global.asax sets it up), its JSON read as the page reads it
            var site = Ufida.T.Tests.Platform.WebSessionTests.Site.Start(Path.Combine(folder, "site"), folder);
            // Signs in to account 1 so the GET below runs in a site session.
            site.Send("SM/Login.ashx?userName=admin&password=pwA&accNum=1&date=2026-12-13");
            // The answer's Data object is read as the page reads it.
            var data = Newtonsoft.Json.Linq.JObject.Parse(site.Send("api/CarryForward/GetCarryForwardInfo?accNum=1"))["Data"];
            // Only the closed periods are listed, named as year dot two-digit period.
            Assert.Equal("2026.01,2026.02", string.Join(",", data["periodList"].Select(p => (string)p["Name"])));
            // The new account is offered period 3, the one after the last closed period.
            Assert.Equal("2026.03", (string)data["newAccountPeriod"]["Name"]);
            Assert.Equal(1, (int)data["IsGL"]);
        }

        // J169, J176, J181, J188: carried forward now, every module's carry-forward processor runs on the account (logistics empties its
        // deliver tool first); the copy of 047's member and store tables names SQL Server's system tables, which the SQL stand-in has not: the run fails there
        [Fact]
        public void J181_a_carry_forward_now_runs_the_modules_processors_and_a_failed_one_runs_again()
        {
            // Account 2, with data source acc002, is the target the carry-forward writes to.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,AccountID,IDDBInstance) values(2,'新年度','acc002','a2',1)");
            // A row in account 1's logistics deliver tool, which the run must empty before any
            // processor fails.
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into LM_DeliverTool(id) values (1)");
            TPContext.Current.User.CDKey = null; // as the web sign-in leaves it: the key is the subscription's
            var api = new Ufida.T.SM.UIP.WebApi.CarryForwardController();
            // carryforwardtype 0 with no reserved time runs at once inside SaveCarryForward.
            api.SaveCarryForward(new Lanmeria.TP.EAP.Cloud.DTO.CarryForwardDTO { accnum = 1, carryforwardtype = 0, newaccnum = "2" });
            // The deliver tool is already empty although the run fails later.
            Assert.Equal(0L, DBSessionFactory.getDBSession("acc001").findValue("select count(*) from LM_DeliverTool"));
            // The row reads status 1 with the failure progress text and the database error that
            // names syscolumns.
            Assert.Equal("1 结转失败 SQLite error\r\nno such table: syscolumns", DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select status || ' ' || progress || ' ' || message from SM_CarryForward"));
            // A new deliver tool row, so the second run's emptying can be seen.
            DBSessionFactory.getDBSession("acc001").executeNonQuery("insert into LM_DeliverTool(id) values (2)");
            // Recovering the failed account runs the carry-forward again, and it empties the
            // deliver tool again.
            api.RecoverFailedAccount(1);
            Assert.Equal(0L, DBSessionFactory.getDBSession("acc001").findValue("select count(*) from LM_DeliverTool"));
        }

        // J101, J098, J108: an account deleted on the account list takes its plan places (its own plan too), sub-company rows, class places, OSS time, waiting carry-forward,
        // locks, voucher-message subscriptions, e-invoice connection and portal logo with it; its data source is refused until one made again with its number is made, from an empty data source, and holds none of them
        [Fact]
        public void J101_a_deleted_account_leaves_no_places_carry_forward_or_locks_and_its_data_source_is_refused_until_made_again_empty()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/tplus/", ""), new HttpResponse(TextWriter.Null));
            // Runs the wizard for account 2 with one period and GL enabled, polls the result as
            // the first test does, and returns it so each run's state can be checked.
            Func<string> make = () =>
            {
                new BaseInfoController().NextStepMethod(new AccountStruct { AccountNum = 2, AccountName = "新账套" }, "");
                var ctx = new AjaxActionContext();
                ctx.RequestData["Year"] = "2026"; ctx.RequestData["EnablePeriod"] = "1"; ctx.RequestData["PeriodList"] = "[\"1,2026-01-01,2026-12-31,true\"]";
                new CreateAccountDurationEditController().NextStepAction(ctx);
                ctx = new AjaxActionContext();
                ctx.RequestData["EnableList"] = "[\"true#GL#1\"]";
                new SetupAccountFunctionEnabledSetController().NextStepAction(ctx);
                var manager = new CreateManagerController();
                string key = manager.CreateAccount("u2", "管理员", "pw", "1", "", "", "", "", "", ""), result = "";
                for (int i = 0; i < 200 && result == ""; i++) { Thread.Sleep(100); result = manager.GetResult(key); }
                return result;
            };
            // Ten values joined by '|': plan places as name or id and number, the plan count,
            // mapped class ids, sub-company rows, OSS timers, carry-forwards, locks of account 2,
            // voucher-message settings, e-invoice rows and portal logos.
            string places = "select (select group_concat(ifnull(p.plan_Name,p.plan_ID) || ':' || a.cAcc_Num) from EAP_BackupPlanAccount a join EAP_BackupPlan p on p.plan_ID=a.plan_ID) || '|' || "
                + "(select count(*) from EAP_BackupPlan) || '|' || (select ifnull(group_concat(ClassId),'') from EAP_MultiCompanyClassMap) || '|' || (select count(*) from EAP_MultiCompany) || '|' || (select count(*) from SM_Backup2OssAccSet) || '|' || "
                + "(select count(*) from SM_CarryForward) || '|' || (select count(*) from eap_mutex where Acaa_Num=2) || '|' || (select count(*) from SM_DevVoucherMessageSet) || '|' || "
                + "(select count(*) from EAP_AccountEInvoice) || '|' || (select count(*) from eap_CustomLogo)";
            var api = new Ufida.T.SM.UIP.WebApi.CarryForwardController();
            // Reserved from 21:00 tomorrow to 07:00 the day after, relative to today, so the
            // reservation stays in the future.
            var reserved = new Lanmeria.TP.EAP.Cloud.DTO.CarryForwardDTO { accnum = 2, carryforwardtype = 1, newaccnum = "3", orderStartTime = DateTime.Today.AddDays(1).AddHours(21), orderEndTime = DateTime.Today.AddDays(2).AddHours(7) };
            Assert.Contains("'state':'true'", make());
            string id = Value("CALVERIXSystem", "select AccountID from EAP_Account where cAcc_Num=2"), ds = Value("CALVERIXSystem", "select DsName from EAP_Account where cAcc_Num=2");
            // Plan p84 holds both accounts, so deleting account 2 must leave p84 with account 1
            // only.
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_BackupPlan(plan_ID,plan_Name) values('p84','p84'); insert into EAP_BackupPlanAccount(plan_ID,cAcc_Num) values('p84',1),('p84',2)");
            // Maps the new account into class 3.
            new Ufida.T.SM.UIP.MultiCompany.MultiCompanyClassMapController().Save(new Ufida.T.SM.UIP.MultiCompany.MultiCompanys { classId = 3, accids = new System.Collections.Generic.List<string> { id } });
            // Makes the new account a sub-company row of account 1's id 'a1'.
            new MultiCompanySettingController().Save("a1", id);
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into SM_Backup2OssAccSet(CAcc_DispName,DsName,Timer) values('[2]新账套','" + ds + "','06:16'); insert into eap_mutex(UseLogID,UserName,Acaa_Num,Version) values('u2','u2',2,'UFIDA_T_PLUS')");
            Assert.Contains("保存成功", JsonConvert.SerializeObject(api.SaveCarryForward(reserved)));
            new Ufida.T.SM.DTO.MessageCenter.DevVoucherMessageSet().Save(new Ufida.T.SM.DTO.MessageCenter.DevVoucherMessageSetVM { DsName = ds, MenuCode = "SA0101", SendAction = "Audit" });
            // The e-invoice call writes for the current data source, so it is switched to the new
            // account and back afterwards.
            TPContext.Current.User.DataSource = ds;
            new Ufida.T.EAP.CommonInterface.SystemManagement.AccountManage().UpdateEInvoiceInfo("app2", "pin2", "cert2");
            TPContext.Current.User.DataSource = "acc001";
            new Ufida.T.SM.Service.CustomLogoService().savePortalLogoList(new System.Collections.Generic.List<Ufida.T.SM.DTO.CustomLogo.CustomLogoDTO> { new Ufida.T.SM.DTO.CustomLogo.CustomLogoDTO { cAcc_Num = "2", browserTitle = "账套2" } });
            // DeleteAccount gets the account id, data source and number; the empty strings are the
            // other arguments.
            Assert.True(new MaintenanceAccountController().DeleteAccount(id, ds, "", "2", ""));
            // Worked through: p84 keeps account 1, one plan remains because the account's own plan
            // is gone, no class is mapped, and the seven other counts are 0.
            Assert.Equal("p84:1|1||0|0|0|0|0|0|0", Value("CALVERIXSystem", places));
            // The deleted data source can no longer be opened for writing.
            Assert.ThrowsAny<Exception>(() => DBSessionFactory.getDBSession(ds).executeNonQuery("insert into eap_accInformation(name,value) values('IsBookkeepOnlyWhenVoucherAudit','deleted')"));
            // Setting the data folder again starts fresh, as a new process would, and the write
            // below then creates the data source again.
            DBSessionFactory.UseDataFolder(folder); // a new process: the write makes the data source again
            // The row marked 'deleted' is in the data source before the account is made again.
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into eap_accInformation(name,value) values('IsBookkeepOnlyWhenVoucherAudit','deleted')");
            Assert.Contains("'state':'true'", make());
            // After the remake: p84 still holds account 1, the new plan holds account 2, there are
            // two plans, and class 1 is mapped; every other count is 0.
            Assert.Equal("p84:1,2新账套:2|2|1|0|0|0|0|0|0|0", Value("CALVERIXSystem", places)); // its own new plan and the default class only
            // The marked row is gone, so the new account was built from an empty data source.
            Assert.Equal("0", Value(ds, "select count(*) from eap_accInformation where value='deleted'"));
            // The carry-forward row was removed with the account, so a new reservation for number
            // 2 is accepted.
            Assert.Contains("保存成功", JsonConvert.SerializeObject(api.SaveCarryForward(reserved)));
        }
    }
}
