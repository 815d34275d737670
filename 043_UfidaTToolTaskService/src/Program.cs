/*
 * Chooses a run mode from the first argument: none runs the process as a Windows service, /r (or
 * -r) starts the task host inside this process, and /i or /u install or uninstall the service
 * through a transacted installer. ProductName and VersionNum are set before any service or
 * installer object is built, because both TaskService and ProjectInstaller form the service name
 * from them at construction. Exceptions not caught anywhere are written to the log.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.Reflection;
using System.Collections;
using System.Threading;

namespace Ufida.T.Tool.TaskService
{
    /// <summary>
    /// 入口类
    /// </summary>
    static class Program
    {
        #region //定义日志
        /// <summary>
        /// Logger used only by the unhandled-exception handler below.
        /// </summary>
        private static readonly Ufida.T.EAP.Logging.ILog log =
  Ufida.T.EAP.Logging.LogManager.GetLogger("Ufida.T.Tool.TaskService");
        #endregion

        public static string ProductName = "TPlus";
        public static string VersionNum = "1230";
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // Registered first so that failures in any later step, including service startup,
                // still reach the log.
                AppDomain.CurrentDomain.UnhandledException += HandlerUnCatchException;

                //使用当前服务程序所在的目录设为当前目录
                string _servicePath = typeof(TaskService).Assembly.Location;
                int _index = _servicePath.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                // Cuts the assembly path at its last separator to get its folder, so relative
                // paths such as the config file resolve next to the executable rather than
                // wherever the process was launched from.
                System.IO.Directory.SetCurrentDirectory(_servicePath.Substring(0, _index));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }

            // Exactly three arguments mean mode, product name and version; any other count takes
            // both values from the server constants.
            if (args.Length == 3)
            {
                ProductName = args[1];
                VersionNum = args[2];
            }
            else
            {
                ProductName = "TPlus" + Ufida.T.EAP.Aop.Server.ServerConstants.productEdition;
                // Drops the last character of the version number's text; a five-character value
                // keeps its first four.
                VersionNum = Ufida.T.EAP.Aop.Server.ServerConstants.versionNo.ToString().Substring(0, Ufida.T.EAP.Aop.Server.ServerConstants.versionNo.ToString().Length - 1);
 
            }
            //如果没有参数,才启动该服务
            if (args.Length == 0)
            {
                // Run blocks while the service control manager drives OnStart and OnStop.
                ServiceBase[] services = new ServiceBase[] { new TaskService() };
                ServiceBase.Run(services);

            }

            //如果是运行参数(/r),则直接在当前进程中运行
            else if (args[0].ToLower().Trim() == "/r" || args[0].ToLower() == "-r")
            {

                new TaskService().Start(args);

            }
            else if (args[0].ToLower() == "/i" || args[0].ToLower() == "-i")
            {
                // 如果是windows识别的安装服务参数(/i)

                try
                {
                    // Empty argument list: the installer gets no command-line options.
                    String[] _param = new String[0];
                    //获得正在执行的程序信息
                    string _pathFile = Assembly.GetExecutingAssembly().Location;
                    //实例化安装事务
                    TransactedInstaller _transInstall = new TransactedInstaller();
                    //实例化特定的安装程序实例
                    AssemblyInstaller _filesInstall = new AssemblyInstaller(_pathFile, _param);
                    //添加到安装事务中
                    _transInstall.Installers.Add(_filesInstall);
                    //使用Hashtable保存安装状态执行安装
                    _transInstall.Install(new Hashtable());
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            }
            else if (args[0].ToLower() == "/u" || args[0].ToLower() == "-u")
            {
                // 如果是windows识别的卸载服务参数(/u)

                try
                {
                    String[] _param = new String[0];
                    string _pathFile = Assembly.GetExecutingAssembly().Location;
                    TransactedInstaller _transInstall = new TransactedInstaller();
                    AssemblyInstaller _filesInstall = new AssemblyInstaller(_pathFile, _param);
                    _transInstall.Installers.Add(_filesInstall);
                    _transInstall.Uninstall(null);
                }
                catch (Exception exception)
                {
                    Console.WriteLine(exception.Message);
                }
            }

        }

        private  static  void HandlerUnCatchException(object sender, UnhandledExceptionEventArgs args)
        {
            Exception exception = args?.ExceptionObject as Exception;
            string errorinfo = string.Format("HandlerUnCatchException来自于Ufida.T.Tool.TaskService sender:{0} Runtime terminating: {1},捕获的未处理的异常为{2},调用堆栈为{3}",  sender, args?.IsTerminating, exception?.Message,
                exception?.StackTrace);
            log.Error(errorinfo);
            // Holds the thread for ten seconds after logging before the runtime continues with the
            // exception.
            Thread.Sleep(10000);
        }
    }
}
