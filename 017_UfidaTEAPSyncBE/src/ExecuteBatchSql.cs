using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Aop.Transcation;
using System.Runtime.Remoting.Messaging;

namespace Ufida.T.EAP.Sync.BE
{
    public class ExecuteBatchSql
    {
        static ILog log = LogManager.GetLogger("后置数据执行");

        /// <summary>
        /// Runs the dictionary keys, appended to builder, as statements in batches of 50, each
        /// batch in its own transaction. A failed batch is rolled back and recorded, and the later
        /// batches still run. Returns the error messages, with the SQL of each failed batch.
        /// </summary>
        public static List<string> ExecuteSql(StringBuilder builder,Dictionary<string,int> sqlList)
        {
            List<string> errors = new List<string>();
            foreach (KeyValuePair<string,int> kp in sqlList)
            {
                builder.Append(kp.Key).Append(";");
            }
            StringBuilder subbuilder = new StringBuilder();
            // Any transaction the call context already holds is committed first, so those changes
            // are not mixed with these batches.
            CommitTrans();
            var conn = DBSessionFactory.getUserCtrlTranSession(TPContext.Current.User.DataSource);
            try
            {
                int batchCount = 0;
                // The SQL is split on ';', so a semicolon inside a statement or a string literal
                // splits that statement.
                string[] statements = builder.ToString().Split(';');
                for (int i = 0; i < statements.Length; i++)
                {
                    subbuilder.Append(statements[i]).Append(";");
                    batchCount++;
                    if (batchCount == 50 || i == statements.Length - 1)
                    {
                        try
                        {
                            conn.beginTransaction();
                            conn.executeNonQuery(subbuilder.ToString());
                            // On failure the builder is reset in the catch as well, so the failed
                            // statements do not run again in the next batch.
                            subbuilder = new StringBuilder();
                            conn.commit();
                            batchCount = 0;
                        }
                        catch (Exception ex)
                        {
                            conn.rollback();
                            errors.Add(ex.Message + subbuilder.ToString());
                            log.Fatal(ex.Message + subbuilder.ToString());
                            subbuilder = new StringBuilder();
                            batchCount = 0;
                        }
                    }
                }
                statements = new string[1];
            }
            finally
            {
                conn.close();
                subbuilder = new StringBuilder();
            }
            return errors;
        }


