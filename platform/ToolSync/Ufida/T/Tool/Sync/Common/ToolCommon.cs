// Stand-in: the tool's (041's) side of the sync helpers, written from its forms' calls: the account queries on the servers,
// the saved options, the offline package, and the listener / download / upload threads of the progress page.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Threading;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Common
{
    /// <summary>工具向账套所在服务器的查询：先保证以该账套登录，再调042的SyncUI / SyncServiceHelper</summary>
    public static class LoginControl
    {
        /// <summary>
        /// Class name of the server-side query methods, used with Run just as
        /// CommonHelper.HelperClass is.
        /// </summary>
        private const string UI = "Ufida.T.Tool.Sync.Service.SyncUI";

        private static object Run(AccInfo acc, string className, string method, params object[] args)
        {
            // A login is attempted only when the account isn't already logged in. If both fail,
            // the call stops here with an exception naming the account.
            if (!LocalPubFun.CheckLogined(acc) && !LocalPubFun.SimulationLogin(acc)) throw new Exception("账套" + acc.Acc + "登录失败");
            // Each query goes to that account's own server, so the source and target accounts can
            // sit on different machines.
            return CommonHelper.ClientExcuteMethodOfGLSyncService(acc.ServerIP, className, method, args);
        }

        public static DataTable GetPerionByLoginTime(AccInfo acc) { return (DataTable)Run(acc, UI, "GetPeriodInfoByLoginTime", acc.LoginTime); }
        public static DataSet GetDocSystemConfigInfo(AccInfo acc, string year) { return (DataSet)Run(acc, UI, "DocSystemConfigInfo", year); }
        public static IList<PeriodDTO> GetPeriodList(AccInfo acc, int year) { return (IList<PeriodDTO>)Run(acc, UI, "GetPeriodListByYear", year); }
        public static bool CheckDocCanRead(AccInfo acc) { return (bool)Run(acc, UI, "CheckUserCanReadDoc", acc.UserName); }
        public static bool CheckDocCanAdd(AccInfo acc) { return (bool)Run(acc, UI, "CheckUserCanAddDoc", acc.UserName); }
        public static DataSet GetAccountInfo(AccInfo acc, int year) { return (DataSet)Run(acc, UI, "GetDocConfigInfoByNext", year); }
        public static DataTable GetDocType(AccInfo acc, string accID) { return (DataTable)Run(acc, UI, "GetDocType", accID); }
        public static object GetSyncThreadState(AccInfo acc) { return Run(acc, CommonHelper.HelperClass, "GetThreadState"); }
        public static void ExitSyncThread(AccInfo acc) { Run(acc, CommonHelper.HelperClass, "AbortTask"); }

        public static void SetSyncTaskID(AccInfo acc)
        {
            // The server gets the bare account number, user, password and the tool's task id for
            // this account.
            Run(acc, CommonHelper.HelperClass, "SetSyncTaskID", CommonHelper.GetMidString(acc.Acc, '[', ']'), acc.UserName, acc.UserPwd, acc.SyncTaskID);
        }

        /// <summary>两个账套都能登录</summary>
        public static bool CheckCanSyncGL(AccInfo source, AccInfo aim)
        {
            // The source is checked first; the target is not tried when the source fails.
            return (LocalPubFun.CheckLogined(source) || LocalPubFun.SimulationLogin(source)) && (LocalPubFun.CheckLogined(aim) || LocalPubFun.SimulationLogin(aim));
        }

        /// <summary>
        /// Goes straight to the server without Run's login step, as does GetAccountList.
        /// </summary>
        public static string GetVersion(string serverIP) { return (string)CommonHelper.ClientExcuteMethodOfGLSyncService(serverIP, UI, "GetPatchCompileVersion", new object[0]); }

        public static DataTable GetAccountList(string serverIP, string userName, string pwd, string version, string clientType)
        {
            return (DataTable)CommonHelper.ClientExcuteMethodOfGLSyncService(serverIP, UI, "GetAccountDataTable", new object[] { userName, pwd, version });
        }
    }

    /// <summary>工具保存的上次选项：程序目录下SyncConfig.xml</summary>
    public static class SyncConfigOperate
    {
        public static string ConfigFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SyncConfig.xml");

        public static SyncConfig GetSyncConfig()
        {
            // With no saved file, a new SyncConfig with its defaults is returned and nothing is
            // written.
            if (!File.Exists(ConfigFile)) return new SyncConfig();
            using (FileStream fs = File.OpenRead(ConfigFile)) return (SyncConfig)new System.Xml.Serialization.XmlSerializer(typeof(SyncConfig)).Deserialize(fs);
        }

        public static void UpdateConfigFileFromSyncConfig(SyncConfig config)
        {
            // File.Create truncates, so the whole file is rewritten with the given options.
            using (FileStream fs = File.Create(ConfigFile)) new System.Xml.Serialization.XmlSerializer(typeof(SyncConfig)).Serialize(fs, config);
        }
    }

    /// <summary>离线同步包(.tsyncpack)：zip，内有package.bin(ImportResult序列化，BlocksDir为空)与blocks/下的块文件</summary>
    public static class SyncPackageHelper
    {
        /// <summary>
        /// Marked serializable because package.bin holds it as BinaryFormatter bytes.
        /// </summary>
        [Serializable]
        public class ImportResult
        {
            public DateTime ExportTime;
            public string SourcePatchVersion;
            public SyncConfigInfo Config;
            public List<SendObjectFileInfomation> FileInfos;
            public string BlocksDir;
        }

        /// <summary>解到临时目录，返回包的内容</summary>
        public static ImportResult Import(string packagePath)
        {
            // A fresh folder per import keeps two imports apart; CleanupImport removes it later.
            string dir = Path.Combine(Path.GetTempPath(), "TSyncPack" + Guid.NewGuid().ToString("N"));
            ZipFile.ExtractToDirectory(packagePath, dir);
            ImportResult result = (ImportResult)CommonHelper.UnSerializeByteArrytoObject(File.ReadAllBytes(Path.Combine(dir, "package.bin")));
            // Points BlocksDir at the extracted blocks folder on this machine.
            result.BlocksDir = Path.Combine(dir, "blocks");
            return result;
        }

        /// <summary>删去解包目录(blocks的上级)</summary>
        public static void CleanupImport(string blocksDir)
        {
            // The parent of blocks is the TSyncPack folder that Import created, so the whole
            // extraction is deleted.
            string dir = Path.GetDirectoryName(blocksDir ?? "");
            if (!string.IsNullOrEmpty(dir) && Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    /// <summary>长轮询当前账套服务器的消息与下载任务(ProxyGetSyncTask)，分发给页面</summary>
    public class ProxyListener
    {
        public delegate void OnMessageReceived(List<TaskParameter> tasks);
        public delegate void OnDowloadTaskReceived(List<SendObjectFileInfomation> tasks);
        public event OnMessageReceived MessageReceived;
        public event OnDowloadTaskReceived DowloadTaskReceived;
        public AccInfo CurrentAcc;
        /// <summary>
        /// Marked volatile because the UI thread sets these flags and the listener thread reads
        /// them on each pass.
        /// </summary>
        private volatile bool paused, aborted;

        public void StartListen()
        {
            // Runs as a background thread, so it doesn't keep the tool process alive on exit.
            new Thread(Listen) { IsBackground = true, Name = "ProxyListener" }.Start();
        }

        public void PauseListen() { paused = true; }
        public void ContinueListen() { paused = false; }
        public void AbortListen() { aborted = true; }

        private void Listen()
        {
            while (!aborted)
            {
                // While paused, the loop checks every 200 ms without calling the server.
                if (paused) { Thread.Sleep(200); continue; }
                try
                {
                    // CurrentAcc is read once per round, so a single request uses one account even
                    // if the account is swapped meanwhile.
                    AccInfo acc = CurrentAcc;
                    // Besides the credentials and task id, it sends a fixed 5 and the first four
                    // characters of LoginTime. A shorter LoginTime throws, and the catch below
                    // logs it.
                    byte[] data = (byte[])CommonHelper.ClientExcuteMethodOfGLSyncService(acc.ServerIP, CommonHelper.HelperClass, "ProxyGetSyncTask",
                        new object[] { CommonHelper.GetMidString(acc.Acc, '[', ']'), acc.UserName, acc.UserPwd, 5, acc.SyncTaskID, acc.LoginTime.Substring(0, 4) });
                    // A null reply becomes an empty list.
                    List<TaskParameter> tasks = (List<TaskParameter>)CommonHelper.UnSerializeByteArrytoObject(data) ?? new List<TaskParameter>();
                    // All non-download entries go to MessageReceived in one batch. Each download
                    // entry raises DowloadTaskReceived with its own block list, deserialized from
                    // Parameters.
                    List<TaskParameter> messages = tasks.FindAll(t => t.TaskType != TaskParameterType.DwonLoadTask);
                    if (messages.Count > 0 && MessageReceived != null) MessageReceived(messages);
                    foreach (TaskParameter t in tasks.FindAll(t => t.TaskType == TaskParameterType.DwonLoadTask))
                        if (DowloadTaskReceived != null) DowloadTaskReceived((List<SendObjectFileInfomation>)CommonHelper.UnSerializeByteArrytoObject(t.Parameters));
                }
                catch (Exception ex)
                {
                    // A failed round is logged and retried after one second; the loop ends only
                    // through AbortListen.
                    Logs.WriteLog(ex);
                    Thread.Sleep(1000);
                }
            }
        }
    }

    /// <summary>一批块文件的传送：后台线程逐个处理，完成后触发TasksFinished</summary>
    public abstract class BlockTasks
    {
        public delegate void OnTasksFinished(List<SendObjectFileInfomation> files);
        public event OnTasksFinished TasksFinished;
        public AccInfo CurrentAcc;
        public ProxyListener BindListener;
        /// <summary>
        /// Filled by AddTask and read by the worker thread, so every task must be added before
        /// Start.
        /// </summary>
        protected readonly List<SendObjectFileInfomation> tasks = new List<SendObjectFileInfomation>();
        private Thread thread;

        public void AddTask(SendObjectFileInfomation info) { tasks.Add(info); }

        public void Start()
        {
            thread = new Thread(() =>
            {
                // Blocks move one at a time in the order they were added; TasksFinished then
                // receives the same list.
                foreach (SendObjectFileInfomation info in tasks) Transfer(info);
                if (TasksFinished != null) TasksFinished(tasks);
            }) { IsBackground = true };
            thread.Start();
        }

        public void AbortTask()
        {
            // Does nothing before Start or once the worker has finished; otherwise Thread.Abort
            // stops it, possibly mid-block.
            if (thread != null && thread.IsAlive) thread.Abort();
        }

        protected abstract void Transfer(SendObjectFileInfomation info);

        /// <summary>
        /// Downloads and uploads share GLSyncTempClient and use objectName as the file name, so a
        /// block downloaded from the source is found again for the upload.
        /// </summary>
        protected static string LocalFile(string name) { return Path.Combine(CommonHelper.TempDir("GLSyncTempClient"), name); }
    }

    /// <summary>从源服务器下载块文件(DownLoadBlockFile)到本机临时目录</summary>
    public class DownLoadTasks : BlockTasks
    {
        protected override void Transfer(SendObjectFileInfomation info)
        {
            // Overwrites any local file of the same name.
            File.WriteAllBytes(LocalFile(info.objectName), (byte[])CommonHelper.ClientExcuteMethodOfGLSyncService(CurrentAcc.ServerIP, CommonHelper.HelperClass, "DownLoadBlockFile", new object[] { info.objectName }));
        }
    }

    /// <summary>把本机的块文件上传到目的服务器(UploadBlockFile)；目的服务器的同步线程停下(它才接StartSyncAccData；同一服务器上是源的预处理线程)才算传完</summary>
    public class UpLoadTasks : BlockTasks
    {
        protected override void Transfer(SendObjectFileInfomation info)
        {
            // Sends the block bytes and name with the target account's bare number, user and
            // password.
            CommonHelper.ClientExcuteMethodOfGLSyncService(CurrentAcc.ServerIP, CommonHelper.HelperClass, "UploadBlockFile",
                new object[] { File.ReadAllBytes(LocalFile(info.objectName)), info.objectName, CommonHelper.GetMidString(CurrentAcc.Acc, '[', ']'), CurrentAcc.UserName, CurrentAcc.UserPwd });
            while (!Equals(LoginControl.GetSyncThreadState(CurrentAcc), ThreadState.Stopped)) Thread.Sleep(200);
        }
    }
}
