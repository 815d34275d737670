/*
 * Manages SQL Server data sources for a setup or configuration tool. It tests connections and
 * checks that a system database exists, lists databases, tables and columns, creates and drops
 * databases and tables, runs GO-separated SQL scripts, and reads or changes server settings such
 * as max server memory, advanced options and tempdb file sizes. It also inserts an account row and
 * restores or drops the CALVERIXSystem database. Methods build connection strings with
 * DBConnectionFactory.getConnectionString, then use either a raw SqlConnection or a DBSession from
 * DBSessionFactory, and open and close that connection within the call. The static logService is
 * the only state the methods share. Script execution runs from ExecuteSql through
 * GetSqlSplitWithGoCommand and MergeWhiteSpace to execSql and GetConnString.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dict;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.SM.Service;
using Ufida.T.SM.DBServerOperator.ServiceAdapter;
using Ufida.T.SM.DBServerOperator.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.CommonBE.SystemManagement;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Account.BE;
namespace Ufida.T.Tool.SM.DBConfig
{
    /// <summary>
    /// 外部接口实现。
    /// </summary>
    public class OuterDatasourceManageService :
        IOuterDatasourceManageService
    {
        #region 测试外部数据源数据库连接

        /// <summary>
        /// 测试外部数据库连接
        /// </summary>
        /// <param name="dtype">数据库类型</param>
        /// <param name="server">数据库服务器</param>
        /// <param name="dbName">数据库名称</param>
        /// <param name="user">数据库用户名</param>
        /// <param name="password">数据库密码</param>
        /// <returns>bool:是否成功</returns>
        public bool testDb(DBType dtype, string server, string dbName, string user, string password)
        {
            // Stays false unless Open succeeds and the server version string yields at least one
            // part.
            bool bReturn = false;
            // A SqlConnection is built whatever dtype is; dtype only reaches the connection
            // string, as its enum name.
            DbConnection conn = new SqlConnection(DBConnectionFactory.getConnectionString(dtype.ToString(), server, dbName, user, password));

            try
            {
                conn.Open();
                {
                    // String.Split returns at least one element even for an empty string, so once
                    // Open succeeds the length check below is true. For example "10.50.1600" gives
                    // three parts.
                    string[] verInfos = conn.ServerVersion.Split('.');
                    if (verInfos != null && verInfos.Length > 0)
                    {
                        bReturn = true;
                    }
                    else
                    {
                        bReturn = false;
                    }
                }
                conn.Close();
            }

            catch (SqlException e)
            {
                // The failure is logged with its message and stack trace and reported as false
                // instead of being thrown. Exceptions that are not SqlException are not caught
                // here and reach the caller.
                logService.Error(e.Message);
                logService.Error(e.StackTrace);
                bReturn = false;
            }
            return bReturn;
        }

        /// <summary>
        /// Works in two stages. It first confirms through master that a database named dbName is
        /// listed in sysdatabases, then opens a connection directly to that database. The result is
        /// true only when both stages succeed, and otherwise error receives a message. A
        /// SqlException in the first stage passes the server's own message; the second stage uses
        /// fixed texts.
        /// </summary>
        public bool testSysDb(DBType dtype, string server, string dbName, string user, string password, ref string error)
        {
            bool bReturn = false;

            // Connects to master rather than to dbName, so the existence check still runs when the
            // target database is missing.
            string connStr = DBConnectionFactory.getConnectionString(dtype.ToString(), server, "master", user, password);

            string sqlStr = "select name from sysdatabases where name=@name";

            try
            {
                using (SqlConnection conn = new SqlConnection(connStr))
                {
                    conn.Open();
                    SqlCommand rds_Cmd = new SqlCommand(sqlStr, conn);
                    // The name is passed as a parameter, and a null dbName is sent as an empty
                    // string.
                    rds_Cmd.Parameters.AddWithValue("@name", dbName ?? string.Empty);
                    // The timeout is in seconds, so 1200 allows twenty minutes.
                    rds_Cmd.CommandTimeout = 1200;
                    // Only the presence of a row is checked; no values are read. Leaving the using
                    // block disposes the connection.
                    if (rds_Cmd.ExecuteReader().HasRows)
                    {
                        bReturn = true;
                    }
                    else
                    {
                        bReturn = false;
                    }
                    conn.Close();
                }
            }
            catch (SqlException e)
            {
                error = e.Message;
                return false;
            }

            // The second stage runs only when the name was found; it reuses the caller's
            // credentials against the named database.
            if (bReturn)
            {
                connStr = DBConnectionFactory.getConnectionString(dtype.ToString(), server, dbName, user, password);
                try
                {
                    using (SqlConnection conn = new SqlConnection(connStr))
                    {
                        conn.Open();
                        if (conn.State == ConnectionState.Open)
                        {
                            bReturn = true;
                            conn.Close();
                        }
                        else
                        {
                            error = "系统库" + dbName + "有异常，无法连接!";
                        }
                    }
                }
                catch (Exception)
                {
                    // Any exception type is caught here, unlike the first stage, which catches
                    // only SqlException.
                    bReturn = false;
                    error = "系统库" + dbName + "有异常，无法连接!";
                }
            }
            else
            {
                // Reached when sysdatabases had no row with that name.
                error = "系统库" + dbName + "有异常或不存在，无法访问!";
                bReturn = false;
            }
            return bReturn;
        }

        /// <summary>
        /// Connects to master and turns on 'show advanced options' before setting xp_cmdshell and
        /// 'Ole Automation Procedures' to 0. Both are advanced options, which sp_configure refuses
        /// to change while advanced options are hidden. RECONFIGURE WITH OVERRIDE applies each
        /// change to the running server.
        /// </summary>
        public void ReConfigureSysProcedure(DBType dtype, string server, string user, string password)
        {
            string connStr = DBConnectionFactory.getConnectionString(dtype.ToString(), server, "master", user, password);
            string sqlStr = @"
            EXEC sp_configure 'show advanced options', 1
            RECONFIGURE WITH OVERRIDE;
            --禁用xp_cmdshell
            exec sp_configure 'xp_cmdshell',0
            --禁用Ole Automation Procedures（sp_oamethod、sp_oacreate）
            exec sp_configure 'Ole Automation Procedures',0
            RECONFIGURE WITH OVERRIDE;
            ";
            try
            {
                using (SqlConnection conn = new SqlConnection(connStr))
                {
                    conn.Open();
                    SqlCommand rds_Cmd = new SqlCommand(sqlStr, conn);
                    // The timeout is 1200 seconds.
                    rds_Cmd.CommandTimeout = 1200;
                    rds_Cmd.ExecuteNonQuery();
                }
            }
            catch (SqlException e)
            {
                // The error is logged as a warning and rethrown, so the caller still gets the
                // SqlException. Other exception types propagate without this log entry.
                logService.Warn("ReConfigureSysProcedure Exception.", e);
                throw;
            }
        }

        /// <summary>
        /// Queries master for a stored procedure named sp_rds_configure or rds_configure. The
        /// result is true when at least one exists; a SqlException gives false with the message in
        /// error.
        /// </summary>
        public bool IsRdsServer(DBType dtype, string server, string dbName, string user, string password, ref string error)
        {
            bool bReturn = false;

            string connStr = DBConnectionFactory.getConnectionString(dtype.ToString(), server, "master", user, password);

            // object_id resolves each name in master, and xtype='P' limits the match to stored
            // procedures.
            string sqlStr = @" SELECT 1 FROM sysobjects WHERE (id =object_id(N'[sp_rds_configure]') or id =object_id(N'[rds_configure]')) and xtype='P' ";

            try
            {
                using (SqlConnection conn = new SqlConnection(connStr))
                {
                    conn.Open();
                    SqlCommand rds_Cmd = new SqlCommand(sqlStr, conn);
                    rds_Cmd.CommandTimeout = 1200;
                    if (rds_Cmd.ExecuteReader().HasRows)
                    {
                        bReturn = true;
                    }
                    else
                    {
                        bReturn = false;
                    }
                    conn.Close();
                }
                return bReturn;
            }
            catch (SqlException e)
            {
                error = e.Message;

                return false;
            }
        }

        /// <summary>
        /// Reads the major version from ServerVersion, which needs an open connection. For example
        /// "10.50.1600" gives 10 and passes, while "8.00.2039" gives 8 and throws PlatformException
        /// with the key SetupToolDbVersion. A first part that is not numeric makes Convert.ToInt32
        /// throw FormatException.
        /// </summary>
        private void TestDBVersion(DbConnection conn)
        {
            string[] verInfos = conn.ServerVersion.Split('.');
            if (verInfos.Length > 0)
            {
                if (Convert.ToInt32(verInfos[0]) < 9)
                {
                    throw new PlatformException("SetupToolDbVersion");
                }
            }
        }
        #endregion

        /// <summary>
        /// 执行SQL语句（主要用于插入工作）。
        /// </summary>
        /// <param name="sql"></param>
        public void excuteInitSql(string sql)
        {
            // The session is bound to the CALVERIXSystem database and controls its own transaction. The
            // SQL commits as a whole or rolls back on any error before the exception is rethrown.
            DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            try
            {
                session.beginTransaction();
                session.execute(sql);
                session.commit();
            }
            catch (Exception e)
            {
                session.rollback();
                // The log entry includes the full SQL text, so the failing statement can be found
                // in the log.
                logService.Error(e.Message + "\r\n" + sql);
                throw e;
            }
            finally
            {
                // Closing in finally releases the session on success and on failure alike.
                session.close();
            }
        }

        /// <summary>
        /// 用户指定的连接执行SQL文件中的语句
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <param name="file"></param>
        public void ExecuteSql(DBInfo dbInfo, string file)
        {
            // A path that does not exist is ignored without error or log entry.
            if (File.Exists(file))
            {
                StringBuilder allSql = new StringBuilder();
                // The whole file is read as GB2312. Non-ASCII text in a script saved in another
                // encoding would be read with the wrong characters.
                using (StreamReader strReader = new StreamReader(file, Encoding.GetEncoding("GB2312")))
                {
                    allSql.Append(strReader.ReadToEnd());
                    strReader.Close();
                }
                logService.Warn("执行系统库升级脚本:" + file);
                // Splits the script into batches on GO lines, the same role GO plays in SQL Server
                // tools, since the server itself does not accept GO.
                string[] strSqlCmd = GetSqlSplitWithGoCommand(allSql.ToString());
                if (strSqlCmd.Length != 0)
                {
                    for (int i = 0; i < strSqlCmd.Length; i++)
                    {
                        // Regex.Split also returns the text of the pattern's capturing groups,
                        // such as "\r\ngo", alongside the batches. This check drops those
                        // separator pieces and empty pieces, so only batch text is run.
                        if (strSqlCmd[i] == string.Empty ||
                            string.Equals(strSqlCmd[i].Trim(), "go", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        string sqlCmd = strSqlCmd[i];
                        // Each batch runs on its own new connection, so SET options or temporary
                        // tables do not carry over between batches. A failing batch throws and
                        // stops the remaining ones, while earlier batches stay applied.
                        execSql(sqlCmd, dbInfo);
                    }
                }
            }
        }

        private string[] GetSqlSplitWithGoCommand(string sql)
        {
            // Splits where GO is a whole word preceded by a line break and optional whitespace, or
            // followed by a line break. For example "create table t(a int)\r\ngo\r\ninsert t
            // values(1)" yields the two statements plus the captured separators. Runs of spaces
            // are collapsed first, including those inside string literals, so script text is not
            // passed on unchanged.
            return Regex.Split(MergeWhiteSpace(sql), @"(\r\n(\s)*\bgo\b)|((\s)*\bgo\b\r\n)", RegexOptions.IgnoreCase);
        }
        /// <summary>
        /// 去掉多余空格
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MergeWhiteSpace(string str)
        {
            // Each pass replaces non-overlapping pairs of spaces and recurses until no pair
            // remains. For example five spaces become three, then two, then one. Tabs and line
            // breaks are left alone, and a null string throws NullReferenceException.
            if (str.IndexOf("  ") == -1)
            {
                return str;
            }
            else
            {
                str = str.Replace("  ", " ");
                return MergeWhiteSpace(str);
            }
        }

        /// <summary>
        /// Runs a query on the connection described by dbInfo and returns its rows in a new
        /// DataTable. A query returning no rows gives a table with columns but no rows. Errors are
        /// logged together with the SQL and rethrown.
        /// </summary>
        public DataTable GetTable(string sql, DBInfo dbInfo)
        {
            DataTable returnData = new DataTable();

            SqlConnection sqlConn = new SqlConnection(GetConnString(dbInfo));
            try
            {
                SqlCommand CMD = new SqlCommand(sql, sqlConn);
                sqlConn.Open();
                CMD.CommandText = sql;

                SqlDataAdapter ADapter = new SqlDataAdapter();
                ADapter.SelectCommand = CMD;
                DataSet data = new DataSet();
                // Fill receives an already opened connection, so it leaves the connection open; it
                // is closed explicitly on the next line.
                ADapter.Fill(returnData);
                sqlConn.Close();
            }
            catch (Exception e)
            {
                string strErr = e.Message;
                logService.Error(strErr + "\r\n" + sql);
                throw;
            }
            finally
            {
                // Closes the connection when an exception was thrown after Open.
                if (sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }
            }
            return returnData;
        }

        /// <summary>
        /// 用户指定的连接执行SQL语句
        /// </summary>
        /// <param name="sql">SQL语句</param>
        /// <param name="dbInfo">连接信息</param>
        private void execSql(string sql, DBInfo dbInfo)
        {
            // Runs one non-query statement on its own connection with a 1200-second timeout. Any
            // exception is logged together with the SQL text and rethrown with its stack intact;
            // the finally block closes the connection if it is still open.
            SqlConnection sqlConn = new SqlConnection(GetConnString(dbInfo));
            try
            {
                SqlCommand CMD = new SqlCommand(sql, sqlConn);
                sqlConn.Open();
                CMD.CommandTimeout = 1200;
                CMD.ExecuteNonQuery();
                sqlConn.Close();

            }
            catch (Exception e)
            {
                string strErr = e.Message;
                logService.Error(strErr + "\r\n" + sql);
                throw;
            }
            finally
            {
                if (sqlConn.State == ConnectionState.Open)
                {
                    sqlConn.Close();
                }
            }
        }

        /// <summary>
        /// 获取连接字符串
        /// </summary>
        /// <param name="dbInfo"></param>
        /// <returns></returns>
        private string GetConnString(DBInfo dbInfo)
        {
            string dbServer = dbInfo.DbServer;
            string user = dbInfo.User;
            string pass = dbInfo.Password;
            // DbInstance goes into the argument position that the other calls fill with a database
            // name.
            string connStr = DBConnectionFactory.getConnectionString(dbInfo.DbType.ToString(), dbServer, dbInfo.DbInstance, user, pass);
            return connStr;
        }

        /// <summary>
        /// 名称加方括号并转义
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string QuoteName(string name)
        {
            // Wraps a name in brackets and doubles every closing bracket, so "a]b" becomes
            // "[a]]b]"; a null name is treated as empty.
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 获取数据库服务器下的数据库列表。
        /// </summary>
        /// <remarks>主要应用于在增加账套时显示某个数据库服务器上的所有数据库。目前暂时只支持MSSQLSERVER。</remarks>
        /// <param name="dtype">数据库类型</param>
        /// <param name="server">服务器名称</param>
        /// <param name="user">访问数据库的用户</param>
        /// <param name="password">用户密码</param>
        /// <returns>各数据库的名称列表。</returns>
        public string[] getServerDbs(DBType dtype, string server, string user, string password)
        {
            // Only MSSqlServer is handled; any other type returns null. An empty result also
            // returns null rather than an empty array.
            if (dtype == DBType.MSSqlServer)
            {
                // Names are sorted with the chinese_prc_ci_as collation, case-insensitive,
                // whatever the server's default collation is.
                string sqlStr = "select name from master..sysdatabases order by name collate chinese_prc_ci_as asc";
                // Every call waits half a second before connecting.
                System.Threading.Thread.Sleep(500);
                // A null database name is passed, so the session uses the login's default
                // database; the query names master explicitly.
                DBSession session = DBSessionFactory.getDBSession(dtype, server, null, user, password);
                RenneTiaTable dt = session.search(sqlStr);
                session.close();
                if (dt != null && dt.Count > 0)
                {
                    string[] rvs = new string[dt.Count];
                    for (int i = 0; i < dt.Count; i++)
                    {
                        object val = dt[i].GetValue(0);
                        rvs[i] = val.ToString();
                    }
                    return rvs;
                }
                return null;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取数据库中的所有表名
        /// </summary>
        /// <param name="dtype">数据库类型</param>
        /// <param name="server">服务器名称</param>
        /// <param name="dbName">数据库名称</param>
        /// <param name="user">访问数据库的用户</param>
        /// <param name="password">用户密码</param>
        /// <returns></returns>
        public string[] getDataBaseTables(DBType dtype, string server, string dbName, string user, string password, string whereSql)
        {
            // Returns table names sorted by name, or null when there are none. whereSql is only
            // applied for MSSqlServer and is inserted as raw text after "where", so it must be a
            // valid condition on INFORMATION_SCHEMA.TABLES columns.
            string whereSqlStr = string.Empty;
            if (dtype == DBType.MSSqlServer)
            {
                whereSqlStr = whereSql == null ? string.Empty : "where " + whereSql;
            }
            string strSql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES " + whereSqlStr + " order by table_name";
            // Lists user tables of an Access database: MSysObjects rows with type=1 whose names do
            // not start with MSys.
            string strDSql = "select   [Name]   from   MSysObjects   where   type=1  and not([Name] like 'MSys%')";
            DBSession session = DBSessionFactory.getDBSession(dtype, server, dbName, user, password);
            RenneTiaTable dt;
            try
            {
                // Both statements go together in a SqlBranch. Only the INFORMATION_SCHEMA one
                // carries the optional filter.
                dt = session.search(new SqlBranch(strSql, strDSql));
            }
            finally
            {
                // The session is closed even when the search throws.
                session.close();
            }

            if (dt != null && dt.Count > 0)
            {
                string[] tables = new string[dt.Count];
                for (int i = 0; i < dt.Count; i++)
                {
                    object val = dt[i].GetValue(0);
                    tables[i] = val.ToString();
                }
                return tables;
            }
            return null;
        }

        /// <summary>
        /// Uses a session the caller owns and does not close it. The result maps each table name to
        /// itself in a case-insensitive Hashtable, or is null when there are no tables. Two names
        /// differing only in case would make Add throw ArgumentException.
        /// </summary>
        public Hashtable getDataBaseTables(DBSession session)
        {
            string whereSqlStr = string.Empty;
            string strSql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES " + whereSqlStr + " order by table_name";
            string strDSql = "select   [Name]   from   MSysObjects   where   type=1  and not([Name] like 'MSys%')";
            RenneTiaTable dt = session.search(new SqlBranch(strSql, strDSql));
            if (dt != null && dt.Count > 0)
            {
                Hashtable tables = CollectionsUtil.CreateCaseInsensitiveHashtable();
                for (int i = 0; i < dt.Count; i++)
                {
                    object val = dt[i].GetValue(0);
                    tables.Add(val.ToString(), val.ToString());
                }
                return tables;
            }
            return null;
        }

        public void addDb(DBType dtype, string server, string dbName, string user, string password)
        {
        }

        public void updateDb(DBType dtype, string server, string dbName, string user, string password)
        {
        }

        /// <summary>
        /// Connects without a database and sends both statements in one batch. SINGLE_USER WITH
        /// ROLLBACK IMMEDIATE rolls back open transactions of other connections and disconnects
        /// them, because DROP DATABASE fails while the database is in use. The name is bracketed
        /// with QuoteName.
        /// </summary>
        public void dropDataBase(String dataBaseName, String server, String user, String password)
        {
            try
            {
                DBSession dbSession = DBSessionFactory.getDBSession(DBType.MSSqlServer, server, null, user, password);
                try
                {
                    dbSession.executeNonQuery("ALTER DATABASE " + QuoteName(dataBaseName) + " SET SINGLE_USER with ROLLBACK IMMEDIATE; drop database " + QuoteName(dataBaseName));
                }
                finally
                {
                    dbSession.close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Creates the database with server defaults for files and options, then clears all
        /// SqlClient connection pools. Later connections in this process are therefore opened fresh
        /// instead of reused.
        /// </summary>
        public void createDataBase(String dataBaseName, String server, String user, String password)
        {
            try
            {
                DBSession dbSession = DBSessionFactory.getDBSession(DBType.MSSqlServer, server, null, user, password);
                try
                {
                    dbSession.executeNonQuery("create database " + QuoteName(dataBaseName));
                }
                finally
                {
                    dbSession.close();
                }
                SqlConnection.ClearAllPools();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取数据库表前N条数据。
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <param name="pageSize">表数据条数</param>
        /// <returns></returns>
        public UFTable getTableValues(string tableName, long pageSize)
        {
            // Reads the first pageSize rows of a table through the default session, with the table
            // name bracketed by QuoteName. For example pageSize 20 and table Users build "select
            // top 20 * from [Users]". Any failure, including a negative pageSize that makes
            // invalid SQL, is logged and returns null.
            DBSession session = null;
            try
            {
                session = DBSessionFactory.getDBSession();
                return session.findTable("select top " + pageSize.ToString() + " * from " + QuoteName(tableName));
            }
            catch (Exception e)
            {
                logService.Error(e.Message);
                return null;
            }
            finally
            {
                // Checked because getDBSession itself may have thrown before session was assigned.
                if (session != null)
                {
                    session.close();
                }
            }
        }

        /// <summary>
        /// 获取表结构属性。
        /// </summary>
        /// <remarks>不包括数据。</remarks>
        /// <param name="dtype">数据库类型</param>
        /// <param name="server">服务器名称</param>
        /// <param name="dbName">数据库名称</param>
        /// <param name="user">访问数据库的用户</param>
        /// <param name="password">用户密码</param>
        /// <param name="tableName">表名</param>
        /// <returns>该表属性列表</returns>
        public TableColumnInfo[] getTableColumns(DBType dtype, string server, string dbName, string user, string password, string tableName)
        {
            // Returns column metadata for MSSqlServer and ACCESS; other types get null. Any
            // exception is written to the console and also returns null.
            try
            {
                if (dtype == DBType.MSSqlServer)
                {
                    DBSession session = DBSessionFactory.getDBSession(dtype, server, dbName, user, password);
                    // Single quotes are doubled, so O'Hara becomes 'O''Hara'. The filter uses
                    // TABLE_NAME only, so same-named tables in different schemas all contribute
                    // columns.
                    RenneTiaTable columns = session.search("SELECT  column_name,data_Type,IS_NULLABLE,character_maximum_length,column_default " +
                                                       "FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME='" + (tableName ?? string.Empty).Replace("'", "''") + "'");
                    session.close();

                    TableColumnInfo[] rvs = new TableColumnInfo[columns.Count];

                    for (int i = 0; i < columns.Count; i++)
                    {
                        RenneTiaRow row = columns[i];
                        object column = row["column_name"];
                        object type = row["data_Type"];
                        object allowNull = row["IS_NULLABLE"];
                        object length = row["character_maximum_length"];
                        TableColumnInfo col = new TableColumnInfo();
                        col.Name = column.ToString();
                        col.Type = type.ToString();
                        // NotNull is true only when IS_NULLABLE is exactly "NO".
                        col.NotNull = allowNull.Equals("NO") ? true : false;
                        // A null length, as for numeric types, becomes -1. SQL Server also reports
                        // -1 for max-length types such as nvarchar(max).
                        col.Length = length == null ? -1 : int.Parse(length.ToString());
                        rvs[i] = col;
                    }
                    return rvs;

                }
                else if (dtype == DBType.ACCESS)
                {
                    DBSession session = DBSessionFactory.getDBSession(dtype, server, dbName, user, password);
                    // For Access only the column names are filled; Type, NotNull and Length keep
                    // their defaults.
                    DataTable dt = session.TableFieldInfo(tableName);
                    session.close();

                    TableColumnInfo[] rvs = new TableColumnInfo[dt.Rows.Count];

                    for (int i = 0; i < rvs.Length; i++)
                    {
                        object column = dt.Rows[i]["columnname"];
                        TableColumnInfo col = new TableColumnInfo();
                        col.Name = column.ToString();
                        rvs[i] = col;
                    }
                    return rvs;
                }
                return null;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return null;
            }
        }

        /// <summary>
        /// 删除表
        /// </summary>
        /// <param name="tableName">表名称</param>
        public void deleteTable(string tableName)
        {
            // Drops the bracketed table inside a transaction on the default session. On failure it
            // rolls back and rethrows, and the session is closed in every case.
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                session.executeNonQuery("drop table " + QuoteName(tableName));
                session.commit();
            }
            catch (Exception e)
            {
                session.rollback();
                throw e;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// 加载各表及其字段列表
        /// </summary>
        /// <remarks>登录时会调用</remarks>
        /// <param name="dtype">数据库类型</param>
        /// <param name="server">服务器名称</param>
        /// <param name="dbName">数据库名称</param>
        /// <param name="user">登录名</param>
        /// <param name="password">密码</param>
        /// <returns></returns>
        public Hashtable getDataBaseTablesAndFields(DBType dtype, string server, string dbName, string user, string password)
        {
            // Builds a case-insensitive map from each table name to a case-insensitive Hashtable
            // whose keys and values are that table's column names. The reads run inside a
            // transaction that is committed at the end, or rolled back and rethrown on failure.
            Hashtable table = CollectionsUtil.CreateCaseInsensitiveHashtable();
            string strSql = "SELECT TABLE_NAME FROM INFORMATION_SCHEMA.TABLES order by table_name";
            string strDSql = "select   [Name]   from   MSysObjects   where   type=1 and not([Name] like 'MSys%')";
            DBSession session = DBSessionFactory.getDBSession(dtype, server, dbName, user, password);
            try
            {
                session.beginTransaction();
                RenneTiaTable dt = session.search(new SqlBranch(strSql, strDSql));
                if (dt != null && dt.Count > 0)
                {
                    for (int i = 0; i < dt.Count; i++)
                    {
                        string tableName = dt[i].GetValue(0).ToString();
                        // Brackets are added by plain concatenation rather than QuoteName.
                        DataTable columns = session.TableFieldInfo("[" + tableName + "]");
                        Hashtable cols = CollectionsUtil.CreateCaseInsensitiveHashtable();
                        for (int p = 0; p < columns.Rows.Count; p++)
                        {
                            object column = columns.Rows[p]["columnname"];
                            // Add throws ArgumentException if a table reports the same column name
                            // twice, ignoring case; the whole call then rolls back and rethrows.
                            cols.Add(column, column);
                        }
                        table.Add(tableName, cols);
                    }
                }
                session.commit();
                return table;
            }
            catch (Exception e)
            {
                session.rollback();
                throw e;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// 服务器配置 管理
        /// </summary>
        /// <returns></returns>
        public UFTable GetDBServerConfigInfo()
        {
            try
            {
                // The configuration is read from the CALVERIXCenter database. Any failure, including
                // failing to open the session, returns null.
                DBSession ufcSession = DBSessionFactory.getDBSession("CALVERIXCenter");
                string strSql = "select * from eap_configPath";
                try
                {
                    return ufcSession.findTable(strSql);
                }
                catch
                {
                    // A failed query rolls the session back and then falls through to the final
                    // return of null.
                    ufcSession.rollback();
                }
                finally
                {
                    ufcSession.close();
                }
            }
            catch (Exception)
            {
                return null;
            }
            return null;
        }

        public void UpdateDBServerConfigInfo(string strSql)
        {
            // The statement runs through excuteInitSql, so it executes in a transaction on
            // CALVERIXSystem, not on the CALVERIXCenter database that GetDBServerConfigInfo reads.
            excuteInitSql(strSql);
        }

        #region 作为升级或是服务器添加标识，来做网络连接的处理
        /// <summary>
        /// First pings the remote host by name, then by its first address. If both fail it returns
        /// false without the remote check below. Only AddressList[0] of each entry is used, and an
        /// empty list throws IndexOutOfRangeException.
        /// </summary>
        public bool ConnectTwoMachine(IPHostEntry localhost, IPHostEntry remoteHost)
        {
            string localIP = localhost.AddressList[0].ToString();
            string remoteIP = remoteHost.AddressList[0].ToString();

            bool isConnectSuccess = NetCommunicationHelper.PingHost(remoteHost.HostName);

            if (isConnectSuccess == false)
            {
                isConnectSuccess = NetCommunicationHelper.PingHost(remoteIP);
                if (isConnectSuccess == false)
                {
                    return isConnectSuccess;
                }
            }

            bool isConnectWMISuccess = false;

            // The remote side is asked to reach this machine by name. If that fails, the local IP
            // is tried the same way as a fallback, and that result is returned.
            isConnectWMISuccess = CreateChecker(remoteHost.HostName).CheckNetConnection(localhost.HostName);

            if (!isConnectWMISuccess)
            {
                isConnectWMISuccess = CreateChecker(remoteHost.HostName).CheckNetConnection(localIP);
                return isConnectWMISuccess;
            }
            else
            {
                return isConnectWMISuccess;
            }
        }

        /// <summary>
        /// Returns true only when both hosts answer a ping. The local host is pinged only after the
        /// remote one answered.
        /// </summary>
        public bool ConnectTwoMachine(string localhost, string remoteHost)
        {
            bool isConnectSuccess = NetCommunicationHelper.PingHost(remoteHost);

            if (isConnectSuccess == false)
            {
                return isConnectSuccess;
            }

            return NetCommunicationHelper.PingHost(localhost);
        }
        #endregion

        /// <summary>
        /// Finds the data directory, locally from GetBaseDBPath or remotely from the
        /// DBServiceAdapter on dInfo.DbServer. It then restores CALVERIXSystem into that same
        /// directory. It returns true whenever RestoreDatabaseForCreate returns, so failures reach
        /// the caller only as exceptions.
        /// </summary>
        public bool CreateCalverixSystemDB(bool isLocal, DBInfo dInfo)
        {
            string sourceDbPath = GetBaseDBPath();
            string desPath = string.Empty;
            if (isLocal)
            {
                DBSqlCmdUtil.WriteLog("本机服务器处理");
                desPath = sourceDbPath;
            }
            else
            {
                DBSqlCmdUtil.WriteLog("远程服务器处理");
                sourceDbPath = CreateChecker(dInfo.DbServer).GetDataDirectory();
                desPath = sourceDbPath;
            }
            // The restore source is the UFTsystem file inside the chosen data directory, restored
            // as the database CALVERIXSystem.
            sourceDbPath = sourceDbPath + "\\UFTsystem";
            RestoreDataBase restoreClass = new RestoreDataBase();
            restoreClass.RestoreDatabaseForCreate(isLocal, dInfo, dInfo.DbInstance, sourceDbPath, "CALVERIXSystem", desPath);
            return true;
        }

        /// <summary>
        /// Returns true whenever DropSystemDB returns; failures reach the caller only as
        /// exceptions.
        /// </summary>
        public bool DropCALVERIXSystemDB(DBInfo dbInfo)
        {
            RestoreDataBase dataBase = new RestoreDataBase();
            dataBase.DropSystemDB(dbInfo);
            return true;
        }

        /// <summary>
        /// Starts from the executable path in lower case, so the suffix checks against lower-case
        /// literals match any casing. It removes as many trailing characters as this assembly's
        /// module file name has, then a trailing "server" folder, then an "appserver" folder, and
        /// appends DBServer\Data. For example c:\t\appserver\server\tool.exe with module tool.exe
        /// becomes c:\t\appserver\server, then c:\t\appserver, then c:\t\, and finally
        /// c:\t\DBServer\Data.
        /// </summary>
        public string GetBaseDBPath()
        {
            string path = Application.ExecutablePath.ToLower();
            path = path.Substring(0, path.Length - GetType().Assembly.ManifestModule.Name.Length);
            if (path.EndsWith("\\"))
            {
                path = path.Substring(0, path.Length - "\\".Length);
            }
            if (path.EndsWith("\\server"))
            {
                path = path.Substring(0, path.Length - "server".Length);
            }
            if (path.EndsWith("\\"))
            {
                path = path.Substring(0, path.Length - "\\".Length);
            }
            if (path.EndsWith("appserver"))
            {
                path = path.Substring(0, path.Length - "appserver".Length);
            }

            if (path.EndsWith("\\"))
            {
                path = path + "DBServer\\Data";
            }
            else
            {
                path = path + "\\DBServer\\Data";
            }
            return path;
        }

        /// <summary>
        /// A new adapter is created for every call; nothing is cached.
        /// </summary>
        private DBServiceAdapter CreateChecker(string host)
        {
            return new DBServiceAdapter(host);
        }

        /// <summary>
        /// Sets max server memory to num megabytes through master. Any failure is only written to
        /// the tool log with the value, so the caller cannot tell whether the setting took effect.
        /// </summary>
        public void SetMsSqlMaxMemory(DBInfo dInfo, int num)
        {
            string connStr = DBConnectionFactory.getConnectionString(dInfo.DbType.ToString(), dInfo.DbServer, "master", dInfo.User, dInfo.Password);
            SqlConnection conn = new SqlConnection(connStr);

            try
            {
                conn.Open();

                // Advanced options are shown first because 'max server memory (MB)' is an advanced
                // option.
                string sql = "sp_configure 'show advanced options', 1  RECONFIGURE with override ";
                SqlCommand command = new SqlCommand(sql, conn);
                command.ExecuteNonQuery();

                // Each statement runs as its own command because a procedure called without EXEC
                // must be the first statement of its batch. For num 4096 the text is "
                // sp_configure N'max server memory (MB)', 4096 RECONFIGURE with override ".
                sql = " sp_configure N'max server memory (MB)', " + num.ToString() + " RECONFIGURE with override ";
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
            catch
            {
                DBSqlCmdUtil.WriteLog("设置数据库内存异常：" + num.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Reads config_value, the configured rather than the running value, of max server memory
        /// from the first result row. Any failure returns an empty string, including an
        /// sp_configure error when advanced options are hidden.
        /// </summary>
        public string GetMsSqlMaxMemory(DBInfo dInfo)
        {
            string connStr = DBConnectionFactory.getConnectionString(dInfo.DbType.ToString(), dInfo.DbServer, "master", dInfo.User, dInfo.Password);
            SqlConnection conn = new SqlConnection(connStr);
            try
            {
                conn.Open();


                // sp_configure accepts a unique prefix of an option name, so this matches 'max
                // server memory (MB)'.
                string sql = " sp_configure 'max server memory' ";
                SqlCommand command = new SqlCommand(sql, conn);
                command.CommandText = sql;
                SqlDataAdapter adapter = new SqlDataAdapter(command);
                DataSet ds = new DataSet();
                adapter.Fill(ds);
                return ds.Tables[0].Rows[0]["config_value"].ToString();
            }
            catch (Exception)
            {
                return string.Empty;

            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }

        #region 创建账套

        /// <summary>
        /// 数据库初始化 - 创建账套
        /// </summary>
        /// <param name="accountInfo">账套信息</param>
        public void CreateAccount(BackupFileAdditionalInfo accountInfo)
        {
            // Inserts one account row into ConstantName.AccountTable in a transaction on
            // CALVERIXSystem. On failure it rolls back, rethrows and closes the session.
            DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            try
            {
                session.beginTransaction();
                //生成账套
                String sql = "INSERT INTO " + ConstantName.AccountTable + " (ID,CompanyName, CompanyAbbre, CompanyAddress, CompanyZip, CompanyLawP, CompanyBank, CompanyTax, CompanyTel, CompanyFax,CompanyTaxCatelog,CompanyTaxRate,CompanyImage,CompanyMemo,cAcc_MasterID,cAcc_MasterName,cState,iYear,iDuration,cAcc_Type,Version,cAcc_Num,cAcc_Name,DsName,cacc_path,versionNo) Values (@ID,@ComName, @ComAbbre, @ComAddress, @ComZip, @ComLaw, @ComBank, @ComTax, @ComTel, @ComFax,@ComTaxCate,@ComTaxRate,@ComImage,@CompanyMemo,@MasterID,@MasterName,@cState,@Year,@duration,@AccountType,@Version,@cAcc_Num,@cAcc_Name,@DsName,@cacc_path,@versionNo)";
                // Slots are filled out of column order, with @ID at 21 and @MasterName at 0. Each
                // of the 26 slots from 0 to 25 is assigned exactly once, so no entry stays null.
                SqlParameter[] param = new SqlParameter[26];

                SqlParameter parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ID";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.UniqueIdentifier;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.AccountId;
                param[21] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@MasterName";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.AccountAdminName;
                param[0] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComName";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.CompanyName;
                param[1] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComAbbre";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.CompanyAbbre;
                param[2] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComAddress";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.CompanyAddress;
                param[3] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComZip";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.CompanyZip;
                param[4] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComLaw";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.CompanyLawPresent;
                param[5] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComBank";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.Bank;
                param[6] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComTax";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.TaxNum;
                param[7] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComTel";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.Tel;
                param[8] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComFax";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.Fax;
                param[9] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComTaxCate";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.Bit;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.TaxCate;
                param[10] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComTaxRate";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.Float;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.TaxRate;
                param[11] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@ComImage";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.Image;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.CompanyImage;
                param[12] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@CompanyMemo";
                parameter.IsNullable = true;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.Memo;
                param[13] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@MasterID";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.UniqueIdentifier;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.AccountAdminId;
                param[14] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@cState";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.SmallInt;
                parameter.Direction = ParameterDirection.Input;
                // Convert.ToInt16 throws OverflowException for values outside -32768..32767, here
                // and in the conversions below.
                parameter.Value = Convert.ToInt16(accountInfo.State);
                param[15] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@duration";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.SmallInt;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = Convert.ToInt16(accountInfo.Duration);
                param[16] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@Year";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.SmallInt;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = Convert.ToInt16(accountInfo.Year);
                param[17] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@AccountType";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.Bit;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = Convert.ToInt16(accountInfo.AccountType);
                param[18] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@Version";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.VarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.Version;
                param[19] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@cAcc_Num";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.Int;
                parameter.Direction = ParameterDirection.Input;
                // The value is narrowed to Int16 even though the column parameter is Int, so an
                // account number above 32767 fails before the insert.
                parameter.Value = Convert.ToInt16(accountInfo.AccountNum);
                param[20] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@cAcc_Name";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.NVarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.AccountName;
                param[22] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@DsName";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.VarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.DsName;
                param[23] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@cacc_path";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.VarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.AccountPath;
                param[24] = parameter;

                parameter = new SqlParameter();
                parameter.ParameterName = "@versionNo";
                parameter.IsNullable = false;
                parameter.SqlDbType = SqlDbType.VarChar;
                parameter.Direction = ParameterDirection.Input;
                parameter.Value = accountInfo.VersionNum;
                param[25] = parameter;
                session.executeNonQuery(sql, param);

                session.commit();
            }
            catch (Exception e)
            {
                // The rollback comes before the rethrow so the failed insert leaves nothing
                // behind.
                session.rollback();
                String errorMsg = e.Message;
                String posMsg = e.TargetSite.ToString();
                throw e;

            }
            finally
            {
                session.close();
            }
        }

        #endregion

        #region 修改tempdb初始大小

        /// <summary>
        /// Enlarges tempdb files that are below a threshold. sysfiles.size counts 8 KB pages, so
        /// size*8192/1024/1024 gives megabytes; for example 1024 pages is 8 MB. tempdev under 400
        /// MB is set to 300 MB, and templog under 100 MB is set to 75 MB.
        /// </summary>
        public void ModifyTempdbSize(DBInfo con)
        {
            String strSql = @"
            if((select top 1 convert(float,size) * (8192.0/1024.0)/1024. from tempdb.dbo.sysfiles where name='tempdev')<400)
            begin
                 ALTER DATABASE tempdb MODIFY FILE (NAME = tempdev,SIZE = 300MB)
            end
    
            if((select top 1 convert(float,size) * (8192.0/1024.0)/1024. from tempdb.dbo.sysfiles where name='templog')<100) 
            begin
                 ALTER DATABASE tempdb MODIFY FILE (NAME = templog,SIZE = 75MB)
            end
            ";
            // The full script is logged at Info level before it runs.
            logService.Info("执行修改tempdb的初始化大小的脚本:" + strSql);
            // execSql logs an error and rethrows it; here it stops, so it does not reach the caller.
            try
            {
                execSql(strSql, con);
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// One logger shared by all instances; most methods log their failures through it.
        /// </summary>
        static Ufida.T.EAP.Logging.ILog logService = Ufida.T.EAP.Logging.LogManager.GetLogger("OuterDatasourceManageService");
    }
}
