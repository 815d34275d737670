/*
 * Runs one SQL text per call in a transaction on a session from the user control transaction
 * factory. A null or empty dsName uses the default control database; otherwise the named data
 * source is used. GetUserCtrlDataTable and ExecuteUserCtrlTranSql both follow the same pattern:
 * open a session, begin, run the statement, then commit. On any exception they log the SQL, data
 * source name, message and stack, roll back and rethrow. The session is closed in finally either
 * way. EscapeSqlValue prepares string values that callers place between single quotes in the SQL
 * they build.
 */
using System;
using System.Data;
using Ufida.T.EAP.Logging;

namespace Ufida.T.EAP.DALREVIK.BE
{
    public class CSPCommonBE
    {
        /// <summary>
        /// Shared static logger that every method here writes failure details to before rethrowing.
        /// </summary>
        private static ILog  log = LogManager.GetLogger("DALREVIKOperate.log", "CSPCommonBE");
        /// <summary>
        /// Returns null without running sql when the factory gives back no session, so callers must
        /// treat null like an empty result.
        /// </summary>
        public static DataTable GetUserCtrlDataTable(string dsName, string sql)
        {
            Ufida.T.EAP.Dal.DBSession dbSession = GetUserCtrlTranDBSession(dsName);
            if (dbSession == null)
            {
                return null;
            }

            try
            {
                DataTable dt = null;
                dbSession.beginTransaction();
                dt = dbSession.findDataTable(sql);
                dbSession.commit();
                return dt;
            }
            catch (Exception ex)
            {
                log.Error("sql:" + sql);
                log.Error("dsName:" + dsName);
                log.Error("message:" + ex.Message);
                log.Error("stack:" + ex.StackTrace);
                // Rollback runs before the exception leaves the method, and the finally close runs
                // after it.
                dbSession.rollback();
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        public static void ExecuteUserCtrlTranSql(string dsName, string sql)
        {
            // With no session this returns quietly, so the write is skipped without any error
            // reaching the caller.
            Ufida.T.EAP.Dal.DBSession dbSession = GetUserCtrlTranDBSession(dsName);
            if (dbSession == null)
            {
                return;
            }

            try
            {
                dbSession.beginTransaction();
                dbSession.executeNonQuery(sql);
                dbSession.commit();
            }
            catch (Exception ex)
            {
                log.Error("sql:" + sql);
                log.Error("dsName:" + dsName);
                log.Error("message:" + ex.Message);
                log.Error("stack:" + ex.StackTrace);
                dbSession.rollback();

                // 出异常的时候需要先打印日志，再抛出异常
                throw;
            }
            finally
            {
                dbSession.close();
            }
        }

        /// <summary>
        /// Doubles each single quote, so O'Neil becomes O''Neil and stays one literal between
        /// quotes. Null stays null, which string.Format renders as an empty string.
        /// </summary>
        internal static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }

            return value.Replace("'", "''");
        }

        /// <summary>
        /// Factory exceptions are logged and rethrown. A null session is passed through to the
        /// callers' null checks.
        /// </summary>
        private static Ufida.T.EAP.Dal.DBSession GetUserCtrlTranDBSession(string dsName)
        {
            Ufida.T.EAP.Dal.DBSession dbSession = null;
            //如果不传dsName信息，则默认使用控制库，否则则使用特定的数据源进行查询。
            try
            {
                if (string.IsNullOrEmpty(dsName))
                {
                    dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();
                }
                else
                {
                    dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession(dsName);
                }
            }
            catch (Exception ex)
            {
                log.Error("方法GetUserCtrlTranDBSession异常：message:" + ex.Message);
                log.Error("stack:" + ex.StackTrace);
                throw;
            }

            return dbSession;
        }
    }
}
