/*
 * Copies one table from a SQLite file into the database behind a DBSession, page by page, by
 * building one INSERT statement per row. Invoke stores the session and the context's SQLite
 * connection in fields, counts the source rows with GetRowCount and calls ReadRenneTiaSQL once per
 * page. That method reads each page through GetPageSqlStr and writes its rows through _Session.
 * Subclasses supply the table name and the column list, and may set isNeedDelID and override
 * BeforeInsertSqlStr so that a statement runs on the target before a page's rows are inserted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SQLite;
using System.Data;

using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Sync.DTO;
using Ufida.T.EAP.MDP.Utility;

namespace Ufida.T.EAP.Sync.BE
{
    public abstract class GeneralProcessor : ProcessorBase
    {
        /// <summary>
        /// The logger name is read from a resource entry.
        /// </summary>
        protected static ILog log = LogManager.GetLogger(ResourceHelper.GetResourceValue("RE", "RE_Sync_00001"));

        protected DBSession _Session;
        protected SQLiteConnection _SQLiteCon;
        
        protected ProcessorContext _context;
        /// <summary>
        /// Holds the ids of the current page when isNeedDelID is set; it is replaced for each page,
        /// so only the latest page's ids remain.
        /// </summary>
        protected List<string> IDList = new List<string>();

        protected bool isNeedDelID = false;//是否需要执行Id同步
        protected abstract string TableName();
        protected abstract string Fields();
        /// <summary>
        /// Must run before the other members are used, because it is the method that sets _Session,
        /// _SQLiteCon and _context. Example: with a page size of 1 and 3 source rows, pages 1, 2
        /// and 3 are read, one row each.
        /// </summary>
        public override string Invoke(DBSession session, ProcessorContext context)
        {
            this._context = context;
            this._Session = session;
            this._SQLiteCon = context.SQLiteCon;
            int pagesize = 1, rowcount = 500;
            rowcount = GetRowCount();
            // Integer division. For example, 7 rows with a page size of 1 give 7 pages.
            rowcount = rowcount / pagesize;

            for (int i = 0; i < rowcount; i++)
            {
                ReadRenneTiaSQL(i + 1, pagesize);
            }
            return string.Empty;
        }
        /// <summary>
        ///返回表的行数 
        /// </summary>
        /// <returns></returns>
        protected virtual int GetRowCount()
        {
            using (SQLiteCommand selectcmd = new SQLiteCommand())
            {
            selectcmd.Connection = _SQLiteCon;
            // The table name is joined into the SQL text as given.
            selectcmd.CommandText = "select count(*) from " + TableName();
            using (SQLiteDataReader dr = selectcmd.ExecuteReader())
            {
            int count = 0;
            // count(*) yields a single row; if no row is read, the count stays 0 and Invoke reads
            // no pages.
            while (dr.Read())
            {
                count = dr.GetInt32(0);
            }
            dr.Close();
            return count;
            }
            }

        }
        /// <summary>
        /// Pages start at 1. Page 3 with a size of 1 gives "limit 1 offset 2", and ordering by id
        /// keeps every page on the same row order.
        /// </summary>
        protected virtual string GetPageSqlStr(string tablename, string strFields, int currentpage, int pagesize)
        {
            return string.Format("select {2} from {0} order by id " +
                        " limit {1} offset {3}", tablename, pagesize, strFields, pagesize * (currentpage - 1));
        }
        /// <summary>
        /// 分页读取数据
        /// </summary>
        /// <param name="currentpage"></param>
        /// <param name="pagesize"></param>
        /// <returns></returns>
        protected virtual string ReadRenneTiaSQL(int currentpage, int pagesize)
        {
            SQLiteCommand selectcmd = new SQLiteCommand();
            selectcmd.Connection = _SQLiteCon;
            SQLiteDataReader dr=null;
            try
            {
                // A new list is made for every page, so ids from an earlier page are not kept.
                IDList = new List<string>();
                if (isNeedDelID)
                {
                    //执行id的分页查询读取
                    selectcmd.CommandText = GetPageSqlStr(TableName(), " id ", currentpage, pagesize);
                    // Reads only the id column of the same page, with the same order and offset as
                    // the data read below.
                    dr = selectcmd.ExecuteReader();
                    while (dr.Read())
                    {
                        IDList.Add(dr.GetString(0));
                    }
                    // The reader must be closed before the same command runs the data query.
                    dr.Close();
                    //执行插入前的sql
                    string strBeforeInsert = BeforeInsertSqlStr();
                    if (!String.IsNullOrEmpty(strBeforeInsert))
                    {
                        // Runs on the target before any row of this page is inserted, and only
                        // when isNeedDelID is true; an override can use IDList here.
                        _Session.executeNonQuery(strBeforeInsert);
                    }
                }
                   
                {
                    selectcmd.CommandText = GetPageSqlStr(TableName(),Fields(), currentpage, pagesize);
                // The dr variable is reused, so the finally block closes whichever reader is still
                // open.
                dr = selectcmd.ExecuteReader();
                while (dr.Read())
                {
                    // Each row becomes "(v1,v2,...)" in the column order of Fields(), and that
                    // order must match the INSERT column list below.
                    int fieldcount = dr.FieldCount;
                    StringBuilder finalsql = new StringBuilder();
                    for (int i = 0; i < fieldcount; i++)
                    {
                        if (i == 0)
                        {
                            finalsql.Append("(");
                        }
                        #region 组装插入sql语句(效率低)
                        // Despite its name, this holds the column's declared SQLite type name,
                        // which decides how the value is written.
                        string tablename = dr.GetDataTypeName(i);
                        // Both DBNull and empty strings have an empty ToString, so both are
                        // written as SQL null.
                        if (String.IsNullOrEmpty(dr.GetValue(i).ToString()))
                        {
                            finalsql.Append(" null,");
                        }
                        else if (tablename.IndexOf("char") == 0 ||
                                 tablename.IndexOf("varchar") == 0)
                        {
                            // Declared types that begin with char or varchar are quoted, with any
                            // single quotes doubled.
                            finalsql.Append("'" + dr.GetString(i).Replace("'", "''") + "',");
                        }
                        else if (tablename.IndexOf("decimal") == 0 ||
                                tablename.IndexOf("tinyint") == 0 ||
                                tablename.IndexOf("int") == 0 ||
                                tablename.IndexOf("numberic") == 0 ||
                                tablename.IndexOf("numeric") == 0)
                        {
                            // For numeric declared types, values read as .NET numbers are written
                            // without quotes and anything else is quoted. The "int" prefix also
                            // matches "integer".
                            object numValue = dr.GetValue(i);
                            if (IsNumericValue(numValue))
                            {
                                finalsql = finalsql.Append("" + numValue.ToString() + ",");
                            }
                            else
                            {
                                finalsql.Append("'" + numValue.ToString().Replace("'", "''") + "',");
                            }
                        }
                        else
                        {
                            // Any other declared type, such as dates, is written as its ToString
                            // text inside quotes.
                            finalsql.Append("'" + dr.GetValue(i).ToString().Replace("'", "''") + "',");
                        }
                        #endregion
                    }
                    // The Substring drops the trailing comma: "(5,'a'," becomes "(5,'a'" and then
                    // "(5,'a')". One statement is sent per row.
                    _Session.executeNonQuery("INSERT INTO " + TableName() + " (" + Fields() + ") VALUES "
                        + finalsql.ToString().Substring(0, finalsql.Length - 1) + ")");
                }
                    // Returns an empty string whenever no exception occurs;
                    // GeneralTempTableProcessor runs the result only when it is non-empty.
                    return string.Empty;
                }
            }
            finally
            {
                #region
                // Closes a reader left open by an exception; there is no catch, so the exception
                // still reaches the caller.
                if (dr != null && !dr.IsClosed)
                {
                    dr.Close();
                }
                #endregion

            }
        }
        
        /// <summary>
        /// The default is empty, so no statement runs before the inserts.
        /// </summary>
        protected virtual string BeforeInsertSqlStr()
        {
            return string.Empty;
        }

        /// <summary>
        /// Type test on the boxed value; decimal, double and float also count as numeric.
        /// </summary>
        private static bool IsNumericValue(object value)
        {
            return value is long || value is int || value is short || value is byte || value is sbyte
                || value is ulong || value is uint || value is ushort
                || value is decimal || value is double || value is float;
        }
    }
}
