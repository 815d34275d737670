/*
 * Serves task records and their progress by forwarding to TaskInfoBE and TaskProcessInfoBE. A
 * function's check services are read straight from the EAP_TaskCheckFunction table.
 * GetTaskCheckFunctions is the only method that opens its own session, and it closes that session
 * in a finally block whether the query succeeds or throws.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.TPTask.BE;
using Ufida.T.EAP.TPTask.DTO;
using Ufida.T.EAP.TPTask.Interface;

namespace Ufida.T.EAP.TPTask.Service
{
    // The platform's task services (compiled into 037, the one caller): the records and progress of 018's
    // TaskInfoBE / TaskProcessInfoBE; a function's check services are the rows of EAP_TaskCheckFunction (CALVERIXCenter).
    public class TaskInfoService : ITaskInfoService
    {
        public TaskInfo GetNotComplete(string requestId)
        {
            return TaskInfoBE.GetNotComplete(requestId);
        }

        public List<TaskCheckFunction> GetTaskCheckFunctions(string functionCode)
        {
            DBSession session = DBSessionFactory.getUserCtrlTranSession("CALVERIXCenter");
            try
            {
                // The function code goes in as a SQL parameter rather than being spliced into the
                // text, and an unknown code gives an empty list. Each column is turned to text
                // with ToString, so a database null becomes an empty string.
                return session.findDataTable("select FunctionCode,TaskCheckServiceName from EAP_TaskCheckFunction where FunctionCode=@code", new SqlParameter("@code", functionCode)).Rows.Cast<DataRow>()
                    .Select(dr => new TaskCheckFunction { FunctionCode = dr["FunctionCode"].ToString(), TaskCheckServiceName = dr["TaskCheckServiceName"].ToString() }).ToList();
            }
            finally
            {
                session.close();
            }
        }
    }

    public class TaskProcessInfoService : ITaskProcessInfoService
    {
        public List<TaskProcessInfo> Get(Guid taskId)
        {
            return TaskProcessInfoBE.Get(taskId);
        }
    }
}
