/*
 * Drives the sync tool's WinForms wizard pages and its offline import form by reflection, on two
 * accounts served over REST, and checks what the pages write into the SyncConfigInfo and which
 * rows reach the target database. The static constructor makes sure an X display exists. It also
 * starts a timer that every 200 ms finds newly opened message box forms, records their text in
 * boxes and closes them with OK, so a modal box never stalls a test. Each test instance seeds both
 * data sources from account.sql, registers a period service that answers every call with a fixed
 * list, and clears boxes. Dispose undoes the registration and the tool's static switches and
 * aborts any running task. Field, Click and Pump are shared helpers, also used by the other test
 * classes, to reach private controls, run handlers and wait for progress text.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using System.Windows.Forms;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.Tests.ToolSync;
using Ufida.T.Tool.Sync;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Service;
using Xunit;
using ThreadState = System.Threading.ThreadState;

namespace Ufida.T.Tests.SyncTool
{
    /// <summary>
    /// The tool's pages (041) as the wizard drives them (SyncController, the buttons' handlers) on two accounts of the REST server of
    /// tests/042, each with tests/data/041/account.sql. WinForms on the X display (a private Xvfb where none is set); a message box is
    /// answered OK and its text kept.
    /// </summary>
    public class SyncToolTests : IDisposable
    {
        /// <summary>
        /// Static, so it is shared by every test; the constructor clears it after setup, so
        /// Single() and Last() see only the boxes of the running test.
        /// </summary>
        private static readonly List<string> boxes = new List<string>();
        /// <summary>
        /// Kept in a static field so the timer stays referenced, and keeps ticking, for the life of
        /// the process.
        /// </summary>
        private static readonly System.Threading.Timer answer;
        private readonly SyncConfigInfo cfg;

        static SyncToolTests()
        {
            // Starts a private Xvfb only when no display is set; under an existing X session that
            // display is used.
            if (Environment.GetEnvironmentVariable("DISPLAY") == null)
            {
                // it prints its display's number and ends when this process has ended
                string watch = "Xvfb -displayfd 1 -screen 0 1280x1024x24 & while kill -0 " + Process.GetCurrentProcess().Id + " 2>/dev/null; do sleep 1; done; kill $!";
                // -displayfd 1 makes Xvfb write the display number it picked to standard output,
                // and the kill -0 loop stops it ($!) once this process id is gone.
                Process x = Process.Start(new ProcessStartInfo("sh", "-c \"" + watch + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
                // ReadLine blocks until Xvfb has printed its number, so DISPLAY is set before any
                // form is created.
                Environment.SetEnvironmentVariable("DISPLAY", ":" + x.StandardOutput.ReadLine());
            }
            // A box still open on the next tick is queued only once, because HashSet.Add returns
            // false for a form already seen.
            HashSet<Form> seen = new HashSet<Form>();
            answer = new System.Threading.Timer(_ =>
            {
                // Enumerating OpenForms while another thread opens or closes a form can throw
                // InvalidOperationException; that tick is dropped and the next one retries.
                try
                {
                    // The box form is matched by its type name and its private msgbox_text field;
                    // the work runs on the form's own thread through BeginInvoke, and setting
                    // DialogResult closes the modal box with OK.
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm" && seen.Add(f)).ToList())
                        f.BeginInvoke((MethodInvoker)(() => { lock (boxes) boxes.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)); f.DialogResult = DialogResult.OK; }));
                }
                catch (InvalidOperationException) { }
            }, null, 200, 200);
        }

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from freshly opened and
        /// seeded accounts; accs[0] is the source and accs[1] the target.
        /// </summary>
        public SyncToolTests()
        {
            AccInfo[] accs = SyncServiceTests.Open();
            // The same statements go into both data sources; splitting on ';' and keeping only
            // pieces that contain "insert" drops every other statement in the script.
            foreach (string ds in new[] { "SrcDs", "DstDs" })
                foreach (string sql in File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "041", "account.sql")).Split(';').Where(s => s.Contains("insert")))
                    SyncServiceTests.Sql(ds, sql);
            // Only the source gets the two departments, 01 at the top and 0101 under it; J147 and
            // J148 expect both in the target with their parent codes.
            SyncServiceTests.Sql("SrcDs", "insert into AA_Department(id,code,name,idparent,isEndNode) values(1,'01','总部',null,0),(2,'0101','财务部',1,1)");
            // The proxy answers every call with an empty period list; the last-day test registers
            // its own one-period list instead.
            ServiceFactory.Register(typeof(IPeriodService), new Answer(typeof(IPeriodService), new List<PeriodDTO>()).GetTransparentProxy()); // no period service here
            cfg = new SyncConfigInfo { SourceAcc = accs[0], AimAcc = accs[1], SyncTaskID = "t1" };
            // Cleared after setup, so any box raised while seeding doesn't count toward a test's
            // assertions.
            lock (boxes) boxes.Clear();
        }

        /// <summary>
        /// Resets the static state tests change (period service, ContextManager.FunctionSelection
        /// set by J147, LocalPubFun.OnTool) and aborts any sync task still running, so the next
        /// test starts without it.
        /// </summary>
        public void Dispose()
        {
            ServiceFactory.Register(typeof(IPeriodService), null);
            Ufida.T.Tool.Sync.ContextManager.FunctionSelection = null;
            LocalPubFun.OnTool = false;
            new SyncServiceHelper().AbortTask();
        }

        /// <summary>
        /// GetField with NonPublic and Instance finds only fields declared on the runtime type, not
        /// private ones of its base classes; an unknown name makes GetValue fail on a null
        /// FieldInfo.
        /// </summary>
        internal static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>A button's handler, as its click runs it.</summary>
        internal static void Click(object form, string handler)
        {
            // GetMethod does not return private methods declared on a base class, so the loop
            // walks up to the first type declaring handler(object, EventArgs); if no type has it,
            // t becomes null and the call throws.
            Type t = form.GetType();
            while (t.GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(EventArgs) }, null) == null) t = t.BaseType;
            t.GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(EventArgs) }, null).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        /// <summary>Lets the page show what the tool's threads send it, until the text comes.</summary>
        internal static void Pump(ListBox list, string text)
        {
            // Up to 1200 rounds of 50 ms, about a minute; DoEvents runs the messages the tool's
            // threads post to this UI thread, without which no new list item would appear.
            for (int i = 0; i < 1200 && !list.Items.Cast<object>().Any(o => o.ToString().Contains(text)); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            // Fails the test if the text never arrived within the wait.
            Assert.Contains(list.Items.Cast<object>(), o => o.ToString().Contains(text));
        }

        private static string[] TargetDepartments()
        {
            // Each row becomes "code|parent code"; the left join leaves a top-level department's
            // parent empty, so 01 gives "01|" and 0101 under it gives "0101|01".
            return DBSessionFactory.getDBSession("DstDs").findDataTable("select d.code, p.code from AA_Department d left join AA_Department p on p.id=d.idparent order by d.code")
                .Rows.Cast<System.Data.DataRow>().Select(r => r[0] + "|" + r[1]).ToArray();
        }

        /// <summary>The page's buttons (下一步, 同步 ...) lie on the page, where the mouse reaches them.</summary>
        private static void AssertButtonsOnPage(Form page)
        {
            // The message names the button's text, its bounds and the page's client size for any
            // button outside the page.
            Assert.All(page.Controls.OfType<Button>(), b => Assert.True(page.ClientRectangle.Contains(b.Bounds), b.Text + " " + b.Bounds + " off " + page.ClientSize));
        }

        [Fact]
        public void J145_voucher_page_refuses_without_the_voucher_right_then_takes_the_period_and_numbering()
        {
            SyncController wizard = new SyncController(cfg, new SyncConfig());
            wizard.Show(0);
            AssertButtonsOnPage(wizard.CurrentForm);
            // Ticking voucher sync makes the next step check the voucher rights.
            Field<CheckBox>(wizard.CurrentForm, "ch_Doc").Checked = true;
            Click(wizard.CurrentForm, "btnNext_Click");
            Assert.IsType<DocOption>(wizard.CurrentForm);
            // With no right in either account the page stays put and raises exactly one box.
            Assert.Contains("无凭证查看权限", boxes.Single());
            // Granting the read right in the source moves the refusal on to the add right, checked
            // in the target.
            SyncServiceTests.Sql("SrcDs", "insert into EAP_HoldFunctionAuth(menucode,name,idactor) values('GL0101','Read','1')");
            Click(wizard.CurrentForm, "btnNext_Click");
            Assert.IsType<DocOption>(wizard.CurrentForm);
            Assert.Contains("无凭证添加权限", boxes.Last());
            SyncServiceTests.Sql("DstDs", "insert into EAP_HoldFunctionAuth(menucode,name,idactor) values('GL0101','Add','1')");
            Click(wizard.CurrentForm, "btnNext_Click");
            Assert.IsType<ArchiveOption>(wizard.CurrentForm);
            Assert.True(cfg.Doc.IsSyncDoc);
            Assert.Equal("2026.01", cfg.Doc.SDPeriod);
            Assert.Equal(DocNewCodeRegular.AimAccountCodeRegular, cfg.Doc.DocNewCode);
        }

        [Fact]
        public void J146_archive_page_maps_voucher_types_and_the_function_filter_names_the_servers_captions()
        {
            // Every target voucher type gets the same name, so the test can pick it by that name
            // in the grid.
            SyncServiceTests.Sql("DstDs", "update AA_DocType set name='记账'");
            SyncController wizard = new SyncController(cfg, new SyncConfig());
            wizard.Show(1);
            DataGridView grid = Field<DataGridView>(wizard.CurrentForm, "dataGridView1");
            // The mapping column starts empty because no target type matches the source type by
            // name; the test fills it by hand.
            Assert.Null(grid.Rows[0].Cells[1].Value);
            grid.Rows[0].Cells[1].Value = "记账";
            Field<CheckBox>(wizard.CurrentForm, "cb_BaseDoc").Checked = true;
            Click(wizard.CurrentForm, "btnNext_Click");
            Assert.IsType<SyncProgress>(wizard.CurrentForm);
            AssertButtonsOnPage(wizard.CurrentForm);
            // The mapping is stored as "source name|target name".
            Assert.Equal("记|记账", cfg.AA.AADocType);
            Assert.Equal(AARange.AllRelatedToVouch, cfg.AA.AASyncRange);

            // Checking every item and confirming must name each concrete SyncBase subclass with a
            // parameterless constructor by its ModelName; Except leaves the captions the filter
            // missed, which must be none.
            FormFunctionSelection filter = new FormFunctionSelection();
            Click(filter, "FormFunctionSelection_Load");
            CheckedListBox list = Field<CheckedListBox>(filter, "checkedListBox1");
            for (int i = 0; i < list.Items.Count; i++) list.SetItemChecked(i, true);
            Click(filter, "button1_Click");
            IEnumerable<string> captions = typeof(SyncBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(SyncBase)) && t.GetConstructor(Type.EmptyTypes) != null)
                .Select(t => ((SyncBase)Activator.CreateInstance(t)).ModelName);
            Assert.Empty(captions.Except(filter.FunctionSelection));
        }

        [Fact]
        public void J145_voucher_page_presets_the_login_period_also_on_its_last_day()
        {
            // One period, December 2026, whose EndDate equals the login day set next.
            ServiceFactory.Register(typeof(IPeriodService), new Answer(typeof(IPeriodService), new List<PeriodDTO> { new PeriodDTO { CurrentYear = 2026, CurrentPeriod = 12, BeginDate = new DateTime(2026, 12, 1), EndDate = new DateTime(2026, 12, 31) } }).GetTransparentProxy());
            cfg.AimAcc.LoginTime = "2026-12-31";
            SyncController wizard = new SyncController(cfg, new SyncConfig());
            wizard.Show(0);
            // The period is preset even though the login day is the period's last day.
            Assert.Equal("2026.12", Field<ComboBox>(wizard.CurrentForm, "cb_Perid").Text);
        }

        [Fact]
        public void J146_archive_page_maps_a_voucher_type_to_the_target_one_that_differs_only_in_case()
        {
            // Source "Pz" and target "PZ" differ only in case; the page presets "PZ" and stores
            // "Pz|PZ".
            SyncServiceTests.Sql("SrcDs", "update AA_DocType set name='Pz'");
            SyncServiceTests.Sql("DstDs", "update AA_DocType set name='PZ'");
            SyncController wizard = new SyncController(cfg, new SyncConfig());
            wizard.Show(1);
            Assert.Equal("PZ", Field<DataGridView>(wizard.CurrentForm, "dataGridView1").Rows[0].Cells[1].Value);
            Field<CheckBox>(wizard.CurrentForm, "cb_BaseDoc").Checked = true;
            Click(wizard.CurrentForm, "btnNext_Click");
            Assert.Equal("Pz|PZ", cfg.AA.AADocType);
        }

        [Fact]
        public void J151_a_wrong_password_is_shown_as_a_message_and_the_tool_ends()
        {
            // Arguments in the order the entry point reads them: source server and account, target
            // server and account, user, password, date and "autorun"; the password "bad" makes the
            // source login fail.
            string[] args = { cfg.SourceAcc.ServerIP, cfg.SourceAcc.Acc, cfg.AimAcc.ServerIP, cfg.AimAcc.Acc, "demo", "bad", "2026-12-13", "autorun" };
            // Runs the tool's entry point on this thread; the timer answers the failure box.
            typeof(SyncController).Assembly.EntryPoint.Invoke(null, new object[] { args });
            Assert.Equal("账套[1]src登录失败", boxes.Single());
        }

        [Fact]
        public void J147_sync_button_runs_extract_download_upload_import_and_shows_the_progress()
        {
            // Limits the sync to the department archive, so only the two seeded departments move.
            Ufida.T.Tool.Sync.ContextManager.FunctionSelection = new List<string> { "基础档案-部门" };
            SyncController wizard = new SyncController(cfg, new SyncConfig());
            wizard.Show(2);
            // The button starts the work on the tool's own threads; Pump waits for the completion
            // text.
            Click(wizard.CurrentForm, "btnSync_Click");
            Pump(Field<ListBox>(wizard.CurrentForm, "listBox1"), "同步完成");
            Assert.Contains(Field<ListBox>(wizard.CurrentForm, "listBox1").Items.Cast<object>(), o => o.ToString().EndsWith("基础档案-部门开始同步"));
            Assert.Equal(new[] { "01|", "0101|01" }, TargetDepartments());
        }

        [Fact]
        public void J148_offline_package_imported_into_the_local_account_of_the_same_patch_version()
        {
            // the package: the source's blocks of an online extraction (the program has no export), zipped with package.bin
            cfg.FunctionSelection = new List<string> { "基础档案-部门" };
            // Limits the extraction to departments, whose block files are then downloaded into the
            // zip.
            List<SendObjectFileInfomation> files = SyncServiceTests.Extract(cfg);
            string pack = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".tsyncpack");
            using (ZipArchive zip = new ZipArchive(File.Create(pack), ZipArchiveMode.Create))
            {
                Action<string, byte[]> put = (name, data) => { using (Stream s = zip.CreateEntry(name).Open()) s.Write(data, 0, data.Length); };
                // The header's SourcePatchVersion "13.0" matches TPLUS_PatchVersion set below, so
                // the form's version check passes.
                put("package.bin", CommonHelper.SerializeObjectToByte(new SyncPackageHelper.ImportResult { ExportTime = DateTime.Now, SourcePatchVersion = "13.0", Config = cfg, FileInfos = files }));
                foreach (SendObjectFileInfomation f in files) put("blocks/" + f.objectName, (byte[])SyncServiceTests.Call(cfg.SourceAcc, "DownLoadBlockFile", f.objectName));
            }
            while ((ThreadState)SyncServiceTests.Call(cfg.SourceAcc, "GetThreadState") != ThreadState.Stopped) Thread.Sleep(100);
            int webPort = ServerConstants.WebPort;
            // ServerIP has the form "host:port"; the old value is restored in finally even if the
            // import fails.
            ServerConstants.WebPort = int.Parse(cfg.SourceAcc.ServerIP.Split(':')[1]); // the form's fixed 127.0.0.1/tplus: this machine's web app
            Environment.SetEnvironmentVariable("TPLUS_PatchVersion", "13.0");
            try
            {
                OfflineImportForm form = new OfflineImportForm();
                form.Show();
                // Sets the private package path, then LoadPackage reads the package from it.
                typeof(OfflineImportForm).GetField("_pkgPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, pack);
                typeof(OfflineImportForm).GetMethod("LoadPackage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                Field<TextBox>(form, "txtUserName").Text = "demo";
                Field<TextBox>(form, "txtPwd").Text = "pw";
                Click(form, "btnLoadAccounts_Click");
                // Picks the second account in the loaded list.
                Field<ComboBox>(form, "cbAccount").SelectedIndex = 1;
                Click(form, "btnImport_Click");
                Pump(Field<ListBox>(form, "listBoxMsg"), "导入流程结束，"); // the end the form waits for (the target's sync thread stopped), not "等待导入流程结束..." of the start
                Assert.Contains(Field<ListBox>(form, "listBoxMsg").Items.Cast<object>(), o => o.ToString().Contains("版本校验通过"));
                Assert.Equal(new[] { "01|", "0101|01" }, TargetDepartments());
                form.Close();
            }
            finally
            {
                ServerConstants.WebPort = webPort;
                Environment.SetEnvironmentVariable("TPLUS_PatchVersion", null);
            }
        }

        /// <summary>A service that gives every call one answer.</summary>
        private class Answer : RealProxy
        {
            private readonly object value;

            /// <summary>
            /// RealProxy builds a transparent proxy implementing service; every method called
            /// through it lands in Invoke.
            /// </summary>
            public Answer(Type service, object value) : base(service)
            {
                this.value = value;
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                // Returns the same value for any method, with no out arguments.
                return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
