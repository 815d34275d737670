/*
 * Runs one sync pass and shows its progress log. StartSync asks the source account's server to
 * preprocess data and then starts a ProxyListener on the source account, which reports messages
 * and download tasks. Download tasks are filtered by ContextManager.FunctionSelection and
 * downloaded while the listener is paused. The finished files are filtered again and uploaded to
 * the target account. When the uploads finish, the target server is told to start syncing, and the
 * listener is switched to the target account and resumed. Listener callbacks are marshalled
 * through Invoke into ShowMessage, which de-duplicates and collapses lines in listBox1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using Ufida.T.EAP.DataStruct;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using System.IO;
using Ufida.T.Tool.Sync.Properties;

namespace Ufida.T.Tool.Sync
{
    public partial class SyncProgress : FormBase
    {
        /// <summary>
        /// 委托调用UI线程来设置信息
        /// </summary>
        /// <param name="tasks"></param>
        private delegate void UIMessageReceived(List<TaskParameter> tasks);

        /// <summary>
        /// 下载Task
        /// </summary>
        private DownLoadTasks myDownLoadTasks;
        /// <summary>
        /// 上传Task
        /// </summary>
        private UpLoadTasks myUpLoadTasks;

        /// <summary>
        /// 监听
        /// </summary>
        private ProxyListener proxyListener;
        /// <summary>
        /// 标志，用来表示正在预处理，预处理完成后改为false
        /// </summary>
        private bool bz; 
        /// <summary>
        /// 是否自动运行，自动运行还是手动运行
        /// </summary>
        private bool AutoRun;
        #region 构造
        /// <summary>
        /// Manual mode: this constructor only builds the UI and sets the step caption, and it does
        /// not start the sync itself.
        /// </summary>
        public SyncProgress(SyncConfigInfo syncConfigInfo, SyncConfig etySyncConfig): base(syncConfigInfo, etySyncConfig)
        {
            InitializeComponent();
            desc = " 第四步：同步";
        }

        public SyncProgress(SyncConfigInfo syncConfigInfo, SyncConfig etySyncConfig,bool autoRun)
            : base(syncConfigInfo, etySyncConfig)
        {
            // AutoRun is set before StartSync runs, because StartSync and ShowMessage both branch
            // on it; in this mode the sync starts inside the constructor, before the form is
            // shown.
            this.AutoRun = autoRun;
            InitializeComponent();
            desc = "自动运行开始...";
            StartSync();
        }
        #endregion
        /// <summary>
        /// 供显示信息的ListBox中检索信息是否已经存在，
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool CheckHaveMessage(Hashtable ht,string name)
        {
            if (ht.Contains(name))
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// Returns the text from character index 19 to the end, or the whole string when it has 19
        /// or fewer characters. For example, a 25-character name yields its last 6 characters. The
        /// result is the de-duplication key in htMessage, so messages that differ only in their
        /// first 19 characters count as the same.
        /// </summary>
        private string GetShortName(string str)
        {
            if (str.Length <= 19)
            {
                return str;
            }
            return str.Substring(19);
        }
        /// <summary>
        /// Removes the most recent preprocessing line shown after the start line, if any.
        /// </summary>
        private void RemovePreprocessLine()
        {
            // The loop stops at i > 0, so item 0 is never removed, and it removes only the last
            // matching line.
            for (int i = listBox1.Items.Count - 1; i > 0; i--)
            {
                if (listBox1.Items[i].ToString().IndexOf("正在预处理") != -1)
                {
                    listBox1.Items.RemoveAt(i);
                    return;
                }
            }
        }
        /// <summary>
        /// Holds the short names of messages already shown. Nothing in this form clears it, so a
        /// given short name is displayed at most once for the life of the form.
        /// </summary>
        private Hashtable htMessage = new Hashtable();
        /// <summary>
        /// Lets only the first of consecutive "模拟登录已断开" messages through; every other kind of
        /// message sets it back to true.
        /// </summary>
        private bool frist = true;//是否是第一次输出
        #region 显示信息
        /// <summary>
        /// 显示信息
        /// </summary>
        /// <param name="tasks"></param>
        private void ShowMessage(List<TaskParameter> tasks)
        {
            string shortName = string.Empty;
            foreach (TaskParameter message in tasks)
            {
                // Each message is handled on its own; an exception while handling one adds a fixed
                // error line and moves on to the next.
                shortName = GetShortName(message.Name);
                try
                {
                    if (message.Name.IndexOf("同步完成，谢谢使用") != -1)
                    {
                        if (proxyListener != null)
                        {
                            // On the completion message the listener is paused and then aborted,
                            // so no further callbacks arrive for this run.
                            proxyListener.PauseListen();
                            proxyListener.AbortListen();
                        }
                    }
                    //自动运行时，下载日志到本地，再读取
                    if (AutoRun && message.Name.IndexOf("同步完成，谢谢使用") != -1)
                    {
                        // In auto mode the log path returned by DownLoadFile for the target server
                        // is copied over logs\SyncErrorInfo.log under GetCurrentPathParent. The
                        // form then closes, and OnClosing ends the process.
                        string filePath = DownLoadFile(syncConfigInfo.AimAcc.ServerIP, "logs", "SyncErrorInfo.log", "SyncErrorInfo.log");
                        string currentpath = CommonHelper.GetCurrentPathParent()+ "logs" + "\\SyncErrorInfo.log";
                        File.Copy(filePath, currentpath, true);
                        AutoRun = true;
                        this.Close();
                    }
                    
                    if (message.Name.IndexOf("模拟登录已断开") != -1)
                    {
                        // For example, three disconnect messages in a row produce one line. After
                        // any other message, a later disconnect message can show again, but only
                        // if its short name has not been shown before.
                        if (frist)
                        {
                            if (!CheckHaveMessage(htMessage, shortName))
                            {
                                listBox1.Items.Add(message.Name);
                                htMessage.Add(shortName, shortName);
                                frist = false;
                            }                            
                        }
                    }
                    else if (message.Name.IndexOf("正在预处理") != -1)
                    {
                        frist = true;
                        // bz records that a preprocessing line is on screen, so the next
                        // non-preprocessing message can replace it.
                        bz = true;
                        // Item 0 is the start line from StartSync and item 1 holds the
                        // preprocessing line. With only the start line present, the text gets a
                        // timestamp. Later, a new message removes the last preprocessing line and appends at the end.
                        if (listBox1.Items.Count == 1)
                        {
                            if (!CheckHaveMessage(htMessage, shortName))
                            {
                                listBox1.Items.Add(DateTime.Now.ToString() + " " + message.Name);
                                htMessage.Add(shortName, shortName);
                            }
                        }
                        else
                        {
                            if (!CheckHaveMessage(htMessage, shortName))
                            {
                                RemovePreprocessLine();
                                listBox1.Items.Add(message.Name);
                                htMessage.Add(shortName, shortName);
                            }
                        }
                    }
                    else
                    {                        
                        frist = true;
                        // The first other message after preprocessing replaces the preprocessing line with one
                        // timestamped "预处理完成" line.
                        if (bz)
                        {
                            RemovePreprocessLine();
                            // Uses the same timestamp style as the start line from StartSync.
                            listBox1.Items.Add(TPDateTime.ToString(DateTime.Now,TPDateTime.ToStringStyle.D_NoSlashAndSpaces) + " 预处理完成");
                            
                            bz = false;
                        }
                        if (!CheckHaveMessage(htMessage, shortName))
                        {
                            listBox1.Items.Add(message.Name);
                            htMessage.Add(shortName, shortName);
                        }
                    }
                    // Selecting the last item scrolls the list to the newest line.
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                }
                catch
                {
                    // A failure while handling a message leaves this fixed line instead, so the
                    // log still shows that something arrived.
                    listBox1.Items.Add("工具端处理显示错误");
                    listBox1.SelectedIndex = listBox1.Items.Count - 1;
                }
            }
        }
        /// <summary>
        /// 监听线程传回消息时调用
        /// </summary>
        /// <param name="tasks"></param>
        private void proxyListener_MessageReceived(List<TaskParameter> tasks)
        {
            // Called on the listener's thread; the delegate lets ShowMessage touch listBox1 on the
            // UI thread.
            UIMessageReceived myDelegate = new UIMessageReceived(ShowMessage);
            try
            {
                // Invoke fails when the form can no longer accept it; such errors are logged here
                // rather than thrown into the listener thread.
                this.RunDelegate(myDelegate, new object[] { tasks });
            }
            catch (Exception err)
            {
                Logs.WriteLog(err);
            }
        }

        /// <summary>
        /// 执行委托，显示信息
        /// </summary>
        /// <param name="myDelegate"></param>
        /// <param name="args"></param>
        private void RunDelegate(UIMessageReceived myDelegate, object[] args)
        {
            // Control.Invoke is synchronous, so the listener thread waits until ShowMessage has
            // finished on the UI thread.
            this.Invoke(myDelegate, args);
        }

        /// <summary>
        /// 监听线程传回任务时被调用，任务：需要下载的表
        /// </summary>
        /// <param name="tasks"></param>
        private void proxyListener_DowloadTaskReceived(List<SendObjectFileInfomation> tasks)
        {
            // A new DownLoadTasks is created for each batch and bound to the source account, and
            // its TasksFinished event chains on to the upload step.
            myDownLoadTasks = new DownLoadTasks();
            myDownLoadTasks.CurrentAcc = syncConfigInfo.SourceAcc;
            myDownLoadTasks.TasksFinished += new DownLoadTasks.OnTasksFinished(myDownLoadTasks_TasksFinished);//订阅完成事项，下载完成后触发事件
            //将获取到的任务添加到下载任务列表中
            for (int i = 0; i < tasks.Count; i++)
            {
                string functionName = string.Empty;
                if (tasks[i].Caption.Contains("-凭证"))//下载原帐套时，细分如下：期间，业务受控，其他，下载时并不是已选功能中的凭证而发出需要下载凭证的请求，因此此处修改为授权功能
                {
                    functionName = "凭证";                    
                }
                else
                {
                    functionName = tasks[i].Caption;
                }
                // A null selection means none was made in this run, so every task passes. A
                // non-null list, even an empty one, passes only the names it contains.
                if (ContextManager.FunctionSelection == null)
                {
                    myDownLoadTasks.AddTask(tasks[i]);
                }
                else if (ContextManager.FunctionSelection.Contains(functionName))
                {
                    myDownLoadTasks.AddTask(tasks[i]);
                }                
            }
            // The listener is paused before downloading and handed to the download tasks; it is
            // resumed only in myUpLoadTasks_TasksFinished after the uploads complete.
            proxyListener.PauseListen();
            myDownLoadTasks.BindListener = proxyListener;
            myDownLoadTasks.Start();
        }
        #endregion
        /// <summary>
        /// 下载完成后被调用，参数为下载的信息集合(List),
        /// </summary>
        /// <param name="downLoadFiles"></param>
        private void myDownLoadTasks_TasksFinished(List<SendObjectFileInfomation> downLoadFiles)
        {
            #region 检查登录
            // Runs once all downloads finish, and checks the target login before anything is
            // uploaded.
            CheckAccountLogin(this.syncConfigInfo.AimAcc);
            #endregion
            myUpLoadTasks = new UpLoadTasks();
            myUpLoadTasks.CurrentAcc = syncConfigInfo.AimAcc;
            myUpLoadTasks.TasksFinished += new UpLoadTasks.OnTasksFinished(myUpLoadTasks_TasksFinished);

            //将获取到的任务添加到上传任务中
            for (int i = 0; i < downLoadFiles.Count; i++)
            {
                string functionName = string.Empty;
                if (downLoadFiles[i].Caption.Contains("-凭证"))
                {
                    functionName = "凭证";
                }
                else
                {
                    functionName = downLoadFiles[i].Caption;
                }
                // ContextManager.FunctionSelection is read again here, so a selection changed with
                // Ctrl+H during the download also filters the upload.
                if (ContextManager.FunctionSelection == null)
                {
                    myUpLoadTasks.AddTask(downLoadFiles[i]);                                   
                }
                else if (ContextManager.FunctionSelection.Contains(functionName))
                {
                    myUpLoadTasks.AddTask(downLoadFiles[i]);
                }                  
            }
            myUpLoadTasks.BindListener = proxyListener;
            myUpLoadTasks.Start();
        }

        //上传完成后，重新开始监听消息
        private void myUpLoadTasks_TasksFinished(List<SendObjectFileInfomation> downLoadFiles)
        {
            // The config and the uploaded file list are serialized to bytes and passed to
            // StartSyncAccData on the target account's server.
            byte[] syncConfigInfoBytes = CommonHelper.SerializeObjectToByte(syncConfigInfo);
            byte[] downLoadFilesBytes = CommonHelper.SerializeObjectToByte(downLoadFiles);
            object[] objs = new object[] { syncConfigInfoBytes, downLoadFilesBytes };
            CommonHelper.ClientExcuteMethodOfGLSyncService(syncConfigInfo.AimAcc.ServerIP, "Ufida.T.Tool.Sync.Service.SyncServiceHelper", "StartSyncAccData", objs);//把任务传递到服务器，告诉服务器这个时候开始同步            

            // The listener switches from the source to the target account before it resumes, so
            // later messages come from the target side.
            proxyListener.CurrentAcc = syncConfigInfo.AimAcc;
            proxyListener.ContinueListen();
        }
        /// <summary>
        /// 开始同步的调用
        /// </summary>
        protected override void StartSync()
        {
            if (AutoRun)
            {
                // In auto mode the sync task ID is put into the simulated login context of both
                // accounts before any server call is made.
                SimulateLoginHelper.SyncTaskID = syncConfigInfo.SyncTaskID;
                SimulateLoginHelper.SetCallContextCuid();
                //将这些参数设置到模拟用户中 ，
                LoginControl.SetSyncTaskID(syncConfigInfo.SourceAcc);
                LoginControl.SetSyncTaskID(syncConfigInfo.AimAcc);
            }
            ContextManager.syncConfigInfo = syncConfigInfo;
            //记录pm同步是哪个进度需要的数据
            this.syncConfigInfo.AimAcc.SyncTaskID = syncConfigInfo.SyncTaskID;
            this.syncConfigInfo.SourceAcc.SyncTaskID = syncConfigInfo.SyncTaskID;

            // If this check fails, the method warns and returns before any log line is written or
            // the listener is created.
            if (!LoginControl.CheckCanSyncGL(syncConfigInfo.SourceAcc, syncConfigInfo.AimAcc))
            {
                CommonHelper.WarnMessageBoxOfHasOk("同步环境发生异常，请稍后再试！");
                return;
            }
            // This start line becomes listBox1 item 0, which ShowMessage's count check and
            // RemovePreprocessLine depend on.
            this.listBox1.Items.Add(TPDateTime.ToString(DateTime.Now,TPDateTime.ToStringStyle.D_NoSlashAndSpaces) + " 开始同步，同步过程需要较长的一段时间，请耐心的等待！");
            #region 检查登录
            CheckAccountLogin(this.syncConfigInfo.SourceAcc);
            #endregion
            // A null value here means the Ctrl+H dialog was not used before the start.
            syncConfigInfo.FunctionSelection = ContextManager.FunctionSelection;
            byte[] syncConfigInfoBytes = CommonHelper.SerializeObjectToByte(syncConfigInfo);
            //将选择的要预处理数据的业务传递到服务端。
            object[] objs = new object[] { syncConfigInfoBytes };
            //把任务传递到服务器，告诉服务器这个时候开始预处理
            if (CommonHelper.ClientExcuteMethodOfGLSyncService(syncConfigInfo.SourceAcc.ServerIP, "Ufida.T.Tool.Sync.Service.SyncServiceHelper", "StartAdvanceGetSourceDataThread", objs) == null)
            {
                // A null result from the remote call counts as failure, so no listener is started
                // and the run stops here.
                CommonHelper.WarnMessageBoxOfHasOk("传递下载参数错误，请联系管理员");
                return;
            }

            // The listener is created only after the source server has accepted the preprocessing
            // request, and both handlers are attached before StartListen.
            proxyListener = new ProxyListener();
            proxyListener.CurrentAcc = syncConfigInfo.SourceAcc;
            proxyListener.MessageReceived += new ProxyListener.OnMessageReceived(proxyListener_MessageReceived);//订阅事件，产生消息时显示出来
            proxyListener.DowloadTaskReceived += new ProxyListener.OnDowloadTaskReceived(proxyListener_DowloadTaskReceived);//订阅事件，要下载文件时用
            proxyListener.StartListen();
            base.StartSync();
        }

        /// <summary>
        /// Set on the first OnClosing call, so the shutdown steps below run only once.
        /// </summary>
        private bool closing;
        protected override void OnClosing(CancelEventArgs e)
        {
            if (closing) return; // Mono's Application.Exit closes this form again from within: once is enough
            closing = true;
            // Download tasks, the listener and upload tasks are aborted in that order, each only
            // if it was created.
            if (myDownLoadTasks != null)//下载任务
            {
                myDownLoadTasks.AbortTask();
            }
            if (proxyListener != null)//监听
            {
                proxyListener.AbortListen();
            }
            if (myUpLoadTasks != null)//上传
            {
                myUpLoadTasks.AbortTask();
            }
            // Reads the state of the target account's sync thread, and asks the user only when
            // that thread is still Running.
            object objState = LoginControl.GetSyncThreadState(syncConfigInfo.AimAcc);
            if (objState != null && (ThreadState)objState == ThreadState.Running)
            {
                // Choosing Cancel only skips the forced stop: the form still closes and the
                // application still exits.
                if (CommonHelper.WarnMessageBoxOfHasOkCancel("如果退出，将强制终止同步！") == DialogResult.OK)//线程执行完成后任务是ThreadState.Stopped;
                {
                    LoginControl.ExitSyncThread(syncConfigInfo.AimAcc);
                    controller.FinishSync();
                }
            }
            GC.Collect();
            //只要关闭主窗体就退出整个进程
            base.OnClosing(e);
            // Ends the whole application whenever this form closes, in manual and auto mode alike.
            System.Windows.Forms.Application.Exit(); 
        }

        private void SyncProgress_KeyDown(object sender, KeyEventArgs e)
        {
            //CTRL + H 弹出功能选择界面
            if (e.Control && e.KeyCode == Keys.H)
            {
                // Whatever list the dialog returns, even an empty one, replaces
                // ContextManager.FunctionSelection and filters every later download and upload
                // batch.
                using (FormFunctionSelection dlgfunctionSelection = new FormFunctionSelection())
                {
                    dlgfunctionSelection.ShowDialog();
                    ContextManager.FunctionSelection = dlgfunctionSelection.FunctionSelection;
                }
            }
        }

    }

}
