/*
 * Reads pages from the SQLite table named by TableNameOriginal and inserts them into the target
 * table named by TableName, first creating that table as an empty copy of the original's columns.
 * Invoke does nothing when the source has no rows. Otherwise it creates the table and, for each
 * page, inserts the rows through the base ReadRenneTiaSQL, then runs BeforeInsertSqlStr and any
 * non-empty statement returned by that read.
 */
using System;
using System.Linq;
using System.Data.SQLite;
using System.Data;

using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Dal;


namespace Ufida.T.EAP.Sync.BE
{
    abstract class GeneralTempTableProcessor : GeneralProcessor
    {
        protected abstract string TableNameOriginal();
        public override string Invoke(DBSession session, ProcessorContext context)
        {
            this._context = context;
            this._Session = session;
            this._SQLiteCon = context.SQLiteCon;
            int pagesize = 1, rowcount = 500;
            rowcount = GetRowCount();
            // An empty source also skips creating the table.
            if (rowcount > 0)
            {
                //创建临时表
                CreateTempTable();

            rowcount = rowcount / pagesize;
                for (int i = 0; i < rowcount; i++)
                {
                    // The page's rows are already inserted inside this call; the returned string
                    // is only an extra statement.
                    string existssql = ReadRenneTiaSQL(i + 1, pagesize);
                    //执行插入前的sql
                    string strBeforeInsert = BeforeInsertSqlStr();
                    // Here it runs after the page is written; when isNeedDelID is true the base
                    // read also runs it before the rows.
                    if (!String.IsNullOrEmpty(strBeforeInsert))
                    {
                        _Session.executeNonQuery(strBeforeInsert);
                    }
                    if (!string.IsNullOrEmpty(existssql))
                    {
                        _Session.executeNonQuery(existssql);
                    }
                }
            }
            return string.Empty;
        }
        protected override int GetRowCount()
        {
            using (SQLiteCommand selectcmd = new SQLiteCommand())
            {
            selectcmd.Connection = _SQLiteCon;
            selectcmd.CommandText = "select count(*) from " + TableNameOriginal();
            using (SQLiteDataReader dr = selectcmd.ExecuteReader())
            {
            int count = 0;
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
        /// Ignores the tablename argument and always reads from TableNameOriginal, so base reads
        /// use the source table while the inserts use TableName.
        /// </summary>
        protected override string GetPageSqlStr(string tablename, string strFields, int currentpage, int pagesize)
        {
            return string.Format("select {2} from {0} order by id " +
                        " limit {1} offset {3}", TableNameOriginal(), pagesize, strFields, pagesize * (currentpage - 1));
        }
        /// <summary>
        /// Builds a T-SQL batch for the target session. It creates TableName only when sys.objects
        /// has no user table of that name, using SELECT INTO with a false WHERE so that only
        /// columns are copied. TableNameOriginal must therefore also exist in the target database.
        /// </summary>
        protected virtual void CreateTempTable()
        {
            string strSql = @"IF NOT EXISTS (SELECT * FROM sys.objects WHERE object_id = OBJECT_ID(N'[dbo].[" + TableName() + "]') " +
           "AND type in (N'U'))" +

                    "BEGIN " +
                    "select * into " + TableName() + "   from   " + TableNameOriginal() + "   where   1=0 ";

            //为门店的临时表的isdealed字段添加默认值
            if (TableName().StartsWith("re_retail_temp"))
            {
                // This sits inside the IF block, so the default 0 for isdealed is added only when
                // the table is newly created.
                strSql += @" ALTER TABLE " + TableName() +
                " ADD  DEFAULT ((0)) FOR [isdealed]";
               }

            // Closes the BEGIN block opened above.
            strSql += " END";
            _Session.executeNonQuery(strSql);
        }
    }
}
