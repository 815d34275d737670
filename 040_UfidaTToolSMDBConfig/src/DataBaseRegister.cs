/*
 * Builds a WinForms dialog that collects a database server address, user and password. On load it
 * fills them from the installer's shared RegisterInfo.registerArg or from the saved
 * Constants.dbInfo. On OK it either drops the system database (uninstall mode), or checks the
 * network and login, creates the system database when needed, tunes memory and tempdb and saves
 * the configuration. Results go back through the same shared arg object: address, credentials and
 * SetupState 1 are written only after every install step succeeds.
 */
using System;
using System.Drawing;
using System.Net;
using System.Windows.Forms;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Interface;

namespace Ufida.T.Tool.SM.DBConfig
{
    /// <summary>
    /// 数据库配置主窗体（按 Program 与 RegisterInfo.registerArg 的用法写出）：安装时填入 Program 准备的服务器和登录，
    /// 确定后检查网络和登录，没有系统库时从 UFTsystem 备份恢复，设置最大内存和 tempdb，记下系统版本，写数据库配置文件；
    /// 卸载时（InstallStyle AppInstal）列出本产品的账套，可删除系统库。SetupState：1 完成，0 取消。
    /// </summary>
    public class DataBaseRegister : Form
    {
        private readonly TextBox txtServer = new TextBox { Width = 260 }, txtUser = new TextBox { Width = 260 }, txtPassword = new TextBox { Width = 260, PasswordChar = '*' };
        private readonly CheckBox chkDelSysDb = new CheckBox { Text = "删除系统库", AutoSize = true };
        private readonly ListBox lstAccounts = new ListBox { Width = 380, Height = 60 };
        private readonly Label lblInfo = new Label { AutoSize = true, MaximumSize = new Size(400, 0) };
        private readonly IOuterDatasourceManageService ods = new OuterDatasourceManageService();
        private readonly RegisterArg arg = RegisterInfo.registerArg;
        /// <summary>
        /// uninstall is fixed at construction from the install style; it decides both which
        /// controls the constructor adds and which branch Register takes.
        /// </summary>
        private readonly bool uninstall = RegisterInfo.registerArg.InstallStyle == RegisterArg.LayStyle.AppInstal;

        public DataBaseRegister()
        {
            Text = "数据库配置";
            ClientSize = new Size(420, 380);
            Button btnOK = new Button { Text = "确定" }, btnCancel = new Button { Text = "取消" };
            btnOK.Click += delegate { Register(); };
            btnCancel.Click += delegate { arg.SetupState = 0; Close(); };
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, Padding = new Padding(10) };
            panel.Controls.AddRange(new Control[] { new Label { Text = "数据库服务器" }, txtServer, new Label { Text = "用户" }, txtUser, new Label { Text = "密码" }, txtPassword });
            // The account list and the drop checkbox are added only in uninstall mode, and only
            // that mode fills or reads them.
            if (uninstall) panel.Controls.AddRange(new Control[] { lstAccounts, chkDelSysDb });
            panel.Controls.AddRange(new Control[] { lblInfo, btnOK, btnCancel });
            Controls.Add(panel);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            new Constants();
            // Fields come from the installer's arguments only when launched by the installation
            // and not uninstalling; otherwise they come from the saved configuration.
            bool fromArg = arg.IsRunByInstallation && !uninstall;
            txtServer.Text = fromArg ? arg.ServerAddress : Constants.dbInfo.DbServer;
            txtUser.Text = fromArg ? arg.LoginUser : Constants.dbInfo.User;
            txtPassword.Text = fromArg ? arg.LoginPassword : Constants.dbInfo.Password;
            try
            {
                lblInfo.Text = string.Format("CPU {0} 核，内存 {1} GB，IP {2}", Util.GetLogicCPUCore(), Util.GetTotalPhysicalMemory(), Util.GetLocalIP(null));
            }
            catch (Exception ex)
            {
                // When hardware info fails, the label still shows the local IP together with the
                // error message.
                lblInfo.Text = "IP " + Util.GetLocalIP(null) + "，硬件信息读取失败：" + ex.Message;
            }
            if (uninstall)
            {
                try
                {
                    AccountManage accountManage = new AccountManage();
                    // Each account of this product version is listed as name and version, with a
                    // suffix when CheckIsUninstall reports that version as uninstalled.
                    foreach (AccInfo acc in accountManage.GetAccounts(arg.ProductVersion))
                    {
                        lstAccounts.Items.Add(acc.AccountName + " " + acc.VersionNo + (accountManage.CheckIsUninstall(acc.VersionNo) ? " 已卸载" : ""));
                    }
                }
                catch (Exception ex)
                {
                    lblInfo.Text = "账套列表读取失败：" + ex.Message;
                }
            }
        }

