/*
 * Replaces the contents of SCM_TransferRelation in the target account database with a copy from
 * the source account database. CarryForward reads both accounts' DBInfo from the session and
 * builds a batch that truncates the target table. It appends, through CreateCarryFoewardSQL, a
 * guarded delete and INSERT…SELECT, then runs the batch in one call on a session opened on the
 * target data source. CreateCarryFoewardSQL asks GetTableColumns and IsIdentity about the table's
 * schema on the target data source. Each of those uses its own short transaction, committed on
 * success, rolled back on error and always closed. Errors are written to the shared static Log.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Diagnostics;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Entity;
using Ufida.T.EAP.VoucherTemplate.Interface;
using Ufida.T.DI.DTO;
using Ufida.T.DI.DrivenProcess;
using Ufida.T.DI.DTO.RRA;
using Ufida.T.DI.DataAccess.RRAMO;

namespace Ufida.T.UA.DI
{
    /// <summary>
    /// Sets no voucher types and overrides only CarryForward.
    /// </summary>
    public class TransferRelationCarryForward :VoucherCarryForwardTemplate
    {     
        /// <summary>
        /// 执行期间结转
        /// </summary>
        public override void CarryForward()
        {
            UserSession userSession = SessionManager.getSession();
            // Both session entries must be present; DbInstance names each database in three-part
            // SQL names, while the target's DataSource picks the connection.
            DBInfo srcAccoutDBInfo = (userSession["CarryForward_SrcAccountDBInfo"] as DBInfo);
            DBInfo targerAccountDBInfo = (userSession["CarryForward_TargerAccountDBInfo"] as DBInfo);
            StringBuilder sbExecSql = new StringBuilder();
            try
            {
                string dbInstance = targerAccountDBInfo.DbInstance;
                StringBuilder sbWhere = new StringBuilder();
                // The truncate comes before the generated block and runs even when the column list
                // is empty, which leaves the target table empty.
                sbExecSql.AppendFormat(" TRUNCATE TABLE {0}.dbo.SCM_TransferRelation ", dbInstance);
                // sbWhere stays empty, so no filter is appended and every source row is copied.
                sbExecSql.Append(CreateCarryFoewardSQL(srcAccoutDBInfo, targerAccountDBInfo, "SCM_TransferRelation", sbWhere.ToString()));
            }
            catch (Exception ex)
            {             
                // A failure while building the SQL, such as in a schema query, is logged and
                // rethrown as a new Exception whose message is the original stack trace.
                Log.Error(ex.StackTrace);
                throw new Exception(ex.StackTrace);
            }

            // The batch names the source table by a three-part name, so the source database must
            // be reachable from the target connection's server.
            Ufida.T.EAP.Dal.DBSession dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession(targerAccountDBInfo.DataSource);
            try
            {
                // The full SQL is logged before it runs.
                Log.Error("期间结转SQL:" + sbExecSql.ToString());
                dbSession.executeNonQuery(sbExecSql.ToString());
            }
            finally
            {
                // The session is closed whether or not execution throws.
                dbSession.close();
            }
        }
        /// <summary>
        /// 创建结转SQL 
        /// </summary>
        /// <param name="srcAccoutDBInfo">源帐套信息</param>
        /// <param name="targerAccountDBInfo">目标帐套信息</param>
        /// <param name="tableName">要结转的表</param>
        /// <param name="sqlWhere">"where xxx=xxx"</param>
        /// <returns></returns>
        private StringBuilder CreateCarryFoewardSQL(
            DBInfo srcAccoutDBInfo,
            DBInfo targerAccountDBInfo,
            string tableName,
            string sqlWhere
            )
        {
            StringBuilder sbExecSql = new StringBuilder();
            string targetDBInstance = targerAccountDBInfo.DbInstance;
            string srcDBInstance = srcAccoutDBInfo.DbInstance;
            // Columns come from the target table and are used for both INSERT and SELECT, so the
            // source table must have every one of them.
            string tableColumns = GetTableColumns(tableName, targerAccountDBInfo.DataSource);
            // An empty column list means the table has no copyable columns.
            // The caller then gets an empty builder and appends nothing.
            if (tableColumns == string.Empty)
            {
                return sbExecSql;
            }
            // The copy only runs if the target table exists as a user table; otherwise this block
            // does nothing. The BEGIN is closed by the End appended last.
            sbExecSql.Append(" if exists (select 1 from  sysobjects where  id = object_id('" + targetDBInstance + ".dbo." + tableName + "') and   type = 'U') begin \r\n");
            bool isIdentity = IsIdentity(tableName, targerAccountDBInfo.DataSource);
            // Clears the target inside the block so the method works alone; after CarryForward's
            // truncate it finds the table already empty.
            sbExecSql.Append("delete " + targetDBInstance + ".dbo." + tableName + ";");
            // IDENTITY_INSERT lets the source's explicit identity values be copied, so rows keep
            // the same ids in the target.
            if (isIdentity)
            {
                sbExecSql.Append(
                    " SET IDENTITY_INSERT "
                    + targetDBInstance
                    + ".dbo."
                    + tableName
                    + " ON;  \r\n"
                    );
            }            
            // sqlWhere is appended right after the table name and must carry its own leading space
            // and WHERE. With columns [a],[b] the text reads INSERT INTO
            // T.dbo.SCM_TransferRelation([a],[b]) SELECT [a],[b] FROM S.dbo.SCM_TransferRelation.
            sbExecSql.Append("INSERT INTO "
                + targetDBInstance
                + ".dbo."
                + tableName)
                .Append("(")
                .Append(tableColumns)
                .Append(")")
                .Append(" SELECT ")
                .Append(tableColumns)
                .Append(" FROM ")
                .Append(srcDBInstance + ".dbo." + tableName)
                .Append(sqlWhere)
                .Append(" ;  \r\n");
            // Switched off again, since only one table per session may have IDENTITY_INSERT on.
            if (isIdentity)
            {
                sbExecSql.Append(
                    " SET IDENTITY_INSERT "
                    + targetDBInstance
                    + ".dbo."
                    + tableName
                    + " OFF;");
            }

            sbExecSql.Append("\r\n End\r\n");
            return sbExecSql;
        }
        /// <summary>
        /// Returns the table's columns in brackets, joined by commas, read from the given data
        /// source; returns an empty string when none qualify.
        /// </summary>
        public string GetTableColumns(string tableName, string dsName)
        {
            Ufida.T.EAP.Dal.DBSession userCtrlTranSession = Ufida.T.EAP.Dal.DBSessionFactory
                .getUserCtrlTranSession(dsName);
            List<string> list = new List<string>();
            try
            {
                // Lists the columns of the user table whose name equals the trimmed tableName,
                // leaving out columns with xtype 189.
                string sqlColumns =
                @"
                select name from syscolumns where id in
                (
	                select id from sysobjects where type='u' and name='"
             + tableName.Trim() + @"'
                )
                and xtype <> 189";
                // The read runs in its own transaction on a new session, separate from the one
                // CarryForward later opens.
                userCtrlTranSession.beginTransaction();
                UFTable ufTable = userCtrlTranSession.findTable(sqlColumns);
                userCtrlTranSession.commit();
                foreach (DataRow row in ufTable.DataTable.Rows)
                {
                    // A column named ts in any letter case is also left out.
                    if (row["name"].ToString().ToLower() != "ts")
                    {

                        // Brackets keep names with spaces or reserved words valid in the generated
                        // INSERT and SELECT.
                        list.Add(
                        "[" + row["name"].ToString() + "]"
                        );
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged, rolled back and rethrown.
                Log.Error(ex.StackTrace);
                userCtrlTranSession.rollback();
                throw;
            }
            finally
            {
                userCtrlTranSession.close();
            }
            // Example: columns id, name and TS give "[id],[name]"; no remaining columns give
            // string.Empty, which CreateCarryFoewardSQL treats as nothing to copy.
            return string.Join(",", list.ToArray());
        }

        /// <summary>
        /// 判断是否标识符
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        private bool IsIdentity(string tableName, string dsName)
        {
            Ufida.T.EAP.Dal.DBSession userCtrlTranSession = Ufida.T.EAP.Dal.DBSessionFactory
                                            .getUserCtrlTranSession(dsName);           
            // object_id resolves the bare table name in the database this session connects to, so
            // the check applies to the target's table.
            string isIdentity = @"select   * from   syscolumns   where   id=object_id(N'" + tableName + @"')  and   COLUMNPROPERTY(id,name,'IsIdentity')=1";
            bool result = false;
            try
            {
                userCtrlTranSession.beginTransaction();
                DataTable dtIdentity = userCtrlTranSession.findDataTable(isIdentity);
                userCtrlTranSession.commit();
                // One identity column is enough for the method to return true; with none it
                // returns false.
                if (dtIdentity.Rows.Count > 0)
                {
                    result = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex.StackTrace);
                userCtrlTranSession.rollback();
                throw ex;
            }
            finally
            {
                userCtrlTranSession.close();
            }
            return result;
        }
        /// <summary>
        /// One static logger shared by every instance of the class.
        /// </summary>
        protected static readonly ILog Log = LogManager.GetLogger("期间结转 TransferRelationCarryForward");
    }
}
