/*
 * Restores the system database from a SQL Server backup file and drops it again when needed. The
 * restore first reads the backup's file list so that each data and log file can be moved into the
 * target folder under names based on the database name. It then builds and runs a RESTORE
 * statement on master. Identifiers are bracket-quoted and string literals have quotes doubled
 * before being joined into SQL. Restore errors are logged and turned into MyException with
 * resource messages, while drop errors are only logged. Connection pools are cleared after each
 * restore or drop.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.CommonBE.SystemManagement;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.DBServerOperator.ServiceAdapter;

namespace Ufida.T.Tool.SM.DBConfig
{
    /// <summary>
    /// 还原SM管理控制库:先还原它
    /// </summary>
    public class RestoreDataBase
    {
        /// <summary>
        /// Shared logger for the error messages and stack traces written by every method of this
        /// class.
        /// </summary>
        ILog logSrv = LogManager.GetLogger("RestoreDataBase");

        /// <summary>
        /// 恢复SM系统数据库
        /// </summary>
        /// <param name="isLocal"></param>
        /// <param name="databaseName">数据库名称</param>
        /// <param name="filePath">备份文件路径</param>
        /// <param name="backFileName">备份文件名称</param>
        /// <param name="sqlDataRoot">数据库存放路径 新实例安装时生效</param>
        /// <param name="dbInfo">数据源</param>
        /// <returns></returns>
        public void RestoreDatabaseForCreate(bool isLocal, DBInfo dbInfo, string databaseName, string filePath, string backFileName, string sqlDataRoot)
        {
            // The finally clause clears connection pools even when a MyException propagates to the
            // caller.
            try
            {
                MyException ex = new MyException(ResourceUtil.GetResource("SetupTool1034"));
                string dbFilePath = filePath;
                BackBE backBE = new BackBE();
                // The backup file is always expected at "CALVERIXSystem" under filePath; the
                // backFileName argument is not used.
                dbFilePath = filePath + "\\CALVERIXSystem";
                DBSqlCmdUtil.WriteLog("恢复数据库 解压后的数据库备份文件完整路径：" + dbFilePath);
                try
                {
                    string sqlServerName = dbInfo.DbServer;
                    string userName = dbInfo.User;
                    string password = dbInfo.Password;
                    DBSqlCmdUtil.WriteLog("恢复系统库 数据库服务器名：" + sqlServerName + " 数据库用户名：" + userName);
                    // Reads the backup's file list before connecting for the restore. Failures
                    // there already come out as MyException and are rethrown unchanged by the
                    // catch below.
                    DataTable ufLogical = GetLogicalName(dbInfo, dbFilePath);
                    string SQLDataPath = sqlDataRoot;
                    // A trailing backslash is added so file names can simply be appended, for
                    // example "D:\Data" becomes "D:\Data\". Empty or null stays as it is.
                    if (!string.IsNullOrEmpty(SQLDataPath))
                    {
                        SQLDataPath = SQLDataPath.EndsWith("\\") == true ? SQLDataPath : SQLDataPath + "\\";
                    }
                    DBSqlCmdUtil.WriteLog("恢复系统库 SQLDataPath：" + SQLDataPath);
                    
                    SqlConnectionStringBuilder connectBuilder = new SqlConnectionStringBuilder();
                    // Null values are replaced because SqlConnectionStringBuilder rejects null for
                    // these properties.
                    connectBuilder.UserID = userName ?? string.Empty;
                    connectBuilder.Password = password ?? string.Empty;
                    // Connects to master, because a database cannot be restored over a connection
                    // that is using it.
                    connectBuilder.InitialCatalog = "master";
                    connectBuilder.DataSource = sqlServerName ?? string.Empty;
                    string connectString = connectBuilder.ConnectionString;
                    // The logged connection text is rebuilt by hand with the password masked,
                    // instead of logging connectString.
                    DBSqlCmdUtil.WriteLog("恢复系统库 数据库连接串： user id=" + userName + ";password=******;initial catalog= master;Server=" + sqlServerName + ";");
                    SqlConnection sqlConnect = new SqlConnection(connectString);
                    string strsql = GetRestoreString(databaseName, dbFilePath, SQLDataPath, ufLogical);
                    DBSqlCmdUtil.WriteLog("恢复系统库 SQL： " + strsql);
                    SqlCommand sqlCommand = new SqlCommand(strsql, sqlConnect);
                    // A restore can run much longer than the default 30-second timeout, so it is
                    // allowed up to 180 seconds.
                    sqlCommand.CommandTimeout = 180;
                    sqlConnect.Open();
                    try
                    {
                        // The connection is closed in the finally clause whether or not the
                        // statement fails.
                        sqlCommand.ExecuteNonQuery();
                    }
                    finally
                    {
                        sqlConnect.Close();
                    }
                }
                catch (Exception error)
                {
                    DBSqlCmdUtil.WriteLog("恢复系统库 error.Message： " + error.Message);
                    logSrv.Error(error.Message);
                    logSrv.Error(error.StackTrace);
                    // The types must match exactly, so subclasses of these exceptions go on to the
                    // message checks below.
                    if (error.GetType() == typeof(MyException) || error.GetType() == typeof(Ufida.T.EAP.ErrorInfo.PlatformException))
                    {
                        throw error;
                    }
                    if (error.GetType() == typeof(SqlException))
                    {
                        // A SqlException whose message contains the SetupTool1042 text, or
                        // contains both "611" and "539", becomes the SetupTool1037 message.
                        if (error.Message.Contains(ResourceUtil.GetResource("SetupTool1042")) ||
                            (error.Message.Contains("611") && error.Message.Contains("539")))
                        {
                            throw new MyException(ResourceUtil.GetResource("SetupTool1037"));
                        }
                    }
                    // After these mappings, anything else is wrapped with its own message. Errors
                    // from the inner block therefore always reach the caller as MyException or
                    // PlatformException.
                    if (error.Message.Contains(ResourceUtil.GetResource("SetupTool1036")))
                    {
                        throw new MyException(ResourceUtil.GetResource("SetupTool1035"));
                    }
                    throw new MyException(error.Message);
                }
            }
            finally
            {
                // Drops pooled connections so that none still hold a session on the restored
                // database or on master.
                SqlConnection.ClearAllPools();
            }
        }
        /// <summary>
        /// 删除SM系统数据库
        /// </summary>
        /// <param name="dbInfo">数据源</param>
        public void DropSystemDB(DBInfo dbInfo)
        {
            // Errors are logged and swallowed, so a caller cannot tell whether the database was
            // dropped.
            try
            {
                string sqlServerName = dbInfo.DbServer;
                string userName = dbInfo.User;
                string password = dbInfo.Password;
                // The database dropped is dbInfo.DbInstance, and it is also the name checked for
                // existence below.
                string dbInstanceName = dbInfo.DbInstance;
                DBSqlCmdUtil.WriteLog("删除系统库 数据库服务器名：" + sqlServerName + " 数据库用户名：" + userName);
                // The connection string comes from DBConnectionFactory for the configured database
                // type, with master as the catalog.
                string connectString = Ufida.T.EAP.Dal.DBConnectionFactory.getConnectionString(dbInfo.DbType.ToString(), sqlServerName, "master", userName, password);
                DBSqlCmdUtil.WriteLog("恢复系统库 数据库连接串： user id=" + userName + ";password=******;initial catalog= master;Server=" + sqlServerName + ";");
                SqlConnection sqlConnect = new SqlConnection(connectString);
                // The name goes in as a parameter for the existence check but is bracket-quoted
                // for ALTER and DROP, since identifiers cannot be parameters. SINGLE_USER WITH
                // ROLLBACK IMMEDIATE disconnects other sessions so that the drop is not blocked.
                string strsql = "IF EXISTS(SELECT * FROM master.dbo.sysdatabases where name=@dbName) " +
                           "BEGIN ALTER DATABASE " + QuoteName(dbInstanceName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE; " +
                           "drop database " + QuoteName(dbInstanceName) + " END";
                DBSqlCmdUtil.WriteLog("删除系统库 SQL： " + strsql);
                SqlCommand sqlCommand = new SqlCommand(strsql, sqlConnect);
                // A null instance name is sent as an empty string, which AddWithValue accepts.
                sqlCommand.Parameters.AddWithValue("@dbName", dbInstanceName ?? string.Empty);
                // Both the single-user switch and the drop must finish within 180 seconds.
                sqlCommand.CommandTimeout = 180;
                sqlConnect.Open();
                try
                {
                    // The existence check makes a run with no such database a no-op instead of an
                    // error.
                    sqlCommand.ExecuteNonQuery();
                }
                finally
                {
                    sqlConnect.Close();
                }
            }
            catch (Exception error)
            {
                DBSqlCmdUtil.WriteLog("删除系统库 error.Message： " + error.Message);
                logSrv.Error(error.Message);
                logSrv.Error(error.StackTrace);
            }
            finally
            {
                // Clears pools even after a swallowed error, as in the restore.
                SqlConnection.ClearAllPools();
            }
        }
        /// <summary>
        /// 获取恢复数据库还原的字符串
        /// </summary>
        /// <param name="databaseName">恢复数据库的名称</param>
        /// <param name="dbFilePath">备份数据库文件的路径</param>
        /// <param name="SQLDataPath">数据库存放路径</param>
        /// <param name="ufLogical">恢复数据库的配置</param>
        /// <returns></returns>
        private string GetRestoreString(string databaseName, string dbFilePath, string SQLDataPath, DataTable ufLogical)
        {
            // Starts the statement, for example: use master; RESTORE DATABASE [SysDb] FROM
            // disk=N'D:\Bak\CALVERIXSystem' WITH REPLACE. REPLACE lets the restore overwrite an
            // existing database of that name.
            string retStr = "use master; RESTORE DATABASE " + QuoteName(databaseName) + " FROM disk=N'" + EscapeLiteral(dbFilePath) + "' WITH REPLACE, ";
            // With a null table no MOVE clauses are added, and the files keep the locations stored
            // in the backup.
            if (ufLogical != null)
            {
                foreach (DataRow dr in ufLogical.Rows)
                {
                    string strlogicalName = dr["LogicalName"].ToString();
                    // The file list's Type column is "D" for data files and "L" for log files,
                    // compared case-insensitively below.
                    string strPath = dr["Type"].ToString();
                    if (!(dr["FileGroupName"] is System.DBNull))
                    {
                        string strGroupName = dr["FileGroupName"].ToString();
                    }
                    string strphysicalName = dr["physicalName"].ToString();
                    string strSuffix = string.Empty;
                    // The suffix keeps its dot, for example "Sys_Data.mdf" gives ".mdf"; a name
                    // without a dot gives an empty suffix.
                    int sufixIndex = strphysicalName.LastIndexOf(".");
                    if (sufixIndex > -1)
                    {
                        strSuffix = strphysicalName.Substring(sufixIndex);
                    }

                    string strTargetFileName = SQLDataPath;
                    // With databaseName "SysDb" and folder "D:\Data\", the primary file becomes
                    // D:\Data\SysDb.mdf, a .ndf with logical name "Sec" becomes
                    // D:\Data\SysDbSec.ndf, and a log becomes D:\Data\SysDb_log.ldf. Other types
                    // keep only the folder path.
                    if (strPath.ToUpper() == "D")
                    {
                        if (strSuffix.ToLower() == ".mdf")
                        {
                            strTargetFileName = strTargetFileName + databaseName + ".mdf";
                        }
                        else if (strSuffix.ToLower() == ".ndf")
                        {
                            strTargetFileName = strTargetFileName + databaseName + strlogicalName + ".ndf";
                        }
                        else
                        {
                            strTargetFileName = strTargetFileName + databaseName + strlogicalName + strSuffix;
                        }
                    }
                    else if (strPath.ToUpper() == "L")
                        strTargetFileName = strTargetFileName + databaseName + "_log.ldf";
                    // Each file row adds one MOVE clause followed by a comma, with both names
                    // quote-escaped.
                    retStr = retStr + " MOVE '" + EscapeLiteral(strlogicalName) + "' TO '" + EscapeLiteral(strTargetFileName) + "',";
                    // Any file already at the target path is deleted while the statement is being
                    // built. A failed delete is only logged, and the restore still runs.
                    if (System.IO.File.Exists(strTargetFileName))
                    {
                        try
                        {
                            System.IO.File.Delete(strTargetFileName);
                        }
                        catch (Exception error)
                        {
                            logSrv.Error(error.Message);

                        }
                    }
                }
            }
            // Removes the comma after the last MOVE clause.
            if (retStr.EndsWith(","))
            {
                retStr = retStr.Substring(0, retStr.Length - 1);
            }
            return retStr;
        }



        /// <summary>
        /// 获取文件的逻辑名称
        /// </summary>
        /// <param name="FileName">备份文件名称</param>
        /// <returns>资料备份文件：Table，账套备份文件，系统备份文件为：NULL</returns>
        public DataTable GetLogicalName(DBInfo dbInfo, string FileName)
        {
            // RESTORE FILELISTONLY returns one row per file in the backup, with the LogicalName,
            // Type, FileGroupName and PhysicalName columns that GetRestoreString reads. The
            // adapter opens and closes the connection itself.
            try
            {
                DataTable dt = new DataTable();
                string connctStr = Ufida.T.EAP.Dal.DBConnectionFactory.getConnectionString(dbInfo.DbType.ToString(), dbInfo.DbServer, "master", dbInfo.User, dbInfo.Password);
                // The file path is embedded as a literal with its quotes doubled.
                string cmd = "restore filelistonly from disk = '" + EscapeLiteral(FileName) + "'";
                SqlConnection conn = new SqlConnection(connctStr);
                SqlDataAdapter adp = new SqlDataAdapter(cmd, conn);
                adp.Fill(dt);
                return dt;
            }
            catch (Exception error)
            {
                logSrv.Error(error.Message);
                logSrv.Error(error.StackTrace);
                // Uses the same SqlException mapping to SetupTool1037 as the restore, so both
                // paths report that case with the same message.
                if (error.GetType() == typeof(SqlException))
                {
                    if (error.Message.Contains(ResourceUtil.GetResource("SetupTool1042")) ||
                        (error.Message.Contains("611") && error.Message.Contains("539")))
                    {
                        throw new MyException(ResourceUtil.GetResource("SetupTool1037"));
                    }
                }
                // An ArgumentNullException is reported with the SetupTool1042 message; every other
                // error is rethrown as it is.
                if (error.GetType() == typeof(ArgumentNullException))
                {
                    throw new MyException(ResourceUtil.GetResource("SetupTool1042"));
                }
                throw error;
            }
        }

        /// <summary>
        /// 数据库对象名加方括号
        /// </summary>
        private static string QuoteName(string name)
        {
            // Wraps a name in brackets and doubles any closing bracket inside it, for example
            // "a]b" becomes "[a]]b]".
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Doubles single quotes so the value can sit inside '...' in SQL, for example
            // "O'Brien" becomes "O''Brien".
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
