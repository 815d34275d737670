/*
 * Wraps the platform's database session in static helpers that build and run SQL text. The query
 * methods get a session from DBSessionFactory when they run. The overloads that take a table name
 * first assemble a SELECT through GetQuerySqlStr. The row checks sit on FindNewTable, and the code
 * and name finders call those checks with a numeric suffix until a value is free. Values placed
 * inside quoted literals go through EscapeSqlValue, while FindNewDtNoLogin opens its own named
 * session and TestConntion uses a plain SqlConnection without the session layer.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;

namespace Ufida.T.Tool.Sync.Service
{
    /// <summary>
    /// Holds no state, so each helper asks the factory for a session at the moment it runs.
    /// </summary>
    public class DBNewOperate
    {
        /// <summary>
        /// 查询数据（新架构专用）
        /// </summary>
        /// <param name="strSql"></param>
        /// <returns></returns>
        public static Object FindNewValue(String strSql)
        {
            // strSql is already a string, so ToString gives the same text; the result is whatever
            // single value the session's findValue yields for the query.
            return DBSessionFactory.getDBSession().findValue(strSql.ToString());
        }

        /// <summary>
        /// 查询数据（新架构专用）
        /// </summary>
        /// <param name="field"></param>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static Object FindNewValue(string field, string tableName, string whereSql)
        {
            // No order is passed, so the query is built as "Select field From tableName Where
            // whereSql"; whereSql goes in as raw SQL and must already have its literals quoted and
            // escaped.
            return DBSessionFactory.getDBSession().findValue(DBNewOperate.GetQuerySqlStr(field, tableName, whereSql, null));
        }

        /// <summary>
        /// 查询datatable 数据（新架构专用)
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataTable FindNewTable(String sql)
        {
            return DBSessionFactory.getDBSession().findDataTable(sql);
        }

        /// <summary>
        /// 查询数据集（新架构专用）
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static DataSet FindNewDataSet(String sql)
        {
            // GetSomeData also reports a total row count through an out parameter; this wrapper
            // discards that count and returns only the DataSet.
            var totalRowCount = 0;
            return DBSessionFactory.getDBSession().GetSomeData(sql, out totalRowCount);
        }

        /// <summary>
        /// 查询table(新架构专有)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static DataTable FindNewTable(string tableName, string whereSql)
        {
            // A null field makes GetQuerySqlStr select every column with *.
            return DBSessionFactory.getDBSession().findDataTable(DBNewOperate.GetQuerySqlStr(null, tableName, whereSql, null));
        }

        /// <summary>
        /// 查询table(新架构专有)
        /// </summary>
        /// <param name="field"></param>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static DataTable FindNewTable(string field, string tableName, string whereSql)
        {
            return DBSessionFactory.getDBSession().findDataTable(DBNewOperate.GetQuerySqlStr(field, tableName, whereSql, null));
        }

        /// <summary>
        /// 查询table(新架构专有)
        /// </summary>
        /// <param name="field"></param>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static DataTable FindNewTable(string field, string tableName, string whereSql,string order)
        {
            // order is appended after "order by" as raw text, for example "code desc".
            return DBSessionFactory.getDBSession().findDataTable(DBNewOperate.GetQuerySqlStr(field, tableName, whereSql, order));
        }



        /// <summary>
        /// table 是否有数据(新架构专用)
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static bool IsTableHasData(String sql)
        {
            // The whole result is loaded into a DataTable before rows are counted, so the SQL
            // should limit itself, as the finders below do with "top 1 1".
            if (DBNewOperate.FindNewTable(sql).Rows.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// table 是否有数据(新架构专用)
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static bool IsTableHasData(string tableName, string whereSql)
        {
            // The query is built as "Select * From tableName Where whereSql"; an empty whereSql
            // tests whether the table has any row at all.
            if (DBNewOperate.FindNewTable(tableName, whereSql).Rows.Count>0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 查找代码
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="oldCode"></param>
        /// <returns></returns>
        public static string FindANewCode(string tableName, string oldCode)
        {
            // Tries oldCode followed by 1, 2 and so on up to 999, returning the first candidate
            // whose code is not found. With "A01" and "A011" taken, "A011" is found and "A012" is
            // returned. oldCode itself is never returned. If every suffix is found, the loop ends
            // and "A01999" comes back without a further check.
            string newCode = oldCode;
            for (int i = 1; i < 1000; i++)
            {
                newCode = oldCode + i.ToString();
                if (!DBNewOperate.IsTableHasData("select top 1 1 from " + tableName + " where code ='" + EscapeSqlValue(newCode) + "'"))
                {
                    break;
                }
            }
            return newCode;
        }

        /// <summary>
        /// 查找名称
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="oldName"></param>
        /// <returns></returns>
        public static string FindANewName(string tableName, string oldName)
        {
            string newName = oldName;
            for (int i = 1; i < 1000; i++)
            {
                newName = oldName + i.ToString();
                // Same suffix search as FindANewCode, tested against the name column.
                if (!DBNewOperate.IsTableHasData("select top 1 1 from " + tableName + " where name ='" + EscapeSqlValue(newName) + "'"))
                {
                    break;
                }
            }
            return newName;
        }


        /// <summary>
        /// 找总计的记录数
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public static int FindNewTotalCount(string tableName, string whereOql)
        {
            // Counts by fetching every column of every matching row, so the cost grows with the
            // number of matches; an empty whereOql counts the whole table.
            return DBNewOperate.FindNewTable(tableName, whereOql).Rows.Count;
        }

        /// <summary>
        /// 查询结果集是否有数据（新架构专用）
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public static bool IsNewTableHasData(string tableName, string whereSql)
        {
            // Gives the same result as IsTableHasData(tableName, whereSql).
            if (DBNewOperate.FindNewTable(tableName, whereSql).Rows.Count > 0) 
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 根据code 查询id
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="code"></param>
        /// <returns></returns>
        public static object FindIdByCode(string tableName, string code)
        {
            // The code is escaped before quoting, so "O'K" yields "Select ID From tableName Where
            // code='O''K'" with extra spaces between the parts.
            return DBSessionFactory.getDBSession().findValue(DBNewOperate.GetQuerySqlStr("ID", tableName, string.Format("code='{0}'", EscapeSqlValue(code)), null));
        }


        //执行sql
        public static void ExcuteQuery(String sql)
        {
            // Runs the statement for its effect only; nothing is returned and errors from the
            // session are not caught here.
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }



        /// <summary>
        /// 拼装 sql
        /// </summary>
        /// <param name="field"></param>
        /// <param name="tableName"></param>
        /// <param name="whereSql"></param>
        /// <param name="order"></param>
        /// <returns></returns>
        public static string GetQuerySqlStr(string field, string tableName, string whereSql, string order)
        {
            // Example: field "ID", table "Product", where "code='X'" and null order give " Select
            // ID  From  Product  Where code='X'"; the doubled spaces do not change the SQL.
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            builder.Append(" Select ");
            if (string.IsNullOrEmpty(field))
            {
                builder.Append(" * ");
            }
            else
            {
                builder.Append(" " + field + " ");
            }
            builder.Append(" From ");
            builder.Append(" " + tableName + " ");

            // A null or empty where or order part is left out, and order always follows where, as
            // SQL requires.
            if (!string.IsNullOrEmpty(whereSql))
            {
                builder.Append(" Where " + whereSql);
            }
            if (!string.IsNullOrEmpty(order))
            {
                builder.Append(" order by " + order);
            }
            return builder.ToString();
        }


        /// <summary>
        /// 不需要login 查询sql
        /// </summary>
        /// <param name="strsql"></param>
        /// <returns></returns>
        public static DataTable FindNewDtNoLogin(String strsql)
        {
            // Uses a session obtained by this name instead of the shared getDBSession session.
            DBSession db = DBSessionFactory.getUserCtrlTranSession("CALVERIXSystem");
            try
            {
                // The read runs inside a transaction on this session; the finally block closes the
                // session whether findTable succeeds or throws, and the DataTable is handed back
                // after that close.
                db.beginTransaction();
                DataTable dt = db.findTable(strsql).DataTable ;
                return dt;
            }
            finally
            {
                db.close();
            }
        }


        /// <summary>
        /// 生成连接字符串
        /// </summary>
        /// <param name="server">服务器IP</param>
        /// <param name="dbname">数据库名</param>
        /// <param name="username">用户名</param>
        /// <param name="pwd">密码</param>
        /// <returns></returns>
        private static string GetConnStr(string server, string dbname, string username, string pwd)
        {
            // Builds a SQL Server connection string with SQL authentication from the four values
            // as given.
            return string.Format("Data Source={0};Initial Catalog={1};User ID={2};Password={3}", server, dbname, username, pwd);
        }

        /// <summary>
        /// 测试连接
        /// </summary>
        /// <param name="server">服务器IP</param>
        /// <param name="dbname">数据库名</param>
        /// <param name="username">用户名</param>
        /// <param name="pwd">密码</param>
        /// <returns></returns>
        public static bool TestConntion(string server, string dbname, string username, string pwd)
        {
            using (SqlConnection conn = new SqlConnection(GetConnStr(server, dbname, username, pwd)))
            {
                try
                {
                    if (conn.State == ConnectionState.Open)
                    {
                        conn.Close();
                    }
                    // Whether Open succeeds is the whole test: any exception, such as an unknown
                    // server, database or bad credentials, is caught and reported as false.
                    conn.Open();
                    return true;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs after either return, closing the connection before the using block
                    // disposes it again.
                    conn.Close();
                    conn.Dispose();
                }
            }
        }

        /// <summary>
        /// 转义sql字符串值中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays one SQL string literal, for example
            // O'Neil becomes O''Neil; a null value is returned as null.
            return value == null ? value : value.Replace("'", "''");
        }

    }
}
