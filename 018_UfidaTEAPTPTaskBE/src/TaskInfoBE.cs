/*
 * Stores and loads task records in the EAP_TaskInfo table, one row per TaskInfo. Both public
 * lookups build a query and a parameter list and hand them to the private Get, which opens a
 * session, maps the first row column by column and then closes the session. Add and Update each
 * open their own session, turn UserInfo, Parameters and Result into JSON text, and pass the other
 * fields as typed parameters. Add runs its insert inside a transaction that it commits or rolls
 * back, while Update sends a single statement without one.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Utils.Newtonsoft.Json;
using Ufida.T.EAP.TPTask.DTO;
using System.Data.SqlClient;
using Newtonsoft.Json;
using Ufida.T.EAP.Utils;

namespace Ufida.T.EAP.TPTask.BE
{
    /// <summary>
    /// Persists and reads job records in EAP_TaskInfo through the "CALVERIXCenter" session; JSON columns
    /// use Newtonsoft, and Parameters uses the shared read/write settings so its type survives a
    /// round trip.
    /// </summary>
    public class TaskInfoBE
    {
        /// <summary>
        /// Shared reader for both lookups. It returns a TaskInfo built from the first row the query
        /// yields, or null when there is no row, and it ignores any later rows, so each query must
        /// sort the wanted row first. The finally block closes the session on every path: a normal
        /// return, the early return from inside the using block, or a parse or database exception,
        /// which is rethrown unchanged.
        /// </summary>
        private static TaskInfo Get(string sql,List<SqlParameter> sqlParameters)
        {
            DBSession dbSession = null;
            try
            {
                dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                using (var reader = dbSession.getReader(sql, sqlParameters.ToArray()))
                {
                    if (reader.Read())
                    {
                        // Every column is read as text and parsed again. Status goes through
                        // Enum.Parse, so a stored "2" becomes the enum member whose number is 2.
                        // Only EndTime, BeginTime and RequestId turn DBNull into null. A NULL in
                        // Id, TaskId, CreatedTime or Status reads as an empty string, so
                        // int.Parse, Guid.Parse, DateTime.Parse or Enum.Parse throws.
                        return new TaskInfo
                        {
                            Id = int.Parse(reader["Id"].ToString()),
                            TaskId = Guid.Parse(reader["TaskId"].ToString()),
                            UserInfo = JsonConvert.DeserializeObject<TaskUser>(reader["UserInfo"].ToString()),
                            Parameters = JsonConvert.DeserializeObject(reader["Parameters"].ToString(), NewtonsoftJsonExt.ReadSetting),
                            FunctionCode = reader["FunctionCode"].ToString(),
                            Status = (TPTaskStatus)Enum.Parse(typeof(TPTaskStatus), reader["Status"].ToString()),
                            Result = JsonConvert.DeserializeObject<TaskResult>(reader["Result"].ToString()),
                            CreatedTime = DateTime.Parse(reader["CreatedTime"].ToString()),
                            EndTime = reader["EndTime"] != DBNull.Value ? DateTime.Parse(reader["EndTime"].ToString()) : (DateTime?)null,
                            BeginTime = reader["BeginTime"] != DBNull.Value ? DateTime.Parse(reader["BeginTime"].ToString()) : (DateTime?)null,
                            TraceId = reader["TraceId"].ToString(),
                            SId = reader["SId"].ToString(),
                            RequestId = reader["RequestId"] == DBNull.Value ? null : reader["RequestId"].ToString(),
                        };
                    }
                }
                return null;
            }
            catch
            {
                throw;
            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.close();
                }
            }
        }
        public static TaskInfo Get(Guid taskId)
        {
            // If several rows share a TaskId, the row with the highest Id is returned.
            string sql = "select top 1 * from EAP_TaskInfo where taskId=@taskId order by Id desc";
            List<SqlParameter> sqlParameters = new List<SqlParameter> { new SqlParameter("@taskId", taskId) };
            return Get(sql, sqlParameters);
        }

        public static TaskInfo GetNotComplete(string requestId)
        {
            // Picks the row with the highest Id for this request among rows whose Status is
            // anything but 2. It returns null when the request has no rows or every one of them
            // has Status 2.
            string sql = "select top 1 * from EAP_TaskInfo where requestId=@requestId and Status<>2 order by Id desc";
            List<SqlParameter> sqlParameters = new List<SqlParameter> { new SqlParameter("@requestId", requestId) };
            return Get(sql, sqlParameters);
        }

        public static void Update(TaskInfo task)
        {
            // A null task is ignored without raising an error.
            if (task == null)
            {
                return;
            }

            // Matches on TaskId alone, so every row with that TaskId is overwritten. SId and
            // RequestId are not in the SET list and keep the values Add stored.
            string sql = @"update EAP_TaskInfo set userInfo=@userInfo,Parameters=@Parameters,FunctionCode=@FunctionCode,
                            Status=@Status,Result=@Result,CreatedTime=@CreatedTime,EndTime=@EndTime,BeginTime=@BeginTime,TraceId=@TraceId
                            where taskId=@TaskId";
            DBSession dbSession = null;
            try
            {
                // A null UserInfo, Parameters or Result is stored as an empty string rather than
                // as SQL NULL.
                string strUserInfo = task.UserInfo == null ? "" : JsonConvert.SerializeObject(task.UserInfo);
                string strParameters = task.Parameters == null ? "" : JsonConvert.SerializeObject(task.Parameters, NewtonsoftJsonExt.WriteSetting);
                string strResult = task.Result == null ? "" : JsonConvert.SerializeObject(task.Result);
                dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                dbSession.executeNonQuery(sql
                    , new SqlParameter("@UserInfo", strUserInfo)
                    , new SqlParameter("@Parameters", strParameters)
                    , new SqlParameter("@FunctionCode", task.FunctionCode)
                    , new SqlParameter("@Status", (int)task.Status)
                    , new SqlParameter("@Result", strResult)
                    , new SqlParameter("@CreatedTime", task.CreatedTime)
                    , new SqlParameter("@EndTime", task.EndTime ?? (object)DBNull.Value)
                    , new SqlParameter("@BeginTime", task.BeginTime ?? (object)DBNull.Value)
                    , new SqlParameter("@TraceId", task.TraceId)
                    , new SqlParameter("@TaskId", task.TaskId)
                    );
            }
            catch
            {
                throw;
            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.close();
                }
            }
        }


        /// <summary>
        /// Inserts a new row without checking for an existing row with the same TaskId. If one
        /// exists, Get(Guid) afterwards returns whichever row has the higher Id.
        /// </summary>
        public static void Add(TaskInfo task)
        {
            if (task == null)
            {
                return;
            }

            string sql = @"insert into EAP_TaskInfo(TaskId,UserInfo,Parameters,FunctionCode,Status,Result,CreatedTime,EndTime,BeginTime,TraceId,SId,RequestId)
                        values(@TaskId,@UserInfo,@Parameters,@FunctionCode,@Status,@Result,@CreatedTime,@EndTime,@BeginTime,@TraceId,@SId,@RequestId)";
            DBSession dbSession = null;
            try
            {
                string strUserInfo = task.UserInfo == null ? "" : JsonConvert.SerializeObject(task.UserInfo);
                string strParameters = task.Parameters == null ? "" : JsonConvert.SerializeObject(task.Parameters, NewtonsoftJsonExt.WriteSetting);
                string strResult = task.Result == null ? "" : JsonConvert.SerializeObject(task.Result);

                dbSession = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
                if (dbSession != null)
                {
                    // The insert runs in an explicit transaction on this session. It is committed
                    // once the statement succeeds, and rolled back in the catch before the
                    // exception is rethrown.
                    dbSession.beginTransaction();
                }

                // Unlike Update, this statement also writes SId and RequestId. A null RequestId is
                // stored as NULL, and Get then reads it back as null.
                dbSession.executeNonQuery(sql
                    , new SqlParameter("@UserInfo", strUserInfo)
                    , new SqlParameter("@Parameters", strParameters)
                    , new SqlParameter("@FunctionCode", task.FunctionCode)
                    , new SqlParameter("@Status", (int)task.Status)
                    , new SqlParameter("@Result", strResult)
                    , new SqlParameter("@CreatedTime", task.CreatedTime)
                    , new SqlParameter("@EndTime", task.EndTime ?? (object)DBNull.Value)
                    , new SqlParameter("@BeginTime", task.BeginTime ?? (object)DBNull.Value)
                    , new SqlParameter("@TraceId", task.TraceId)
                    , new SqlParameter("@TaskId", task.TaskId)
                    , new SqlParameter("@SId", task.SId)
                    , new SqlParameter("@RequestId", task.RequestId ?? (object)DBNull.Value)
                    );

                if (dbSession != null)
                {
                    dbSession.commit();
                }

            }
            catch
            {
                if (dbSession != null)
                {
                    dbSession.rollback();
                }

                throw;
            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.close();
                }
            }
        }

    }
}
