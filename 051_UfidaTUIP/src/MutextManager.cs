/*
 * Static front for the mutex service, which records which url and task use a function code. The
 * task-based calls (register, cancel and check) take the task id from the url's "taskId" query
 * parameter, so they match up only when given urls of the same task. The user-based calls pass the
 * url and function code straight through. The service is fetched once from ServiceFactory and then
 * reused by every call.
 */
using System;
using System.Web;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.ErrorInfo;
using System.Web.UI;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 单据互斥管理
    /// </summary>
    public sealed class MutextManager
    {
        /// <summary>
        /// Filled lazily by MutexService on first use.
        /// </summary>
        private static IMutex mutexService;

        private static IMutex MutexService
        {
            get
            {
                if (mutexService == null)
                {
                    mutexService = ServiceFactory.getService<IMutex>();
                }
                return mutexService;
            }
        }

        private static string GetTaskId(string url)
        {
            // The url must contain a "?", or index 1 does not exist and this throws. For example,
            // "/app/Page.aspx?taskId=7&x=1" gives "7", and a url without taskId gives null.
            string taskId = HttpUtility.ParseQueryString(url.Split('?')[1])["taskId"];
            return taskId;
        }

        /// <summary>
        /// 注册功能
        /// 记录url与功能号的对应关系，用于检查检查是否存在，如果已经存在，则无法执行操作
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functionCode"></param>
        public static void RegisterMutex(string url, string functionCode)
        {
            // ViewBase.RegisterMutex calls this with Request.RawUrl, so the task id comes from the
            // page's own query string.
            string taskId = GetTaskId(url);

            //注册功能
            MutexService.RegisterFunctionByTask(url, functionCode, taskId);
        }

        /// <summary>
        /// 解除互斥
        /// 清除url与功能号的对应关系
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functionCode"></param>
        public static void CancelMutex(string url, string functionCode)
        {
            // Clears by task id and function code only; the url serves just to find the task id.
            string taskId = GetTaskId(url);

            //清理功能
            MutexService.ClearMutex(taskId, functionCode);
        }

        /// <summary>
        /// 判断功能是否已经被使用
        /// </summary>
        /// <param name="functionCode"></param>
        /// <returns></returns>
        public static bool IsMutexed(string url, string functionCode)
        {
            string taskId = GetTaskId(url);

            bool isMutexed = false;
            // The answer comes back through the out parameter, which the call overwrites.
            MutexService.IsMutex(taskId, functionCode, out isMutexed);
            return isMutexed;
        }

        private static string GetUrl(string url)
        {
            string path = HttpContext.Current.Request.ApplicationPath + "/";
            if (url.ToLower().StartsWith(path.ToLower()))
                return url.Substring(path.Length);
            return url;
        }

        /// <summary>
        /// 加入功能检查（根据用户，默认系统编码）
        /// 记录当前用户的url与功能号的对应关系
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="functionCode">功能号</param>
        public static void RegisterCheckFun(string url, string functionCode)
        {
            // An exception from registration is passed on to the caller, so a conflict raised here
            // is seen by the caller.
            try
            {
                MutexService.RegisterFunction(url, functionCode);
            }
            catch (Exception ex)
            {
                if (ex is MutexException)
                {
                    MutexException mutexex = ex as MutexException;
                    string msg = mutexex.MutexMessage;
                }
                throw;
            }
        }

        /// <summary>
        /// 退出检查
        /// </summary>
        /// <param name="url"></param>
        /// <param name="functionCode"></param>
        public static void LogoutCheckFun(string url, string functionCode)
        {
            // Counterpart of RegisterCheckFun, taking the same url and function code.
            MutexService.LogoutFunction(url, functionCode);
        }

        /// <summary>
        /// 计算使用该功能sessionID数量
        /// </summary>
        /// <param name="functionCode"></param>
        /// <returns></returns>
        public static int CountUsingFunction(string functionCode)
        {
            Ufida.T.EAP.Data.UFTable calverix = MutexService.GetUseFunctionAsFunction(functionCode);
            // Returns the number of rows the service reports for the function, or 0 when the table
            // or its rows are null.
            if (calverix.DataTable != null && calverix.DataTable.Rows != null)
            {
                return calverix.DataTable.Rows.Count;
            }
            return 0;
        }
    }
}
