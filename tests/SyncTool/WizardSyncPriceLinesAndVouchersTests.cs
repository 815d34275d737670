/*
 * Builds two wizard-made accounts, seeds source 93 with one item carrying two unit price lines and
 * two balanced vouchers, and seeds target 94 with an unrelated item. It packs a sync configuration
 * with WizardAccountSyncTests.Pack and imports that package into 94 twice through a local REST
 * server. After each import it keeps only the log text that run appended. The assertions check
 * that the price lines arrive with their rates, that each voucher exists once with its debit
 * total, and that the second run reports both voucher codes as already present. Process-wide
 * settings changed on the way are restored in finally or in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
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
    /// <summary>J150: two wizard-made accounts (93, 94); a package of the source's inventory with two price lines (their rates) and two vouchers, imported twice into the target with 同来源凭证编号.</summary>
    public class WizardSyncPriceLinesAndVouchersTests : IDisposable
    {
        /// <summary>
        /// Resets the tool flag, aborts any sync task still running, and clears the HTTP context
        /// and the signed-in user, so a later test in the process does not inherit this test's
        /// session.
        /// </summary>
        public void Dispose() { LocalPubFun.OnTool = false; new Ufida.T.Tool.Sync.Service.SyncServiceHelper().AbortTask(); System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J150_inventory_arrives_with_its_price_lines_and_a_second_import_adds_no_voucher()
        {
            RuntimeHelpers.RunClassConstructor(typeof(SyncToolTests).TypeHandle); // the X display, message boxes answered OK
            // A fresh temp data folder gives both accounts empty databases, so the fixed ids in
            // the inserts below meet no rows from earlier runs.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "sync-p-" + Guid.NewGuid().ToString("N")));
            var ds = new Dictionary<int, DBSession>();
            foreach (int n in new[] { 93, 94 })
            {
                ds[n] = DBSessionFactory.getDBSession(Wizard.MakeAccount(n, "a" + n, "pw" + n, "GL"));
                Wizard.SignIn(n, "a" + n, "pw" + n);
                // Inside the loop, after signing in to account n, every auxiliary accounting item
                // whose DTOName is InventoryDTO is marked IsApply and saved back.
                IAuxiliaryAcconting aux = Ufida.T.EAP.Aop.ServiceFactory.getService<IAuxiliaryAcconting>();
                var items = aux.GetAuxiliaryAccounts().Where(d => d.DTOName == "InventoryDTO").ToList();
                foreach (var d in items) d.IsApply = true;
                aux.SaveAuxiliaryAccounts(items);
            }
            // The period id is looked up rather than fixed and is passed as @p to both vouchers,
            // so they fall in the period that the config's SDPeriod names.
            object period = ds[93].findValue("select id from SM_Period where currentyear=2026 and currentperiod=1");
            // Source rows: a unit group with main unit U01 and a second unit U02, item I01 with
            // price lines at rates 1 and 0.001, one voucher type, two accounts, and vouchers 0001
            // and 0002, each with one debit and one credit line of equal amount (100 and 250).
            ds[93].executeNonQuery("insert into AA_UnitGroup(id,code,name) values(1,'G01','箱组'); insert into AA_Unit(id,code,name,idunitGroup,IsMainUnit) values(1,'U01','个',1,1),(2,'U02','箱',1,0);" +
                " insert into AA_Inventory(id,code,name,idunit,idunitgroup) values(1,'I01','螺丝',1,1); insert into AA_InventoryUnitPrice(id,code,idinventory,idunit,idunitGroup,rateOfExchange) values(1,'01',1,1,1,1),(2,'02',1,2,1,0.001);" +
                " insert into AA_DocType(id,code,name,docword) values(1,'01','记','记');" +
                " insert into AA_Account(id,code,name,accountingyear,depth,IsEndNode) values(1,'1001','库存现金',2026,1,1),(2,'6001','主营业务收入',2026,1,1);" +
                " insert into GL_Doc(id,code,iddoctype,idperiod,accountingyear,accountingperiod,voucherdate) values(1,'0001',1,@p,2026,1,'2026-03-05'),(2,'0002',1,@p,2026,1,'2026-03-20');" +
                " insert into GL_Entry(id,idDocDTO,summary,idaccount,idcurrency,amountdr,amountcr) values(1,1,'现销',1,1,100,null),(2,1,'现销',2,1,null,100),(3,2,'收款',1,1,250,null),(4,2,'收款',2,1,null,250)",
                new System.Data.SqlClient.SqlParameter("@p", period));
            // The target already has a unit and an item at id 1 under other codes (U09, I09); the
            // price-line assertion lists only I01 rows.
            ds[94].executeNonQuery("insert into AA_Unit(id,code,name) values(1,'U09','米'); insert into AA_Inventory(id,code,name,idunit) values(1,'I09','垫片',1)");
            int port = RestCallerTests.FreePort();
            // Both the source address and ServerConstants.WebPort point at this local REST server
            // on a free port.
            RestCallerTests.Serve(port);
            LocalPubFun.OnTool = true;
            SimulateLoginHelper.SyncTaskID = null;
            SyncRunningTask.StartServiceListen(0, null); // an earlier test's queued messages are not this test's
            // Source and target are the same AccInfo; the account that receives the data is the
            // number passed to Import.
            var src = new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = "[93]账套93", UserName = "a93", UserPwd = "pw93", LoginTime = "2026-05-01", SyncTaskID = "t1" };
            // DocNewCode Origin keeps the source voucher codes, which is why the second import
            // finds 0001 and 0002 already in the target.
            var cfg = new SyncConfigInfo { SourceAcc = src, AimAcc = src, SyncTaskID = "t1",
                FunctionSelection = new List<string> { "计量单位组", "计量单位", "存货", "凭证", "基础档案-科目", "收付结算设置-币种", "凭证类别" },
                Doc = new DocRegular { IsSyncDoc = true, SDPeriod = "2026.1", DocNewCode = DocNewCodeRegular.Origin } };
            string pack = WizardAccountSyncTests.Pack(src, cfg);
            // The web port is saved here and put back in finally, like the patch-version variable
            // set just after it.
            int webPort = ServerConstants.WebPort;
            ServerConstants.WebPort = port;
            Environment.SetEnvironmentVariable("TPLUS_PatchVersion", "13.0");
            string log = "";
            try
            {
                for (int run = 0; run < 2; run++)
                {
                    // The log length before each import is the offset read from afterwards, so log
                    // holds only that run's lines; after the loop it holds the second run's text.
                    // FileShare.ReadWrite lets the read open the file while a writer has it open.
                    long before = File.Exists(Logs.LogFile) ? new FileInfo(Logs.LogFile).Length : 0;
                    WizardAccountSyncTests.Import(pack, 94);
                    using (var s = new FileStream(Logs.LogFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) { s.Seek(before, SeekOrigin.Begin); log = new StreamReader(s).ReadToEnd(); }
                }
            }
            finally
            {
                ServerConstants.WebPort = webPort;
                Environment.SetEnvironmentVariable("TPLUS_PatchVersion", null);
            }
            // Joins columns with "|" and rows with ";", so the two price lines read
            // "I01|U01|1;I01|U02|0.001".
            Func<string, string> rows = sql => string.Join(";", ds[94].findDataTable(sql).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)));
            Assert.Equal("I01|U01|1;I01|U02|0.001", rows("select i.code, u.code, p.rateOfExchange from AA_InventoryUnitPrice p join AA_Inventory i on i.id=p.idinventory join AA_Unit u on u.id=p.idunit order by u.code"));
            // Grouped by voucher id and summing only debits, a second copy of a voucher would
            // appear as an extra row, such as another "0001|100".
            Assert.Equal("0001|100;0002|250", rows("select d.code, sum(e.amountdr) from GL_Doc d join GL_Entry e on e.idDocDTO=d.id group by d.id order by d.code"));
            Assert.Contains("目的账套已经存在凭证编号为0002的凭证", log);
            Assert.Contains("同步成功0条凭证", log);
            Assert.Contains("01: 0001,0002", log); // the failed codes by voucher type
        }
    }
}
