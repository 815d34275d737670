/*
 * Starts the database configuration tool. If another process is running from the same executable,
 * it only shows a message. Otherwise it turns the command-line arguments into settings on the
 * shared static RegisterInfo.registerArg and opens the DataBaseRegister form. Install arguments
 * ("i" plus up to three more values) also call InitRegisterInfo, which checks the SQL Server
 * login, creates the database user and sets its password, and records in SetupState whether setup
 * can go on. The "r" argument prepares an uninstall run, and any other arguments set SetupState to
 * 0.
 */
using System;
using System.Windows.Forms;

using Ufida.T.EAP.CodeStruct;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Interface;

namespace Ufida.T.Tool.SM.DBConfig
{
    /// <summary>
    /// Holds the entry point and its helpers; all of them work on RegisterInfo.registerArg and not
    /// on state of their own.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Logged before anything else, so the log shows every start, including runs that stop
            // at the duplicate-instance check.
            DBSqlCmdUtil.WriteLog("数据库配置启动。");
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // Holds another process running from this same executable, or null when this is the
            // only copy.
            System.Diagnostics.Process instance = RunningInstance();

            // Cleared up front so that only the two-, three- and four-argument install forms name
            // a server. Without it, InitRegisterInfo falls back to the default SQL Server name.
            RegisterInfo.registerArg.IsHasDBInstance = false;

