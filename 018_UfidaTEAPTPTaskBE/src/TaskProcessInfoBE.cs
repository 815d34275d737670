/*
 * Writes and reads progress rows in EAP_TaskProcessInfo, each tied to a task by TaskId and holding
 * Percent, Text and Tag. Add, Get, Update and UpdateByTag run on the session returned by
 * getDBSession. AddByUserCtrlTran instead takes a session from getUserCtrlTranSession and closes
 * it itself. A null Text or Tag is written as an empty string.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.TPTask.DTO;

namespace Ufida.T.EAP.TPTask.BE
{
    public class TaskProcessInfoBE
    {
        /// <summary>
        /// Runs on the getDBSession session and leaves that session open.
        /// </summary>
        public static void Add(TaskProcessInfo info)
        {
            var sql = @"insert into EAP_TaskProcessInfo(TaskId,[Percent],Text,Tag)
                        values(@TaskId,@Percent,@Text,@Tag)";
            DBSessionFactory.getDBSession().executeNonQuery(sql
                , new SqlParameter("@TaskId", info.TaskId)
                , new SqlParameter("@Percent", info.Percent)
                , new SqlParameter("@Text", info.Text ?? "")
                , new SqlParameter("@Tag", info.Tag ?? "")
                );
        }

        /// <summary>
        /// Performs the same insert as Add, but on the getUserCtrlTranSession session. The finally
        /// block closes that session whether or not the insert throws.
        /// </summary>
        public static void AddByUserCtrlTran(TaskProcessInfo info)
        {
            var sql = @"insert into EAP_TaskProcessInfo(TaskId,[Percent],Text,Tag)
                        values(@TaskId,@Percent,@Text,@Tag)";
            DBSession dbSession = null;
            try
            {
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                //方法不需要加事务，事务一般由调用方控制，该方法是一个通用的方法

                dbSession.executeNonQuery(sql
                    , new SqlParameter("@TaskId", info.TaskId)
                    , new SqlParameter("@Percent", info.Percent)
                    , new SqlParameter("@Text", info.Text ?? "")
                    , new SqlParameter("@Tag", info.Tag ?? "")
                    );

            }
            finally
            {
                if (dbSession != null)
                {
                    dbSession.close();
                }
            }

        }

        public static List<TaskProcessInfo> Get(Guid taskId)
        {
            // with(nolock) reads without shared locks, so rows from uncommitted writes can appear.
            // Every row for the task is returned, in no guaranteed order, and an empty list means
            // the task has none.
            var sql = @"select * from EAP_TaskProcessInfo with(nolock) where taskId=@taskId";
            var infos = new List<TaskProcessInfo>();
            using (var reader = DBSessionFactory.getDBSession().getReader(sql, new SqlParameter("@taskId", taskId)))
            {
                while (reader.Read())
                {
                    var info = new TaskProcessInfo
                    {
                        Id = int.Parse(reader["Id"].ToString()),
                        TaskId = Guid.Parse(reader["TaskId"].ToString()),
                        Percent = reader["Percent"].ToString(),
                        Text = reader["Text"].ToString(),
                        Tag = reader["Tag"]?.ToString()
                    };
                    infos.Add(info);
                }
            }
            return infos;
        }

        public static void Update(TaskProcessInfo info)
        {
            // The WHERE clause filters only on TaskId, so every progress row of the task receives
            // the same Text, Tag and Percent.
            var sql = @" UPDATE EAP_TaskProcessInfo SET [Text] = @Text, [Tag] = @Tag, [Percent] = @Percent WHERE TaskId=@TaskId ";

            DBSessionFactory.getDBSession().executeNonQuery(sql
                , new SqlParameter("@TaskId", info.TaskId)
                , new SqlParameter("@Percent", info.Percent)
                , new SqlParameter("@Text", info.Text ?? "")
                , new SqlParameter("@Tag", info.Tag ?? "")
                );
        }

        /// <summary>
        /// 根据Tag更新任务进度信息
        /// </summary>
        /// <param name="info">TaskProcessInfo对象必须含TaskId、Percent属性，Tag、Text属性可选，Tag为空时不做更新</param>
        public static void UpdateByTag(TaskProcessInfo info)
        {
            string strSetTag = string.Empty;
            List<SqlParameter> listSqlParameters = new List<SqlParameter> {
                 new SqlParameter("@TaskId", info.TaskId)
                , new SqlParameter("@Percent", info.Percent)
                , new SqlParameter("@Text", info.Text ?? "")
            };
            // Tag decides only whether it is overwritten. For example, a Tag of "" or "  " leaves
            // just [Text] and [Percent] in the SET list and keeps the stored Tag, while "step2"
            // appends ", [Tag] = @Tag". Rows are still chosen by TaskId alone.
            if (!string.IsNullOrWhiteSpace(info.Tag)) {
                strSetTag =  ", [Tag] = @Tag";
                listSqlParameters.Add(new SqlParameter("@Tag", info.Tag ?? ""));
            }
            var sql = @" UPDATE EAP_TaskProcessInfo SET [Text] = @Text, [Percent] = @Percent " 
                + strSetTag 
                + " WHERE TaskId=@TaskId ";

            DBSessionFactory.getDBSession().executeNonQuery(sql, listSqlParameters.ToArray());
        }
    }
}
