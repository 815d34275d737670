using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Runtime.CompilerServices;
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
        /// <summary>The session holding a transaction on each data source, per thread: other sessions there join it (SQL Server lets them write beside it, SQLite would wait).</summary>
        [ThreadStatic] private static Dictionary<string, DBSession> inTransaction;
        private DbConnection connection;
        private DbTransaction transaction;
        /// <summary>The stack depth beginTransaction was called at.</summary>
        private int transactionDepth;

        public DBSession(string dsName)
        {
            DsName = dsName;
            Command = new SqlCommand();
        }

        /// <summary>A session on the SQL Server that the connection string names (not on the stand-in).</summary>
        public DBSession(string dsName, string connectionString) : this(dsName)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        /// <summary>
        /// A user-controlled transaction (DBSessionFactory.getUserCtrlTranSession): on SQL Server its own connection, so what other
        /// sessions of the thread run beside it (here: inside it) is theirs, and stays when it is rolled back.
        /// </summary>
        public bool UserCtrlTran { get; set; }
        private bool othersInside;

        private DbConnection Open()
        {
            if (ConnectionString == null) return SqlStandIn.Open(DsName);
            SqlConnection cn = new SqlConnection(ConnectionString);
            cn.Open();
            return cn;
        }

        public string DsName { get; private set; }

        /// <summary>The session's connection (its statements run on it until the session ends).</summary>
        public DbConnection Conn { get { return connection ?? (connection = SqlStandIn.Open(DsName)); } }

        /// <summary>Parameters set here go with the next statement.</summary>
        public SqlCommand Command { get; private set; }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void beginTransaction()
        {
            if (inTransaction == null) inTransaction = new Dictionary<string, DBSession>(StringComparer.OrdinalIgnoreCase);
            if (transaction != null || inTransaction.ContainsKey(DsName)) return;
            connection = Open();
            transaction = connection.BeginTransaction();
            transactionDepth = new StackTrace().FrameCount;
            inTransaction[DsName] = this;
        }

        /// <summary>Opens the session's connection (the stand-in's); Command stays a SqlCommand of its own.</summary>
        public void openConn()
        {
            if (connection == null) connection = SqlStandIn.Open(DsName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void commit()
        {
            DBSession began = Began();
            if (began != null) began.commit();
            if (transaction != null) transaction.Commit();
            End();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void rollback()
        {
            DBSession began = Began();
            if (began != null) began.rollback();
            if (transaction != null && UserCtrlTran && othersInside) transaction.Commit();
            else if (transaction != null) transaction.Rollback();
            End();
        }

        /// <summary>
        /// Ends the session, rolling back what it did not commit; called from inside its open transaction (deeper than
        /// beginTransaction was: a helper that shares the session), it leaves the transaction to commit or rollback.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void close()
        {
            if (transaction != null && new StackTrace().FrameCount > transactionDepth) return;
            rollback();
        }

        public void Dispose()
        {
            rollback();
        }

        /// <summary>
        /// The session holding the thread's transaction on this data source, when this one (asked for anew, as a Command property does
        /// on each access) has none and its commit or rollback is called no deeper than beginTransaction was (a helper's is deeper, as
        /// in close; close and Dispose, calling rollback, count one frame more, so in the method that began it they leave it too).
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DBSession Began()
        {
            DBSession holder;
            return transaction == null && inTransaction != null && inTransaction.TryGetValue(DsName, out holder) && new StackTrace().FrameCount - 1 <= holder.transactionDepth ? holder : null;
        }

        private void End()
        {
            DBSession holder;
            if (inTransaction != null && inTransaction.TryGetValue(DsName, out holder) && holder == this) inTransaction.Remove(DsName);
            transaction = null;
            othersInside = false;
            if (connection != null) connection.Dispose();
            connection = null;
        }

        private T Run<T>(string sql, IDataParameter[] parameters, Func<DbCommand, T> action)
        {
            DBSession holder;
            if (connection != null || inTransaction == null || !inTransaction.TryGetValue(DsName, out holder)) holder = this;
            holder.othersInside |= holder != this;
            DbConnection cn = holder.connection ?? Open();
            try
            {
                using (DbCommand cmd = cn.CreateCommand())
                {
                    cmd.Transaction = holder.transaction;
                    cmd.CommandText = ConnectionString == null ? SqlStandIn.Translate(sql) : sql;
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
                if (cn != holder.connection) cn.Dispose();
            }
        }

        public DataTable findDataTable(string sql, params IDataParameter[] parameters)
        {
            return Run(sql, parameters, cmd =>
            {
                DataTable table = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader()) new ReaderAdapter().Load(table, reader);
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

        public UFTable findTable(string sql, Dictionary<string, object> parameters)
        {
            List<IDataParameter> list = new List<IDataParameter>();
            foreach (KeyValuePair<string, object> p in parameters) list.Add(new SqlParameter(p.Key, p.Value));
            return findTable(sql, list.ToArray());
        }

        /// <summary>One page (from 0) of the rows, with the count of all rows in PagePara.</summary>
        public UFTable findTableBatch(string sql, int currentPage, int pageSize)
        {
            UFTable all = findTable(sql);
            UFTable page = new UFTable(all.DataTable.Clone()) { PagePara = new PagePara { TotalCount = all.Count } };
            for (int i = currentPage * pageSize; i < all.Count && (pageSize <= 0 || i < (currentPage + 1) * pageSize); i++) page.DataTable.ImportRow(all[i]);
            return page;
        }

        /// <summary>查询数据集及其行数</summary>
        public DataSet GetSomeData(string sql, out int totalRowCount)
        {
            DataSet ds = findDataSet(sql);
            totalRowCount = ds.Tables.Count == 0 ? 0 : ds.Tables[0].Rows.Count;
            return ds;
        }

        public DataSet findDataSet(string sql, params IDataParameter[] parameters)
        {
            // 一条语句一张表
            return Run(sql, parameters, cmd =>
            {
                DataSet ds = new DataSet();
                using (DbDataReader reader = cmd.ExecuteReader())
                    do new ReaderAdapter().Load(ds.Tables.Add(), reader); while (reader.NextResult());
                return ds;
            });
        }

        /// <summary>Fills a table with a result's rows and columns (its name, a column's length, read-only and auto-increment too) as DataTable.Load does, but without the reader's keys and constraints, which would merge or refuse rows.</summary>
        private class ReaderAdapter : DataAdapter
        {
            public void Load(DataTable table, IDataReader reader)
            {
                FillSchema(table, SchemaType.Mapped, reader);
                DataColumn[] keys = table.PrimaryKey;
                table.PrimaryKey = null;
                table.Constraints.Clear();
                foreach (DataColumn key in keys) key.AllowDBNull = true;
                Fill(new[] { table }, reader, 0, 0);
            }
        }

        /// <summary>One page of the rows; pageIndex counts from 0.</summary>
        public object findValue(string sql, params IDataParameter[] parameters)
        {
            return Run(sql, parameters, cmd => cmd.ExecuteScalar());
        }

        /// <summary>An empty batch does nothing, as on SQL Server.</summary>
        public int executeNonQuery(string sql, params IDataParameter[] parameters)
        {
            if (string.IsNullOrWhiteSpace(sql)) return 0;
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

        /// <summary>The first column of the first row (e.g. the id an insert batch selects at its end).</summary>
        public object executeScalar(string sql, bool isProcedure)
        {
            return findValue(sql);
        }

        public object executeScalar(string sql, IDataParameter[] parameters, bool isProcedure)
        {
            return findValue(sql, parameters);
        }

        /// <summary>Adds a parameter for the next statements (until Command.Parameters is cleared).</summary>
        public void addParamenter(IDataParameter parameter)
        {
            Command.Parameters.Add(parameter);
        }

        /// <summary>A reader over the rows, read at once so that no connection stays open.</summary>
        public DbDataReader getReader(string sql, params IDataParameter[] parameters)
        {
            return findDataTable(sql, parameters).CreateDataReader();
        }

        public RenneTiaTable search(string sql)
        {
            return new RenneTiaTable(findDataTable(sql));
        }

        public RenneTiaTable search(SqlBranch sql)
        {
            return search(sql.SqlServerSql);
        }

        /// <summary>The table's columns, one row each (column "columnname").</summary>
        public DataTable TableFieldInfo(string tableName)
        {
            DataTable fields = new DataTable();
            fields.Columns.Add("columnname");
            foreach (DataColumn column in findDataTable("select top 0 * from " + tableName).Columns) fields.Rows.Add(column.ColumnName);
            return fields;
        }

        public int getCount(string tableName, string where, params IDataParameter[] parameters)
        {
            string sql = "select count(*) from " + tableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where);
            return Convert.ToInt32(findValue(sql, parameters));
        }
    }
}
