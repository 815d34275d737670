/*
 * Builds two accounts with the setup wizard, applies four auxiliary item kinds in each, seeds one
 * row into each of four source archive tables, and checks that an offline package of the source,
 * imported through the tool's form, brings those rows into the target. Pack and Import are reused
 * by WizardSyncArchiveCodesTests: Pack extracts over REST, zips the result and waits for the
 * source thread to stop; Import drives OfflineImportForm into a numbered account and waits for its
 * end message. Dispose clears the tool flag, aborts the task and clears the HTTP context and
 * signed-in user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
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
using ThreadState = System.Threading.ThreadState;

namespace Ufida.T.Tests.SyncTool
{
    /// <summary>Two accounts the wizard makes (86, 87), business rows only; the tool's offline import (J148) of the source's extraction (J149) into the target (J150).</summary>
    public class WizardAccountSyncTests : IDisposable
    {
        public void Dispose() { LocalPubFun.OnTool = false; new Ufida.T.Tool.Sync.Service.SyncServiceHelper().AbortTask(); System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J148_J149_J150_persons_inventories_partners_and_warehouses_imported_into_a_wizard_made_account_chosen_from_the_list()
        {
            // Makes sure SyncToolTests' static constructor has run even when this class runs
            // first.
            RuntimeHelpers.RunClassConstructor(typeof(SyncToolTests).TypeHandle); // the X display, message boxes answered OK
            // A fresh temp folder each run, so accounts 86 and 87 don't collide with those of an
            // earlier run.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "sync-w-" + Guid.NewGuid().ToString("N")));
            var ds = new Dictionary<int, DBSession>();
            foreach (int n in new[] { 86, 87 })
            {
                ds[n] = DBSessionFactory.getDBSession(Wizard.MakeAccount(n, "a" + n, "pw" + n, "GL"));
                // Signing in first makes the auxiliary service work on account n.
                Wizard.SignIn(n, "a" + n, "pw" + n);
                IAuxiliaryAcconting aux = Ufida.T.EAP.Aop.ServiceFactory.getService<IAuxiliaryAcconting>(); // applied as the auxiliary-items page saves them
                var items = aux.GetAuxiliaryAccounts().Where(d => new[] { "PersonDTO", "InventoryDTO", "PartnerDTO", "WarehouseDTO" }.Contains(d.DTOName)).ToList();
                foreach (var d in items) { d.IsApply = true; d.Name = d.AAType == 0 ? d.Name : "ExAuxAcc1"; }
                // Fails if the wizard's account lacks any of the four kinds.
                Assert.Equal(4, items.Count);
                aux.SaveAuxiliaryAccounts(items);
            }
            ds[86].executeNonQuery("insert into AA_Person(id,code,name) values(1,'P01','张三'); insert into AA_Inventory(id,code,name) values(1,'I01','螺丝');" +
                " insert into AA_Partner(id,code,name) values(1,'C01','华联'); insert into AA_Warehouse(id,code,name) values(1,'W01','总仓')");
            int port = RestCallerTests.FreePort();
            RestCallerTests.Serve(port);
            LocalPubFun.OnTool = true;
            SimulateLoginHelper.SyncTaskID = null;
            // The package is built from the source alone; the target is chosen later from the
            // form's account list.
            var src = new AccInfo { ServerIP = "127.0.0.1:" + port, Acc = "[86]账套86", UserName = "a86", UserPwd = "pw86", LoginTime = "2026-05-01", SyncTaskID = "t1" };
            var cfg = new SyncConfigInfo { SourceAcc = src, AimAcc = src, SyncTaskID = "t1", FunctionSelection = new List<string> { "基础档案-人员", "存货", "基础档案-往来单位", "仓库" } };
            string pack = Pack(src, cfg);
            int webPort = ServerConstants.WebPort;
            // The import form reaches the local web app on WebPort, so it is pointed at the REST
            // server started here.
            ServerConstants.WebPort = port;
            Environment.SetEnvironmentVariable("TPLUS_PatchVersion", "13.0");
            try
            {
                Import(pack, 87);
            }
            finally
            {
                ServerConstants.WebPort = webPort;
                Environment.SetEnvironmentVariable("TPLUS_PatchVersion", null);
            }
            // group_concat lists every row of each target table, so each must hold exactly the one
            // seeded row, e.g. "P01 张三" for AA_Person.
            Assert.Equal("P01 张三|I01 螺丝|C01 华联|W01 总仓", string.Join("|", new[] { "AA_Person", "AA_Inventory", "AA_Partner", "AA_Warehouse" }.Select(t => Convert.ToString(ds[87].findValue("select group_concat(code || ' ' || name) from " + t)))));
        }

        /// <summary>The source's extraction written as the tool's package file (package.bin and its blocks).</summary>
        internal static string Pack(AccInfo src, SyncConfigInfo cfg)
        {
            List<SendObjectFileInfomation> files = SyncServiceTests.Extract(cfg);
            string pack = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tsyncpack");
            using (ZipArchive zip = new ZipArchive(File.Create(pack), ZipArchiveMode.Create))
            {
                Action<string, byte[]> put = (name, data) => { using (Stream s = zip.CreateEntry(name).Open()) s.Write(data, 0, data.Length); };
                put("package.bin", CommonHelper.SerializeObjectToByte(new SyncPackageHelper.ImportResult { ExportTime = DateTime.Now, SourcePatchVersion = "13.0", Config = cfg, FileInfos = files }));
                foreach (SendObjectFileInfomation f in files) put("blocks/" + f.objectName, (byte[])SyncServiceTests.Call(src, "DownLoadBlockFile", f.objectName));
            }
            while ((ThreadState)SyncServiceTests.Call(src, "GetThreadState") != ThreadState.Stopped) Thread.Sleep(100);
            return pack;
        }

        /// <summary>The offline import form: the package imported into account n, signed in as its admin and chosen from the list (one window an import).</summary>
        internal static void Import(string pack, int n)
        {
            OfflineImportForm form = new OfflineImportForm();
            form.Show();
            typeof(OfflineImportForm).GetField("_pkgPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, pack);
            typeof(OfflineImportForm).GetMethod("LoadPackage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
            SyncToolTests.Field<TextBox>(form, "txtUserName").Text = "a" + n;
            SyncToolTests.Field<TextBox>(form, "txtPwd").Text = "pw" + n;
            SyncToolTests.Click(form, "btnLoadAccounts_Click");
            ComboBox list = SyncToolTests.Field<ComboBox>(form, "cbAccount");
            // Picks the row named "[n]账套n" rather than a fixed index; if none matches, FindIndex
            // gives -1 and nothing stays selected.
            list.SelectedIndex = ((DataTable)list.DataSource).Rows.Cast<DataRow>().ToList().FindIndex(r => r["AccountName"].ToString() == "[" + n + "]账套" + n);
            SyncToolTests.Click(form, "btnImport_Click");
            SyncToolTests.Pump(SyncToolTests.Field<ListBox>(form, "listBoxMsg"), "导入流程结束，");
            form.Close();
        }
    }
}
