/*
 * Reads one configured SQL Server table in pages and either copies the rows into a SQLite database
 * or turns each page into a JSON string. Invoke picks the path. Both paths first count the rows
 * newer than the previous timestamp and find the new maximum with GetRowCountAndMaxTs, then fetch
 * pages through GetPageSqlStr, which numbers rows by id. The SQLite path creates the table, turns
 * each page into one multi-row INSERT with CreateInsertSql and runs it on the connection held in
 * ConSQLite. That field is set at the start of GenerateSqLite, so ExecuteNoQuerySqlForSQLite and
 * CreateTable rely on that order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data.Common;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Sync.DTO;
using System.Data.SQLite;

namespace Ufida.T.EAP.Sync.BE
{
    /// <summary>
    /// 通用表查询
    /// </summary>
    public class GeneralQuery : TableQueryBase
    {
        protected static ILog log = LogManager.GetLogger("数据同步");
        /// <summary>
        /// Holds the connection passed to the most recent GenerateSqLite call;
        /// ExecuteNoQuerySqlForSQLite uses it, so it is null until that path has run.
        /// </summary>
        protected SQLiteConnection ConSQLite;
        public override List<string> Invoke(string premaxts, SyncTableInfo tbInfo, SQLiteConnection SQLiteCon, DataType type = DataType.SQLite)
        {
            // Any DataType other than SQLite takes the JSON path, which ignores SQLiteCon.
            if (type == DataType.SQLite)
            {
                return GenerateSqLite(premaxts, tbInfo, SQLiteCon);
            }
            else
            {
                return GenerateJson(premaxts, tbInfo);
            }

        }
        #region 生成json数据包
        /// <summary>
        /// Returns the new max timestamp as element 0, followed by one JSON string per page of 1000
        /// rows; when no rows match, only the timestamp is returned.
        /// </summary>
        private List<string> GenerateJson(string premaxts, SyncTableInfo tbInfo)
        {
            string tablename = tbInfo.Name;
            string strbuff = string.Empty;
            string strFields = tbInfo.Fields;
            string strWhere = tbInfo.Where;
            int pagesize = 1000;
            int pagecount = 1;
            string maxts = premaxts;
            List<string> parmcollection = new List<string>();
            int resultrow = GetRowCountAndMaxTs(tablename, strWhere, premaxts, strFields, out maxts);
            parmcollection.Add(maxts);
            DataTable tables = new DataTable();
            if (resultrow > 0)
            {
                // pagecount is the last zero-based page index, not a count: 2500 rows gives
                // (2499)/1000 = 2, so the loop fetches pages 1 to 3.
                pagecount = (resultrow - 1) / pagesize;
                for (int i = 0; i <= pagecount; i++)
                {
                    // Pages are filtered by premaxts, not by the new maxts, so they cover the same
                    // rows that were counted.
                    tables = GetData(tbInfo, i + 1, pagesize, premaxts);
                    strbuff = DataTools.GenerateJosn(tbInfo, i + 1, tables);
                    parmcollection.Add(strbuff);
                }
            }
            return parmcollection;
        }
        #endregion

        /// <summary>
        /// Copies rows newer than premaxts into SQLite in pages of 500 and returns a one-element
        /// list holding the new max timestamp; the SQLite table is only created when at least one
        /// row matches.
        /// </summary>
        private List<string> GenerateSqLite(string premaxts, SyncTableInfo tbInfo, SQLiteConnection SQLiteCon)
        {
            ConSQLite = SQLiteCon;
            string tablename = tbInfo.Name;
            string strFields = tbInfo.Fields;
            string strWhere = tbInfo.Where;
            int pagesize = 500;
            int pagecount = 1;           
            string maxts = premaxts;
            List<string> parmcollection = new List<string>();
            int resultrow = GetRowCountAndMaxTs(tablename, strWhere, premaxts, strFields, out maxts);
            if (resultrow > 0)
            {
                CreateTable(tbInfo);
                // Example: 1200 rows gives (1199)/500 = 2, so pages 1, 2 and 3 cover rows 1-500,
                // 501-1000 and 1001-1500.
                pagecount = (resultrow - 1) / pagesize;
                for (int i = 0; i <= pagecount; i++)
                {
                    string strbuff = ReadRenneTiaSQL(tbInfo, i + 1, pagesize, premaxts);
                    // A page that yields no SQL text is skipped rather than executed.
                    if (!string.IsNullOrEmpty(strbuff))
                    {
                        ExecuteNoQuerySqlForSQLite(strbuff);
                    }
                }
            }
            parmcollection.Add(maxts);
            return parmcollection;
        }

        #region 共性方法

        /// <summary>
        /// Only hex digits are allowed because the value is spliced after 0x in SQL text; a non-hex
        /// character throws FormatException, while null or empty is returned unchanged.
        /// </summary>
        private static string TsHexLiteral(string premaxts)
        {
            if (!string.IsNullOrEmpty(premaxts) && !premaxts.All(Uri.IsHexDigit))
            {
                throw new FormatException("时间戳格式不正确");
            }
            return premaxts;
        }

        /// <summary>
        /// Counts the rows newer than premaxts that also match the configured filter, and reports
        /// the new maximum through maxts. With a ts field and rows found, maxts becomes the hex
        /// string of max(ts). With a ts field and no rows, it stays premaxts. Without a ts field it
        /// is sixteen zeros, and the count covers the whole filtered table.
        /// </summary>
        protected virtual int GetRowCountAndMaxTs(string tablename, string where, string premaxts, string fileds, out string maxts)
        {
            maxts = premaxts;
            string sqlstr;
            int resultrow = 0;
            // A ts column is recognised only as ",ts" or ", ts" somewhere after the first
            // character of the field list, so a ts listed first counts as absent.
            bool hastsField = (fileds.IndexOf(",ts") > 0 || fileds.IndexOf(", ts") > 0);
            if (hastsField)
            {
                where = "  ts > 0x" + TsHexLiteral(premaxts) + (string.IsNullOrEmpty(where) ? string.Empty : " and " + where);
                // The timestamp condition comes first and the configured filter is joined with
                // and, so both count and max(ts) respect it.
                sqlstr = @"select count(*),max(ts) from " + tablename + " where " + where;
            }
            else
            {
                sqlstr = @"select count(*) from " + tablename + (string.IsNullOrEmpty(where) ? " " : " where " + where);
            }
            DataTable dt = DBSessionFactory.getDBSession().findDataTable(sqlstr);
            // The aggregate query returns a single row, so this loop body runs once.
            foreach (DataRow rows in dt.Rows)
            {
                resultrow = int.Parse(rows[0].ToString());
                if (resultrow > 0 & hastsField)
                    maxts = DataTools.Byte2String((byte[])rows[1]);
                else if (!hastsField)
                    maxts = "0000000000000000";
            }
            return resultrow;
        }
        /// <summary>
        /// Returns max(ts) over the filtered table as a hex string, or sixteen zeros when the field
        /// list has no ts column or the query yields null; unlike GetRowCountAndMaxTs it applies no
        /// premaxts bound.
        /// </summary>
        protected virtual string GetMaxTS(string tablename, string where, string fileds)
        {
            if (fileds.IndexOf(",ts") > 0 || fileds.IndexOf(", ts") > 0)
            {
                object maxts = DBSessionFactory.getDBSession().findValue(@"select max(ts) from " + tablename + (string.IsNullOrEmpty(where) ? string.Empty : " where " + where));
                if (maxts != null)
                    return DataTools.Byte2String((byte[])maxts);
            }
            return "0000000000000000";
        }
        /// <summary>
        /// 供旧同步调用
        /// 取分页处理的SQL语句,sqlserver
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="strFields"></param>
        /// <param name="strWhere"></param>
        /// <param name="currentpage"></param>
        /// <param name="pagesize"></param>
        /// <param name="premaxts"></param>
        /// <returns></returns>
        [Obsolete("请使用 GetPageSqlStr(SyncTableInfo table, int currentpage, int pagesize, string premaxts)")]
        protected virtual string GetPageSqlStr(string tablename, string strFields, string strWhere, int currentpage, int pagesize, string premaxts)
        {
            string strSql;
            if (strFields.IndexOf(",ts") > 0 || strFields.IndexOf(", ts") > 0)
            {
                strSql = "select " + strFields + " from (select ROW_NUMBER() OVER(order by id)as rownumber," + strFields + " from " + tablename + " where  ts > 0x" + TsHexLiteral(premaxts) + " and " + (string.IsNullOrEmpty(strWhere) ? " id = id " : strWhere) + " )as yyyy " + " where rownumber between " + (pagesize * (currentpage - 1) + 1).ToString() + " and " + (pagesize * (currentpage)).ToString();
            }
            else
            {
                strSql = "select " + strFields + " from (select ROW_NUMBER() OVER(order by id)as rownumber," + strFields + " from " + tablename + " where   " + (string.IsNullOrEmpty(strWhere) ? " id = id " : strWhere) + " )as yyyy " + " where rownumber between " + (pagesize * (currentpage - 1) + 1).ToString() + " and " + (pagesize * (currentpage)).ToString();
            }
            return strSql;
        }

        /// <summary>
        /// 取分页处理的SQL语句,sqlserver
        /// </summary>
        /// <param name="table"></param>
        /// <param name="currentpage"></param>
        /// <param name="pagesize"></param>
        /// <param name="premaxts"></param>
        /// <returns></returns>
        protected virtual string GetPageSqlStr(SyncTableInfo table, int currentpage, int pagesize, string premaxts)
        {
            string strSql;
            string tablename = table.Name;
            string strFields = table.Fields;
            string strWhere = table.Where;
            // A table configured with custom SQL is read from a view whose name
            // DataTools.GenerateViewName derives from the field list, bracketed for SQL Server;
            // the generated inserts still target table.Name.
            if (!string.IsNullOrEmpty(table.SQL) && table.SQL.Trim().Length > 0)
            {
                tablename = DataTools.GenerateViewName(table.Fields);
                tablename = "[" + tablename + "]";
            }
            if (strFields.IndexOf(",ts") > 0 || strFields.IndexOf(", ts") > 0)
            {
                // ROW_NUMBER over id numbers the filtered rows, and the outer query keeps rows
                // pagesize*(currentpage-1)+1 through pagesize*currentpage, so page 2 of 500 is
                // rows 501 to 1000. Without a configured filter, the always-true id = id keeps the
                // and clause complete.
                strSql = "select " + strFields + " from (select ROW_NUMBER() OVER(order by id)as rownumber," + strFields + " from " + tablename + " where  ts > 0x" + TsHexLiteral(premaxts) + " and " + (string.IsNullOrEmpty(strWhere) ? " id = id " : strWhere) + " )as yyyy " + " where rownumber between " + (pagesize * (currentpage - 1) + 1).ToString() + " and " + (pagesize * (currentpage)).ToString();
            }
            else
            {
                strSql = "select " + strFields + " from (select ROW_NUMBER() OVER(order by id)as rownumber," + strFields + " from " + tablename + " where   " + (string.IsNullOrEmpty(strWhere) ? " id = id " : strWhere) + " )as yyyy " + " where rownumber between " + (pagesize * (currentpage - 1) + 1).ToString() + " and " + (pagesize * (currentpage)).ToString();
            }
            return strSql;
        }
        /// <summary>
        /// 读取DB中的数据，并生成同步sql包
        /// 供旧的同步调用
        /// </summary>
        /// <param name="tablename"></param>
        /// <param name="strFields"></param>
        /// <param name="strWhere"></param>
        /// <param name="currentpage"></param>
        /// <param name="pagesize"></param>
        /// <param name="premaxts"></param>
        /// <returns></returns>
        [Obsolete("请使用ReadRenneTiaSQL(SyncTableInfo tableInfo, int currentpage, int pagesize, string premaxts)")]
        protected virtual string ReadRenneTiaSQL(string tablename, string strFields, string strWhere, int currentpage, int pagesize, string premaxts)
        {
            // Unlike the SyncTableInfo overload, this one logs a failure and returns null instead
            // of rethrowing it.
            DbDataReader reader = DBSessionFactory.getDBSession().getReader(GetPageSqlStr(tablename, strFields, strWhere, currentpage, pagesize, premaxts));
            try
            {
                return CreateInsertSql(reader, tablename, strFields);
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
            }
            finally
            {
                if (!reader.IsClosed)
                    reader.Close();
            }
            return null;
        }

        /// <summary>
        /// 读取DB中的数据，并生成同步sql包
        /// 供新的同步调用
        /// </summary>
        /// <param name="tableInfo"></param>
        /// <param name="currentpage"></param>
        /// <param name="pagesize"></param>
        /// <param name="premaxts"></param>
        /// <returns></returns>
        protected virtual string ReadRenneTiaSQL(SyncTableInfo tableInfo, int currentpage, int pagesize, string premaxts)
        {
            // Builds one INSERT statement for the page. The reader is closed in finally whether or
            // not building succeeds, and errors are logged and then rethrown to the caller.
            DbDataReader reader = DBSessionFactory.getDBSession().getReader(GetPageSqlStr(tableInfo, currentpage, pagesize, premaxts));
            try
            {
                return CreateInsertSql(reader, tableInfo.Name, tableInfo.Fields);
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw;
            }
            finally
            {
                if (!reader.IsClosed)
                    reader.Close();
            }
            return null;
        }
        /// <summary>
        /// Loads one page into a DataTable for the JSON path; query errors are logged and rethrown.
        /// </summary>
        protected virtual DataTable GetData(SyncTableInfo tableInfo, int currentpage, int pagesize, string premaxts)
        {
            DataTable dt = new DataTable();
            DBSession db = DBSessionFactory.getDBSession();
            try
            {
                dt = db.findDataTable(GetPageSqlStr(tableInfo, currentpage, pagesize, premaxts));
            }
            catch (Exception exp)
            {
                log.Error(exp.Message);
                throw;
            }
            return dt;
        }
        /// <summary>
        /// Turns each row the reader returns into a parenthesised value list and joins them into a
        /// single INSERT INTO table (fields) VALUES (...),(...) statement. Each column's literal
        /// form is chosen by the prefix of its SQL Server type name.
        /// </summary>
        private string CreateInsertSql(DbDataReader reader, string tablename, string strFields)
        {
            StringBuilder sb = new StringBuilder();
            while (reader.Read())
            {
                int fieldcount = reader.FieldCount;
                StringBuilder sv = new StringBuilder();
                for (int i = 0; i < fieldcount; i++)
                {
                    if (i == 0)
                        sv.Append("(");
                    string strtype = reader.GetDataTypeName(i);
                    // DBNull and empty strings both give an empty ToString, so both are written as
                    // null.
                    if (string.IsNullOrEmpty(reader.GetValue(i).ToString()))
                    {
                        sv.Append(" null,");
                    }
                    else if (strtype.IndexOf("char") == 0 || strtype.IndexOf("nvarchar")==0)
                    {
                        // Only types whose names begin with char or nvarchar take this branch;
                        // varchar and other text types fall to the final branch, which escapes
                        // quotes the same way.
                        string tStr = reader.GetString(i);
                        sv.Append("'" + tStr.Replace("'", "''") + "',");
                    }
                    else if (strtype.IndexOf("timestamp") == 0)
                    {
                        // Timestamps become the quoted hex string from DataTools.Byte2String, the
                        // same form used for maxts.
                        byte[] tby = (byte[])reader.GetValue(i);
                        sv.Append("'" + DataTools.Byte2String(tby) + "',");
                    }
                    else if (strtype.IndexOf("image") == 0)
                    {
                        // Image bytes are written as a SQLite blob literal, so bytes 0x0A 0xFF
                        // become X'0AFF'.
                        byte[] img = (byte[])reader.GetValue(i);
                        sv.Append("X'" + BitConverter.ToString(img).Replace("-", "") + "',");
                    }

                    else if (strtype.IndexOf("uniqueidentifier") == 0)
                    {
                        sv.Append("'" + reader.GetGuid(i).ToString() + "',");
                    }

                    else if (strtype.IndexOf("decimal") == 0 || strtype.IndexOf("tinyint") == 0)
                    {
                        // decimal and tinyint are written unquoted; types such as int and bigint
                        // reach the final branch and are quoted.
                        sv.Append("" + reader.GetValue(i).ToString() + ",");
                    }
                    else if (strtype.IndexOf("datetime") == 0)
                    {
                        sv.Append(TPDateTime.ToSQL(reader.GetDateTime(i)) + ",");
                    }
                    else if (strtype.IndexOf("bit") == 0)
                        sv.Append((reader.GetBoolean(i) ? "1" : "0") + ",");
                    else
                        sv.Append("'" + reader.GetValue(i).ToString().Replace("'", "''") + "',");

                    // After the last column, the trailing comma is cut and "),"; closes the row.
                    // For example, a decimal 2.5 followed by an nvarchar O'Neil becomes
                    // (2.5,'O''Neil'),.
                    if (i == fieldcount - 1)
                        sb.Append(sv.ToString().Substring(0, sv.Length - 1)).Append("),");
                }
            }
            // The comma after the last row is removed before the statement is returned.
            return @"INSERT INTO " + tablename + " (" + strFields + ") VALUES " + sb.ToString().Substring(0, sb.Length - 1);
        }
        #endregion

        /// <summary>
        /// Runs the statement on ConSQLite and logs its full SQL text at Info level before
        /// executing it.
        /// </summary>
        protected virtual void ExecuteNoQuerySqlForSQLite(string sql)
        {
            SQLiteCommand Cmd = new SQLiteCommand();
            Cmd.Connection = ConSQLite;
            Cmd.CommandText = sql;
            log.Info(sql);
            Cmd.ExecuteNonQuery();
        }
        protected virtual void CreateTable(SyncTableInfo table)
        {
            // An empty script from DataTools.BuildCreateSQL means there is nothing to create, so
            // the method returns without touching SQLite.
            string strTableScript = DataTools.BuildCreateSQL(table);
            if (string.IsNullOrEmpty(strTableScript))
            {
                return;
            }
            ExecuteNoQuerySqlForSQLite(strTableScript);
        }
    }
}
