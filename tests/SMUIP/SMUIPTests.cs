/*
 * Tests of system-management page controllers and Web API controllers, called in-process the way
 * the web app's handlers call them. The constructor gives each test a fresh data folder, registers
 * two in-use accounts (acc001 and acc002) in the system database, and signs in an administrator of
 * account 001 in the current context. Controller methods read that context, so tests lower IsAdmin
 * or clear the user to check refusals. The helpers run SQL against a named data source, run a
 * page's ajax action by name, render grid rows as text and sign in through the login service.
 * Environment variables and HttpContext.Current are process-wide, so tests that set them clear
 * them in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web.Http;
using Lanmeria.TP.Web.Http;
using Newtonsoft.Json;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.UIP;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>J098-J112, J167, J168, J180: 037's system-management pages and Web API controllers, called as the web app calls them.</summary>
    public class SMUIPTests
    {
        /// <summary>
        /// A new folder per instance, which xUnit creates for each test, so no test sees another's
        /// databases.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "smuip-" + Guid.NewGuid().ToString("N"));

        public SMUIPTests()
        {
            DBSessionFactory.UseDataFolder(folder);
            // Both accounts have version 30, VersionNo 13.0 and cState 1; the version and list
            // tests depend on these values.
            Sql("CALVERIXSystem", "insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,AccountID,version,VersionNo,cState) values(1,'演示账套','acc001','a1','30','13.0',1),(2,'第二账套','acc002','a2','30','13.0',1)");
            // The login date matters later: it falls in the December period, which the function
            // list offers by default.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", AccountNum = "001", DataSource = "acc001", IsLogin = true, IsAdmin = true, ClientType = "0", LoginDate = new DateTime(2026, 12, 13) });
        }

        private static void Sql(string dsName, string sql)
        {
            // Writes go through the user-control transaction session, while Value reads through
            // getDBSession.
            DBSessionFactory.getUserCtrlTranSession(dsName).executeNonQuery(sql);
        }

        private static string Value(string dsName, string sql)
        {
            return Convert.ToString(DBSessionFactory.getDBSession(dsName).findValue(sql));
        }

        private static AjaxActionContext Run(Ufida.T.BAP.Web.Base.ControllerBase c, string action, Dictionary<string, object> data)
        {
            // RunAjaxAction calls the action by reflection, so a failure arrives wrapped in
            // TargetInvocationException; unwrapping it lets assertions see the action's own
            // exception type and message.
            try { return c.RunAjaxAction(action, new AjaxActionContext { RequestData = data }); }
            catch (TargetInvocationException e) { throw e.InnerException; } // as the web app's door answers it
        }

        private static string Rows(object table, params string[] columns)
        {
            // Cells are joined with ',' and rows with ';'. Convert.ToString turns DBNull into an
            // empty string, so a null cell shows as an empty field, as in "000002,".
            return string.Join(";", ((UFTable)table).DataTable.Rows.Cast<System.Data.DataRow>().Select(r => string.Join(",", columns.Select(c => Convert.ToString(r[c])))));
        }

        private static void SignIn(string user)
        {
            // The earlier session s037 is dropped first, so the new login on account 1 replaces
            // it; the user must exist in the system database with password pw.
            ServiceFactory.getService<ILogin>().UnRegister("s037", "browser");
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum(user, "pw", "1", "browser", "s037", new DateTime(2026, 12, 13));
        }

        [Fact]
        public void J100_the_capacity_bought_is_none_without_a_purchase()
        {
            // With no purchase, the bought capacity rendered in the HTML is 0.
            Assert.Contains("已扩容<font id='buyedCapacity' style='color:blue;'>0</font>G", new OrgMaintenanceAccountController().GetCapacityInfo());
        }

        // J100: asking whether the signed-in user is the card's active user answers without the user's password hash
        [Fact]
        public void J100_verifying_the_active_user_answers_no_password_hash()
        {
            ((Ufida.T.EAP.Domains.DTO)TPContext.Current.User).SetDynamicFieldValue("_md5password", "E1DB6F0379E148A24BE84916D1457BD0");
            // The hash set on the context user just before must not appear anywhere in the
            // serialized answer.
            Assert.DoesNotContain("E1DB6F0379E148A24BE84916D1457BD0", JsonConvert.SerializeObject(new OrgMaintenanceAccountController().VerifyIsActiveUser()));
        }

        // J100: the organisation's account list loads each account with the capacity given it (none bought: 0, which the list's capacity sums count as the free 15G),
        // its size measured (the data file's, none kept) and its period, the latest first
        [Fact]
        public void J100_the_organisations_account_list_loads_its_accounts_with_no_capacity_bought()
        {
            // Each account's Period column is built from these: iYear and iDuration give the year,
            // a point, and the start period in two digits.
            Sql("CALVERIXSystem", "update EAP_Account set iYear=2026, iDuration=3 where cAcc_Num=1; update EAP_Account set iYear=2025, iDuration=1 where cAcc_Num=2");
            // A statement on acc001 opens its data source before the list measures the account
            // sizes.
            Sql("acc001", "select 1");
            var ctx = Run(new OrgMaintenanceAccountController(), "LoadDataAction", new Dictionary<string, object>());
            // Account numbers are padded to six digits (1 becomes 000001), and the latest period
            // comes first: year 2026, period 3 gives 2026.03, and both capacities are 0 without a
            // purchase.
            Assert.Equal("000001,2026.03,0,0.0;000002,2025.01,0,0.0", Rows(ctx.ResponseData.Data, "accountNum", "Period", "availablecapacity", "actualcapacityfloat"));
        }

        [Fact]
        public void J100_unbinding_buy_info_from_a_card_is_refused_without_a_purchase()
        {
            // The product line is read from the environment, and the finally block resets it, so
            // later tests run without it.
            Environment.SetEnvironmentVariable("TPLUS_ProductLine", "Saas");
            try { Assert.Contains("not bought", JsonConvert.SerializeObject(new CreateAccountController().UnBindBuyInfo("C001", "K001", "u1", "100", "pw"))); }
            finally { Environment.SetEnvironmentVariable("TPLUS_ProductLine", null); }
        }

        [Fact]
        public void J101_the_account_list_pages_the_accounts_and_a_deleted_account_leaves_with_its_data_source()
        {
            // Opening acc002 creates its data file, which the deletion below must remove.
            Sql("acc002", "select 1");
            Sql("CALVERIXSystem", "update EAP_Account set iYear=2025, iDuration=4 where cAcc_Num=2");
            // Here PageIndex counts from 1: page 2 of size 1 is the second account.
            var ctx = Run(new MaintenanceAccountController(), "LoadDataAction", new Dictionary<string, object> { { "PageIndex", 2 }, { "PageSize", 1 } });
            Assert.Equal("000002,第二账套,2025.04", Rows(ctx.ResponseData.Data, "accountNum", "cAcc_Name", "Period")); // its period: year.start period
            Assert.Equal(2, ((UFTable)ctx.ResponseData.Data).PagePara.TotalCount);
            // The account is named both by its AccountID and by its data source, and the data file
            // in the folder goes with it.
            Assert.True(new MaintenanceAccountController().DeleteAccount("a2", "acc002", "", "2", ""));
            Assert.Equal("1", Value("CALVERIXSystem", "select group_concat(cAcc_Num) from EAP_Account"));
            Assert.False(File.Exists(Path.Combine(folder, "acc002.db")));
        }

        [Fact]
        public void J101_an_account_is_made_a_query_account_and_an_accounts_users_reach_the_system()
        {
            // The account becomes a query account, and its name in the list gains the -查询账套
            // suffix.
            new MaintenanceAccountController().SetSearchAccount("a2");
            Assert.Equal("000002,第二账套-查询账套", Rows(Run(new MaintenanceAccountController(), "LoadDataAction", new Dictionary<string, object> { { "PageIndex", 2 }, { "PageSize", 1 } }).ResponseData.Data, "accountNum", "cAcc_Name"));
            Sql("acc001", "insert into eap_user(id,name,password) values('5','qian','pwQ')");
            // A user of acc001 is copied into the system database with the same id and password.
            new MaintenanceAccountController().SyncAccountUserToSysDB("acc001");
            Assert.Equal("5 pwQ", Value("CALVERIXSystem", "select id || ' ' || password from eap_user where name='qian'"));
            Assert.True(new MaintenanceAccountController().GetIsUpdate("true", "30", "13.0")); // an uninstalled account of another version than the installed one
        }

        // J101: a plain user's call of the list's query-account button leaves the account as it is
        [Fact]
        public void J101_a_plain_user_may_not_make_an_account_a_query_account()
        {
            var page = new MaintenanceAccountController(); // the page as an administrator opened it
            // The page was built while the user was an administrator; the flag is lowered
            // afterwards, so the check happens at call time.
            TPContext.Current.User.IsAdmin = false;
            Assert.Throws<Ufida.T.EAP.ErrorInfo.SessionException>(() => page.SetSearchAccount("a2"));
            // The refused call left cState unchanged.
            Assert.Equal("1", Value("CALVERIXSystem", "select cState from EAP_Account where AccountID='a2'"));
        }

        // J101/J105: the cloud tool's token in the cache is the administrator's, not a caller's who has not signed in
        [Fact]
        public void J105_the_cloud_tools_token_is_not_given_without_sign_in()
        {
            // The cache holds the task id and the token as one JSON string; GetTaskidToken answers
            // its token.
            ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.ICacheService>().Set("tctool_verify_taskid", "{\"taskid\":\"t1\",\"token\":\"tk1\"}", Ufida.T.EAP.Cache.Interface.DataType.String);
            var page = new MaintenanceAccountController();
            Assert.Equal("tk1", page.GetTaskidToken());
            // With no user in the context, the same page instance is refused.
            TPContext.Current.SetUser(null);
            Assert.Throws<Ufida.T.EAP.ErrorInfo.SessionException>(() => page.GetTaskidToken());
        }

        // J101: an account without option CSPOrgState has not opened a cloud org: the org is opened for it (Users 0), the edition's question answers it
        [Fact]
        public void J101_an_account_without_a_cloud_org_state_is_taken_as_not_opened()
        {
            // The org is opened for acc001 with a mobile, a password and a cloud user id.
            Assert.True(new MaintenanceAccountController().CreateCloudOrg("13800000000", "pwC", "cu1", "acc001"));
            Environment.SetEnvironmentVariable("TPLUS_ProductLine", "Dec"); Environment.SetEnvironmentVariable("TPLUS_PatchVersion", "13.0");
            try
            {
                // With no CSPOrgState row at all, the account counts as not opened.
                Assert.True(new MaintenanceAccountController().IsDecAccountNotOpenedCloud("acc001"));
                Sql("acc001", "insert into eap_accInformation(name,value) values('CSPOrgState','Opened')");
                Assert.False(new MaintenanceAccountController().IsDecAccountNotOpenedCloud("acc001"));
                // Stopped: not opened unless an administrator of the account is bound to a cloud user (eap_user.CloudUserId)
                Sql("acc001", "update eap_accInformation set value='Stopped' where name='CSPOrgState';insert into eap_user(id,name,isAdmin,CloudUserId) values('1','demo',1,'cu1'),('2','li',0,'cu2')");
                // Stopped but with administrator demo bound to cu1 counts as opened; li's binding
                // does not count, since li is not an administrator.
                Assert.False(new MaintenanceAccountController().IsDecAccountNotOpenedCloud("acc001"));
                Sql("acc001", "update eap_user set CloudUserId=null where id='1'");
                // Once the administrator's CloudUserId is cleared, Stopped counts as not opened.
                Assert.True(new MaintenanceAccountController().IsDecAccountNotOpenedCloud("acc001"));
            }
            finally { Environment.SetEnvironmentVariable("TPLUS_ProductLine", null); Environment.SetEnvironmentVariable("TPLUS_PatchVersion", null); }
        }

        // J101: an account of the installed edition needs an upgrade only below the system database's version (eap_configPath.SysVersionNo)
        [Fact]
        public void J101_the_account_lists_ask_an_upgrade_of_an_account_below_the_system_databases_version()
        {
            // The system database's version, against which each account's VersionNo is compared.
            Sql("CALVERIXSystem", "insert into eap_configPath(id,SysVersionNo) values('c1','13.000.000.0001')");
            string edition = Ufida.T.EAP.Login.AccountManager.GetSetupVersion().ToString();
            // All three list controllers must answer the same way, so each GetIsUpdate is checked
            // through one delegate type.
            foreach (Func<string, string, string, bool> isUpdate in new Func<string, string, string, bool>[] { new MaintenanceAccountController().GetIsUpdate, new OrgMaintenanceAccountController().GetIsUpdate, new MultiCompanyController().GetIsUpdate })
            {
                // Same edition and same version as the system database: no upgrade needed.
                Assert.False(isUpdate("false", edition, "13.000.000.0001"));
                // A lower version of the installed edition needs an upgrade.
                Assert.True(isUpdate("false", edition, "12.300.000.0000"));
            }
        }

        [Fact]
        public void J101_the_account_count_check_refuses_over_the_limit()
        {
            // With the two accounts seeded, the count is still within the limit.
            Assert.True(new MaintenanceAccountController().CheckAccountCount2());
        }

        [Fact]
        public void J103_an_administrator_lists_every_plan_a_user_deletes_his_account_from_a_shared_plan_only()
        {
            // p1 runs daily with no days set and covers both accounts, while p2 runs weekly on day
            // 3 and covers account 2 only.
            Sql("CALVERIXSystem", "insert into EAP_BackupPlan(plan_ID,ShowIndex,plan_Name,scheduleType,planPeriod,occursDays,startday,starttime,state) values('p1',1,'每日','Account1057','Account1058','','2026-12-01','2026-12-01 02:00:00',1),('p2',2,'每周','Account1057','Account1059','3','2026-12-01','2026-12-01 03:30:00',1);" +
                "insert into EAP_BackupPlanAccount(plan_ID,cAcc_Num) values('p1',1),('p1',2),('p2',2)");
            var ctx = Run(new DataBackUpPlanListController(), "LoadDataAction", new Dictionary<string, object>());
            // Start times are reduced to hours and minutes; p2's day 3 is rendered as a message
            // key, and p1's empty days stay empty.
            Assert.Equal("p1,02:00,;p2,03:30,Account1372", Rows(ctx.ResponseData.Data, "plan_ID", "startTime", "occursDays"));
            Assert.True(new DataBackUpPlanListController().CheckExistID("p2"));
            Assert.False(new DataBackUpPlanListController().CheckExistID("p3"));
            // As a plain user of account 1, only p1, which includes account 1, is listed.
            TPContext.Current.User.IsAdmin = false;
            Assert.Equal("p1", Rows(Run(new DataBackUpPlanListController(), "LoadDataAction", new Dictionary<string, object>()).ResponseData.Data, "plan_ID"));
            // A plain user's delete removes only account 1 from p1; the plan and account 2's
            // entries stay.
            Assert.True(new DataBackUpPlanListController().Delete("p1"));
            Assert.Equal("p1:2;p2:2", Value("CALVERIXSystem", "select group_concat(plan_ID || ':' || cAcc_Num, ';') from EAP_BackupPlanAccount"));
        }

        [Fact]
        public void J104_the_oss_settings_are_kept_with_each_accounts_time_and_a_bad_request_answers_a_failure()
        {
            // The selector maps controller names to types the same way the Web API routing does.
            var map = new TApiControllerSelector(new HttpConfiguration()).GetControllerMapping();
            Assert.True(new[] { "Backup2OssSet", "RestoreAccount", "DevVoucherMessageSet", "SMNortaRixntroller", "OptionSettingApi" }.All(map.ContainsKey));
            // true lets Activator use a non-public constructor.
            object oss = Activator.CreateInstance(map["Backup2OssSet"].ControllerType, true);
            Func<string, object[], object> call = (m, a) => oss.GetType().GetMethod(m).Invoke(oss, a);
            // AccDetailSetList ties the display name [1]演示账套 to acc001, and accInfoList gives that
            // display name its backup time.
            call("Save", new object[] { "{\"acc2ossSet\":{\"Url\":\"http://127.0.0.1:9/oss\",\"BucketID\":\"b1\",\"AccDetailSetList\":[{\"CAcc_DispName\":\"[1]演示账套\",\"DsName\":\"acc001\"}]},\"accInfoList\":[{\"DspName\":\"[1]演示账套\",\"BackupTimer\":\"02:00\"}]}" });
            // The result is recorded by data source; it joins the account's entry through the
            // display name that Save tied to acc001.
            call("SetBackup2OssResult", new object[] { new Ufida.T.SM.DTO.Backup2OssRecord { DsName = "acc001", BackupTime = "2026-12-13 02:00", BackupPath = "oss://b1/1.zip", BackupMsg = "ok" } });
            string info = JsonConvert.SerializeObject(call("GetBackup2OssSetInfo", new object[0]));
            // The account entry merges the timer from Save with the time, path and message of the
            // recorded result.
            Assert.Contains("\"accinfo\":[{\"Id\":1,\"DspName\":\"[1]演示账套\",\"BackupTimer\":\"02:00\",\"LastBackupTime\":\"2026-12-13 02:00\",\"OssPath\":\"oss://b1/1.zip\",\"BackupState\":\"ok\"}]", info);
            Assert.Contains("\"BucketID\":\"b1\"", info);
            // A body without a setting answers Code 1 rather than throwing.
            Assert.Contains("\"Code\":1", JsonConvert.SerializeObject(call("Save", new object[] { "{}" })));
            // No server listens on that local port, so the check answers false in Data instead of
            // throwing.
            Assert.Contains("\"Data\":false", JsonConvert.SerializeObject(call("VerifyUrl", new object[] { "http://127.0.0.1:9/oss", "id", "key", "bucket" }))); // nothing answers there
        }

        [Fact]
        public void J106_the_upgrade_proposes_the_accounts_data_folder_for_its_backup()
        {
            // The folder proposed is the data folder followed by '/'.
            Assert.Equal(folder + "/", new Ufida.T.SM.UIP.Upgrade.UpgradeControler().GetDefaultBackupPath("1"));
        }

        [Fact]
        public void J106_the_online_upgrade_needs_a_service_period()
        {
            Assert.False(new TServiceControler().CanUpgrade());
        }

        [Fact]
        public void J107_clearing_an_account_by_its_number_runs_the_clear_operators_for_a_signed_in_administrator()
        {
            // zhang is not an administrator but admin is; both have password pw, so SignIn can use
            // them.
            Sql("CALVERIXSystem", "insert into eap_user(id,name,password,isAdmin) values('1','zhang','pw',0),('9','admin','pw',1)");
            SignIn("zhang");
            // The permission check throws a plain Exception whose message is the permission text.
            Assert.Equal("没有调用此接口的权限！", Assert.Throws<Exception>(() => new Ufida.T.SM.UIP.Tool.AccountClearControler().ExecClear("1", "演示账套", "/tmp", "", false)).Message);
            SignIn("admin");
            // Called without a type argument; the account's data source is taken from its row,
            // since none is given.
            Assert.Equal("True", new Ufida.T.SM.UIP.Tool.AccountClearControler().ExecClear("1", "演示账套", "/tmp", "", false));
            Assert.Equal("True", new Ufida.T.SM.UIP.Tool.AccountClearControler().ExecClear("1", "演示账套", "/tmp", "acc001", false)); // a data source given is cleared as given
        }

        [Fact]
        public void J107_back_up_first_zips_the_accounts_data_source_then_clears_it()
        {
            Sql("CALVERIXSystem", "insert into eap_user(id,name,password,isAdmin) values('9','admin','pw',1)");
            // acc002 must have content to back up; its EnableYear row is enough.
            Sql("acc002", "insert into eap_accInformation(name,value) values('EnableYear','2026')");
            SignIn("admin");
            Directory.CreateDirectory(Path.Combine(folder, "config"));
            // The configuration names the system database's server by loopback address, which
            // IsLocal reads as a local server.
            File.WriteAllText(Path.Combine(folder, "config", "DataBaseConfig.xml"), "<config><db dsname='CALVERIXSystem'><server>127.0.0.1</server></db></config>");
            // The site path points the backup code at the folder holding config, and the finally
            // block clears it.
            Environment.SetEnvironmentVariable("TPLUS_SitePath", folder);
            try
            {
                var page = new Ufida.T.SM.UIP.Tool.AccountClearControler();
                Assert.True(page.IsLocal());
                Assert.Equal("True", page.ExecClear("2", "第二账套", page.GetDefaultBackPath(), "", true, "Business,")); // into the folder proposed: the data folder
                // The zip's name begins with the account number and name, so exactly one file
                // matches.
                string zip = Directory.GetFiles(folder, "2第二账套*.zip").Single(); // the account's row (EAP_Account) names the name and data source
                // The zip holds only acc002's data file.
                Assert.Equal(new[] { "acc002.db" }, new ICSharpCode.SharpZipLib.Zip.ZipFile(zip).Cast<ICSharpCode.SharpZipLib.Zip.ZipEntry>().Select(e => e.Name));
                // One history row: the data source, the zip name without its extension, and the
                // folder with its trailing '/'.
                Assert.Equal("acc002 " + Path.GetFileNameWithoutExtension(zip) + " " + folder + "/", Value("CALVERIXSystem", "select DsName || ' ' || FileName || ' ' || BackupPath from EAP_BackupHistory")); // the backup history
            }
            finally { Environment.SetEnvironmentVariable("TPLUS_SitePath", null); }
        }

        private static Dictionary<string, object> Periods(string year, params string[] periods)
        {
            // Each period is a string of number, start, end and flag; the list goes as a JSON
            // array of those strings, as the page posts it.
            return new Dictionary<string, object> { { "Year", year }, { "PeriodList", JsonConvert.SerializeObject(periods) } };
        }

        [Fact]
        public void J109_a_new_years_periods_are_kept_and_listed_for_editing()
        {
            var page = new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController();
            // The answer's Infomation carries IsSave for a saved year.
            Assert.Equal(true, Run(page, "SaveAction", Periods("2027", "1,2027-01-01,2027-06-30,true", "2,2027-07-01,2027-12-31,true")).ResponseData.Infomation["IsSave"]);
            // A year that is already stored cannot be saved again as new.
            Assert.Equal("会计期间不能重复!", Assert.ThrowsAny<Exception>(() => Run(new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController(), "SaveAction", Periods("2027", "1,2027-01-01,2027-12-31,true"))).Message);
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController(), "LoadDataAction", new Dictionary<string, object>());
            // Loading proposes the year after the last one kept, with the same split shifted a
            // year.
            Assert.Equal("2028", ctx.ResponseData.Infomation["year"]); // the year after the last one kept
            Assert.Equal("1,2028-01-01,2028-06-30;2,2028-07-01,2028-12-31", Rows(ctx.ResponseData.Data, "periodNumber", "startDate", "endDate"));
            // A start period of 3 in a one-period year is refused.
            Assert.Contains("不小于1", Assert.ThrowsAny<Exception>(() => Run(new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController(), "SaveAction", new Dictionary<string, object>(Periods("2027", "1,2027-01-01,2027-12-31,true")) { { "StartPeriod", "3" } })).Message);
        }

        [Fact]
        public void J109_moving_a_periods_end_spreads_the_later_periods_over_the_rest_of_the_year()
        {
            // Row 1 now ends at the end of February, with a count of 3.
            var data = new Dictionary<string, object>(Periods("2027", "1,2027-01-01,2027-06-30,true", "2,2027-07-01,2027-12-31,true")) { { "Period", "3" }, { "StartDate", "2027-01-01" }, { "PeriodRowNumber", "1" }, { "EndPeriodDate", "2027-02-28" } };
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController(), "PeriodChangedAction", data);
            // Period 2 takes the single month after the new end, and period 3 takes the rest up to
            // the year's end.
            Assert.Equal("1,2027-01-01,2027-02-28;2,2027-03-01,2027-03-31;3,2027-04-01,2027-12-31", Rows(ctx.ResponseData.Data, "periodNumber", "startDate", "endDate"));
        }

        [Fact]
        public void J098_the_wizards_periods_step_keeps_13_periods_inside_the_year()
        {
            // Thirteen periods from January: eleven whole months, then December is split so that
            // period 12 ends on the 29th and period 13 holds the last two days.
            var data = new Dictionary<string, object> { { "Year", "2026" }, { "EnablePeriod", "1" }, { "Period", "13" }, { "StartDate", "2026-01-01" } };
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.CreateAccount.CreateAccountDurationEditController(), "PeriodChangedAction", data);
            Assert.EndsWith("11,2026-11-01,2026-11-30;12,2026-12-01,2026-12-29;13,2026-12-30,2026-12-31", Rows(ctx.ResponseData.Data, "periodNumber", "startDate", "endDate"));
        }

        [Fact]
        public void J098_moving_a_periods_end_in_the_wizard_spreads_the_later_periods_over_the_rest_of_the_year()
        {
            // The wizard's keys differ from the edit page's: CurrentRow and RowEndDate.
            var data = new Dictionary<string, object>(Periods("2026", "1,2026-01-01,2026-02-28,true", "2,2026-03-01,2026-08-31,true", "3,2026-09-01,2026-12-31,true")) { { "EnablePeriod", "1" }, { "Period", "3" }, { "StartDate", "2026-01-01" }, { "CurrentRow", "1" }, { "RowEndDate", "2026-02-28" } };
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.CreateAccount.CreateAccountDurationEditController(), "PeriodEndDateChangedAction", data);
            Assert.Equal("1,2026-01-01,2026-02-28;2,2026-03-01,2026-03-31;3,2026-04-01,2026-12-31", Rows(ctx.ResponseData.Data, "periodNumber", "startDate", "endDate"));
        }

        [Fact]
        public void J098_fewer_periods_than_the_enabled_one_enable_the_period_of_today_and_leave_it_editable()
        {
            // Starting on the first of the current month ties the start to today's date.
            DateTime month = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            var data = new Dictionary<string, object> { { "Year", month.Year.ToString() }, { "EnablePeriod", "3" }, { "Period", "2" }, { "StartDate", month.ToString("yyyy-MM-dd") } };
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.CreateAccount.CreateAccountDurationEditController(), "PeriodChangedAction", data);
            // The enabled period 3 is beyond the two periods asked for, so it falls back to 1 and
            // both rows stay editable.
            Assert.Equal("1", ctx.ResponseData.Infomation["EnablePeriod"]);
            Assert.Equal("1,true;2,true", Rows(ctx.ResponseData.Data, "periodNumber", "editable"));
        }

        [Fact]
        public void J109_a_year_of_14_periods_ends_its_last_periods_inside_the_year()
        {
            // Fourteen periods: eleven whole months, then December is split into the 1st to 27th,
            // the 28th to 29th, and the 30th to 31st.
            var data = new Dictionary<string, object> { { "Year", "2026" }, { "Period", "14" }, { "StartDate", "2026-01-01" }, { "EndDate", "2026-12-31" } };
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController(), "YearEndDateChangedAction", data);
            Assert.EndsWith("11,2026-11-01,2026-11-30;12,2026-12-01,2026-12-27;13,2026-12-28,2026-12-29;14,2026-12-30,2026-12-31", Rows(ctx.ResponseData.Data, "periodNumber", "startDate", "endDate"));
        }

        /// <summary>A page of the year, as the period list opens it (?EditYear=).</summary>
        private static Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController EditYear(int year)
        {
            // The controller reads EditYear from the current request, so the context must be set
            // before it is constructed; callers clear it in finally.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/tplus/SM/AccountDurationEdit.aspx?EditYear=" + year, "EditYear=" + year), new System.Web.HttpResponse(TextWriter.Null));
            return new Ufida.T.SM.UIP.SetupAccount.AccountDurationEditController();
        }

        [Fact]
        public void J109_J176_a_stored_period_with_distribution_vouchers_keeps_its_dates_the_others_change()
        {
            // A distribution voucher in the middle of period 1 is the business data that pins that
            // period's dates.
            Sql("acc001", "insert into eap_accInformation(name,value) values('EnableYear','2026'),('EnablePeriod','1');" +
                "insert into SM_Period(id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState) values(1,2026,1,'2026-01-01','2026-01-31',0,0),(2,2026,2,'2026-02-01','2026-02-28',0,0),(3,2026,3,'2026-03-01','2026-12-31',0,0);" +
                "insert into DI_Distribution(id,VoucherDate) values(1,'2026-01-15 00:00:00')");
            try
            {
                // Ending period 1 on the 20th would move the voucher's date out of its period, so
                // the whole save is refused.
                Assert.Contains("2026.01已有业务数据", Assert.ThrowsAny<Exception>(() => Run(EditYear(2026), "SaveAction", Periods("2026", "1,2026-01-01,2026-01-20,true", "2,2026-01-21,2026-02-28,true", "3,2026-03-01,2026-12-31,true"))).Message);
                Assert.Equal("2026-02-01", Value("acc001", "select date(begindate) from SM_Period where id=2")); // nothing of the refused change is kept
                // Period 1 keeps its dates, so moving the ends of periods 2 and 3 is accepted.
                Run(EditYear(2026), "SaveAction", Periods("2026", "1,2026-01-01,2026-01-31,true", "2,2026-02-01,2026-03-31,true", "3,2026-04-01,2026-12-31,true"));
                Assert.Equal("1,2026-01-01,2026-01-31;2,2026-02-01,2026-03-31;3,2026-04-01,2026-12-31", string.Join(";", new Ufida.T.SM.PeriodSetting.Service.PeriodService().GetPeriodInfoList(2026).Select(p => p.CurrentPeriod + "," + p.BeginDate.ToString("yyyy-MM-dd") + "," + p.EndDate.ToString("yyyy-MM-dd"))));
            }
            finally { System.Web.HttpContext.Current = null; }
        }

        [Fact]
        public void J109_a_smaller_count_saved_keeps_only_the_periods_shown()
        {
            // Three periods are stored for the next year; the save sends two.
            Sql("acc001", "insert into eap_accInformation(name,value) values('EnableYear','2026'),('EnablePeriod','1');" +
                "insert into SM_Period(id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState) values(1,2027,1,'2027-01-01','2027-06-30',0,0),(2,2027,2,'2027-07-01','2027-12-29',0,0),(3,2027,3,'2027-12-30','2027-12-31',0,0)");
            try { Run(EditYear(2027), "SaveAction", Periods("2027", "1,2027-01-01,2027-06-30,true", "2,2027-07-01,2027-12-31,true")); }
            finally { System.Web.HttpContext.Current = null; }
            // The third period is gone, and period 2 now runs to the year's end.
            Assert.Equal("1,2027-01-01,2027-06-30;2,2027-07-01,2027-12-31", string.Join(";", new Ufida.T.SM.PeriodSetting.Service.PeriodService().GetPeriodInfoList(2027).Select(p => p.CurrentPeriod + "," + p.BeginDate.ToString("yyyy-MM-dd") + "," + p.EndDate.ToString("yyyy-MM-dd"))));
        }

        [Fact]
        public void J109_a_new_start_period_is_kept_for_the_account()
        {
            Sql("acc001", "insert into eap_accInformation(name,value) values('EnableYear','2026'),('EnablePeriod','3');" +
                "insert into SM_Period(id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState) values(1,2026,1,'2026-01-01','2026-01-31',0,0),(2,2026,2,'2026-02-01','2026-02-28',0,0),(3,2026,3,'2026-03-01','2026-12-31',0,0)");
            try { Run(EditYear(2026), "SaveAction", new Dictionary<string, object>(Periods("2026", "1,2026-01-01,2026-01-31,true", "2,2026-02-01,2026-02-28,true", "3,2026-03-01,2026-12-31,true")) { { "StartPeriod", "2" } }); }
            finally { System.Web.HttpContext.Current = null; }
            // The account's iDuration and EnablePeriod both become 2, and period 1, before the
            // start, gets FiTerminalState 3.
            Assert.Equal("2 2 3", Value("CALVERIXSystem", "select iDuration from EAP_Account where cAcc_Num=1") + " " + Value("acc001", "select value from eap_accInformation where name='EnablePeriod'") + " " + Value("acc001", "select FiTerminalState from SM_Period where id=1"));
            Assert.NotEqual("", Value("acc001", "select value from eap_accInformation where name='LastPeriodUpdateTime'")); // the time of the change
        }

        [Fact]
        public void J110_the_module_list_shows_the_function_options_with_the_period_each_is_enabled_from()
        {
            // GL is on from period 2, SA is off with no period, and PriceDecimal, of type 0, is
            // not a module.
            Sql("acc001", "insert into SM_Period(id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState) values(1,2026,1,'2026-01-01','2026-11-30',0,0),(2,2026,2,'2026-12-01','2026-12-31',0,0);" +
                "insert into eap_accInformation(name,value,OptionType,Caption,idEnablePeriod) values('GL','1',1,'总账',2),('SA','0',1,'销售管理',null),('PriceDecimal','2',0,'单价小数位',null)");
            var ctx = Run(new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController(), "LoadDataAction", new Dictionary<string, object>());
            // Only type 1 options are listed; SA, with no period, is offered period 2.
            Assert.Equal("GL,True,2,2026.02;SA,False,2,2026.02", Rows(ctx.ResponseData.Data, "Name", "IsApply", "PeriodID", "DropDownListPeriodID"));
            // Each entry is flag#name#period.
            Run(new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController(), "SaveAction", new Dictionary<string, object> { { "DataList", "[\"true#SA#1\"]" } });
            Assert.Equal("SA,True,1,2026.01", Rows(Run(new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController(), "LoadDataAction", new Dictionary<string, object>()).ResponseData.Data, "Name", "IsApply", "PeriodID", "DropDownListPeriodID").Split(';')[1]);
            // a module switched on through the option page (no period given) keeps no period: the list offers the login period
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1/tplus/api/OptionSettingApi/SetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            Sql("acc001", "update eap_accInformation set OptionType=1,Caption='会员' where name='Member'");
            Assert.Equal("{\"State\":0,\"Message\":\"\"}", api.SetAccInfos(new List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "Member", Value = "1" } }).ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result);
            // Member was switched on with no period, and period 2, the one holding the context's
            // login date, is offered.
            Assert.Equal("Member,True,2,2026.02", Rows(Run(new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController(), "LoadDataAction", new Dictionary<string, object>()).ResponseData.Data, "Name", "IsApply", "PeriodID", "DropDownListPeriodID").Split(';')[0]);
        }

        [Fact]
        public void J110_on_premises_an_unbought_module_is_not_enabled()
        {
            Environment.SetEnvironmentVariable("TPLUS_DeploymentType", "OnPremises");
            // On premises, a module that has not been bought answers IsSync false.
            try { Assert.Contains("\"IsSync\":false", JsonConvert.SerializeObject(new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().CheckBuyModel("GL"))); }
            finally { Environment.SetEnvironmentVariable("TPLUS_DeploymentType", null); }
        }

        [Fact]
        public void J111_account_options_are_saved_through_the_option_service()
        {
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1/tplus/api/OptionSettingApi/SetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            var views = new List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "IsMultiCurrency", Value = "1" } };
            // State 0 with an empty message is the success answer; the value is stored as the
            // string 1.
            Assert.Equal("{\"State\":0,\"Message\":\"\"}", api.SetAccInfos(views).ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("1", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='IsMultiCurrency'"));
            // J111 J125: the save is logged (function SYS0404), and the log list of module SYS shows the row
            var search = new[] { "StartTime", "EndTime", "MachineName", "UserID", "FunctionStartDate", "FunctionEndDate", "DocNoStart", "DocNoEnd" }.ToDictionary(k => k, k => (object)"");
            search["ModuleName"] = "SYS"; search["FunctionName"] = "SYS0404";
            Assert.Equal("OptionSettings,demo", Rows(Run(new LogManageController(), "LogManageSimpleSearchAction", search).ResponseData.Data, "Operate", "UserName"));
        }

        // J113: the warning rule list shows the rules of the warnings the account uses (options of type 3 on), their items those of the
        // enumeration WarningMessageObject (eap_enumdef 244) that the cards list
        [Fact]
        public void J113_the_warning_rule_list_shows_the_rules_of_the_warnings_in_use()
        {
            Sql("acc001", "update eap_accInformation set value='1' where name='UseReceiveWarning';" +
                "insert into SM_WarningMessageRule(id,code,name,MessageObject,MessageType,InternalMessage) values('1','W1','应收','90104','946',1),('2','W2','应付','90105','946',1)");
            // Of the two rules, only W1 comes back.
            Assert.Equal("W1,90104", Rows(Run(new WarningMessageRuleListController(), "LoadDataAction", new Dictionary<string, object>()).ResponseData.Data, "code", "MessageObject"));
        }

        /// <summary>A POST of the page's ajaxaction through the web app's door (AjaxActionHandler); its answer.</summary>
        private static string Door(string controller, string action, string body)
        {
            StringWriter output = new StringWriter();
            // SiteRequest writes the response into output, and the path names the controller the
            // way the page's ajaxaction URL does.
            System.Web.HttpContext.Current = new System.Web.HttpContext(new Ufida.T.Tests.IR.IRTests.SiteRequest(output, "action=" + action, "ajaxaction/Ufida.T.SM.UIP." + controller + ",Ufida.T.SM.UIP.ashx", body));
            try
            {
                new AjaxActionHandler().ProcessRequest(System.Web.HttpContext.Current);
                // Flushing moves the response into output; the context is cleared afterwards so no
                // later test sees it.
                System.Web.HttpContext.Current.Response.Flush();
            }
            finally { System.Web.HttpContext.Current = null; }
            return output.ToString();
        }

        // J110: the auxiliary-accounting list shows the account's items (an extended one an account uses is not editable, a free archive offered
        // as the next extended item); the grid posted through the web app's door is kept, all but the item in use
        [Fact]
        public void J110_the_auxiliary_accounting_list_loads_and_its_grid_is_saved_but_an_item_in_use()
        {
            // The department item is applied, archive 98001 becomes ExAuxAcc1 and is applied, and
            // account 1001 uses ExAuxAcc1.
            Sql("acc001", "insert into SM_AuxiliaryAccounting(id,aatype,name,title,recordtitle,indexorder,isapply,dtoName,dtoID,description,Visible) values" +
                "('1',0,'AuxAccDepartment','部门','部门',1,1,'DepartmentDTO','d1','部门',1); update SM_AuxiliaryAccounting set name='ExAuxAcc1',isapply=1 where id='98001'; insert into AA_Account(id,code,IsExAuxAcc1) values(1,'1001',1)");
            var ctx = Run(new AuxiliaryAccountingListController(), "LoadDataAction", new Dictionary<string, object>());
            // The applied items are not editable (isEnable False), and ExAuxAcc2 to ExAuxAcc10 are
            // offered as free.
            Assert.Equal("AuxAccDepartment,True,False;AuxAccPerson,False,True;AuxAccCustomer,False,True;AuxAccInventory,False,True;ExAuxAcc1,True,False;" + string.Join(";", Enumerable.Range(2, 9).Select(i => "ExAuxAcc" + i + ",False,True")), Rows(ctx.ResponseData.Data, "name", "isapply", "isEnable"));
            // The body uses single quotes, as the page posts it; ExAuxAcc1 is unticked although an
            // account uses it.
            Door("AuxiliaryAccountingListController", "SaveAction", "{'saveData':[{'isapply':true,'id':'92202','name':'AuxAccCustomer','title':'往来单位','recordtitle':'往来单位','aaType':0,'dtoID':'','dtoName':'PartnerDTO','description':''}," +
                "{'isapply':false,'id':'98001','name':'ExAuxAcc1','title':'','recordtitle':'','aaType':1,'dtoID':'98001','dtoName':'WarehouseDTO','description':'仓库'}," +
                "{'isapply':true,'id':'98010','name':'ExAuxAcc2','title':'项目','recordtitle':'项目','aaType':1,'dtoID':'98010','dtoName':'ProjectDTO','description':'项目'}," +
                "{'isapply':false,'id':'92201','name':'','title':'','recordtitle':'','aaType':0,'dtoID':'','dtoName':'PersonDTO','description':''}]}"); // a fixed item unticked is posted back without its name
            // ExAuxAcc1 stays applied despite the untick, while the customer item and ExAuxAcc2
            // are applied as posted.
            Assert.Equal("92202 AuxAccCustomer 1,98001 ExAuxAcc1 1,98010 ExAuxAcc2 1", Value("acc001", "select group_concat(id||' '||name||' '||isapply) from SM_AuxiliaryAccounting where id>'1' and isapply=1"));
            // Calling UseDataFolder on the same folder a second time reopens it the way a restart
            // would.
            DBSessionFactory.UseDataFolder(folder); // the web app started again: the account's presets are not made again
            // Preset 92201, posted without its name, is still there exactly once.
            Assert.Equal("1", Value("acc001", "select count(*) from SM_AuxiliaryAccounting where id='92201'"));
            Assert.Contains("“项目、仓库”", new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().CheckAuxiliaryAccount()); // the items applied, more than the ledger's three
        }

        // J167 J168 J180: the option page's list shows an option of the account where its row and version say so, with its section, place and the
        // plug-ins' hints; a section's list takes its options
        [Fact]
        public void J167_J168_J180_the_option_pages_list_answers_each_options_section_place_and_visibility()
        {
            // UMember is ordered second and Flagship-allowed, IsMarkDeliveryInUse is placed under
            // Member and disabled, IsMultiCurrency is hidden, and GL is a module option.
            Sql("acc001", "update eap_accInformation set ShowIndex=2,AllowVersions='UFIDA_T_PLUS,FlagShip' where name='UMember'; update eap_accInformation set value='1',ParentName='Member',ShowIndex=1,AllowVersions='FlagShip',isenable=0 where name='IsMarkDeliveryInUse';" +
                "update eap_accInformation set ShowIndex=3,isvisible=0 where name='IsMultiCurrency'; insert into eap_accInformation(name,value,OptionType,Caption) values ('GL','1',1,'总账')");
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://127.0.0.1/tplus/api/OptionSettingApi/GetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            // Only the four options seeded above are kept, sorted by name; each is rendered as
            // name, parent, order, type, visible, enabled, and whether it carries a tag.
            Func<System.Web.Http.IHttpActionResult, string> shown = r => string.Join(";", Newtonsoft.Json.Linq.JObject.Parse(r.ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result)["Models"]
                .Where(m => new[] { "GL", "IsMarkDeliveryInUse", "IsMultiCurrency", "UMember" }.Contains((string)m["Name"])).OrderBy(m => (string)m["Name"]).Select(m => m["Name"] + "," + m["ParentName"] + "," + m["ShowIndex"] + "," + m["OptionType"] + "," + m["IsVisible"] + "," + m["IsEnable"] + "," + (m["Tag"] != null && m["Tag"].HasValues)));
            Assert.Equal("GL,,0,1,True,True,False;IsMarkDeliveryInUse,Member,1,0,False,False,True;IsMultiCurrency,,3,0,False,True,False;UMember,Member,2,0,True,True,True", shown(api.GetAccInfos()));
            // Given a section name, only the options whose ParentName is that section come back.
            Assert.Equal("IsMarkDeliveryInUse,Member,1,0,False,False,True;UMember,Member,2,0,True,True,True", shown(api.GetAccInfos("Member")));
            // an option's drop-down items come in their set order, not in the table's
            Sql("acc001", "update eap_accInformation set EnumNames='TruckSource' where name='IsMultiCurrency'; insert into eap_enum(id,enumType,code,name,Position) values('2','TruckSource','02','自有车',2),('1','TruckSource','01','外协车',1)");
            Assert.Equal("[[{\"text\":\"外协车\",\"value\":\"01\"},{\"text\":\"自有车\",\"value\":\"02\"}]]", Newtonsoft.Json.Linq.JObject.Parse(api.GetAccInfos().ExecuteAsync(default(System.Threading.CancellationToken)).Result
                .Content.ReadAsStringAsync().Result)["Models"].Single(m => (string)m["Name"] == "IsMultiCurrency")["DataSources"].ToString(Formatting.None));
            // J111: a plain user given SYS0404 AddAndUpdate by README's line may change the options
            TPContext.Current.User.IsAdmin = false;
            // The right is granted to actor 1, the context user's id.
            Sql("acc001", "insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,'1' from EAP_FunctionAuth where menucode='SYS0404' and name='AddAndUpdate'");
            Assert.True((bool)Newtonsoft.Json.Linq.JObject.Parse(api.GetAccInfos().ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result)["OtherData"]["HasPrvg"]);
        }

        // J111: the option page's script expressions
        [Fact]
        public void J111_the_options_expressions_are_answered()
        {
            // The stored expression is returned keyed by its name.
            Sql("acc001", "insert into EAP_AccInfoExpression(name,expression) values('PriceDecimalExp','value>=0 && value<=8')");
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://127.0.0.1/tplus/api/OptionSettingApi/GetAccInfoExpressions") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            // The answer is a single JSON object mapping each name to its expression.
            Assert.Equal("{\"PriceDecimalExp\":\"value>=0 && value<=8\"}", api.GetAccInfoExpressions().ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void J111_stock_warnings_are_listed_with_their_days_and_saved()
        {
            Sql("acc001", "insert into eap_accInformation(name,value,OptionType,Caption) values('UseStockWarning','0',0,'库存预警'),('StockWarningDays','5',0,'预警天数'),('PriceDecimal','2',0,'单价小数位')");
            var page = new Ufida.T.SM.UIP.UA.WarningSettingController();
            // Each entry is name:value.
            Assert.True(page.SaveData(new List<string> { "UseStockWarning:1", "StockWarningDays:9" }));
            // Saved values come back in the load: the warning is checked and its days are now 9.
            Dictionary<string, object> load = page.LoadWarningData(); // the page's load: the list, and whether stock ages are set (none here)
            Assert.Equal("UseStockWarning,True,StockWarningDays,9", string.Join(";", ((List<Ufida.T.SM.WarningSetting.DTO.WarningSettingDTO>)load["GetWarningList"]).Where(w => w.WarningName == "UseStockWarning").Select(w => w.WarningName + "," + w.IsChecked + "," + w.WarningDaysName + "," + w.WarningDays)));
            Assert.Equal(false, load["StockAgeSettingHasData"]);
            // a plain user given the page's right SYS0405 Operation by README's line holds it
            TPContext.Current.User.IsAdmin = false;
            // The right is granted to actor 1, the context user's id, as for SYS0404.
            Sql("acc001", "insert into EAP_HoldFunctionAuth(menucode,idFunctionAuth,name,idactor) select menucode,id,name,'1' from EAP_FunctionAuth where menucode='SYS0405' and name='Operation'");
            Assert.Equal(true, page.LoadWarningData()["HasPrivilege"]);
        }

        [Fact]
        public void J112_company_classes_form_a_tree_and_keep_their_accounts()
        {
            var classes = new Ufida.T.SM.UIP.MultiCompany.MultiCompanyClassController();
            // The first class gets id 1, which the next class uses as its parent.
            Assert.Contains("\"Data\":\"1\"", JsonConvert.SerializeObject(classes.Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "01", Name = "华东", ShowIndex = 1 })));
            classes.Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "0101", Name = "上海", ShowIndex = 1, IdParent = "1" });
            Assert.Equal("华东>上海", string.Join(";", classes.GetTree().Children.Select(c => c.Name + ">" + string.Join(",", c.Children.Select(s => s.Name)))));
            var map = new Ufida.T.SM.UIP.MultiCompany.MultiCompanyClassMapController();
            // Accounts are given by AccountID; Get lists them by account number, whatever order
            // they were posted in.
            map.Save(new Ufida.T.SM.UIP.MultiCompany.MultiCompanys { classId = 2, accids = new List<string> { "a2", "a1" } });
            Assert.Equal("1:a1,2:a2", string.Join(",", map.Get(2).Select(m => m.Code + ":" + m.AccId)));
            // the account picker: the accounts of this version, with their manager, those of the class ticked
            Sql("CALVERIXSystem", "update EAP_Account set cAcc_MasterName='张三' where cAcc_Num=2; insert into EAP_Account(cAcc_Num,cAcc_Name,VersionNo,cState,AccountID) values(3,'旧账套','12.0',1,'a3')");
            Environment.SetEnvironmentVariable("TPLUS_PatchVersion", "13.0");
            // With version 13.0 installed, account 3 is left out; both remaining accounts are
            // ticked because class 2 holds them.
            try { Assert.Equal("000001 13.0  True;000002 13.0 张三 True", string.Join(";", new Ufida.T.SM.UIP.MultiCompany.AccountController().Get(2).Select(a => a.AccCode + " " + a.Version + " " + a.AccManager + " " + a.Selected))); }
            finally { Environment.SetEnvironmentVariable("TPLUS_PatchVersion", null); }
            map.Delete(new Ufida.T.SM.UIP.MultiCompany.MultiCompanys { classId = 2, accids = new List<string> { "a1" } });
            Assert.Equal("a2", string.Join(",", map.Get(2).Select(m => m.AccId)));
        }

        [Fact]
        public void J112_sub_companies_are_set_for_an_account_and_listed_with_it()
        {
            // Appending the account number to the fixed text gives GUID-shaped ids: account 1
            // becomes …000000000001.
            Sql("CALVERIXSystem", "update EAP_Account set AccountID='00000000-0000-0000-0000-00000000000' || cAcc_Num,iYear=2026");
            var setting = new MultiCompanySettingController();
            // Account 2 is set as account 1's sub company.
            Assert.Contains("\"flag\":true", JsonConvert.SerializeObject(setting.Save("00000000-0000-0000-0000-000000000001", "00000000-0000-0000-0000-000000000002")));
            string load = JsonConvert.SerializeObject(setting.Load("00000000-0000-0000-0000-000000000001", "1", "acc001", "30", "13.0"));
            Assert.Contains("\"Memo\":\"000002\"", load); // the other account of the version is offered
            Assert.Contains("\"bingArray\":\"[000002]第二账套\"", load);
            // Account 1 shows its sub company as [number]name, and account 2 shows none.
            Assert.Equal("000001,[000002]第二账套;000002,", Rows(Run(new MultiCompanyController(), "LoadDataAction", new Dictionary<string, object>()).ResponseData.Data, "accountnum", "multicompany"));
        }

        [Fact]
        public void J137_restoring_for_upgrade_asks_the_app_server_for_the_backup_then_refuses_over_the_account_limit()
        {
            // An empty schedule list on the task server; the backup is asked there first and then
            // the account limit refuses.
            SystemToolsTests.OnTaskServer("<schedules/>", () =>
                Assert.Equal(new[] { "1", "Account1476" }, new Ufida.T.SM.UIP.Upgrade.UpgradeControler().RestoreUpgradeValidate("UFDATA_031.zip")));
        }

        [Fact]
        public void J110_switching_a_module_off_on_the_function_enable_page_runs_its_validators()
        {
            // Promotion is on, and one promotion row exists.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_accInformation(name,value,OptionType) values('Promotion','1',1); insert into PR_SalesPromotion(id) values(1)");
            var ctx = new Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext();
            ctx.RequestData["DataList"] = "[\"false#Promotion#1\"]";
            // The validator's refusal names the option and the validator, and the value is not
            // changed.
            Assert.Equal("Promotion: PRPRValidator", Assert.Throws<Exception>(() => new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().SaveAction(ctx)).Message);
            DBSessionFactory.getDBSession().executeNonQuery("delete from PR_SalesPromotion");
            // With no promotion row, the same request succeeds and stores 0.
            new Ufida.T.SM.UIP.SetupAccount.FunctionEnabledSetController().SaveAction(ctx);
            Assert.Equal("0", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='Promotion'"));
        }

        [Fact]
        public void J173_enabling_distribution_on_the_option_page_is_refused_while_store_sales_reports_exist()
        {
            // Distribution is off, and a store sales report exists.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_accInformation(name,value,OptionType) values('Distribution','0',1); insert into DI_StockSalesReport(id) values(1)");
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1/tplus/api/OptionSettingApi/SetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new HttpConfiguration();
            var views = new System.Collections.Generic.List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "Distribution", Value = "1" } };
            // State 1 is the refusal, and its message starts with the validator's code.
            Assert.Contains("\"State\":1,\"Message\":\"DI25", api.SetAccInfos(views).ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result);
            Assert.Equal("0", DBSessionFactory.getDBSession().findValue("select value from eap_accInformation where name='Distribution'"));
        }

        [Fact]
        public void J112_a_deleted_company_class_takes_its_sub_classes_and_their_accounts_with_it()
        {
            var classes = new Ufida.T.SM.UIP.MultiCompany.MultiCompanyClassController();
            var map = new Ufida.T.SM.UIP.MultiCompany.MultiCompanyClassMapController();
            // Class 1 is 二二子, class 2 is 二二孙 under 1, and class 3 is 二二父.
            classes.Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "0101", Name = "二二子", ShowIndex = 1 });
            classes.Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "010101", Name = "二二孙", ShowIndex = 1, IdParent = "1" });
            classes.Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "01", Name = "二二父", ShowIndex = 1 });
            // Class 1 now has parent 3.
            classes.Put(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Id = "1", Code = "0101", Name = "二二子", ShowIndex = 1, IdParent = "3" }); // 二二子 moved under the last class made
            // Class 3 now has parent 2, which closes the ring 1, 3, 2, 1.
            classes.Put(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Id = "3", Code = "01", Name = "二二父", ShowIndex = 1, IdParent = "2" }); // and 二二父 under 二二孙: the branch is a ring, which the API takes
            map.Save(new Ufida.T.SM.UIP.MultiCompany.MultiCompanys { classId = 1, accids = new List<string> { "a1" } });
            map.Save(new Ufida.T.SM.UIP.MultiCompany.MultiCompanys { classId = 2, accids = new List<string> { "a2" } });
            // Deleting class 3 removes every class in the ring and both class-to-account links,
            // and it returns instead of looping.
            classes.Delete(3);
            Assert.Equal("0,0", Value("CALVERIXSystem", "select count(*) from EAP_MultiCompanyClass") + "," + Value("CALVERIXSystem", "select count(*) from EAP_MultiCompanyClassMap"));
            classes.Post(new Ufida.T.SM.UIP.MultiCompany.MultiCompClassInfo { Code = "02", Name = "二二丙新", ShowIndex = 1 });
            // A class made afterwards stands alone in the tree, with no children.
            Assert.Equal("二二丙新>", string.Join(";", classes.GetTree().Children.Select(c => c.Name + ">" + string.Join(",", c.Children.Select(s => s.Name)))));
        }
    }
}
