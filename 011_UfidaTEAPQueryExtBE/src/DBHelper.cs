/*
 * Static helpers that each take a session from DBSessionFactory, run one SQL statement on it and
 * close it. The write, scalar and query helpers wrap the call in a transaction that is committed
 * on success, or rolled back with the exception rethrown. Their finally blocks clear the command's
 * parameters and close the session. The count helpers skip the transaction and only guarantee the
 * close.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Service;

namespace Ufida.T.EAP.QueryExt.BE
{
    public static class DBHelper
    {
        /// <summary>
        /// Returns the affected-row count reported by executeNonQuery; the change is committed only
        /// if that call and the commit both finish without throwing.
        /// </summary>
        public static int ExecuteNonQuery(string sql, params IDataParameter[] parameters)
        {
            int iAffectRows;
            var db = DBSessionFactory.getDBSession();
            try
            {
                db.beginTransaction();
                iAffectRows = db.executeNonQuery(sql, parameters) ;
                db.commit();
            }
            catch (Exception ex)
            {
                // Undo the open transaction before passing the exception on, so a failed statement
                // leaves no partial change.
                db.rollback();
                throw ex;
            }
            finally
            {
                // Runs after both success and failure, so the session's command keeps no
                // parameters once this call ends.
                db.Command.Parameters.Clear();
                db.close();
            }


            return iAffectRows;
        }

        /// <summary>
        /// Parameterless overload; the result is whatever executeScalar returns, passed back as an
        /// untyped object.
        /// </summary>
        public static object ExecuteScalar(string sql)
        {
            object iAffectRows;
            var db = DBSessionFactory.getDBSession();
            try
            {
                db.beginTransaction();
                iAffectRows = db.executeScalar(sql, false);
                db.commit();
            }
            catch (Exception ex)
            {
                db.rollback();
                throw ex;
            }
            finally
            {
                db.Command.Parameters.Clear();
                db.close();
            }


            return iAffectRows;
        }

        public static object ExecuteScalar(string sql, params IDataParameter[] parameters)
        {
            object iAffectRows;
            var db = DBSessionFactory.getDBSession();
            try
            {
                db.beginTransaction();
                iAffectRows = db.executeScalar(sql, parameters, false);
                db.commit();
            }
            catch (Exception ex)
            {
                db.rollback();
                throw ex;
            }
            finally
            {
                db.Command.Parameters.Clear();
                db.close();
            }

            return iAffectRows;
        }

        public static UFTable Query(string sql, params IDataParameter[] parameters)
        {
            UFTable data;
            var db = DBSessionFactory.getDBSession();
            try
            {
                db.beginTransaction();

                // An explicit null array skips binding; calling Query(sql) with no extra arguments
                // gives an empty array, so the loop simply does nothing.
                if (parameters != null)
                {
                    foreach (var parameter in parameters)
                    {
                        db.addParamenter(parameter);
                    }
                }
                // Unlike the other helpers, the parameters are not passed to the call here;
                // findTable relies on those added to the session's command just above.
                data = db.findTable(sql);
                db.commit();
            }
            catch (Exception ex)
            {
                db.rollback();
                throw ex;
            }
            finally
            {
                db.Command.Parameters.Clear();
                db.close();
            }
            
            return data;
        }

        public static int GetCount(string tableName, string where)
        {
            var db = DBSessionFactory.getDBSession();
            int count;
            try
            {
                // No transaction is opened; if getCount throws, the finally still closes the
                // session and the exception reaches the caller.
                count = db.getCount(tableName, where);
            }
            finally
            {
                db.close();
            }

            return count;
        }

        public static int GetCount(string tableName, string where, Dictionary<string, Object> parameters)
        {
            var db = DBSessionFactory.getDBSession();
            int count;
            try
            {
                // Parameter values come as a name-to-value dictionary rather than as
                // IDataParameter objects.
                count = db.getCount(tableName, where, parameters);
            }
            finally
            {
                db.close();
            }

            return count;
        }
    }
}
