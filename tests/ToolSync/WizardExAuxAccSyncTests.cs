/*
 * Checks that a sync of seven extended auxiliary kinds between two wizard-made accounts creates
 * target rows that are matched by code. For each account, the test signs in, applies the seven
 * items and turns on the partner-class and project options, as the setup pages do. It then seeds
 * the source rows and one existing target income. After that it serves REST on a free port, clears
 * the tool's static state and runs `SyncServiceTests.Move`. `Dispose` clears the tool flag, aborts
 * any task and drops the HTTP context and the user.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AuxAccounting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.Tests.Platform;
using Ufida.T.Tests.Rest;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Xunit;

namespace Ufida.T.Tests.ToolSync
{
    /// <summary>Two accounts the wizard makes (99, 90), the extended auxiliary items applied in both, partner and project classes on; business rows only.</summary>
    public class WizardExAuxAccSyncTests : IDisposable
    {
        public void Dispose() { LocalPubFun.OnTool = false; new Ufida.T.Tool.Sync.Service.SyncServiceHelper().AbortTask(); System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J150_extended_auxiliary_items_created_in_the_target_found_by_code()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "sync-x-" + Guid.NewGuid().ToString("N")));
            string[] tables = { "AA_RdStyle", "AA_InventoryLocation", "AA_ExpenseItem", "AA_Income", "AA_DocumentsUsage", "AA_PartnerClass", "AA_ProjectClass" };
            var ds = new Dictionary<int, DBSession>();
            foreach (int n in new[] { 99, 90 })
            {
                ds[n] = DBSessionFactory.getDBSession(Wizard.MakeAccount(n, "a" + n, "pw" + n, "GL"));
                Wizard.SignIn(n, "a" + n, "pw" + n);
                // The service works on the account signed in just above, so each pass of the loop
                // changes only its own account.
                IAuxiliaryAcconting aux = Ufida.T.EAP.Aop.ServiceFactory.getService<IAuxiliaryAcconting>(); // applied as the auxiliary-items page saves them
                var items = aux.GetAuxiliaryAccounts().Where(d => new[] { "RdStyleDTO", "InvLocationDTO", "ExpenseItemDTO", "IncomeDTO", "DocumentsUsageDTO", "PartnerClassDTO", "ProjectClassDTO" }.Contains(d.DTOName)).ToList();
                // Each item is named ExAuxAcc1 to ExAuxAcc7 in list order.
                for (int i = 0; i < items.Count; i++) { items[i].IsApply = true; items[i].Name = "ExAuxAcc" + (i + 1); }
                Assert.Equal(7, items.Count);
                aux.SaveAuxiliaryAccounts(items);
                foreach (string option in new[] { "IsPartnerClass", "IsProgramDossier" }) // as the option page saves them
                    Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>().Update(new AccInformationDTO { Name = option, Value = "1" });
            }
            // Each source row has id 3 and code 01, and is named after its table without the first
            // three characters, e.g. AA_Income gives Income.
            foreach (string t in tables) ds[99].executeNonQuery("insert into " + t + "(id,code,name) values(3,'01','" + t.Substring(3) + "')");
            // Income 01 already exists in the target, so the sync keeps it with the name 自有
            // instead of adding one.
            ds[90].executeNonQuery("insert into AA_Income(id,code,name) values(1,'01','自有')");
            int port = RestCallerTests.FreePort();
            RestCallerTests.Serve(port);
            LocalPubFun.OnTool = true;
            SimulateLoginHelper.SyncTaskID = null;
            SyncRunningTask.StartServiceListen(0, null); // the messages of an earlier test's import are not this test's
            Func<int, AccInfo> acc = n => new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = "[" + n + "]账套" + n, UserName = "a" + n, UserPwd = "pw" + n, LoginTime = "2026-05-01", SyncTaskID = "t1" };
            SyncServiceTests.Move(new SyncConfigInfo { SourceAcc = acc(99), AimAcc = acc(90), SyncTaskID = "t1",
                FunctionSelection = new List<string> { "出入库类别", "货位", "费用", "收入", "票据用途", "基础档案-往来单位分类", "项目分类" } });
            // Each target table holds one row with id 1 and code 01; group_concat joins every row,
            // so a duplicate or a wrong name would show in the string.
            Assert.Equal("1 01 RdStyle|1 01 InventoryLocation|1 01 ExpenseItem|1 01 自有|1 01 DocumentsUsage|1 01 PartnerClass|1 01 ProjectClass",
                string.Join("|", tables.Select(t => Convert.ToString(ds[90].findValue("select group_concat(id || ' ' || code || ' ' || name) from " + t)))));
        }
    }
}