        /// <summary>
        /// Like ExecuteSql, but statements are separated by a marker instead of ';', so statements
        /// that contain semicolons stay whole. Batches here hold 10 statements.
        /// </summary>
        public static List<string> ExecuteSqlForOperator(StringBuilder builder, Dictionary<string, int> sqlList)
        {
            List<string> errors = new List<string>();
            foreach (KeyValuePair<string, int> kp in sqlList)
            {
                builder.Append(kp.Key).Append("--86F741F8-4AF9-4126-ADA7-B4DF190111D6");
            }
            StringBuilder subbuilder = new StringBuilder();
           
            CommitTrans();
            var conn = DBSessionFactory.getUserCtrlTranSession(TPContext.Current.User.DataSource);
            try
            {
                int batchCount = 0;
                // The marker begins with "--", so it would turn any text that follows it into a
                // comment if it were ever left in the SQL; the split removes it.
                string[] statements = builder.ToString().Split(new string[] { "--86F741F8-4AF9-4126-ADA7-B4DF190111D6" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < statements.Length; i++)
                {
                    subbuilder.Append(statements[i]).Append(";");
                    batchCount++;
                    if (batchCount == 10 || i == statements.Length - 1)
                    {
                        try
                        {
                            conn.beginTransaction();
                            conn.executeNonQuery(subbuilder.ToString());
                            subbuilder = new StringBuilder();
                            conn.commit();
                            batchCount = 0;
                        }
                        catch (Exception ex)
                        {
                            conn.rollback();
                            errors.Add(ex.Message + subbuilder.ToString());
                            log.Fatal(ex.Message + subbuilder.ToString());
                            subbuilder = new StringBuilder();
                            batchCount = 0;
                        }
                    }
                }
                statements = new string[1];
            }
            finally
            {
                conn.close();
                subbuilder = new StringBuilder();
            }
            return errors;
        }

        //将数据源一致、key字段相同、验证字段相同的合并在一起
        public static Dictionary<string, string> GenerateSqlGroup(List<DataRow> parameters, int valueIndex,
            int mainConditionIndex, int subConditionIndex)
        {
            string valueIndexName = "parameter" + valueIndex;
            string mainConditionIndexName = "parameter" + mainConditionIndex;
            string subConditionIndexName = "parameter" + subConditionIndex;
            string key = string.Empty;
            string fields = string.Empty;
            Dictionary<string, string> sqlGroup = new Dictionary<string, string>();
            foreach (var m in parameters)
            {
                key = Convert.ToString(m[valueIndexName]) + ":" + Convert.ToString(m[mainConditionIndexName]);
                key = key.ToLower();
                fields = Convert.ToString(m[subConditionIndexName]).ToLower();
                if (!sqlGroup.ContainsKey(key))
                {
                    sqlGroup.Add(key, "'" + fields + "'");
                }
                else
                {
                    sqlGroup[key] = sqlGroup[key] + ",'" + fields + "'";
                }
            }
            return sqlGroup;
        }

        /// <summary>
        /// Commits and closes the connections held in the call-context slot, then marks the
        /// collection expired and frees the slot, even if the commit fails.
        /// </summary>
        private static void CommitTrans()
        {
            ConnTransCollection connTrans = (ConnTransCollection)CallContext.GetData("c_o_n_n_trans");
            if (connTrans != null)
            {
                try
                {
                    commitTrans(connTrans);
                }
                catch (Exception exp)
                {
                    // 合并本交易内已经操作数据库的DB连接。并将他们关闭。
                    connTrans = (ConnTransCollection)CallContext.GetData("c_o_n_n_trans");
                    rollBackTrans(connTrans);
                    log.Error(exp.Message);
                }
                finally
                {
                    if (connTrans != null)
                    {
                        connTrans.expired = true;
                    }
                    // 交易级上下文  
                    CallContext.FreeNamedDataSlot("c_o_n_n_trans");
                }
            }
        }

        private static void rollBackTrans(ConnTransCollection ctc)
        {
            foreach (ConnTranPair pair in ctc.items)
            {
                // Only open connections are touched. Each one is closed, even when its rollback
                // fails.
                if (pair.Conn != null && pair.Conn.State == ConnectionState.Open)
                {
                    if (pair.Tran != null)
                    {
                        try
                        {
                            pair.Tran.Rollback();
                            pair.Tran.Dispose();
                        }
                        catch (Exception ex)
                        {
                            string errMsg = "错误补充：" + pair.Conn.Database + "; At ServiceMethodResvol.commitTrans";
                            log.Error((ex.Message) + errMsg);
                        }
                    }
                    pair.Conn.Close();
                }
            }
        }

        private static void commitTrans(ConnTransCollection ctc)
        {
            if (ctc == null || ctc.items.Count == 0)
                return;

            foreach (ConnTranPair pair in ctc.items)
            {
                // A commit failure on one connection is logged, and the loop goes on to the
                // remaining connections.
                if (pair.Conn != null && pair.Conn.State == ConnectionState.Open)
                {
                    if (pair.Tran != null)
                    {
                        try
                        {
                            pair.Tran.Commit();
                            pair.Tran.Dispose();
                        }
                        catch (Exception ex)
                        {
                            string errMsg = "错误补充：" + pair.Conn.Database + "; At ServiceMethodResvol.commitTrans";
                            log.Error((ex.Message) + errMsg);
                        }
                    }
                    pair.Conn.Close();
                }
            }
        }
    }
}
