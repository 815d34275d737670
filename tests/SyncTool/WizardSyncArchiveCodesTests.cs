/*
 * Builds wizard-made accounts with receive/send styles and project classes applied and the
 * project-dossier option on, then syncs chosen archives from one account into another through
 * WizardAccountSyncTests.Pack and Import. The tests check that parent links of styles and project
 * classes are rebuilt from target ids, that a project keeps its class, and that a currency's rate
 * type and exchange rates replace or join the target's. The last test signs in over REST and reads
 * the source account table through the tool's remote call. Dispose clears the tool flag, aborts
 * the task and clears the HTTP context and signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AuxAccounting.Interface;
using Ufida.T.Tests.Platform;
using Ufida.T.Tests.Rest;
using Ufida.T.Tests.ToolSync;
using Ufida.T.Tool.Sync;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Xunit;

namespace Ufida.T.Tests.SyncTool
{
    /// <summary>Wizard-made accounts (72 to 73; 74); project classes two levels deep, a parent receive/send style, projects (J150); accounts 105 to 106: currencies' rate types and rates (J150); the source's account table over REST (J152).</summary>
    public class WizardSyncArchiveCodesTests : IDisposable
    {
        public void Dispose() { LocalPubFun.OnTool = false; new Ufida.T.Tool.Sync.Service.SyncServiceHelper().AbortTask(); System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        /// <summary>
        /// Each call uses its own temp data folder; every account is made, signed in and given the
        /// applied kinds and option while signed in as its admin.
        /// </summary>
        private static Dictionary<int, DBSession> Accounts(string folder, params int[] nums)
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), folder + Guid.NewGuid().ToString("N")));
            var ds = new Dictionary<int, DBSession>();
            foreach (int n in nums)
            {
                ds[n] = DBSessionFactory.getDBSession(Wizard.MakeAccount(n, "a" + n, "pw" + n, "GL"));
                Wizard.SignIn(n, "a" + n, "pw" + n);
                IAuxiliaryAcconting aux = Ufida.T.EAP.Aop.ServiceFactory.getService<IAuxiliaryAcconting>(); // applied as the auxiliary-items page saves them
                var items = aux.GetAuxiliaryAccounts().Where(d => new[] { "RdStyleDTO", "ProjectClassDTO" }.Contains(d.DTOName)).ToList();
                foreach (var d in items) d.IsApply = true;
                aux.SaveAuxiliaryAccounts(items);
                Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>().Update(new AccInformationDTO { Name = "IsProgramDossier", Value = "1" }); // as the option page saves it
            }
            return ds;
        }

        /// <summary>The source account's archives of the functions picked, packed over the tool's REST path and imported into the target.</summary>
        private static void Sync(int from, int to, params string[] functions)
        {
            int port = RestCallerTests.FreePort();
            RestCallerTests.Serve(port);
            LocalPubFun.OnTool = true;
            SimulateLoginHelper.SyncTaskID = null;
            SyncRunningTask.StartServiceListen(0, null); // an earlier test's queued messages are not this test's
            var src = new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = "[" + from + "]账套" + from, UserName = "a" + from, UserPwd = "pw" + from, LoginTime = "2026-05-01", SyncTaskID = "t1" };
            // AimAcc repeats the source; the target is chosen only by its number in Import.
            string pack = WizardAccountSyncTests.Pack(src, new SyncConfigInfo { SourceAcc = src, AimAcc = src, SyncTaskID = "t1", FunctionSelection = functions.ToList() });
            int webPort = ServerConstants.WebPort;
            ServerConstants.WebPort = port;
            Environment.SetEnvironmentVariable("TPLUS_PatchVersion", "13.0");
            try
            {
                WizardAccountSyncTests.Import(pack, to);
            }
            finally
            {
                ServerConstants.WebPort = webPort;
                Environment.SetEnvironmentVariable("TPLUS_PatchVersion", null);
            }
        }

        [Fact]
        public void J150_project_class_parents_and_projects_arrive_and_a_parent_style_stands_once()
        {
            RuntimeHelpers.RunClassConstructor(typeof(SyncToolTests).TypeHandle); // the X display, message boxes answered OK
            var ds = Accounts("sync-c-", 72, 73);
            // Source trees: style R1 over R101; project classes J1 over J101 over J10101; project
            // P01 in class 3, which is J10101.
            ds[72].executeNonQuery("insert into AA_RdStyle(id,code,name,idparent) values(1,'R1','入库',null),(2,'R101','采购入库',1);" +
                " insert into AA_ProjectClass(id,code,name,idparent) values(1,'J1','工程',null),(2,'J101','土建',1),(3,'J10101','基础',2);" +
                " insert into AA_Project(id,code,name,disabled,idclass) values('1','P01','一号楼',0,'3')");
            Sync(72, 73, "出入库类别", "项目分类", "项目");
            // Joins a row's values with "|" and rows with ";", so a top-level row with no parent
            // ends in "|".
            Func<string, string> rows = sql => string.Join(";", ds[73].findDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
            // Each class must point to its parent by target id, three levels deep.
            Assert.Equal("J1|;J101|J1;J10101|J101", rows("select c.code, p.code from AA_ProjectClass c left join AA_ProjectClass p on p.id=c.idparent order by c.code"));
            // R1 appears once, both as its own row and as R101's parent.
            Assert.Equal("R1|;R101|R1", rows("select s.code, p.code from AA_RdStyle s left join AA_RdStyle p on p.id=s.idparent order by s.code"));
            Assert.Equal("P01|一号楼|J10101", rows("select p.code, p.name, c.code from AA_Project p left join AA_ProjectClass c on c.id=p.idclass"));
        }

        [Fact]
        public void J150_a_currencys_rate_type_and_rates_reach_a_new_target_currency_and_update_an_existing_one()
        {
            RuntimeHelpers.RunClassConstructor(typeof(SyncToolTests).TypeHandle); // the X display, message boxes answered OK
            var ds = Accounts("sync-r-", 105, 106);
            // Source: USD and EUR both of rate type 2, with three rates; target: EUR already
            // present with type 1 and a January rate of 7.5.
            ds[105].executeNonQuery("insert into AA_Currency(id,code,name,IsNative,idExChangeRateType) values(11,'USD','美元',0,'2'),(12,'EUR','欧元',0,'2');" +
                " insert into AA_ExchangeRate(id,idcurrency,AdjustDate,AccountDateRange,ExchangeRate,idExChangeRateStyle) values(1,11,'2026-01-01','2026.1',7.1,'1'),(2,12,'2026-01-01','2026.1',7.8,'1'),(3,12,'2026-02-01','2026.2',7.9,'1')");
            ds[106].executeNonQuery("insert into AA_Currency(id,code,name,IsNative,idExChangeRateType) values(21,'EUR','欧元',0,'1');" +
                " insert into AA_ExchangeRate(id,idcurrency,AdjustDate,AccountDateRange,ExchangeRate,idExChangeRateStyle) values(5,21,'2026-01-01','2026.1',7.5,'1')");
            Sync(105, 106, "收付结算设置-币种");
            Func<string, string> rows = sql => string.Join(";", ds[106].findDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
            // EUR takes type 2, its January rate becomes 7.8 with no second January row, February
            // 7.9 is added, and USD arrives new with 7.1.
            Assert.Equal("EUR|2|2026-01-01|2026.1|7.8;EUR|2|2026-02-01|2026.2|7.9;USD|2|2026-01-01|2026.1|7.1", rows("select c.code, c.idExChangeRateType, substr(r.AdjustDate,1,10), r.AccountDateRange, r.ExchangeRate from AA_Currency c join AA_ExchangeRate r on r.idcurrency=c.id order by c.code, r.AccountDateRange"));
        }

        [Fact]
        public void J152_the_source_account_table_answers_over_the_tools_rest_path()
        {
            // Only makes and signs in account 74; the sessions aren't needed.
            Accounts("sync-t-", 74);
            int port = RestCallerTests.FreePort();
            RestCallerTests.Serve(port);
            LocalPubFun.OnTool = true;
            SimulateLoginHelper.SyncTaskID = null;
            var src = new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = "[74]账套74", UserName = "a74", UserPwd = "pw74", LoginTime = "2026-05-01", SyncTaskID = "t1" };
            // The tool's simulated login over REST must succeed before the remote call.
            Assert.True(LocalPubFun.SimulationLogin(src));
            // The account's version from the system data source's EAP_Account row is passed on to
            // the remote call.
            string version = Convert.ToString(DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select version from EAP_Account where cAcc_Num=74"));
            // The remote call answers bytes that deserialize to a UFTable holding the account
            // rows.
            UFTable table = (UFTable)CommonHelper.UnSerializeByteArrytoObject((byte[])SyncServiceTests.Call(src, "GetSourceAccountDataTable", version));
            Assert.Contains(table.Rows.Cast<DataRow>(), r => Convert.ToString(r["cAcc_Num"]) == "74" && Convert.ToString(r["cAcc_Name"]) == "账套74");
        }
    }
}
