using System;
using System.Configuration.Install;
using System.ServiceProcess;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Cache.Service;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Scheduling;
using Ufida.T.EAP.VCache;

namespace Ufida.T.Tool.TaskService
{
    /// <summary>
    /// 任务调度服务
    /// </summary>
    public class TaskService : ServiceBase
    {
        Ufida.T.EAP.Aop.Server.ServerHost host = null;
        public TaskService()
        {
            // This must equal the ServiceName the installer registers. Both are built from
            // Program.ProductName and Program.VersionNum, e.g. "TPlus" and "1230" give
            // "TPlusTaskService1230".
            this.ServiceName = Program.ProductName + "TaskService" + Program.VersionNum;
            string configFile = GetConfigFile();
            host = new ServerHost(this.ServiceName, ServerConstants.TaskPort, configFile);
            Constants.ScheduleServiceFromSysDBAppType = ScheduleRunInApp.TaskService;

            // Set here so the lock times are in place before Start initializes the cache service.
            CacheContainer.ReaderLockTime = 1500;
            CacheContainer.WriterLockTime = 3000;
        }
        /// <summary>
        /// 获取配置文件名
        /// </summary>
        /// <returns></returns>
        private string GetConfigFile()
        {
            return "/config/services_ScheduleSingleProcess.xml";
        }
        protected override void OnStart(string[] args)
        {
            Start(args);
        }
        protected override void OnStop()
        {
            host.Stop();
        }
        private void InitializeComponent()
        {
        }
        internal void Start(string[] args)
        {
            host.Start(args);
            CacheServiceFactory.InitService();


        }
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                base.Dispose(disposing);
                // Exit ends the whole process with code 0 right after the base disposal, so
                // nothing in Main after disposal runs (not from the finalizer of the /r instance).
                if (disposing) System.Environment.Exit(0);
            }
            catch (System.Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
    }
}
