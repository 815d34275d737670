/*
 * Adds a running task for the request id, then adds a progress record tagged "step1" and calls
 * UpdateByTag with a record tagged " ". It reads the unfinished task for the request, prints the
 * task and its progress records, then marks it completed with a result and queries again. The last
 * print shows whether GetNotComplete still finds the task and which result message it holds.
 */
using System;
using Ufida.T.EAP.TPTask.BE;
using Ufida.T.EAP.TPTask.DTO;

namespace Ufida.T.Examples
{
    /// <summary>018: record a background task for a request, report its progress, complete it (J042). Input: request id, function code.</summary>
    public static class Example018
    {
        public static void Run(string[] input)
        {
            TaskInfo task = new TaskInfo { TaskId = Guid.NewGuid(), RequestId = input[0], FunctionCode = input[1], Status = TPTaskStatus.Running, CreatedTime = DateTime.Now,
                BeginTime = DateTime.Now, UserInfo = new TaskUser { UserId = "1", UserName = "demo" }, Parameters = new TaskUser { UserName = "as parameter" }, TraceId = "t1", SId = "s1" };
            TaskInfoBE.Add(task);
            TaskProcessInfoBE.Add(new TaskProcessInfo { TaskId = task.TaskId, Percent = "10", Text = "started", Tag = "step1" });
            TaskProcessInfoBE.UpdateByTag(new TaskProcessInfo { TaskId = task.TaskId, Percent = "60", Text = "halfway", Tag = " " });
            TaskInfo found = TaskInfoBE.GetNotComplete(input[0]);
            Console.WriteLine("not complete: " + found.TaskId + " " + found.FunctionCode + " " + found.Status + " by " + found.UserInfo.UserName + ", parameters " + found.Parameters.GetType().Name);
            foreach (TaskProcessInfo p in TaskProcessInfoBE.Get(task.TaskId)) Console.WriteLine("progress: " + p.Percent + "% " + p.Text + " [" + p.Tag + "]");
            found.Status = TPTaskStatus.Completed;
            found.EndTime = DateTime.Now;
            found.Result = new TaskResult { IsSuccess = true, Message = "done" };
            // Status, end time and result are all set on the object read back before the single
            // Update writes them.
            TaskInfoBE.Update(found);
            Console.WriteLine("after completing: not complete = " + (TaskInfoBE.GetNotComplete(input[0]) == null ? "none" : "still there") + ", result " + TaskInfoBE.Get(task.TaskId).Result.Message);
        }
    }
}
