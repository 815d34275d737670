/*
 * Provides polling endpoints for asynchronous tasks, built on the task info and progress services
 * from ServiceFactory. GetTask looks up an unfinished task for a request ID and returns its
 * TaskId, or "-1" when there is none. When it finds a task, it also starts the check services
 * registered for that task's function code on a background task. GetProgress returns the newest
 * progress record for a task ID, or "0" when there is none. Both return Code "0" on success; on an
 * exception they log it and return Code "999" with the exception message.
 */
using Lanmeria.TP.Web.Http;
using System;
using System.Linq;
using System.Web.Http;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.TPTask.DTO;
using Ufida.T.EAP.TPTask.Interface;
using System.Collections.Concurrent;
using System.Threading.Tasks;
 
namespace Ufida.T.SM.UIP.WebApi
{
    public class TaskApiController : TApiControllerBase
    {
        /// <summary>
        /// The logger is named after the controller; it is used only to record exceptions caught by
        /// the two actions.
        /// </summary>
        private ILog _logger = LogManager.GetLogger(nameof(TaskApiController));
        /// <summary>
        /// 取异步任务任务ID
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns>Result</returns>
        public IHttpActionResult GetTask(string requestId)
        {
            var result = new ResponsePayload();
            result.Code = "0";
            try
            {
                var taskService = ServiceFactory.getService<ITaskInfoService>();
                var task = taskService.GetNotComplete(requestId);
                if (task != null)
                {
                    // The background work is started but never awaited, so the response does not
                    // wait for the checks, and exceptions thrown inside it are not caught by the
                    // surrounding catch.
                    Task.Run(() =>
                    {
                        var functionCode = task.FunctionCode;
                        var functions = taskService.GetTaskCheckFunctions(functionCode);
                        // Checks run only when the service returns a non-empty list that contains
                        // at least one entry whose FunctionCode equals the task's own code.
                        if (functions != null &&
                            functions.Count > 0 &&
                            functions.Exists(t => t.FunctionCode == functionCode))
                        {
                            functions
                                .Where(t => t.FunctionCode == functionCode)
                                .ForEach(func =>
                                {
                                    // Each matching entry names a service that is resolved by
                                    // name; for each one, MockContext is called with the task
                                    // first and Check after it.
                                    ITaskCheckService service = ServiceFactory.getService(func.TaskCheckServiceName) as ITaskCheckService;
                                    service.MockContext(task);
                                    service.Check(task);
                                });
                        }
                    });
                }

                // The "-1" string marks that no unfinished task exists; otherwise the task's
                // TaskId is returned as the data.
                if (task == null)
                {
                    result.Data = "-1";
                }
                else
                {
                    result.Data = task.TaskId;
                }
                return Json(result);
            }
            catch (Exception ex)
            {
                _logger.Error("", ex);
                result.Message = ex.Message;
                result.Code = "999";
                return Json(result);
            }
        }

        public IHttpActionResult GetProgress(Guid taskId)
        {
            var result = new ResponsePayload();
            result.Code = "0";
            try
            {
                var process = ServiceFactory
                    .getService<ITaskProcessInfoService>()
                        .Get(taskId).OrderByDescending(o => o.Id)
                    .FirstOrDefault();
                if (process == null)
                {
                    // With no progress record, Data is the string "0" rather than an object, so
                    // clients must handle two different data shapes.
                    result.Data = "0";
                }
                else
                {
                    result.Data = new { 
                        Percent = process.Percent, 
                        Text = process.Text, 
                        Tag = process.Tag };
                }
                return Json(result);
            }
            catch (Exception ex)
            {
                _logger.Error("", ex);
                result.Message = ex.Message;
                result.Code = "999";
                return Json(result);
            }
        }
    }
}