            if (instance == null)
            {
                DBSqlCmdUtil.WriteLog("数据库配置:instance is null");
                // Branches are chosen by argument count first, and args[0] is compared
                // case-insensitively. For example, "I .\SQL both 0" sets ServerAddress to ".\SQL",
                // IsBothMode to true and IsOpenMSPLog to false.
                if (args.Length == 4 && args[0].ToLower() == "i")
                {

                    //安装数据库
                    //判断是否有数据库实例名
                    //是否双模式
                    //是否打开调试日志
                    DBSqlCmdUtil.WriteLog("3.0数据库配置");
                    RegisterInfo.registerArg.IsHasDBInstance = true;
                    RegisterInfo.registerArg.IsRunByInstallation = true;
                    RegisterInfo.registerArg.ServerAddress = args[1];
                    // SetupState is set to 1 before InitRegisterInfo runs, because that method
                    // only lowers it to 0 on failure or raises it on success.
                    RegisterInfo.registerArg.SetupState = 1;
                    // Only "both", in any case, turns on both-mode; any other value leaves
                    // IsBothMode at its default of false.
                    if (!string.IsNullOrEmpty(args[2]) && args[2].ToLower() == "both")
                    {
                        RegisterInfo.registerArg.IsBothMode = true;
                    }
                    
                    // An empty fourth argument leaves IsOpenMSPLog at its default of false. Any
                    // value other than "0", such as "1", turns the log on.
                    if (!string.IsNullOrEmpty(args[3]))
                    {
                        if (args[3].ToLower() == "0")
                        {
                            RegisterInfo.registerArg.IsOpenMSPLog = false;
                        }
                        else
                        {
                            RegisterInfo.registerArg.IsOpenMSPLog = true;
                        }
                    }

                    InitRegisterInfo();
                    DBSqlCmdUtil.WriteLog("3.1数据库配置");
                }
                else if (args.Length == 3 && args[0].ToLower() == "i")
                {

                    //安装数据库
                    //判断是否有数据库实例名
                    //是否双模式
                    DBSqlCmdUtil.WriteLog("4.0数据库配置");
                    RegisterInfo.registerArg.IsHasDBInstance = true;
                    RegisterInfo.registerArg.IsRunByInstallation = true;
                    RegisterInfo.registerArg.ServerAddress = args[1];
                    if (!string.IsNullOrEmpty(args[2]) && args[2].ToLower() == "both")
                    {
                        RegisterInfo.registerArg.IsBothMode = true;
                    }
                    
                    RegisterInfo.registerArg.SetupState = 1;
                    InitRegisterInfo();
                    DBSqlCmdUtil.WriteLog("4.1数据库配置");
                }
                else if (args.Length == 2 && args[0].ToLower() == "i")
                {
                    //安装数据库
                    //判断是否有数据库实例名
                    DBSqlCmdUtil.WriteLog("5.0数据库配置");
                    RegisterInfo.registerArg.IsHasDBInstance = true;
                    RegisterInfo.registerArg.IsRunByInstallation = true;
                    RegisterInfo.registerArg.ServerAddress = args[1];
                    RegisterInfo.registerArg.SetupState = 1;
                    InitRegisterInfo();
                    DBSqlCmdUtil.WriteLog("5.1数据库配置");
                }
                else if (args.Length == 1 && args[0].ToLower() == "i")
                {
                    //安装数据库
                    //不判断是否有数据库实例名 强制使用默认
                    DBSqlCmdUtil.WriteLog("6.0数据库配置");
                    RegisterInfo.registerArg.IsRunByInstallation = true;
                    RegisterInfo.registerArg.SetupState = 1;
                    InitRegisterInfo();
                    DBSqlCmdUtil.WriteLog("6.1数据库配置");
                }
                else if (args.Length == 1 && args[0].ToLower() == "r")
                {
                    //卸载程序时调用
                    DBSqlCmdUtil.WriteLog("7.0数据库配置");
                    RegisterInfo.registerArg.IsRunByInstallation = true;
                    RegisterInfo.registerArg.InstallStyle = RegisterArg.LayStyle.AppInstal;
                    RegisterInfo.registerArg.SetupState = 0;
                    DBSqlCmdUtil.WriteLog("7.1数据库配置");
                }
                else
                {
                    // Reached with no arguments, more than four, or a first argument other than
                    // "i" or "r"; the form then opens with SetupState 0.
                    DBSqlCmdUtil.WriteLog("8.0数据库配置");
                    RegisterInfo.registerArg.SetupState = 0;
                }

                // These repeat the calls at the top of Main. Both pairs run before any window is
                // created, which SetCompatibleTextRenderingDefault requires.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                DBSqlCmdUtil.WriteLog("数据库配置:调用DataBaseRegister()");
                // Blocks until the form is closed; the form starts with whatever registerArg holds
                // after the branch above.
                Application.Run(new DataBaseRegister());
            }
            else
            {
                DBSqlCmdUtil.WriteLog("数据库配置:instance is not null");
                // A second copy opens no form and returns after the message, so only one
                // configuration window exists at a time.
                HandleRunningInstance(instance);
            }
        }

        /// <summary>
        /// Gets an instance running of the current process.
        /// </summary>
        /// <returns>
        /// Running instance of the current process.
        /// Null if other instance isn't found.
        /// </returns>
        private static System.Diagnostics.Process RunningInstance()
        {
            // Candidates are first picked by process name. Each one other than the current process
            // is then compared by the full path of its main module, and the first exact string
            // match is returned.
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();
            System.Diagnostics.Process[] processes =
                System.Diagnostics.Process.GetProcessesByName(current.ProcessName);

            // Loop through the running processes in with the same name
            foreach (System.Diagnostics.Process process in processes)
            {
                // Ignore the current process
                if (process.Id != current.Id)
                {
                    // Make sure that the process is running from the exe file.
                    if (System.Reflection.Assembly.GetExecutingAssembly().
                         Location.Replace("/ ", "\\ ") == process.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }

            // No other instance was found, return null.
            return null;
        }

        /// <summary>
        /// Shows the title and message from resources SetupToolResource_002 and
        /// SetupToolResource_001 with a single OK button.
        /// </summary>
        private static void HandleRunningInstance(System.Diagnostics.Process instance)
        {
           
            MessageBox.Show(ResourceUtil.GetResource("SetupToolResource_001"), ResourceUtil.GetResource("SetupToolResource_002"), MessageBoxButtons.OK);
        }
        
        /// <summary>
        /// Prepares the database login for an install run. Any early exit, failed check or
        /// exception leaves SetupState at 0. Only a final successful login check copies the server,
        /// user and password into registerArg and sets SetupState to 1.
        /// </summary>
        private static void InitRegisterInfo()
        {
            try
            {
                Constants constants = new Constants();
                // The initial password is read before any change, so it can be tried first when
                // the user's password is set below.
                string initDbPassword = Constants.dbInfo.Password;// 初始化的数据库密码
                DBSqlCmdUtil dbSqlCmdUtil = new DBSqlCmdUtil();
                // If the trusted login check fails, no server lookup or user creation is tried.
                if (!dbSqlCmdUtil.CheckTrustLoginSuccess())
                {
                    RegisterInfo.registerArg.SetupState = 0;
                    return;
                }
                string dbServer = string.Empty;
                // The server named on the command line wins; otherwise DBSqlCmdUtil supplies the
                // default SQL Server name.
                if (RegisterInfo.registerArg.IsHasDBInstance)
                {
                    dbServer = RegisterInfo.registerArg.ServerAddress;
                }
                else
                {
                    dbServer = dbSqlCmdUtil.GetDefaultSQLServerName();
                }

                //获取SQLSERVER登录认证LoginMode 降级安装时会修改LoginMode
                //  LoginMode==1使用windows身份验证
                //  LoginMode==2使用SQLSERVER身份验证
                if (dbSqlCmdUtil.GetLoginModel(dbServer) == 1)
                {
                    RegisterInfo.registerArg.SetupState = 0;
                    return;
                }

                //1、创建用户
                dbSqlCmdUtil.CreateTPlusUser(dbServer);

                //2、更新用户密码
                if (dbSqlCmdUtil.CheckDBUserCreateSuccess(dbServer, initDbPassword))//优先尝试初始密码验证数据库 如果成功 则需要更新到自定义密码
                {
                    // CheckDBUserCreateSuccess is tried with the initial password first. That
                    // choice decides the argument passed to UpdateTPlusUserPwd.
                    dbSqlCmdUtil.UpdateTPlusUserPwd(dbServer, initDbPassword);
                }
                else
                {
                    dbSqlCmdUtil.UpdateTPlusUserPwd(dbServer, "");
                }
                // This last check decides the result. On success the stored user name and password
                // come from dbSqlCmdUtil, not from the command line.
                if (dbSqlCmdUtil.CheckDBUserCreateSuccess(dbServer, ""))
                {
                    RegisterInfo.registerArg.ServerAddress = dbServer;
                    RegisterInfo.registerArg.LoginUser = dbSqlCmdUtil.TPlusDBUserName;
                    RegisterInfo.registerArg.LoginPassword = dbSqlCmdUtil.TplusDBUserPwd;
                    RegisterInfo.registerArg.SetupState = 1;
                }
                else
                {
                    RegisterInfo.registerArg.SetupState = 0;
                }
            }
            catch (Exception e)
            {
                // Only the stack trace is logged after this heading, and the exception is not
                // rethrown, so callers see the failure only through SetupState 0.
                DBSqlCmdUtil.WriteLog("DBConfig...InitRegisterInfo中异常信息：");
                DBSqlCmdUtil.WriteLog(e.StackTrace);
                RegisterInfo.registerArg.SetupState = 0;
            }
        }
    }

    /// <summary>
    /// Holds one static RegisterArg shared by Main, InitRegisterInfo and anything else that reads
    /// RegisterInfo.registerArg.
    /// </summary>
    public class RegisterInfo
    {
        public static RegisterArg registerArg = new RegisterArg();
    }

    /// <summary>
    /// Setting bag for a configuration run. Most values sit in fields with defaults and are exposed
    /// through get/set properties that add no checks.
    /// </summary>
    public class RegisterArg
    {
        //是否在安装过程中使用
        public bool IsRunByInstallation = false;

        /// <summary>
        /// Numeric values 0 to 2; an unset InstallStyle reads as TotalInstal, because the layStyle
        /// field starts at 0.
        /// </summary>
        public enum LayStyle
        {
            TotalInstal = 0,
            AppInstal = 1,
            DBInatal = 2,
        }
      

        /// <summary>
        /// These public fields are also exposed as X and Y, so a write through either one changes
        /// the same value.
        /// </summary>
        public int x = 0;
        public int y = 0;
        private string installedPath = @"..\..\Website";
        private string productVersion = @"TPlus";
        /// <summary>
        /// This field is static, so setting ProductVersionNo on any RegisterArg instance changes
        /// the value seen by all of them.
        /// </summary>
        private static string productVersionNo = "12.100.000.0000";

        private string createDemo = "0";
        private string upgradeAccount = "0";
        /// <summary>
        /// Stays "localhost" unless a server argument is given or InitRegisterInfo succeeds and
        /// stores the server it used.
        /// </summary>
        private string serverAddr = "localhost";
        //是否有数据库实例
        public bool IsHasDBInstance = false;

        //是否双模式
        private bool isBothMode = false;
        private bool isDelSysDb = false;

        /// <summary>
        /// Stays "sa" with an empty password until InitRegisterInfo succeeds and replaces both with
        /// the database user's values.
        /// </summary>
        private string loginUser = "sa";
        private string loginPassword = string.Empty;

        private LayStyle layStyle;

        //registeredOrganization:注册单位，需要与服务器端一致。
        public string registeredOrganization = "Lanmeria";

        //registeredOwner:注册用户，需要与服务器端一致。
        public string registeredOwner = "sa";

        //setupState：安装状态：1- 安装；0- 取消。
        public int setupState = 1;

        /// <summary>
        /// Width and height start at 1 and are exposed through the Width and Height properties.
        /// </summary>
        public int width = 1;
        public int height = 1;
        public string InstalledPath
        {
            get { return installedPath; }
            set { installedPath = value; }
        }

        public string ProductVersion
        {
            get { return productVersion; }
            set { productVersion = value; }
        }
        public string ProductVersionNo
        {
            get {return productVersionNo;}
            set { productVersionNo = value; }
        }

        public string CreateDemo
        {
            get { return createDemo; }
            set { createDemo = value; }
        }
        public string UpgradeAccount
        {
            get { return upgradeAccount; }
            set { upgradeAccount = value; }
        }

        public string ServerAddress
        {
            get { return serverAddr; }
            set { serverAddr = value; }
        }
        public bool IsBothMode
        {
            get { return isBothMode; }
            set { isBothMode = value; }
        }

        public bool IsDelSysDb
        {
            get { return isDelSysDb; }
            set { isDelSysDb = value; }
        }

        public string LoginUser
        {
            get { return loginUser; }
            set { loginUser = value; }
        }
        public string LoginPassword
        {
            get { return loginPassword; }
            set { loginPassword = value; }
        }


        public LayStyle InstallStyle
        {
            get { return layStyle; }
            set { layStyle = value; }
        }  

        public string RegisteredOrganization
        {
            get { return registeredOrganization; }
            set { registeredOrganization = value; }
        }      
        
        public string RegisteredOwner
        {
            get { return registeredOwner; }
            set { registeredOwner = value; }
        }

        /// <summary>
        /// Wraps the public setupState field. Main assigns it in every argument branch before the
        /// form opens, so its default of 1 is always overwritten on that path.
        /// </summary>
        public int SetupState
        {
            get { return setupState; }
            set { setupState = value; }
        }
        public int X
        {
            get { return x; }
            set { x = value; }
        }
        public int Y
        {
            get { return y; }
            set { y = value; }
        }
        public int Width
        {
            get { return width; }
            set { width = value; }
        }
        public int Height
        {
            get { return height; }
            set { height = value; }
        }

        //是否打开调试日志
        public bool IsOpenMSPLog { get; set; }
    }
}
