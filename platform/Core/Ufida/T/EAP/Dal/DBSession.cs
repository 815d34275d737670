using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Logging;
using Ufida.T.Stubs;

namespace Ufida.T.EAP.Dal
{
    /// <summary>
    /// A session on one data source: runs the code's SQL through ADO.NET on the SQL stand-in. Outside
    /// a transaction each call opens and closes its own connection; beginTransaction holds one until
    /// commit, rollback or close.
    /// </summary>
    public class DBSession : IDisposable, IDBSession
    {
        private static readonly ILog Log = LogManager.GetLogger("DBSession");
        private DbConnection connection;
        private DbTransaction transaction;

        public DBSession(string dsName)
        {
            DsName = dsName;
            Command = new SqlCommand();
        }

        public string DsName { get; private set; }

        /// <summary>The session's connection (its statements run on it until the session ends).</summary>
        public DbConnection Conn { get { return connection ?? (connection = SqlStandIn.Open(DsName)); } }

        /// <summary>Parameters set here go with the next statement.</summary>
        public SqlCommand Command { get; private set; }

        public void beginTransaction()
        {
            if (transaction != null) return;
            connection = SqlStandIn.Open(DsName);
            transaction = connection.BeginTransaction();
        }

        public void commit()
        {
            if (transaction != null) transaction.Commit();
            End();
        }

        public void rollback()
        {
            if (transaction != null) transaction.Rollback();
            End();
        }

        public void close()
        {
            if (transaction != null) transaction.Rollback();
            End();
        }

        public void Dispose()
        {
            close();
        }

        private void End()
        {
            transaction = null;
            if (connection != null) connection.Dispose();
            connection = null;
        }

        private T Run<T>(string sql, IDataParameter[] parameters, Func<DbCommand, T> action)
        {
            DbConnection cn = connection ?? SqlStandIn.Open(DsName);
            try
            {
                using (DbCommand cmd = cn.CreateCommand())
                {
                    cmd.Transaction = transaction;
                    cmd.CommandText = SqlStandIn.Translate(sql);
                    List<IDataParameter> all = new List<IDataParameter>();
                    foreach (IDataParameter p in Command.Parameters) all.Add(p);
                    if (parameters != null) all.AddRange(parameters);
                    SqlStandIn.AddParameters(cmd, all);
                    return action(cmd);
                }
            }
            catch (DbException e)
            {
                Log.Error("[" + DsName + "] " + sql, e);
                throw;
            }
            finally
            {
                if (cn != connection) cn.Dispose();
            }
        }

        public DataTable findDataTable(string sql, params IDataParameter[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                DataTable table = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader()) table.Load(reader);
                return table;
            });
        }

        public UFTable find(string sql)
        {
            return findTable(sql);
        }

        public UFTable findTable(string sql, params IDataParameter[] parameters)
        {
            return new UFTable(findDataTable(sql, parameters));
        }

        public DataSet findDataSet(string sql, params IDataParameter[] parameters)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(findDataTable(sql, parameters));
            return ds;
        }

        public object findValue(string sql, params IDataParameter[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteScalar());
        }

        public int executeNonQuery(string sql, params IDataParameter[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteNonQuery());
        }

        public int execute(string sql, params IDataParameter[] parameters)
        {
            return executeNonQuery(sql, parameters);
        }

        /// <summary>The first column of the first row.</summary>
        public object executeScalar(string sql, params IDataParameter[] parameters)
        {
            return findValue(sql, parameters);
        }

        public object executeScalar(string sql, IDictionary<string, object> parameters)
        {
            List<IDataParameter> ps = new List<IDataParameter>();
            foreach (KeyValuePair<string, object> p in parameters) ps.Add(new SqlParameter(p.Key, p.Value ?? DBNull.Value));
            return findValue(sql, ps.ToArray());
        }

        public int executeScalar(string sql, bool isProcedure)
        {
            return executeNonQuery(sql);
        }

        public int executeScalar(string sql, IDataParameter[] parameters, bool isProcedure)
        {
            return executeNonQuery(sql, parameters);
        }

        /// <summary>A reader over the rows, read at once so that no connection stays open.</summary>
        public DbDataReader getReader(string sql, params IDataParameter[] parameters)
        {
            return findDataTable(sql, parameters).CreateDataReader();
        }

        public int getCount(string tableName, string where, params IDataParameter[] parameters)
        {
            string sql = "select count(*) from " + tableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where);
            return Convert.ToInt32(findValue(sql, parameters));
        }
    }
}