        private void Register()
        {
            // host is the text before any backslash, so "SRV\INST" gives "SRV"; with no backslash
            // it is the whole server text.
            string server = txtServer.Text.Trim(), host = server.Split('\\')[0];
            DBInfo info = new DBInfo { DataSource = "CALVERIXSystem", DbType = DBType.MSSQL, DbServer = server, DbInstance = "CALVERIXSystem", User = txtUser.Text.Trim(), Password = txtPassword.Text };
            // The server counts as local when host is ".", "(local)", "localhost" or this
            // machine's DNS host name, the last two compared case-insensitively.
            info.LocalMachine = host == "." || host == "(local)" || string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)
                || string.Equals(host, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase);
            try
            {
                if (uninstall)
                {
                    // In uninstall mode only the optional drop runs, and the dialog closes without
                    // changing SetupState or the stored credentials.
                    arg.IsDelSysDb = chkDelSysDb.Checked;
                    if (arg.IsDelSysDb) ods.DropCALVERIXSystemDB(info);
                    Close();
                    return;
                }
                // Only remote servers get the network check, which resolves both this machine and
                // host through DNS; a resolution failure throws and is shown by the catch.
                if (!info.LocalMachine && !ods.ConnectTwoMachine(Dns.GetHostEntry(Dns.GetHostName()), Dns.GetHostEntry(host)))
                {
                    lblInfo.Text = "与数据库服务器 " + server + " 的网络不通。";
                    return;
                }
                // Login is tested against master first, so bad credentials are reported before the
                // system database is touched.
                if (!ods.testDb(info.DbType, server, "master", info.User, info.Password))
                {
                    lblInfo.Text = "无法登录数据库服务器 " + server + "。";
                    return;
                }
                string error = string.Empty;
                if (!ods.testSysDb(info.DbType, server, info.DbInstance, info.User, info.Password, ref error))
                {
                    // 系统库在但连不上时不恢复：恢复会 REPLACE 它
                    if (error.EndsWith("无法连接!")) { lblInfo.Text = error; return; }
                    // Reached only when testSysDb fails with an error not ending in the connection
                    // message checked above.
                    ods.CreateCalverixSystemDB(info.LocalMachine, info);
                }
                int memory = Util.GetTotalPhysicalMemory();
                // Half the physical memory is passed on: a reading of 16 (GB, as the info label
                // shows it) gives 16*1024/2 = 8192; a reading of 0 or less skips the call.
                if (memory > 0) ods.SetMsSqlMaxMemory(info, memory * 1024 / 2);
                ods.ModifyTempdbSize(info);
                VersiongOperation.SetSysDBServerVersion(arg.ProductVersionNo);
                // The in-memory configuration is replaced before it is written to file and its
                // last write time recorded.
                Constants.dbInfo = info;
                Constants.SaveDatabaseConfig(info);
                Constants.SetConfigLastWriteTime();
            }
            catch (Exception ex)
            {
                // Any exception aborts the run showing only its message; arg keeps its earlier
                // values and the dialog stays open for another try.
                lblInfo.Text = ex.Message;
                return;
            }
            // Reached only after every install step succeeded; the installer reads these values
            // back from the shared arg.
            arg.ServerAddress = server;
            arg.LoginUser = info.User;
            arg.LoginPassword = info.Password;
            arg.SetupState = 1;
            Close();
        }
    }
}
