/*
 * Serves remote sync requests on the server: it starts, reports on and aborts one background sync
 * thread, moves data blocks through temp folders, runs simulated logins and calls methods by name
 * through reflection. StartSyncAccData and StartAdvanceGetSourceDataThread deserialize a
 * SyncConfigInfo and make sure the target or source account is logged in. Under syncThreadLock
 * they then start a SyncManager method in the single slot
 * SyncRunningTask.advanceGetSourceDataThread, which GetThreadState reads and AbortTask tears down.
 * Most other entry points set the call-context CUID where needed and call CheckIsLogin before
 * delegating to CommonHelper or SimulateLoginHelper. Messages pass through SyncRunningTask:
 * AddTask and failed uploads queue TaskParameter items, and ProxyGetSyncTask returns what
 * StartServiceListen yields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Data;
using System.IO;
using System.Threading;

using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.Tool.Sync.Common;
using System.Runtime.Remoting;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Interface.Security;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.Tool.Sync.Service
{
    public class SyncServiceHelper: ISyncServiceHelper
    {

        /// <summary>
        /// Replaced on every StartSyncAccData and StartAdvanceGetSourceDataThread call, even when a
        /// still-running thread keeps the slot; each started thread's delegate is bound to the
        /// manager that was current when it started.
        /// </summary>
        private SyncManager syncManager;

        /// <summary>
        /// Static, so every SyncServiceHelper instance serializes the check-then-start on the
        /// shared thread slot; without it two concurrent calls could both see an empty slot and
        /// start two threads.
        /// </summary>
        private static readonly object syncThreadLock = new object();

        /// <summary>
        /// 添加一个到服务器上执行方法体,类似调用类方法，在图符里面JS不能直接访问远程调用 只有通过远程方法调用SynchelperService,然后通过服务器调用
        /// </summary>
        /// <param name="json">调用的字符串，反序列化为 ExternalMethodCallMapInfo 需要调用方法的信息</param>
        /// <returns></returns>
        public string CallExternalMethodCall(string json)
        {
            // Returns whatever CommonHelper.CallExternalMethodMap produces; no login check runs on
            // this path.
            return CommonHelper.CallExternalMethodMap(json);
        }

        public void StartSyncAccData(byte[] syncConfigInfo, byte[] sendObjectFileInfomation)
        {
            if (syncConfigInfo == null)    //unserialize判断也行。
            {
                throw new Exception("No Set byty[] syncConfigInfo In StartSyncAccData");
            }

            if (sendObjectFileInfomation == null)
            {
                throw new Exception("No Set byty[] sendObjectFileInfomation In StartSyncAccData");
            }

            SyncConfigInfo sysncconfig;
            try
            {
                // A deserialization failure is replaced by a plain Exception with a fixed message,
                // so the original error does not reach the caller.
                sysncconfig = (SyncConfigInfo)CommonHelper.UnSerializeByteArrytoObject(syncConfigInfo);
            }
            catch
            {
                throw new Exception("UnSerialize SyncConfigInfo Error  In StartSyncAccData");
            }

            if (sysncconfig == null)
            {
                throw new Exception("No Set SyncConfigInfo  sysncconfig  In StartSyncAccData");
            }

            if (sysncconfig.AimAcc == null)
                throw new Exception("No Set SyncConfigInfo SourceAcc  In StartSyncAccData");

            // The target account's task ID is stored before SetCallContextCuid is called, the same
            // order SetTaskID uses, and both happen before the login check below.
            SimulateLoginHelper.SyncTaskID = sysncconfig.AimAcc.SyncTaskID;
            //2020.8.8--解决目标账套线程没有CuID的问题

            SimulateLoginHelper.SetCallContextCuid();

            List<SendObjectFileInfomation> fileList = new List<SendObjectFileInfomation>();
            try
            {
                fileList = (List<SendObjectFileInfomation>)CommonHelper.UnSerializeByteArrytoObject(sendObjectFileInfomation);
            }
            catch
            {
                throw new Exception("UnSerializeByteArrytoObject fileInfomation Error In StartSyncAccData");
            }


            // The login check receives only the part of Acc between '[' and ']' (via
            // GetMidString), while SimulateLogin below receives the full Acc; LoginTime is parsed
            // with ToDateTimeStyle.All only when a new login is needed.
            if (!SimulateLoginHelper.CheckIsLogined(CommonHelper.GetMidString(sysncconfig.AimAcc.Acc, '[', ']'), sysncconfig.AimAcc.UserName, sysncconfig.AimAcc.UserPwd))
            {
                DateTime LoginTime = Ufida.T.EAP.DataStruct.TPDateTime.ToDateTime(sysncconfig.AimAcc.LoginTime, Ufida.T.EAP.DataStruct.TPDateTime.ToDateTimeStyle.All);

                if (!SimulateLoginHelper.SimulateLogin(sysncconfig.AimAcc.Acc, sysncconfig.AimAcc.UserName, sysncconfig.AimAcc.UserPwd, LoginTime))
                {
                    throw new Exception("Fail to SimulateLogin  In StartSyncAccData");
                }
            }

            syncManager = new SyncManager(sysncconfig, fileList);

            lock (syncThreadLock)
            {
                // The slot is refilled only when it is null (never started, or cleared by
                // AbortTask) or its ThreadState equals Stopped; in any other state, such as
                // Running, the existing thread stays and this call starts nothing.
                // StartAdvanceGetSourceDataThread uses the same slot, so a running job of either
                // kind blocks the other.
                if (SyncRunningTask.advanceGetSourceDataThread == null)
                {
                    SyncRunningTask.advanceGetSourceDataThread = new Thread(new ThreadStart(syncManager.StartSync));
                    SyncRunningTask.advanceGetSourceDataThread.Name = "AdvanceGetSourceDataThread";
                    SyncRunningTask.advanceGetSourceDataThread.Start();
                }
                else if (SyncRunningTask.advanceGetSourceDataThread.ThreadState == ThreadState.Stopped)
                {
                    SyncRunningTask.advanceGetSourceDataThread = new Thread(new ThreadStart(syncManager.StartSync));
                    SyncRunningTask.advanceGetSourceDataThread.Name = "AdvanceGetSourceDataThread";
                    SyncRunningTask.advanceGetSourceDataThread.Start();
                }
            }
        }

        /// <summary>
        /// Mirrors StartSyncAccData for the source side: it checks SourceAcc instead of AimAcc,
        /// builds SyncManager without a file list, runs AdvanceGetSourceData, and leaves SyncTaskID
        /// and the call context untouched. It returns true whenever no exception is thrown,
        /// including when an existing thread kept the slot and nothing new started.
        /// </summary>
        public bool StartAdvanceGetSourceDataThread(byte[] syncConfigInfo)
        {
            if (syncConfigInfo == null)    //unserialize判断也行。
            {
                throw new Exception("No Set byty[] syncConfigInfo");
            }

            SyncConfigInfo sysncconfig;
            try
            {
                sysncconfig = (SyncConfigInfo)CommonHelper.UnSerializeByteArrytoObject(syncConfigInfo);
            }
            catch
            {
                throw new Exception("UnSerialize SyncConfigInfo Error In StartAdvanceGetSourceDataThread");
            }

            if (sysncconfig == null)
            {
                throw new Exception("No Set SyncConfigInfo  sysncconfig In StartAdvanceGetSourceDataThread");
            }

            if (sysncconfig.SourceAcc == null)
                throw new Exception("No Set SyncConfigInfo SourceAcc In StartAdvanceGetSourceDataThread");

            if (!SimulateLoginHelper.CheckIsLogined(CommonHelper.GetMidString(sysncconfig.SourceAcc.Acc, '[', ']'), sysncconfig.SourceAcc.UserName, sysncconfig.SourceAcc.UserPwd))
            {
                DateTime LoginTime = Ufida.T.EAP.DataStruct.TPDateTime.ToDateTime(sysncconfig.SourceAcc.LoginTime, Ufida.T.EAP.DataStruct.TPDateTime.ToDateTimeStyle.All);

                if (!SimulateLoginHelper.SimulateLogin(sysncconfig.SourceAcc.Acc, sysncconfig.SourceAcc.UserName, sysncconfig.SourceAcc.UserPwd, LoginTime))
                {
                    throw new Exception("Fail to SimulateLogin In StartAdvanceGetSourceDataThread");
                }
            }

            syncManager = new SyncManager(sysncconfig);

            lock (syncThreadLock)
            {
                if (SyncRunningTask.advanceGetSourceDataThread == null)
                {
                    SyncRunningTask.advanceGetSourceDataThread = new Thread(new ThreadStart(syncManager.AdvanceGetSourceData));
                    SyncRunningTask.advanceGetSourceDataThread.Name = "AdvanceGetSourceDataThread";
                    SyncRunningTask.advanceGetSourceDataThread.Start();
                }
                else if (SyncRunningTask.advanceGetSourceDataThread.ThreadState == ThreadState.Stopped)
                {
                    SyncRunningTask.advanceGetSourceDataThread = new Thread(new ThreadStart(syncManager.AdvanceGetSourceData));
                    SyncRunningTask.advanceGetSourceDataThread.Name = "AdvanceGetSourceDataThread";
                    SyncRunningTask.advanceGetSourceDataThread.Start();
                }
            }

            return true;
        }

        /// <summary>
        /// Tears down the shared sync state in this order: abort the live thread, clear the
        /// SyncRunningTask queue, and empty the slot so the next start call creates a fresh thread.
        /// It then deletes the upload folder UploadBlockFile writes to and the default folder
        /// DownLoadBlockFile reads from, and clears pending download parameters.
        /// </summary>
        public void AbortTask()
        {
            if (SyncRunningTask.advanceGetSourceDataThread != null && SyncRunningTask.advanceGetSourceDataThread.IsAlive)
            {
                SyncRunningTask.advanceGetSourceDataThread.Abort();
            }
            SyncRunningTask.ClearTask();

            SyncRunningTask.advanceGetSourceDataThread = null;

            CommonHelper.DeleteTempDir("UpLoadBlockFiles");

            CommonHelper.DeleteTempDir("GLSyncTempServer");

            if (SyncBase.downLoadTasksPara != null)
            {
                SyncBase.downLoadTasksPara.Clear();
            }

            GC.Collect();
        }


        public System.Threading.ThreadState GetThreadState()
        {
            // An empty slot reports Stopped, so callers see the same value before the first start,
            // after AbortTask and after a finished run.
            if (SyncRunningTask.advanceGetSourceDataThread == null)
                return System.Threading.ThreadState.Stopped;
            else
                return SyncRunningTask.advanceGetSourceDataThread.ThreadState;
        }

        public byte[] GetSourceAccountDataTable(string versionType)
        {
            // Requires a login; reads the EAP_Account rows of the given version through the
            // CALVERIXSystem session and returns the UFTable serialized with BinaryFormatter.
            CheckIsLogin();

            DBSession iceSession = DBSessionFactory.getDBSession("CALVERIXSystem");
            string sql = @"select 
                                          version,cAcc_Num,cAcc_Name,DsName,CompanyName ,cAcc_MasterName,iYear,iDuration ,VersionNo 
                                         from 
                                          EAP_Account
                                         where 1=1 and {0}
                                          ";
            // The version is quote-doubled before it goes inside the literal: V'1 gives version=
            // 'V''1', and null gives version= ''.
            sql = string.Format(sql, "version= '" + EscapeSqlValue(versionType) + "'");

            UFTable dt = iceSession.findTable(sql);

            return SerializeObjectToByte(dt);

        }

        /// <summary>
        /// 模拟登录 登录不成功 返回false
        /// </summary>
        /// <param name="toAccountName"></param>
        /// <param name="AdminPwd"></param>
        /// <param name="currentYear"></param>
        /// <returns></returns>
        public bool SimulateLogin(string toAccountName, string AdminPwd, string currentYear)
        {
            // Callable only while a login already exists; the helper signals failure with a
            // non-empty message, so any text means false and null or empty means true.
            CheckIsLogin();

            string tmpMessage = SimulateLoginHelper.SimulateLogin(toAccountName, AdminPwd, currentYear);

            if (!string.IsNullOrEmpty(tmpMessage))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///   DF_GetSourceData(this.$systemConfig['TBackName'],this.$systemConfig['ServerName'], 'SyncService.dll','Ufida.T.Tool.Sync.Service', 'SyncServiceHelper','SimulateLoginNoConfig', this.$systemConfig['ToAcc'], userName, psw,loginDate)
        ///  Ufida.T.EAP.Core.AccLoginInfo  是程序集Ufida.T.EAP.Core.dll中的类型，用在了接口的参数中，远程调用时，从客户端到达服务器端时被自动序列化，Ufida.T.EAP.Core.dll中的类型必须已在服务器端实现了序列化，否则报错出此dll类型no found！！
        /// </summary>
        /// <param name="toAccountName">账号ID (例如：0001)</param>
        /// <param name="userName">用户名</param>
        /// <param name="AdminPwd">密码</param>
        /// <param name="loginDate">登录日期（例如：2017-03-22) </param>
        /// <returns></returns>
        public bool SimulateLogin(string toAccountName, string userName, string AdminPwd, string loginDate)
        {
            // Unlike the three-argument overload, this path runs no prior login check, so it can
            // create the first login; loginDate is parsed with ToDateTimeStyle.All.
            DateTime LoginTime = Ufida.T.EAP.DataStruct.TPDateTime.ToDateTime(loginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToDateTimeStyle.All);
            return SimulateLoginHelper.SimulateLogin(toAccountName, userName, AdminPwd, LoginTime);

        }

        public bool SimulateLoginEx(string toAccountName, string userName, string AdminPwd, string loginDate)
        {
            // Same parsing as SimulateLogin, but delegates to SimulateLoginHelper.SimulateLoginEx;
            // it also runs without a prior login check.
            DateTime LoginTime = Ufida.T.EAP.DataStruct.TPDateTime.ToDateTime(loginDate, Ufida.T.EAP.DataStruct.TPDateTime.ToDateTimeStyle.All);
            return SimulateLoginHelper.SimulateLoginEx(toAccountName, userName, AdminPwd, LoginTime);

        }

        /// <summary>
        /// 从tomcat服务器 调用指定的dll中的类方法取得相关数据值
        /// </summary>
        /// <param name="assemblyName">要调用的程序集名称</param>
        /// <param name="className">调用的类名称</param>
        /// <param name="methodName">调用的方法名称</param>
        /// <param name="methodPara">调用的方法的参数值(未执行必须赋值非空数组)</param>
        /// <returns></returns>
        public byte[] GetSourceDataByService(string assemblyName, string className, string methodName, byte[] methodPara)
        {
            // Requires a login but, unlike GetSourceDataFileByService, does not set the
            // call-context CUID first.
            CheckIsLogin();
            return CommonHelper.GetSourceDataByService(assemblyName, className, methodName, methodPara);
        }
        /// <summary>
        /// 从tomcat服务器 调用指定dll文件中类方法 执行的结果为由dataset序列化获取相关数据文件，再序列化为字节数组返回。
        /// </summary>
        /// <param name="assemblyName">要调用的程序集名称</param>
        /// <param name="className">调用的类名称</param>
        /// <param name="methodName">调用的方法名称</param>
        /// <param name="methodPara">调用的方法的参数值(未执行必须赋值非空数组)</param>
        /// <returns></returns>
        public byte[] GetSourceDataFileByService(string assemblyName, string className, string methodName, byte[] methodPara)
        {
            //java要先设置线程ID然后在调用检查会话，否则访问时被认为非法使用会话。
            SimulateLoginHelper.SetCallContextCuid();

            CheckIsLogin();
            return CommonHelper.GetSourceDataFileByService(assemblyName, className, methodName, methodPara);
        }

        public byte[] DownLoadBlockFile(string fileName)
        {
            // Defaults to GLSyncTempServer, the folder AbortTask deletes.
            return DownLoadBlockFile("GLSyncTempServer", fileName);
        }

        public byte[] DownLoadBlockFile(string tmpPath, string fileName)
        {
            return CommonHelper.ReadFileToByteArry(tmpPath, fileName);
        }

        private byte[] SerializeObjectToByte(object obj)
        {
            // Serialize leaves the stream position at the end, so the code seeks back to the start
            // before copying all Length bytes; a MemoryStream returns the full requested count in
            // one Read.
            var binaryfromat = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();//创建序列化和反序列化对象
            var mem = new System.IO.MemoryStream();//创建内存流对象
            binaryfromat.Serialize(mem, obj);//序列化对象
            var data = new byte[mem.Length];
            mem.Seek(0, SeekOrigin.Begin);//设置起始位置
            mem.Read(data, 0, data.Length);//将内存中的数据一次读出
            mem.Seek(0, SeekOrigin.Begin);//设置起始位置

            return data;
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value stays inside a quoted SQL literal: a'b
            // becomes a''b; null is returned as null.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 调用指定的dll中的类方法执行
        /// </summary>
        /// <param name="className">调用的类名称</param>
        /// <param name="methodName">调用的方法名称</param>
        /// <param name="methodPara">调用的方法的参数值</param>
        /// <returns></returns>
        public byte[] ExcuteMethodOfGLSyncService(string className, string methodName, byte[] methodPara)
        {
            //java要先设置线程ID然后在调用检查会话，否则访问时被认为非法使用会话。
            SimulateLoginHelper.SetCallContextCuid();

            // Method names on the exemption list in CheckIslogined skip the login check whatever
            // className is; any other name needs an active login.
            CheckIslogined(methodName);

            // The match is case-insensitive through ToLower, so any casing of the channel service
            // class name is handed to CommonHelper instead of being resolved by reflection here.
            if (className.ToLower() == "ufida.t.tool.sync.common.chanelservice")
            {
                return CommonHelper.ServerExcuteMethodOfGLSyncService(className, methodName, methodPara);
            }

            object returnValue = null;

            // Only types in this assembly can be resolved; GetType with throwOnError false returns
            // null for an unknown name, which becomes the exception below.
            Assembly assembly = Assembly.GetExecutingAssembly();

            Type type = assembly.GetType(className, false);

            if (type == null)
            {
                throw new Exception(string.Format("SyncService No Such  className:{0}!", className));
            }

            object[] o = new object[0];

            //免登录的方法也在此还原参数：只还原字符串、数值、字节数组，不还原任何类对象
            o = methodPara == null || methodPara.Length == 0 ? null : (object[])new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ArgumentsBinder() }.Deserialize(new MemoryStream(methodPara));

            // Takes the first public instance or static method whose name matches exactly
            // (case-sensitive) and whose parameter count equals the argument count; a null
            // argument array matches zero-parameter methods. Parameter types are not compared, so
            // between two overloads with the same count the one GetMethods lists first is chosen,
            // and a type mismatch surfaces as an exception from Invoke.
            MethodInfo localMethod = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(m => m.Name.Equals(methodName) &&
                                                                                                                                     m.GetParameters().Length == (o == null ? 0 : o.Length));

            if (localMethod != null)
            {
                // The instance is built with the parameterless constructor even for static
                // methods, where Invoke ignores it.
                object instance = assembly.CreateInstance(className);

                returnValue = localMethod.Invoke(instance, o);

                if (returnValue != null)
                {
                    return SerializeObjectToByte(returnValue);
                }
            }

            // A missing method or a null or void result gives an empty array rather than an error.
            return new byte[0];
        }

        public bool CheckIsLogined()
        {
            return SimulateLoginHelper.CheckIsLogined();
        }

        public void InterceptCheck(string checkStr)
        {
            IInterceptService service = ServiceFactory.getService<IInterceptService>();
            int secureLevel = 400;
            // The level 400 is passed as it is; a true result means the service rejected the
            // input, which is turned into an exception.
            bool intercepted = service.InterceptCheck(checkStr, secureLevel);
            if (intercepted)
            {
                throw new Exception("输入参数不合法!");
            }
        }

        public bool CheckIsLogined(string acc_num)
        {
            return SimulateLoginHelper.CheckIsLogined(acc_num);
        }

        public bool CheckIsLogined(string acc_num, string userName, string psw)
        {
            return SimulateLoginHelper.CheckIsLogined(acc_num, userName, psw);
        }

        public bool CheckIsLoginedEx(string acc_num, string userName, string psw)
        {
            return SimulateLoginHelper.CheckIsLoginedEx(acc_num, userName, psw);
        }

        public bool UploadBlockFile(byte[] data, string fileName)
        {
            CheckIsLogin();
            return CommonHelper.SaveBytesArryToFile(data, "UpLoadBlockFiles", fileName);
        }

        public bool UploadBlockFile(byte[] data, string fileName, string acc_num, string userName, string psw)
        {
            // On failure the caller gets false instead of an exception, and a Message task is
            // queued through AddMessageToListener so the failure also appears in SyncRunningTask.
            if (!SimulateLoginHelper.CheckIsLogined(acc_num, userName, psw))
            {
                AddMessageToListener("错误: 上传请求非法,也可能是模拟登录已断开");

                return false;
            }


            return CommonHelper.SaveBytesArryToFile(data, "UpLoadBlockFiles", fileName);
        }

        /// <summary>
        /// Requires a current login, then checks the given account; if that account is not logged
        /// in, it tries one simulated login, with currentYear passed as the loginDate string, and
        /// checks again. If login still fails, the result is a single Message TaskParameter;
        /// otherwise it is the list from StartServiceListen(waitingSecond, taskID). A null list
        /// yields an empty byte array.
        /// </summary>
        public byte[] ProxyGetSyncTask(string acc_num, string userName, string psw, int waitingSecond, string taskID, string currentYear)
        {
            byte[] byt = new byte[0];

            SimulateLoginHelper.SetCallContextCuid();
            CheckIsLogin();

            List<TaskParameter> tpl = new List<TaskParameter>();

            if (!SimulateLoginHelper.CheckIsLogined(acc_num, userName, psw))
            {
                // The return value is ignored; the CheckIsLogined call below decides which branch
                // runs.
                SimulateLogin(acc_num, userName, psw, currentYear);
                if (!SimulateLoginHelper.CheckIsLogined(acc_num, userName, psw))
                {
                    TaskParameter tp = createMessage("错误:账套 [ " + acc_num + "] 模拟登录已断开!");
                    tpl.Add(tp);
                }
                else
                    tpl = SyncRunningTask.StartServiceListen(waitingSecond, taskID);
            }
            else
                tpl = SyncRunningTask.StartServiceListen(waitingSecond, taskID);

            if (tpl != null)
                byt = CommonHelper.SerializeObjectToByte(tpl);

            return byt;
        }

        public bool AddTask(TaskParameter tp)
        {
            return SyncRunningTask.AddTaskPara(tp);
        }

        /// <summary>
        /// Builds a Message-typed TaskParameter without queuing it, so ProxyGetSyncTask can return
        /// it directly; AddMessageToListener builds the same shape and queues it.
        /// </summary>
        private TaskParameter createMessage(string caption)
        {
            TaskParameter tp = new TaskParameter();
            tp.Name = caption;

            tp.TaskType = TaskParameterType.Message;

            return tp;
        }

        private void AddMessageToListener(string caption)
        {
            TaskParameter tp = new TaskParameter();
            tp.Name = caption;
            tp.TaskType = TaskParameterType.Message;

            SyncRunningTask.AddTaskPara(tp);
        }

        /// <summary>
        /// Tries the new task ID on the static SyncTaskID: if the account already counts as logged
        /// in under it, the old ID is restored and false is returned; otherwise the new ID stays
        /// and true is returned.
        /// </summary>
        public bool SetSyncTaskID(string acc_num, string userName, string psw, string taskid)
        {
            string oldTaskid = SimulateLoginHelper.SyncTaskID;
            SimulateLoginHelper.SyncTaskID = taskid;

            bool isSetAccount = SimulateLoginHelper.CheckIsLogined(acc_num, userName, psw);
            if (isSetAccount)
            {
                SimulateLoginHelper.SyncTaskID = oldTaskid;
                return false;
            }
            else
            {
                SimulateLoginHelper.SyncTaskID = taskid;
                return true;
            }
        }

        /// <summary>
        /// 访问WCF服务，直接调用另设置服务登录的方法，可能不能模拟登录。
        /// </summary>
        /// <param name="clientID">设置客户端线程ID做为线程ID</param>
        public void SetTaskID(string clientID)
        {
            SimulateLoginHelper.SyncTaskID = clientID;
            SimulateLoginHelper.SetCallContextCuid();
        }


        /// <summary>
        /// 访问WCF服务，直接调用另设置服务登录的方法，可能不能模拟登录。
        /// </summary>
        /// <param name="token"></param>
        public void SetToken(string token)
        {
            Ufida.T.Tool.Sync.Common.SimulateLoginHelper.SetCallContextCuid(token);
        }

        /// <summary>
        /// 注销登录
        /// </summary>
        public void LoginOut(string token)
        {
            // Logging out itself requires an existing login; without one, the login exception is
            // thrown before LoginOut runs.
            CheckIsLogin();
            SimulateLoginHelper.LoginOut(token);
        }

        /// <summary>
        /// 取得当前用户的cuid
        /// </summary>
        /// <returns></returns>
        public string GetCallContextCuid()
        {
            CheckIsLogin();
            return SimulateLoginHelper.GetCallContextCuid();
        }


        /// <summary>
        /// 取得服务配置的信息
        /// </summary>
        /// <returns></returns>
        public DataTable GetServiceConfigTable()
        {
            // Returns CommonHelper's static table reference itself, so changes an in-process
            // caller makes are seen by later calls.
            return CommonHelper.systemServiceConfigDatatable;
        }

        /// <summary>
        /// 取得可访问的服务调用映射表
        /// </summary>
        /// <returns></returns>
        public  DataTable GetExternalMethodMapTable()
        {
            return CommonHelper.externalMethodCallMapDatatable;
        }


        public  void VersionCheck()
        {
            // Throws only for CLOUD_NODE deployments; any other deployment type returns normally.
            if (ServerConstants.GetDeploymentType() == EAP.DataStruct.Context.TPDeployment.DeploymentType.CLOUD_NODE)
            {
                throw new Exception("Cloud禁止访问!");
            }
        }

        private void CheckIslogined(string methodName)
        {
            // Names are matched exactly and case-sensitively against methodName alone;
            // GetPatchCompileVersion, GetAccountDataTable and CheckLoginTimeInAccount are SyncUI
            // methods.
            List<string> notCheckMethod = new List<string>
                                   { "GetPatchCompileVersion",
                                      "GetAccountDataTable",
                                     "CheckLoginTimeInAccount"
                                     ,"SetSyncTaskID"
                                    ,"CheckIsLogined"
                                    ,"DeleteTempFiles"
                                   };

            if (!notCheckMethod.Contains(methodName))
            {
                if (!CheckIsLogined())
                {
                    throw new Exception(string.Format("请先登录!"));
                }
            }
        }

        private void CheckIsLogin()
        {
            // The same check as CheckIslogined but with no exemption list; entry points that
            // always require a login use it.
            if (!CheckIsLogined())
            {
                throw new Exception(string.Format("请先登录!"));
            }
        }

        /// <summary>
        /// 方法参数的还原：工具只传字符串、数值、字节数组，类对象一概不还原
        /// </summary>
        private sealed class ArgumentsBinder : System.Runtime.Serialization.SerializationBinder
        {
            /// <summary>
            /// Any type the formatter resolves through this binder makes deserialization throw with
            /// that type's name; no type is ever returned.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                throw new Exception(string.Format("SyncService No Such Argument Type:{0}!", typeName));
            }
        }

    }
}
