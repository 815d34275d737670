/*
 * Drives the database config tool's registration, account and version code directly, without its
 * form and with no database server or WMI reachable. Each test therefore checks how far the code
 * gets and what it leaves in the config file, the log or the registry. The constructor makes a
 * temp folder per test and points the config file, the session factory's data folder and
 * TPLUS_DBServerFolder at it. It also creates the log folder and copies the tool's resource file
 * beside the running executable. The log file is shared and appended to, so assertions check that
 * a message is contained in it, not where it appears.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Microsoft.Win32;
using Ufida.T.EAP.CommonBE.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Interface;
using Ufida.T.Tests.DBServerOperator;
using Ufida.T.Tool.SM.DBConfig;
using Xunit;

namespace Ufida.T.Tests.DBConfig
{
    /// <summary>J140-J144: the DB config tool's work without its form; SQL Server, sqlcmd and WMI are not here.</summary>
    public class DBConfigTests
    {
        /// <summary>
        /// One new folder per test instance, created when the field is initialised, before the
        /// constructor body runs.
        /// </summary>
        private readonly string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "dbconfig-" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Built with backslashes, the same way the tool builds its log path, so both name the same
        /// file.
        /// </summary>
        private readonly string log = Application.StartupPath + "\\..\\logs\\DBConfigLog.log";
        /// <summary>
        /// A loopback MSSQL target with no server behind it, so every call that connects with it
        /// fails.
        /// </summary>
        private readonly DBInfo info = new DBInfo { DbType = DBType.MSSQL, DbServer = "127.0.0.1", DbInstance = "CALVERIXSystem", User = "sa", Password = "x" };

        public DBConfigTests()
        {
            // The tool reads its .resx beside the running exe and logs to ..\logs (here the test host's folder), by
            // paths with "\" that name these files on Linux (or, with MONO_IOMAP=all, files in folders).
            Directory.CreateDirectory(Path.Combine(Application.StartupPath, "..", "logs"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "040_UfidaTToolSMDBConfig", "SetupToolResource.resx"), Application.StartupPath + "\\SetupToolResource.resx", true);
            // The config file, the session factory's databases and the agent's folder all live in
            // this test's own folder.
            Constants.configFile = Path.Combine(folder, "DataBaseConfig.xml");
            DBSessionFactory.UseDataFolder(folder);
            Environment.SetEnvironmentVariable("TPLUS_DBServerFolder", folder);
        }

        [Fact]
        public void J140_InitRegisterInfo_without_sqlcmd_cancels_setup_after_Constants_added_the_center_node()
        {
            // The config holds only the system node. After the call, the test expects a center
            // node that carries the same stored password text.
            File.WriteAllText(Constants.configFile, "<config><db dsname=\"CALVERIXSystem\"><type>MsSqlserver</type><server>127.0.0.1</server><user>sa</user><password>c2E=</password></db></config>");
            // Starts at 1, so the value 0 read afterwards shows that setup was cancelled.
            RegisterInfo.registerArg.SetupState = 1;
            // InitRegisterInfo is a non-public static method of Program, so it is reached through
            // reflection.
            typeof(RegisterInfo).Assembly.GetType("Ufida.T.Tool.SM.DBConfig.Program").GetMethod("InitRegisterInfo", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Assert.Equal(0, RegisterInfo.registerArg.SetupState);
            Assert.Equal("sa", Constants.dbInfo.Password);
            XmlDocument doc = new XmlDocument();
            doc.Load(Constants.configFile);
            Assert.Equal("c2E=", doc.SelectSingleNode("config/db[@dsname='CALVERIXCenter']/password").InnerText);
            // The log records the sqlcmd command line that was attempted.
            Assert.Contains("Windows身份验证 sqlcmd -E", File.ReadAllText(log));
        }

        [Fact]
        public void J141_testDb_and_SetMsSqlMaxMemory_stop_at_SQL_Server()
        {
            OuterDatasourceManageService ods = new OuterDatasourceManageService();
            // A failed connection makes testDb return false; it does not throw.
            Assert.False(ods.testDb(DBType.MSSQL, "127.0.0.1", "master", "sa", "x"));
            ods.SetMsSqlMaxMemory(info, 2048);
            // SetMsSqlMaxMemory does not throw on failure. It logs an error that includes the
            // requested size, 2048.
            Assert.Contains("设置数据库内存异常：2048", File.ReadAllText(log));
        }

        [Fact]
        public void J142_CreateCalverixSystemDB_on_another_server_takes_its_agents_folder_then_stops_at_SQL_Server()
        {
            // Starts the shared agent host so CreateCalverixSystemDB can reach it. The path in the
            // log shows that the backup target lies under the agent's Data folder.
            Agent.Publish();
            // The connection to SQL Server fails, and the call surfaces this as MyException.
            Assert.Throws<MyException>(() => new OuterDatasourceManageService().CreateCalverixSystemDB(false, info));
            Assert.Contains("备份文件完整路径：" + Path.Combine(folder, "Data") + "\\UFTsystem\\CALVERIXSystem", File.ReadAllText(log));
        }

        [Fact]
        public void J143_GetAccounts_CheckIsUninstall_SetSysDBServerVersion()
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            session.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,Version,VersionNo) values(1,'A','UFTData001','TPlus','12.100.000.0000'),(2,'B','UFTData002','TPlus','12.300.000.0000')");
            // A single system configPath row records 12.100 as the system version.
            session.executeNonQuery("insert into eap_configPath(id,SysVersionNo) values('79CB164E-C269-4B14-9C82-04A610B0DF6E','12.100.000.0000')");
            // 12.100's uninstall key is in the registry, 12.300's is not; 12.200 has no key in the config file
            string installed = Guid.NewGuid().ToString("B"), removed = Guid.NewGuid().ToString("B");
            File.WriteAllText(Constants.configFile, "<config><uninstall version=\"12.100.000.0000\">" + installed + "</uninstall><uninstall version=\"12.300.000.0000\">" + removed + "</uninstall></config>");
            // Opens or creates the machine-wide Uninstall key. Only the installed GUID gets a
            // subkey, and the finally block deletes it again so the registry is left as it was
            // found.
            using (RegistryKey keys = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
            {
                keys.CreateSubKey(installed).Close();
                try
                {
                    AccountManage accounts = new AccountManage();
                    // Both TPlus accounts are returned, whatever their version.
                    Assert.Equal(new[] { "UFTData001", "UFTData002" }, accounts.GetAccounts("TPlus").Select(a => a.DsName));
                    // A version whose uninstall GUID has a registry key counts as installed. A
                    // GUID with no key, or a version with no entry in the config file, counts as
                    // uninstalled.
                    Assert.False(accounts.CheckIsUninstall("12.100.000.0000"));
                    Assert.True(accounts.CheckIsUninstall("12.300.000.0000"));
                    Assert.True(accounts.CheckIsUninstall("12.200.000.0000"));
                }
                finally { keys.DeleteSubKey(installed); }
            }
            // A version written with SetSysDBServerVersion reads back unchanged through
            // GetDBServerVersion.
            VersiongOperation.SetSysDBServerVersion("12.300.000.0001");
            Assert.Equal("12.300.000.0001", VersiongOperation.GetDBServerVersion());
        }

        [Fact]
        public void GetAccounts_of_a_product_version_lists_the_older_accounts_only()
        {
            DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName,Version,VersionNo) values(1,'A','UFTData001','TPlus','12.100.000.0000'),(2,'B','UFTData002','TPlus','12.300.000.0000')");
            // With 12.300 given, only 12.100 is listed: the account of the same version is left
            // out.
            Assert.Equal("UFTData001", new AccountManage().GetAccounts("TPlus", "12.300.000.0000").Single().DsName);
        }

        [Fact]
        public void J144_GetLocalIP_falls_back_to_127_0_0_1_WMI_questions_need_Windows()
        {
            // localhost resolves to the loopback address. The WMI-based questions answer -1 for
            // memory and throw for the CPU core count.
            Assert.Equal("127.0.0.1", Util.GetLocalIP("localhost"));
            Assert.Equal(-1, Util.GetTotalPhysicalMemory());
            Assert.Throws<NotImplementedException>(() => Util.GetLogicCPUCore());
        }
    }
}
