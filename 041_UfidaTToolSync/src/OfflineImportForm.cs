/*
 * Drives an offline import on the target server in two background stages. Choosing a package
 * starts LoadPackage on a worker thread. It unpacks and checks the package with
 * SyncPackageHelper.Import, compares the package's source patch version with the local server's,
 * and keeps the result in _pkg only if both versions are present and equal. Fetching accounts
 * binds the target account list, and the import button needs both a loaded package and a selected
 * account. The import worker copies the package's block files to a temp folder, logs in to the
 * target account, hands the serialized config and file list to the sync service, then polls until
 * that service's thread ends.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using ThreadState = System.Threading.ThreadState;

namespace Ufida.T.Tool.Sync
{
    /// <summary>
    /// 离线导入界面（目标服务器）。
    /// 校验同步包 -> 获取目标账套 -> 还原分块数据文件 -> 调用同步引擎执行导入 -> 等待结束。
    /// </summary>
    public class OfflineImportForm : Form
    {
        private System.Windows.Forms.TextBox txtPackage;
        private System.Windows.Forms.Button btnBrowse;
        private System.Windows.Forms.TextBox txtUserName;
        private System.Windows.Forms.TextBox txtPwd;
        private System.Windows.Forms.ComboBox cbAccount;
        private System.Windows.Forms.Button btnLoadAccounts;
        private System.Windows.Forms.ListBox listBoxMsg;
        private System.Windows.Forms.Button btnImport;
        private System.Windows.Forms.Button btnLog;
        private System.Windows.Forms.Button btnClose;

        // 已校验通过的同步包内容(导入时使用)
        private SyncPackageHelper.ImportResult _pkg;
        /// <summary>
        /// Path of the package picked in the browse dialog; it is written on the UI thread before
        /// LoadPackage starts, and LoadPackage reads it on the worker thread.
        /// </summary>
        private string _pkgPath = string.Empty;

        public OfflineImportForm()
        {
            this.InitializeUI();
        }

        /// <summary>
        /// Builds every control in code with fixed positions on a fixed-size form. The package box
        /// is read-only, so a path can only come from the browse dialog. The import button starts
        /// disabled until LoadPackage or the account fetch turns it on.
        /// </summary>
        private void InitializeUI()
        {
            this.Text = "畅捷通T+同步工具 - 离线导入";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Size = new System.Drawing.Size(640, 520);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;

            var lblPkg = new System.Windows.Forms.Label();
            lblPkg.Text = "同步包文件：";
            lblPkg.Location = new System.Drawing.Point(20, 22);
            lblPkg.AutoSize = true;
            this.txtPackage = new System.Windows.Forms.TextBox();
            this.txtPackage.Location = new System.Drawing.Point(110, 18);
            this.txtPackage.Width = 390;
            this.txtPackage.ReadOnly = true;
            this.btnBrowse = new System.Windows.Forms.Button();
            this.btnBrowse.Text = "浏览...";
            this.btnBrowse.Location = new System.Drawing.Point(510, 16);
            this.btnBrowse.Width = 75;
            this.btnBrowse.Click += new EventHandler(this.btnBrowse_Click);

            var lblUser = new System.Windows.Forms.Label();
            lblUser.Text = "目标账套用户名：";
            lblUser.Location = new System.Drawing.Point(20, 58);
            lblUser.AutoSize = true;
            this.txtUserName = new System.Windows.Forms.TextBox();
            this.txtUserName.Location = new System.Drawing.Point(130, 54);
            this.txtUserName.Width = 150;

            var lblPwd = new System.Windows.Forms.Label();
            lblPwd.Text = "密码：";
            lblPwd.Location = new System.Drawing.Point(300, 58);
            lblPwd.AutoSize = true;
            this.txtPwd = new System.Windows.Forms.TextBox();
            this.txtPwd.Location = new System.Drawing.Point(350, 54);
            this.txtPwd.Width = 120;
            this.txtPwd.UseSystemPasswordChar = true;

            this.btnLoadAccounts = new System.Windows.Forms.Button();
            this.btnLoadAccounts.Text = "获取账套";
            this.btnLoadAccounts.Location = new System.Drawing.Point(510, 52);
            this.btnLoadAccounts.Width = 75;
            this.btnLoadAccounts.Click += new EventHandler(this.btnLoadAccounts_Click);

            var lblAcc = new System.Windows.Forms.Label();
            lblAcc.Text = "目标账套：";
            lblAcc.Location = new System.Drawing.Point(20, 96);
            lblAcc.AutoSize = true;
            this.cbAccount = new System.Windows.Forms.ComboBox();
            this.cbAccount.Location = new System.Drawing.Point(110, 92);
            this.cbAccount.Width = 300;
            this.cbAccount.DropDownStyle = ComboBoxStyle.DropDownList;

            this.listBoxMsg = new System.Windows.Forms.ListBox();
            this.listBoxMsg.Location = new System.Drawing.Point(20, 130);
            this.listBoxMsg.Size = new System.Drawing.Size(590, 290);
            this.listBoxMsg.HorizontalScrollbar = true;

            this.btnImport = new System.Windows.Forms.Button();
            this.btnImport.Text = "开始导入";
            this.btnImport.Location = new System.Drawing.Point(320, 435);
            this.btnImport.Width = 90;
            this.btnImport.Enabled = false;
            this.btnImport.Click += new EventHandler(this.btnImport_Click);

            this.btnLog = new System.Windows.Forms.Button();
            this.btnLog.Text = "打开日志";
            this.btnLog.Location = new System.Drawing.Point(420, 435);
            this.btnLog.Width = 75;
            this.btnLog.Click += new EventHandler(this.btnLog_Click);

            this.btnClose = new System.Windows.Forms.Button();
            this.btnClose.Text = "关闭";
            this.btnClose.Location = new System.Drawing.Point(505, 435);
            this.btnClose.Width = 75;
            // Closing raises OnFormClosed, which removes the unpacked folder of any package still
            // held.
            this.btnClose.Click += new EventHandler((sender, e) => this.Close());

            this.Controls.AddRange(new System.Windows.Forms.Control[]
            {
                lblPkg, this.txtPackage, this.btnBrowse,
                lblUser, this.txtUserName,
                lblPwd, this.txtPwd,
                this.btnLoadAccounts,
                lblAcc, this.cbAccount,
                this.listBoxMsg,
                this.btnImport, this.btnLog, this.btnClose
            });
        }

        /// <summary>
        /// Adds a line prefixed with the local time as HH:mm:ss and scrolls so the newest line is
        /// visible. It goes through SafeUiInvoke, so worker threads can call it, and Invoke waits
        /// for the UI thread, which keeps lines in call order.
        /// </summary>
        private void Msg(string text)
        {
            this.SafeUiInvoke(() =>
            {
                this.listBoxMsg.Items.Add(DateTime.Now.ToString("HH:mm:ss") + " " + text);
                this.listBoxMsg.TopIndex = this.listBoxMsg.Items.Count - 1;
            });
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog())
            {
                dlg.Title = "选择离线同步包";
                dlg.Filter = "离线同步包 (*.tsyncpack)|*.tsyncpack";
                // Cancelling the dialog leaves the current path, package and buttons untouched.
                if (dlg.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                this._pkgPath = dlg.FileName;
                this.txtPackage.Text = this._pkgPath;
                // 校验与版本比对较慢, 放后台线程执行 (UI 保持响应并显示进度)
                this.btnBrowse.Enabled = false;
                this.btnLoadAccounts.Enabled = false;
                this.btnImport.Enabled = false;
                this.UseWaitCursor = true;
                this.Msg("开始校验同步包（含完整性校验与版本比对，数据量较大时需要一些时间，请耐心等待）...");
                // The three buttons disabled above come back only through the finally block of
                // LoadPackage, which runs whether the check succeeds or fails.
                var t = new Thread(this.LoadPackage) { IsBackground = true };
                t.Start();
            }
        }

        /// <summary>
        /// 在后台线程执行: 解包并校验(Import) + 版本比对 + 恢复 UI
        /// </summary>
        private void LoadPackage()
        {
            try
            {
                this.Msg("正在校验同步包: " + Path.GetFileName(this._pkgPath));
                // Runs on a worker thread, so _pkg is only read by the UI once the finally block
                // re-enables the buttons; a failed Import leaves _pkg null.
                if (this._pkg != null)
                {
                    // A package loaded earlier is dropped and its unpacked folder removed before
                    // the new one is checked, so at most one unpacked folder is kept at a time.
                    string oldDir = this._pkg.BlocksDir;
                    this._pkg = null;
                    SyncPackageHelper.CleanupImport(oldDir);
                }
                this._pkg = SyncPackageHelper.Import(this._pkgPath);
                this.Msg(string.Format("包校验通过。导出时间: {0}，源端补丁版本: {1}",
                    this._pkg.ExportTime, this._pkg.SourcePatchVersion));
                // The data file count is read from the unpacked folder and is 0 if that folder
                // does not exist.
                this.Msg("包内容: 同步对象 " + this._pkg.FileInfos.Count + " 个，数据文件 " +
                         (Directory.Exists(this._pkg.BlocksDir) ? Directory.GetFiles(this._pkg.BlocksDir).Length : 0) + " 个");

                // 版本一致性校验
                this.Msg("正在获取本机补丁版本并与源端比对...");
                // An empty result from the local server is treated the same as a version missing
                // from the package.
                string localVer = LoginControl.GetVersion("127.0.0.1/tplus");
                this.Msg("本机补丁版本: " + (string.IsNullOrEmpty(localVer) ? "(获取失败)" : localVer));
                // Either version empty blocks the import. SafeUiMessageBox waits until the box is
                // closed, so the cleanup, the return and the finally block run only after the user
                // dismisses it; _pkg is then null and the import button stays disabled.
                if (string.IsNullOrEmpty(this._pkg.SourcePatchVersion) || string.IsNullOrEmpty(localVer))
                {
                    this.SafeUiMessageBox(string.Format(
                        "无法获取补丁编译版本，禁止导入！\r\n源端(导出)版本: {0}\r\n本机(导入)版本: {1}\r\n请确认两端T+服务正常后重试。",
                        string.IsNullOrEmpty(this._pkg.SourcePatchVersion) ? "(包内缺失)" : this._pkg.SourcePatchVersion,
                        string.IsNullOrEmpty(localVer) ? "(获取失败)" : localVer));
                    this.Msg("版本校验失败（无法获取版本），导入已终止。");
                    string bd = this._pkg.BlocksDir;
                    this._pkg = null;
                    SyncPackageHelper.CleanupImport(bd);
                    return;
                }
                // Versions are compared ordinally and ignoring only case, so any other difference,
                // even one character, stops the import and removes the unpacked folder.
                if (!string.Equals(localVer, this._pkg.SourcePatchVersion, StringComparison.OrdinalIgnoreCase))
                {
                    this.SafeUiMessageBox(string.Format(
                        "版本不一致，禁止导入！\r\n源端(导出)版本: {0}\r\n本机(导入)版本: {1}\r\n请将两端升级到相同补丁版本后重试。",
                        this._pkg.SourcePatchVersion, localVer));
                    this.Msg("版本校验失败，导入已终止。");
                    // 版本不一致时立即清理解包目录
                    string bd = this._pkg.BlocksDir;
                    this._pkg = null;
                    SyncPackageHelper.CleanupImport(bd);
                    return;
                }
                this.Msg("版本校验通过。请输入目标账套用户名密码并获取账套。");
            }
            catch (Exception ex)
            {
                // Any exception from Import or the version query ends here. _pkg keeps whatever it
                // held at that moment, so an exception thrown after Import returned leaves that
                // package loaded.
                this.Msg("同步包校验失败: " + ex.Message);
                this.SafeUiMessageBox("同步包校验失败：\r\n" + ex.Message);
            }
            finally
            {
                // Runs on every exit path. The import button is enabled only if a package passed
                // and an account is already selected, for example when a package is reloaded after
                // accounts were fetched earlier.
                this.SafeUiInvoke(() =>
                {
                    this.UseWaitCursor = false;
                    this.btnBrowse.Enabled = true;
                    this.btnLoadAccounts.Enabled = true;
                    this.btnImport.Enabled = this._pkg != null && this.cbAccount.SelectedValue != null;
                });
            }
        }

        // 账套名称规范化为 "[编号]名称" 格式, 如 "[116]trade"
        private static string NormalizeAccName(string dsName)
        {
            // Null or empty input returns an empty string.
            string acc = string.Empty;
            if (!string.IsNullOrEmpty(dsName))
            {
                // The name part is everything after the last ']'; for "[116]trade" that starts at
                // index 5 and gives "trade".
                acc = dsName.Substring(dsName.LastIndexOf(']') + 1);
                // The id starts just after '[' and has length IndexOf(']') - 1; for "[116]trade"
                // that is start 1, length 3, giving "116".
                string accId = dsName.Substring(dsName.IndexOf('[') + 1, dsName.IndexOf(']') - 1);
                // Converting through Int32 drops leading zeros, so "[0116]trade" becomes
                // "[116]trade"; a non-numeric id makes Convert.ToInt32 throw.
                acc = "[" + Convert.ToInt32(accId) + "]" + acc;
            }
            return acc;
        }

        /// <summary>
        /// Runs on the UI thread and holds it while the local server answers. An empty or
        /// whitespace user name stops before any call is made.
        /// </summary>
        private void btnLoadAccounts_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.txtUserName.Text.Trim()))
            {
                CommonHelper.WarnMessageBoxOfHasOk("请输入目标账套用户名！");
                return;
            }
            try
            {
                // 密码按现有机制做MD5后调用登录接口取账套列表
                string pwd = CommonHelper.EncodeMD5(this.txtPwd.Text);
                // The local version is fetched again here and passed to the account list query
                // together with the hashed password.
                string ver = LoginControl.GetVersion("127.0.0.1/tplus");
                DataTable dt = LoginControl.GetAccountList(
                    "127.0.0.1/tplus", this.txtUserName.Text.Trim(), pwd, ver, string.Empty);
                if (dt == null || dt.Rows.Count == 0)
                {
                    CommonHelper.WarnMessageBoxOfHasOk("未获取到账套，请检查用户名密码。");
                    return;
                }
                // AccountName is shown in the list and AccountID becomes SelectedValue, which
                // btnImport_Click passes on as the account id. Selecting row 0 makes SelectedValue
                // available at once.
                this.cbAccount.DataSource = dt;
                this.cbAccount.DisplayMember = "AccountName";
                this.cbAccount.ValueMember = "AccountID";
                this.cbAccount.SelectedIndex = 0;
                // Import becomes available only if a package has already passed LoadPackage.
                this.btnImport.Enabled = this._pkg != null;
                this.Msg("账套列表获取成功，选择目标账套后点击\"开始导入\"。");
            }
            catch (Exception ex)
            {
                CommonHelper.WarnMessageBoxOfHasOk("获取账套失败：" + ex.Message);
            }
        }

        private void btnLog_Click(object sender, EventArgs e)
        {
            try
            {
                // ApplicationBase followed by ..\Logs points to a Logs folder under the parent of
                // the application directory.
                string logPath = AppDomain.CurrentDomain.SetupInformation.ApplicationBase + "..\\Logs\\SyncErrorInfo.log";
                if (!File.Exists(logPath))
                {
                    // An empty file is created when none exists, so Notepad always opens an
                    // existing file; the stream is disposed at once so the file is not held open.
                    File.Create(logPath).Dispose();
                }
                Process.Start("notepad.exe", logPath);
            }
            catch (Exception ex)
            {
                CommonHelper.WarnMessageBoxOfHasOk("打开日志失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 窗口关闭时清理导入包的解包目录(无论成功/失败/关闭), 不再留下临时文件
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            try
            {
                if (this._pkg != null)
                {
                    // _pkg is not cleared after an import, so this also runs for a package whose
                    // folder was already cleaned when its wait ended.
                    SyncPackageHelper.CleanupImport(this._pkg.BlocksDir);
                }
            }
            catch
            {
                // 忽略清理失败
            }
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Checks for a package and an account, then asks for confirmation. It reads every control
        /// value here on the UI thread before the worker starts, because the worker touches
        /// controls only through SafeUiInvoke.
        /// </summary>
        private void btnImport_Click(object sender, EventArgs e)
        {
            if (this._pkg == null)
            {
                CommonHelper.WarnMessageBoxOfHasOk("请先选择并校验同步包！");
                return;
            }
            if (this.cbAccount.SelectedValue == null)
            {
                CommonHelper.WarnMessageBoxOfHasOk("请选择目标账套！");
                return;
            }
            if (CommonHelper.WarnMessageBoxOfHasOkCancel("确认开始导入？导入期间请勿操作目标账套。") != DialogResult.OK)
            {
                return;
            }

            // The worker's finally block turns browse and account fetch back on, but leaves import
            // disabled until a package is loaded or accounts are fetched again.
            this.btnImport.Enabled = false;
            this.btnBrowse.Enabled = false;
            this.btnLoadAccounts.Enabled = false;

            string accText = this.cbAccount.Text.Trim();
            string accID = this.cbAccount.SelectedValue.ToString().Trim();
            string userName = this.txtUserName.Text.Trim();
            // The password is hashed the same way as in btnLoadAccounts_Click.
            string pwdMd5 = CommonHelper.EncodeMD5(this.txtPwd.Text);

            var t = new Thread(() =>
            {
                try
                {
                    this.Msg("开始离线导入...");

                    // LoginTime comes from the package's source account, or is today's date as
                    // yyyy-MM-dd when the package has no source account.
                    var aimAcc = new AccInfo
                    {
                        ServerIP = "127.0.0.1/tplus",
                        UserName = userName,
                        UserPwd = pwdMd5,
                        Acc = NormalizeAccName(accText),
                        AccID = accID,
                        LoginTime = this._pkg.Config.SourceAcc == null ? DateTime.Now.ToString("yyyy-MM-dd") : this._pkg.Config.SourceAcc.LoginTime
                    };
                    // A fresh id for each attempt is written to the target account, the source
                    // account and the config, so all three name the same task.
                    aimAcc.SyncTaskID = Guid.NewGuid().ToString();

                    // 目标账套已有同步任务在执行时禁止并行导入(避免客户端进度丢失与数据交叉)
                    object tState = LoginControl.GetSyncThreadState(aimAcc);
                    // Any state without the Stopped, Unstarted or Aborted flag blocks the import;
                    // null or a non-ThreadState value lets it proceed.
                    if (tState != null && tState is ThreadState && (((ThreadState)tState) & (ThreadState.Stopped | ThreadState.Unstarted | ThreadState.Aborted)) == 0)
                    {
                        // For example Running, which is 0, or WaitSleepJoin carries none of the
                        // three flags and ends here; Stopped does not.
                        this.Msg("目标账套已有同步任务正在执行，本次导入未启动。请等待其完成或终止后重试。");
                        this.SafeUiMessageBox("目标账套已有同步任务正在执行，本次导入未启动！\r\n请等待其完成（可通过日志确认）后再重新导入。");
                        // Returning still runs the finally block, so the buttons come back with
                        // nothing copied or started.
                        return;
                    }

                    var config = this._pkg.Config;
                    // The package's config receives the target account and the new task id and is
                    // flagged as an offline package.
                    config.AimAcc = aimAcc;
                    if (config.SourceAcc != null) { config.SourceAcc.SyncTaskID = aimAcc.SyncTaskID; }
                    config.SyncTaskID = aimAcc.SyncTaskID;
                    config.OfflinePackage = true;

                    this.Msg("还原分块数据文件...");
                    // Block files are restored to a fixed UpLoadBlockFiles folder in the temp
                    // path. It is deleted and recreated first so that no files from an earlier run
                    // remain, and copies overwrite on a name clash.
                    string strTemp = Path.Combine(Path.GetTempPath(), "UpLoadBlockFiles");
                    if (Directory.Exists(strTemp))
                    {
                        Directory.Delete(strTemp, true);
                    }
                    Directory.CreateDirectory(strTemp);
                    foreach (string f in Directory.GetFiles(this._pkg.BlocksDir))
                    {
                        File.Copy(f, Path.Combine(strTemp, Path.GetFileName(f)), true);
                    }
                    this.Msg("数据文件还原完成: " + Directory.GetFiles(strTemp).Length + " 个");

                    // 先触发目标账套连接(登录)
                    this.Msg("登录目标账套: " + aimAcc.Acc);
                    // Login happens before the sync service is called; a failed login returns
                    // before any data is handed over.
                    bool loginOk = LocalPubFun.SimulationLogin(aimAcc);
                    if (!loginOk)
                    {
                        this.Msg("目标账套登录失败，导入终止。");
                        return;
                    }

                    this.Msg("执行导入（复用现有同步引擎）...");
                    // Config and file list are serialized to byte arrays and passed to the sync
                    // service, with the service type and method named as strings.
                    byte[] configBytes = CommonHelper.SerializeObjectToByte(config);
                    byte[] fileBytes = CommonHelper.SerializeObjectToByte(this._pkg.FileInfos);
                    CommonHelper.NewExcuteMethodOfGLSyncService(
                        "Ufida.T.Tool.Sync.Service.SyncServiceHelper", "StartSyncAccData",
                        new object[] { configBytes, fileBytes });

                    // 导入在后台执行, 本窗口轮询等待导入结束后再提示结果
                    this.Msg("导入已启动，后台执行中，等待导入流程结束...");
                    // The box blocks this worker until it is closed, so polling starts only after
                    // the user dismisses it.
                    this.SafeUiMessageBox("离线导入已启动！\r\n导入在后台执行，结束后会再次提示，期间请勿操作目标账套、勿重复点击导入。");
                    // Blocks for up to about an hour; false means the time ran out, not that the
                    // import failed.
                    bool finished = this.WaitImportFinished(aimAcc);
                    // 等待结束后清理解包目录
                    if (this._pkg != null) { SyncPackageHelper.CleanupImport(this._pkg.BlocksDir); }
                    // Neither branch reads an import result, only the thread state, so per-object
                    // success or failure is reported only in the log.
                    if (finished)
                    {
                        this.Msg("导入流程结束，详细结果请点击\"打开日志\"查看。");
                        this.Msg("导入完成后，请重新启动本服务器的T+服务，否则会出现数据错误。");
                        this.SafeUiMessageBox("离线导入流程结束！\r\n详细结果请点击\"打开日志\"查看（成功/失败明细在其中）。\r\n请重新启动本服务器的T+服务，否则会出现数据错误。\r\n如需再次导入，请关闭本窗口重新打开。");
                    }
                    else
                    {
                        this.Msg("等待超时：导入仍在后台执行，本窗口不再等待，请稍后通过日志确认结果。");
                        this.SafeUiMessageBox("导入仍在后台执行（等待超时），请稍后点击\"打开日志\"确认结果。");
                    }
                }
                catch (Exception ex)
                {
                    // Failures in copying, serializing or the service call end here, and the
                    // exception is also written through Logs.WriteLog.
                    this.Msg("导入失败: " + ex.Message);
                    Logs.WriteLog(ex);
                    this.SafeUiMessageBox("离线导入失败：" + ex.Message);
                }
                finally
                {
                    this.SafeUiInvoke(() =>
                    {
                        this.btnImport.Enabled = false;
                        this.btnBrowse.Enabled = true;
                        this.btnLoadAccounts.Enabled = true;
                    });
                }
            })
            { IsBackground = true };
            t.Start();
        }

        /// <summary>
        /// 轮询目标端同步线程是否已结束。
        /// 约定: 连续查询不到线程记录(null)或线程已 Stopped 即视为结束。
        /// </summary>
        private bool WaitImportFinished(AccInfo aimAcc)
        {
            // Polls every 3 seconds and counts elapsed seconds in waited, so the 3600 limit allows
            // 1200 polls, about one hour.
            int waited = 0;
            int nullCount = 0;
            while (waited < 3600)
            {
                Thread.Sleep(3000);
                waited += 3;
                object o = null;
                // A failed query is skipped without touching nullCount, but waited has already
                // grown, so failures still count toward the hour.
                try { o = LoginControl.GetSyncThreadState(aimAcc); } catch { continue; }

                if (o == null)
                {
                    nullCount++;
                    // Three null results in a row, about 9 seconds, count as finished. A single
                    // null is tolerated and resets on the next real state; a failed query is skipped.
                    if (nullCount >= 3) return true;   // 约定: 线程已被服务器移除 => 导入结束
                    continue;
                }
                nullCount = 0;
                ThreadState state;
                // A value that cannot be cast to ThreadState counts as finished.
                try { state = (ThreadState)o; }
                catch { return true; }
                // Stopped ends the wait at once; any other state keeps polling.
                if ((state & ThreadState.Stopped) != 0) return true;
                // waited grows in steps of 3, so it hits every multiple of 60 and a progress line
                // appears once a minute.
                if (waited % 60 == 0) this.Msg("导入执行中... 已等待 " + waited + " 秒");
            }
            // Reached only when 3600 seconds pass without an end state.
            return false;
        }

        /// <summary>
        /// Shows an information box on the UI thread; Invoke waits until the user closes it, so the
        /// calling worker pauses here.
        /// </summary>
        private void SafeUiMessageBox(string text)
        {
            this.SafeUiInvoke(() =>
                MessageBox.Show(text, "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk));
        }

        // UI 回调若在关闭后触发(ObjectDisposedException/InvalidOperationException), 吞掉该异常, 避免未处理异常把进程 Abort
        private void SafeUiInvoke(MethodInvoker action)
        {
            try
            {
                // Without a window handle, or once disposed, the action is dropped without
                // running, so messages sent after closing are silently lost.
                if (this.IsHandleCreated && !this.IsDisposed)
                {
                    this.Invoke(action);
                }
            }
            catch (ObjectDisposedException) { }
            catch (System.InvalidOperationException) { }
        }
    }
}
