/*
 * Runs SQL against a SQL Server instance by writing the statement to DBConfigInput.sql, launching
 * the sqlcmd tool with that file as input and DBConfigOutput.txt as output, reading back the first
 * meaningful output line, and then deleting both files. The public methods use this cycle to find
 * the default instance, read its login mode and check whether Windows login works, and to create
 * the TPlusDBAdmin login or change its password. Connection tests go through
 * OuterDatasourceManageService instead of sqlcmd. The login password lives in a static field
 * shared by all instances, and each step is written to a log file in a logs folder one level above
 * the startup folder.
 */
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Encrypt;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.DBServerOperator.ServiceAdapter;
using Ufida.T.SM.Interface;
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Ufida.T.Tool.SM.DBConfig
{
    public class DBSqlCmdUtil
    {
        #region filed, Prop

        /// <summary>
        /// Both file paths are fixed under the startup folder, so every query reuses the same two
        /// files; one query must finish and call ReleaseSqlCmdFile before the next one writes its
        /// input.
        /// </summary>
        private string inputFilePath = Application.StartupPath + "\\DBConfigInput.sql";

        private string outputFilePath = Application.StartupPath + "\\DBConfigOutput.txt";

        private string tpluDBUserName = "TPlusDBAdmin";
        //用户创建的TPlusDBAdmin登录用户密码，或者重置用户登录密码
        // The shipped values are placeholders, not base64: they stand as the passwords themselves.
        public static string tplusDBUserPwd = "PLACEHOLDER_PASSWORD_BASE64";

        public string tplusDBUserOldPwd = "PLACEHOLDER_OLD_PASSWORD_BASE64";


        public string TPlusDBUserName
        {
            get
            {
                return tpluDBUserName;
            }
        }

        public string TplusDBUserPwd
        {
            get
            {
                return tplusDBUserPwd;
            }
        }
        public string TplusDBUserOldPwd
        {
            get
            {
                return tplusDBUserOldPwd;
            }
        }

        #endregion

        #region Windows 和 sql server身份验证
        public bool CheckTrustLoginSuccess()
        {
            try
            {
                //当前用户是否拥有数据库服务的登录权限
                string sql = "select 'SUCCESS'";
                WriteSqlCmdText(sql);
                // -E asks sqlcmd for a trusted Windows connection, and with no -S it connects to
                // the local default server.
                string argument = string.Format("-E -i \"{0}\" -o \"{1}\"", inputFilePath, outputFilePath);
                // When the registration data says an instance exists, the same query is sent to
                // that server address instead.
                if (RegisterInfo.registerArg.IsHasDBInstance)
                    argument = string.Format("-E -S \"{0}\" -i \"{1}\" -o \"{2}\"", EscapeArgument(RegisterInfo.registerArg.ServerAddress), inputFilePath, outputFilePath);
                WriteLog("Windows身份验证 sqlcmd " + argument);
                ExecuteSqlCmd(argument);
                WriteLog("Windows身份验证 检查当前用户是否能登录数据库服务器：信任登录");
                string result = ReadSqlCmdText();
                ReleaseSqlCmdFile();
                WriteLog("Windows身份验证 执行sql：" + sql + "；结果：" + result);
                // Only a successful login and query prints SUCCESS, so an error text or empty
                // output gives false, and any exception also gives false.
                if (!string.IsNullOrEmpty(result) && result.Contains("SUCCESS"))
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region SqlCmd 语句

        public string GetDefaultSQLServerName()
        {
            string sql = "select @@ServiceName";
            WriteSqlCmdText(sql);
            // No -S is given, so sqlcmd connects to the local default server and @@ServiceName
            // reports which service answered.
            string argument = string.Format(" -E -i \"{0}\" -o \"{1}\"", this.inputFilePath, this.outputFilePath);
            WriteLog("获取默认数据库实例 sqlcmd " + argument);
            ExecuteSqlCmd(argument);
            string instanceName = ReadSqlCmdText();
            WriteLog("获取默认数据库实例 执行sql：" + sql + "；结果：" + instanceName);
            ReleaseSqlCmdFile();
            if (string.IsNullOrEmpty(instanceName))
            {
                return string.Empty;
            }
            // MSSQLSERVER is the service name of the unnamed default instance, which is addressed
            // by host name alone; a named instance such as SQLEXPRESS becomes HOST\SQLEXPRESS.
            if (instanceName.Equals("MSSQLSERVER", StringComparison.CurrentCultureIgnoreCase))
            {
                return Dns.GetHostName();
            }
            WriteLog("获取默认数据库实例 数据库服务器：" + Dns.GetHostName() + "\\" + instanceName);
            return Dns.GetHostName() + "\\" + instanceName;
        }

        //获取数据库服务实例登录模式 0:混合登陆；1：windows登陆
        public int GetLoginModel(string serverName)
        {
            string sql = "SELECT SERVERPROPERTY('IsIntegratedSecurityOnly');";
            WriteSqlCmdText(sql);
            string argument = string.Format(" -E -S \"{0}\" -i \"{1}\" -o \"{2}\"", EscapeArgument(serverName), inputFilePath, outputFilePath);
            WriteLog("获取数据库实例登录模式 sqlcmd " + argument);
            ExecuteSqlCmd(argument);
            string result = ReadSqlCmdText();
            ReleaseSqlCmdFile();
            WriteLog("获取数据库实例登录模式 (0:混合登陆；1：windows登陆) 执行sql：" + sql + "；结果：" + result);
            try
            {
                // SERVERPROPERTY('IsIntegratedSecurityOnly') prints 1 when only Windows login is
                // allowed and 0 for mixed mode; the first kept output line is parsed as that
                // number.
                return int.Parse(result);
            }
            catch
            {
                // Empty output, an error message or any other text that fails to parse is treated
                // as Windows-only login.
                return 1;
            }
        }

        private string GettMD5_16(string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(data);
            // ComputeHash gives 16 bytes; BitConverter.ToString with offset 4 and length 8 takes
            // bytes 4 through 11 as dash-separated pairs, and removing the dashes leaves 16 hex
            // digits, which the next line lowercases.
            string hex = BitConverter.ToString(System.Security.Cryptography.MD5.Create().ComputeHash(bytes, 0, bytes.Length), 4, 8).Replace("-", "");
            return hex.ToLower();
        }
        public string buildCode()
        {
            // The code comes only from the customer key returned by the runtime service, so the
            // same key always yields the same 16 characters.
            string machineKey = ServiceFactory.getService<ISystemRunTime>().GetCustomerKey();
            return GettMD5_16(machineKey);
        }

        /// <summary>
        /// 修改TPlus数据库用户的密码
        /// </summary>
        /// <param name="serverName">数据库服务实例名称</param>
        public void UpdateTPlusUserPwd(string serverName, string oldPwd = "")
        {
            //使用windows身份登陆修改，重置TPlusDBAdmin用户登录数据库密码
            string argument = string.Format(" -E -S \"{0}\" -i \"{1}\" -o \"{2}\"", EscapeArgument(serverName), this.inputFilePath, this.outputFilePath);
            string sql = "";
            // A blank or whitespace old password resets the login through ALTER LOGIN; otherwise
            // sp_password is called with the old password, the new password and the login name, in
            // that order.
            if (string.IsNullOrWhiteSpace(oldPwd))
                sql = string.Format("alter login {0} with password='{1}'", tpluDBUserName, EscapeSqlLiteral(tplusDBUserPwd));
            else  //需要提供旧密码才能设置新密码
                sql = string.Format("EXEC sp_password '{0}', '{1}', '{2}'", EscapeSqlLiteral(oldPwd), EscapeSqlLiteral(tplusDBUserPwd), tpluDBUserName);
            WriteSqlCmdText(sql);
            WriteLog("使用信任连接创建数据库登陆用户 sqlcmd " + argument);
            // The escaped forms are masked because those are what appear in the SQL text. The
            // sqlcmd output is deleted without being read, so this method does not report success
            // or failure.
            WriteLog("使用信任连接创建数据库登陆用户 执行sql：" + MaskSecret(sql, EscapeSqlLiteral(tplusDBUserPwd), EscapeSqlLiteral(oldPwd)) + ";");
            ExecuteSqlCmd(argument);
            ReleaseSqlCmdFile();
        }

        /// <summary>
        /// 使用信任连接创建数据库登陆用户
        /// </summary>
        /// <param name="serverName">数据库服务实例名称</param>
        public void CreateTPlusUser(string serverName)
        {
            // Appends the 16-hex-digit code to the shared static password before building the
            // statement, so the new login gets the stored value plus the code, and every call
            // appends the code again.
            tplusDBUserPwd = tplusDBUserPwd + buildCode();
            string argument = string.Format(" -E -S \"{0}\" -i \"{1}\" -o \"{2}\"", EscapeArgument(serverName), this.inputFilePath, this.outputFilePath);
            // Creates the login and adds it to the sysadmin server role in one batch, with the
            // password quote-escaped for the SQL literal.
            string sql = string.Format("CREATE LOGIN {0} WITH PASSWORD ='{1}'; EXEC sp_addsrvrolemember {0}, sysadmin", tpluDBUserName, EscapeSqlLiteral(tplusDBUserPwd));
            WriteSqlCmdText(sql);
            WriteLog("使用信任连接创建数据库登陆用户 sqlcmd " + argument);
            WriteLog("使用信任连接创建数据库登陆用户 执行sql：" + MaskSecret(sql, EscapeSqlLiteral(tplusDBUserPwd)) + ";");
            ExecuteSqlCmd(argument);
            ReleaseSqlCmdFile();
        }

        /// <summary>
        /// 使用sa创建数据库登陆用户
        /// </summary>
        /// <param name="serverName">数据库服务实例名称</param>
        public void CreateTPlusUser(string serverName, string user, string pwd)
        {
            tplusDBUserPwd = tplusDBUserPwd + buildCode();
            string sql = string.Format("CREATE LOGIN {0} WITH PASSWORD ='{1}'; EXEC sp_addsrvrolemember {0}, sysadmin", tpluDBUserName, EscapeSqlLiteral(tplusDBUserPwd));
            WriteSqlCmdText(sql);
            // Unlike the trusted overload, this connects with -U and -P, and the given password is
            // masked in the logged command line.
            string argument = string.Format(" -S \"{0}\" -U \"{1}\" -P \"{2}\" -i \"{3}\" -o \"{4}\"", EscapeArgument(serverName), EscapeArgument(user), EscapeArgument(pwd), inputFilePath, outputFilePath);
            WriteLog("使用sa创建数据库登陆用户 sqlcmd " + MaskSecret(argument, EscapeArgument(pwd)));
            WriteLog("使用sa创建数据库登陆用户 执行sql：" + MaskSecret(sql, EscapeSqlLiteral(tplusDBUserPwd)) + ";");
            ExecuteSqlCmd(argument);
            ReleaseSqlCmdFile();
        }

        /// <summary>
        /// 测试创建的TPlusDBAdmin登录用户是否成功
        /// </summary>
        /// <param name="serverName">数据库服务实例名称</param>
        /// <returns>是否创建成功  </returns>
        public bool CheckDBUserCreateSuccess(string serverName, string oldPwd = "")
        {
            // A non-empty oldPwd is tested in place of the current static password.
            string dbpwd = tplusDBUserPwd;
            if (!string.IsNullOrEmpty(oldPwd))
            {
                dbpwd = oldPwd;
            }
            bool actCreated = new OuterDatasourceManageService().testDb(DBType.MSSQL, serverName, string.Empty, tpluDBUserName, dbpwd);
            WriteLog("CheckDBUserCreateSuccess ：" + tpluDBUserName);

            WriteLog("测试创建的TPlusDBAdmin登录用户是否成功 结果： " + actCreated.ToString());
            return actCreated;
        }
        public DBInfo CreateDBInfo()
        {
            DBInfo di = new DBInfo();
            string defaultServer = System.Net.Dns.GetHostName();
            string defaultUserName = "sa";
            // Targets the master database on the local host as sa, using the current TPlusDBAdmin
            // password with surrounding whitespace trimmed.
            string defaultUserPsw = TplusDBUserPwd;
            defaultUserPsw = defaultUserPsw.Trim();
            di.DbType = DBType.MSSQL;
            di.DbServer = defaultServer;
            di.User = defaultUserName;
            di.Password = defaultUserPsw;
            di.DbInstance = "master";
            return di;
        }
        /// <summary>
        /// 测试数据库服务实例是否可以使用
        /// </summary>
        /// <param name="di">数据库服务</param>
        /// <returns>是否可用</returns>
        public bool testDBServer(DBInfo di)
        {
            bool actCreated = new OuterDatasourceManageService().testDb(di.DbType, di.DbServer, di.DbInstance, di.User, di.Password);
            WriteLog("测试sa登录用户是否成功 结果： " + actCreated.ToString());
            return actCreated;
        }
        #endregion

        #region 私有函数

        //查询
        private void ExecuteSqlCmd(string argument)
        {
            // sqlcmd is resolved from the search path, and the window is hidden; the query and its
            // result pass through the files named in the argument.
            ProcessStartInfo processStartInfo = new ProcessStartInfo("sqlcmd", argument);
            processStartInfo.UseShellExecute = false;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            processStartInfo.RedirectStandardOutput = true;

            Process p = new Process();
            p.StartInfo = processStartInfo;
            p.Start();
            // The method returns only once sqlcmd has finished, so the output file is complete
            // before it is read.
            p.WaitForExit();//等待sqlcmd结束
            p.Close();
            p.Dispose();
        }

        public void WriteSqlCmdText(string sql)
        {
            TextWriter sw = null;
            try
            {
                // Overwrites any previous input and encodes it as GB2312; a failure is only logged
                // and not passed to the caller.
                sw = new StreamWriter(this.inputFilePath, false, Encoding.GetEncoding("GB2312"));

                sw.Write(sql);
            }
            catch (Exception ex)
            {
                WriteLog(ex.Message);
            }
            finally
            {
                if (sw != null)
                    sw.Close();
            }
        }

        private string ReadSqlCmdText()
        {
            TextReader tr = null;
            try
            {
                // A missing output file, for example when sqlcmd could not run, gives an empty
                // result.
                if (!File.Exists(this.outputFilePath))
                {
                    return string.Empty;
                }
                tr = new StreamReader(this.outputFilePath, Encoding.GetEncoding("GB2312"));
                string result = string.Empty;
                // sqlcmd prints a column header, a dashed underline and then the rows. Blank lines
                // and lines starting with -- are skipped, so for a single unnamed column the first
                // kept line is the value.
                while ((result = tr.ReadLine()) != null)
                {
                    result = result.Trim();
                    if (string.IsNullOrEmpty(result))
                    {
                        continue;
                    }
                    if (result.StartsWith("--"))
                    {
                        continue;
                    }
                    //返回第一行非空数据
                    return result;
                }
                return string.Empty;
            }
            catch
            {
            }
            finally
            {
                if (tr != null)
                    tr.Close();
            }
            // Reached only when reading throws; the exception is swallowed and an empty string is
            // returned.
            return string.Empty;
        }

        //删除最初的源文件
        private void ReleaseSqlCmdFile()
        {
            try
            {
                // Deleting the output file means a later query whose sqlcmd run writes nothing
                // reads an empty result, not this run's output.
                if (File.Exists(inputFilePath))
                    File.Delete(inputFilePath);
                if (File.Exists(outputFilePath))
                    File.Delete(outputFilePath);
            }
            catch (Exception)
            {
                WriteLog("删除DBConfigInput.sql和DBConfigOut.txt文件失败.");
            }
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote for use inside a SQL string literal, so a'b becomes a''b;
            // null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string EscapeArgument(string value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            // Follows Windows command-line quoting rules: backslashes before a quote are doubled
            // and the quote itself is escaped, so a"b becomes a\"b and a\"b becomes a\\\"b.
            string escaped = Regex.Replace(value, "(\\\\*)\"", "$1$1\\\"");
            // Trailing backslashes are doubled as well, so C:\dir\ becomes C:\dir\\ and does not
            // escape the closing quote the caller's format string adds.
            return Regex.Replace(escaped, "(\\\\+)$", "$1$1");
        }

        private static string MaskSecret(string text, params string[] secrets)
        {
            if (string.IsNullOrEmpty(text))
                return text;
            foreach (string secret in secrets)
            {
                // Each non-empty secret is replaced wherever it occurs, so password='abc' with
                // secret abc logs as password='******'; empty secrets, such as an omitted old
                // password, are skipped.
                if (!string.IsNullOrEmpty(secret))
                    text = text.Replace(secret, "******");
            }
            return text;
        }

        /// <summary>
        /// A static lock object, so log writes from all instances and threads in the process are
        /// serialized.
        /// </summary>
        static object obj = new object();

        /// <summary>
        /// 写入日志
        /// </summary>
        /// <param name="log"></param>
        public static void WriteLog(string log)
        {
            // Each entry is appended as one UTF-8 line prefixed with the current full timestamp.
            string sPath = Application.StartupPath + "\\..\\logs\\DBConfigLog.log";
            lock (obj)
            {
                FileStream fs = null;
                try
                {
                    using (fs = new FileStream(sPath, FileMode.Append))
                    {
                        using (StreamWriter sw = new StreamWriter(fs, Encoding.UTF8))
                        {
                            sw.WriteLine(TPDateTime.ToString(DateTime.Now, TPDateTime.ToStringStyle.FullTime) + ":" + log);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message + ex.StackTrace);
                    // A log write failure is only reported to the console and does not reach the
                    // callers.
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
        }

        #endregion
    }
}
