/*
 * Each test gets a fresh data folder from the constructor. The Task helper stores a TaskInfo with
 * a fixed function code, user and parameters through TaskInfoBE.Add. The tests read tasks back
 * through GetNotComplete and Get, and read progress rows through TaskProcessInfoBE. They check
 * that a completed task drops out of GetNotComplete and that, among several tasks of one request,
 * the unfinished one is returned.
 */
using System;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.TPTask.BE;
using Ufida.T.EAP.TPTask.DTO;
using Xunit;

namespace Ufida.T.Tests.TPTask
{
    /// <summary>J042: background task records (CALVERIXCenter) and their progress.</summary>
    public class TaskInfoTests
    {
        public TaskInfoTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-018-" + Guid.NewGuid().ToString("N")));
        }

        /// <summary>
        /// Returns the stored object so a test can compare its TaskId with what the store returns.
        /// </summary>
        private static TaskInfo Task(string request, TPTaskStatus status)
        {
            TaskInfo task = new TaskInfo { TaskId = Guid.NewGuid(), RequestId = request, FunctionCode = "GL01", Status = status, CreatedTime = DateTime.Today, SId = "s", TraceId = "t",
                UserInfo = new TaskUser { UserName = "u1" }, Parameters = new TaskResult { Message = "p" } };
            TaskInfoBE.Add(task);
            return task;
        }

        [Fact]
        public void J042_a_task_is_found_until_completed_and_its_progress_kept()
        {
            TaskInfo task = Task("q1", TPTaskStatus.Running);
            TaskProcessInfoBE.Add(new TaskProcessInfo { TaskId = task.TaskId, Percent = "10", Text = "a", Tag = "tag1" });
            // The update carries Tag " ", yet the assertion below expects the tag1 row to now read
            // 50 and b with its tag kept as tag1.
            TaskProcessInfoBE.UpdateByTag(new TaskProcessInfo { TaskId = task.TaskId, Percent = "50", Text = "b", Tag = " " });
            TaskInfo found = TaskInfoBE.GetNotComplete("q1");
            Assert.Equal(task.TaskId, found.TaskId);
            Assert.Equal("u1", found.UserInfo.UserName);
            // Parameters is stored and read back as a TaskResult, so its Message survives the
            // round trip.
            Assert.Equal("p", ((TaskResult)found.Parameters).Message);
            TaskProcessInfo p = TaskProcessInfoBE.Get(task.TaskId)[0];
            Assert.Equal("50 b tag1", p.Percent + " " + p.Text + " " + p.Tag);
            found.Status = TPTaskStatus.Completed;
            TaskInfoBE.Update(found);
            // Once Update stores the Completed status, GetNotComplete finds nothing for q1, while
            // Get by id still returns the task.
            Assert.Null(TaskInfoBE.GetNotComplete("q1"));
            Assert.Equal(TPTaskStatus.Completed, TaskInfoBE.Get(task.TaskId).Status);
        }

        [Fact]
        public void The_latest_unfinished_task_of_a_request_wins()
        {
            // A Failed and a Completed task surround a Waiting one; only the Waiting task is
            // expected, so Failed counts as finished here.
            Task("q2", TPTaskStatus.Failed);
            TaskInfo last = Task("q2", TPTaskStatus.Waiting);
            Task("q2", TPTaskStatus.Completed);
            Assert.Equal(last.TaskId, TaskInfoBE.GetNotComplete("q2").TaskId);
            // An unknown task id gives null rather than an exception.
            Assert.Null(TaskInfoBE.Get(Guid.NewGuid()));
        }
    }
}
