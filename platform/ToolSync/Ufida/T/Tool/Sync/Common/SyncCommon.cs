// Stand-in: the sync tool's shared helpers, written from their callers in 041 (the tool) and 042 (its server side).
// The tool reaches 042 through 015's REST handler: lanmeria.Tool.Sync.SyncHelper.ExcuteMethodOfGLSyncService (ISyncServiceHelper).
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Rest;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.Login.Interface;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Common
{
    /// <summary>
    /// Static helpers shared by the tool and its server side: binary and gzip serialization of sync
    /// data into temp-folder block files, method calls by reflection on a named class, and a REST
    /// client that reaches the server-side helper.
    /// </summary>
    public static class CommonHelper
    {
        /// <summary>
        /// The class name the tool sends with ClientExcuteMethodOfGLSyncService to reach
        /// server-side methods such as CheckIsLogined, ProxyGetSyncTask and DownLoadBlockFile.
        /// </summary>
        public const string HelperClass = "Ufida.T.Tool.Sync.Service.SyncServiceHelper";
        public static DataTable systemServiceConfigDatatable = new DataTable("ServiceConfig");
        public static DataTable externalMethodCallMapDatatable = new DataTable("ExternalMethodMap");

        /// <summary>
        /// Serializes the whole object graph with BinaryFormatter, so every type in it must be
        /// marked serializable. UnSerializeByteArrytoObject reverses this.
        /// </summary>
        public static byte[] SerializeObjectToByte(object obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                new BinaryFormatter().Serialize(ms, obj);
                return ms.ToArray();
            }
        }

        public static object UnSerializeByteArrytoObject(byte[] data)
        {
            // Null or empty bytes give null, which matches the empty array GetSourceDataByService
            // returns for a null result.
            if (data == null || data.Length == 0) return null;
            using (MemoryStream ms = new MemoryStream(data)) return new BinaryFormatter().Deserialize(ms);
        }

        /// <summary>取两个分隔符之间的串，没有分隔符时为原串，如"[001]账套"取001</summary>
        public static string GetMidString(string s, char begin, char end)
        {
            // The end char is searched for only after begin. For "[001]账套", i is 0, j is 4 and the
            // result is "001". A null string gives -1 for both, so null is returned.
            int i = (s ?? "").IndexOf(begin), j = (s ?? "").IndexOf(end, i + 1);
            // With no begin char, or no end char after it, the input comes back unchanged: "001"
            // stays "001". Callers can therefore pass either the bracketed account text or the
            // bare number.
            return i < 0 || j < 0 ? s : s.Substring(i + 1, j - i - 1);
        }

        public static string TempDir(string dirName)
        {
            string dir = Path.Combine(Path.GetTempPath(), dirName);
            // CreateDirectory does nothing when the folder already exists, so every reader and
            // writer can call TempDir to get a ready folder under the user's temp path.
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static void DeleteTempDir(string dirName)
        {
            string dir = Path.Combine(Path.GetTempPath(), dirName);
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        public static byte[] ReadFileToByteArry(string dirName, string fileName)
        {
            return File.ReadAllBytes(Path.Combine(TempDir(dirName), fileName));
        }

        public static bool SaveBytesArryToFile(byte[] data, string dirName, string fileName)
        {
            // Any file of the same name is overwritten; true is returned whenever the write
            // doesn't throw.
            File.WriteAllBytes(Path.Combine(TempDir(dirName), fileName), data);
            return true;
        }

        /// <summary>在本服务器上按接口调方法取源数据，压缩存为临时块文件(GLSyncTempServer)，一类数据一块</summary>
        public static SendObjectFileInfomation GetSourceDataFileByLocalService(string serverIP, Type typeOfInterface, string methodName, object[] methodArgs, int divRangeLenth)
        {
            object service = ServiceFactory.getService(typeOfInterface);
            // Picks the first public method with this name and argument count, so overloads with
            // the same count can't be told apart. A null methodArgs counts as zero arguments.
            object data = typeOfInterface.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == (methodArgs ?? new object[0]).Length).Invoke(service, methodArgs);
            // For null data no file is written, and the caller gets null instead of block info.
            if (data == null) return null;
            // The GUID in "N" form (32 hex digits, no hyphens) is both the block's file name under
            // GLSyncTempServer and its objectName, so later steps find the file by that name
            // alone.
            string name = Guid.NewGuid().ToString("N");
            using (FileStream fs = File.Create(Path.Combine(TempDir("GLSyncTempServer"), name)))
            using (GZipStream zip = new GZipStream(fs, CompressionMode.Compress)) new BinaryFormatter().Serialize(zip, data);
            return new SendObjectFileInfomation { objectName = name };
        }

        /// <summary>各块合并为一个文件(一块时即此块)</summary>
        public static void MergeFiles(string dirName, SendObjectFileInfomation info)
        {
            // Each data kind is written as a single block, so the merged file is that block itself
            // and no bytes are copied.
            info.mergeFileName = info.objectName;
        }

        /// <summary>
        /// Decompresses zipFileName into a file named key in the same temp folder, replacing any
        /// earlier one. UnSerializeFileToObject then reads key.
        /// </summary>
        public static void UnZipFile(string dirName, string zipFileName, string key)
        {
            string dir = TempDir(dirName);
            using (FileStream fs = File.OpenRead(Path.Combine(dir, zipFileName)))
            using (GZipStream zip = new GZipStream(fs, CompressionMode.Decompress))
            using (FileStream outFs = File.Create(Path.Combine(dir, key))) zip.CopyTo(outFs);
        }

        /// <summary>
        /// Expects a plain BinaryFormatter file, so a gzip block has to go through UnZipFile first.
        /// </summary>
        public static object UnSerializeFileToObject(string dirName, string key)
        {
            using (FileStream fs = File.OpenRead(Path.Combine(TempDir(dirName), key))) return new BinaryFormatter().Deserialize(fs);
        }

        public static object UnSerializeFileToObject(string dirName, string key, int divCount)
        {
            return UnSerializeFileToObject(dirName, key);
        }

        /// <summary>按程序集、类名、方法名调用，结果序列化</summary>
        public static byte[] GetSourceDataByService(string assemblyName, string className, string methodName, byte[] methodPara)
        {
            // Assembly.Load takes a display name. Passing true to GetType makes it throw instead
            // of returning null when the class is missing.
            Type type = Assembly.Load(assemblyName).GetType(className, true);
            object[] args = (object[])UnSerializeByteArrytoObject(methodPara) ?? new object[0];
            // A new instance is made for each call with the parameterless constructor, so only
            // static fields outlive a call. Exceptions thrown inside arrive wrapped in
            // TargetInvocationException, which Logs.HandleException unwraps.
            object result = type.GetMethods().First(m => m.Name == methodName && m.GetParameters().Length == args.Length).Invoke(Activator.CreateInstance(type), args);
            // A null result becomes an empty array, which UnSerializeByteArrytoObject turns back
            // into null.
            return result == null ? new byte[0] : SerializeObjectToByte(result);
        }

        public static byte[] GetSourceDataFileByService(string assemblyName, string className, string methodName, byte[] methodPara)
        {
            return GetSourceDataByService(assemblyName, className, methodName, methodPara);
        }

        /// <summary>本程序集的通道类(类名Ufida.T.Tool.Sync.Common.ChanelService)</summary>
        public static byte[] ServerExcuteMethodOfGLSyncService(string className, string methodName, byte[] methodPara)
        {
            // The full name of the assembly holding CommonHelper is passed on, so className must
            // name a class of this assembly.
            return GetSourceDataByService(typeof(CommonHelper).Assembly.FullName, className, methodName, methodPara);
        }

        /// <summary>外部方法映射表为空：没有可调的外部方法</summary>
        public static string CallExternalMethodMap(string json)
        {
            throw new Exception("No external method map!");
        }

        /// <summary>服务端日志复制到临时目录logs，供工具下载(DownLoadBlockFile("logs", "SyncErrorInfo.log"))</summary>
        public static void CopyLogs()
        {
            // Overwrites an earlier copy; when there is no log file, nothing is copied.
            if (File.Exists(Logs.LogFile)) File.Copy(Logs.LogFile, Path.Combine(TempDir("logs"), "SyncErrorInfo.log"), true);
        }

        /// <summary>经015的REST处理器调用serverIP(主机:端口)上的同步服务方法(ISyncServiceHelper.ExcuteMethodOfGLSyncService)，返回反序列化的结果</summary>
        public static object ClientExcuteMethodOfGLSyncService(string serverIP, string className, string methodName, object[] args)
        {
            // The arguments travel as BinaryFormatter bytes inside the anonymous object, which
            // Rest turns into JSON. Json.NET writes a byte array as a base64 string.
            var api = new { MethodName = "lanmeria.Tool.Sync.SyncHelper.ExcuteMethodOfGLSyncService", Args = new { className, methodName, methodPara = SerializeObjectToByte(args) } };
            string value = Convert.ToString(Rest(serverIP, api));
            // The reply value is taken as base64 text of serialized bytes; a null or empty value
            // gives null without decoding.
            return string.IsNullOrEmpty(value) ? null : UnSerializeByteArrytoObject(Convert.FromBase64String(value));
        }

        /// <summary>POST http://serverIP/tplus/api/rest，返回结果的值；出错时抛其信息</summary>
        public static object Rest(string serverIP, object api)
        {
            // 服务器写作 主机[:端口][/应用]：缺端口为本程序的WebPort，缺应用为/tplus
            string host = serverIP.Split('/')[0];
            RestCaller caller = new RestCaller { ApiUrl = "http://" + host + (host.Contains(":") ? "" : ":" + ServerConstants.WebPort) + "/tplus/api/rest?IsFree=1", User = "", Password = "" };
            object result = null, error = null;
            // The api object is sent as JSON in the single field Api. The two callbacks store the
            // result or the error, and both are read as soon as the call returns.
            caller.Rest(new Dictionary<string, string> { { "Api", Newtonsoft.Json.JsonConvert.SerializeObject(api) } }, r => result = r, ex => error = ex, true);
            // The error is read dynamically as Error.Message and rethrown as a plain Exception
            // carrying only that text.
            if (error != null) throw new Exception(Convert.ToString(((dynamic)error).Error.Message));
            // Strings, booleans and null come back as they are; any other result is unwrapped
            // through its Value member.
            return result is string || result is bool || result == null ? result : ((dynamic)result).Value;
        }

        /// <summary>离线导入：调本机的服务器</summary>
        public static object NewExcuteMethodOfGLSyncService(string className, string methodName, object[] args)
        {
            // The local server text has no port, so Rest adds ServerConstants.WebPort.
            return ClientExcuteMethodOfGLSyncService("127.0.0.1/tplus", className, methodName, args);
        }

        public static string EncodeMD5(string s)
        {
            // The UTF-8 bytes are hashed and written as 32 lower-case hex digits; null is hashed
            // like an empty string.
            using (MD5 md5 = MD5.Create()) return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(s ?? "")).Select(b => b.ToString("x2")));
        }

        public static string GetCurrentPathParent()
        {
            // Trimming the trailing separator first makes GetDirectoryName step up one level, so a
            // base of "C:\App\bin\" becomes "C:\App\".
            return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\')) + Path.DirectorySeparatorChar;
        }

        public static DialogResult WarnMessageBoxOfHasOk(string text)
        {
            return MessageBox.Show(text, "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static DialogResult WarnMessageBoxOfHasOkCancel(string text)
        {
            return MessageBox.Show(text, "提示信息", MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
        }
    }

    public enum LogLevel { Log, Info, Message, Warn, Debug, journaling, INFO = Info, Warning = Warn }

    /// <summary>同步日志(临时目录GLSyncLogs\SyncErrorInfo.log)与各类档案计数</summary>
    public static class Logs
    {
        /// <summary>
        /// Lives under the user's temp folder. WriteLog creates GLSyncLogs when it is missing, and
        /// CopyLogs copies this file for download.
        /// </summary>
        public static string LogFile = Path.Combine(Path.GetTempPath(), "GLSyncLogs", "SyncErrorInfo.log");
        /// <summary>
        /// Process-wide counts of succeeded and failed records per archive kind; ClearCounts zeroes
        /// all of them together.
        /// </summary>
        public static int AccountSucCount, AccountFailCount, DeptSucCount, DeptFailCount, InvClsSucCount, InvClsFailCount, InvSucCount, InvFailCount,
            PartnerClsSucCount, PartnerClsFailCount, PartnerSucCount, PartnerFailCount, PerSucCount, PerFailCount, ProjectClsSucCount, ProjectClsFailCount,
            ProjectSucCount, ProjectFailCount, invPageCount;

        public static void ClearCounts()
        {
            AccountSucCount = AccountFailCount = DeptSucCount = DeptFailCount = InvClsSucCount = InvClsFailCount = InvSucCount = InvFailCount = 0;
            PartnerClsSucCount = PartnerClsFailCount = PartnerSucCount = PartnerFailCount = PerSucCount = PerFailCount = 0;
            ProjectClsSucCount = ProjectClsFailCount = ProjectSucCount = ProjectFailCount = invPageCount = 0;
        }

        /// <summary>
        /// Reflection calls can wrap the target's exception more than once. The loop peels every
        /// TargetInvocationException layer that has an inner exception, so the returned message is
        /// the original one.
        /// </summary>
        public static string HandleException(Exception ex)
        {
            while (ex is TargetInvocationException && ex.InnerException != null) ex = ex.InnerException;
            return ex.Message;
        }

        public static void WriteLog(string message, LogLevel level = LogLevel.Log)
        {
            // Every writer in the process locks on the same string instance held by LogFile, so
            // appends from the sync threads don't interleave.
            lock (LogFile)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(LogFile));
                // Each entry is one line prefixed with local time in yyyy-MM-dd HH:mm:ss form; the
                // level is not written.
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
        }

        public static void WriteLog(Exception ex)
        {
            // ToString keeps the exception type, stack trace and inner exceptions, unlike
            // HandleException's message alone.
            WriteLog(ex.ToString(), LogLevel.Warn);
        }
    }

    /// <summary>同步工具的模拟登录：以SyncTaskID为令牌经ILogin登录账套，令牌即会话号</summary>
    public static class SimulateLoginHelper
    {
        public const string ClientType = "SyncTool";
        /// <summary>
        /// Created on the first SimulateLogin and reused afterwards as the login token and session
        /// id.
        /// </summary>
        public static string SyncTaskID { get; set; }

        public static void SetCallContextCuid()
        {
            SetCallContextCuid(SyncTaskID);
        }

        /// <summary>令牌作会话号；逻辑调用上下文中的值随后开的同步线程带过去(SetData会清掉它)</summary>
        public static void SetCallContextCuid(string token)
        {
            CallContext.LogicalSetData(SessionManager.SessionSlot, token);
        }

        public static string GetCallContextCuid()
        {
            // GetData finds a value set with LogicalSetData as well as one set with SetData;
            // anything that isn't a string gives null.
            return CallContext.GetData(SessionManager.SessionSlot) as string;
        }

        public static bool SimulateLogin(string acc, string userName, string pwd, DateTime loginDate)
        {
            try
            {
                // Later logins in this process keep the same token, so the server keeps seeing one
                // session.
                if (SyncTaskID == null) SyncTaskID = Guid.NewGuid().ToString();
                ILogin login = ServiceFactory.getService<ILogin>();
                try
                {
                    // The account text is cut to the number between its brackets before logging in
                    // with this client type and token.
                    login.SimulationLoginByAccNum(userName, pwd, CommonHelper.GetMidString(acc, '[', ']'), ClientType, SyncTaskID, loginDate);
                }
                catch (LoginedException)
                {
                    // 同一用户已以别的令牌登录该账套：以本令牌顶掉
                    login.ReLogin(CommonHelper.GetMidString(acc, '[', ']'), userName, SyncTaskID);
                }
                SetCallContextCuid(); // 登录把令牌只放在本线程(SetData)：再放入逻辑调用上下文
                return true;
            }
            catch (Exception ex)
            {
                // Any failure, including one from ReLogin, is logged with its unwrapped message
                // and reported as false rather than thrown.
                Logs.WriteLog("模拟登录失败：" + Logs.HandleException(ex));
                return false;
            }
        }

        public static bool SimulateLoginEx(string acc, string userName, string pwd, DateTime loginDate)
        {
            return SimulateLogin(acc, userName, pwd, loginDate);
        }

        /// <summary>以账套管理员登录，返回错误信息，成功为空</summary>
        public static string SimulateLogin(string acc, string pwd, string currentYear)
        {
            // The year is parsed outside SimulateLogin's try, so a non-numeric currentYear throws
            // instead of returning the message. Success gives an empty string.
            return SimulateLogin(acc, "admin", pwd, new DateTime(int.Parse(currentYear), 1, 1)) ? string.Empty : "模拟登录失败";
        }

        public static bool CheckIsLogined()
        {
            // Asks with the call context's token when one is set, else with SyncTaskID; the other
            // identity arguments stay null.
            return ServiceFactory.getService<ILogin>().IsLogined(null, null, null, ClientType, GetCallContextCuid() ?? SyncTaskID);
        }

        public static bool CheckIsLogined(string acc)
        {
            // acc must already be the bare account number, since it is compared exactly with
            // AccountNum of the logged-in context.
            return CheckIsLogined() && TPContext.Current.User.AccountNum == acc;
        }

        public static bool CheckIsLogined(string acc, string userName, string pwd)
        {
            return CheckIsLogined(acc) && TPContext.Current.User.UserName == userName;
        }

        public static bool CheckIsLoginedEx(string acc, string userName, string pwd)
        {
            return CheckIsLogined(acc, userName, pwd);
        }

        public static void LoginOut(string token)
        {
            ServiceFactory.getService<ILogin>().UnRegister(token, ClientType);
        }

        /// <summary>系统库EAP_Account中满足条件的账套行</summary>
        public static DataRow[] GetAccountInfo(string where)
        {
            DBSession session = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            try
            {
                // where is a DataTable filter expression applied in memory to all loaded rows, not
                // SQL. An empty filter returns every row, and the rows stay readable after the
                // session closes.
                return session.findDataTable("select * from EAP_Account").Select(where);
            }
            finally
            {
                session.close();
            }
        }
    }

    /// <summary>检查与模拟登录账套：工具(OnTool，由其Main置)经REST在账套所在的服务器(ServerIP)上做，服务端在本机做</summary>
    public static class LocalPubFun
    {
        /// <summary>
        /// Decides for every LocalPubFun call whether it goes over REST or runs in this process;
        /// while false, calls run locally.
        /// </summary>
        public static bool OnTool;

        public static bool CheckLogined(AccInfo acc)
        {
            // On the tool, the bare account number, user and password go to the helper's
            // CheckIsLogined on the account's server, and the reply is cast to bool.
            return OnTool ? (bool)CommonHelper.ClientExcuteMethodOfGLSyncService(acc.ServerIP, CommonHelper.HelperClass, "CheckIsLogined", new object[] { CommonHelper.GetMidString(acc.Acc, '[', ']'), acc.UserName, acc.UserPwd }) : LocalCheckLogined(acc);
        }

        public static bool LocalCheckLogined(AccInfo acc)
        {
            return SimulateLoginHelper.CheckIsLogined(CommonHelper.GetMidString(acc.Acc, '[', ']'), acc.UserName, acc.UserPwd);
        }

        /// <summary>工具经ISimulateLogin(REST名 lanmeria.Tool.Sync.SimulateLogin)登录</summary>
        public static bool SimulationLogin(AccInfo acc)
        {
            // Locally, the full account text is passed because SimulateLogin strips the brackets
            // itself; LoginTime must parse as a date.
            if (!OnTool) return SimulateLoginHelper.SimulateLogin(acc.Acc, acc.UserName, acc.UserPwd, DateTime.Parse(acc.LoginTime));
            var api = new { MethodName = "lanmeria.Tool.Sync.SimulateLogin.Simulatelogin", Args = new { cAcc_Num = acc.Acc, userName = acc.UserName, AdminPwd = acc.UserPwd, loginDate = acc.LoginTime } };
            // The tool sends the account text and login time as strings and converts the reply
            // with Convert.ToBoolean.
            return Convert.ToBoolean(CommonHelper.Rest(acc.ServerIP, api));
        }
    }

    /// <summary>服务端发给工具的消息与下载任务队列；工具以ProxyGetSyncTask长轮询取走</summary>
    public static class SyncRunningTask
    {
        public static Thread advanceGetSourceDataThread;
        /// <summary>
        /// The list is also the lock and the monitor object that AddTaskPara pulses and
        /// StartServiceListen waits on.
        /// </summary>
        private static readonly List<TaskParameter> tasks = new List<TaskParameter>();
        private static string taskID;

        public static void SetTask(string id)
        {
            lock (tasks) taskID = id;
        }

        /// <summary>取消任务ID(未取走的消息留给工具)</summary>
        public static void ClearTask()
        {
            lock (tasks) taskID = null;
        }

        public static bool AddTaskPara(TaskParameter tp)
        {
            // PulseAll wakes a caller blocked in StartServiceListen, so it returns the new task at
            // once.
            lock (tasks) { tasks.Add(tp); Monitor.PulseAll(tasks); }
            return true;
        }

        /// <summary>等待至多waitingSecond秒，取走已有的任务</summary>
        public static List<TaskParameter> StartServiceListen(int waitingSecond, string id)
        {
            lock (tasks)
            {
                // Waits only when nothing is queued. Wait releases the lock meanwhile and returns
                // on a pulse or after waitingSecond seconds (5 gives 5000 ms); whatever is queued
                // then, possibly nothing, is returned.
                if (tasks.Count == 0) Monitor.Wait(tasks, waitingSecond * 1000);
                List<TaskParameter> list = new List<TaskParameter>(tasks);
                // Copying and then clearing inside the lock hands each task to exactly one caller.
                tasks.Clear();
                return list;
            }
        }
    }
}
