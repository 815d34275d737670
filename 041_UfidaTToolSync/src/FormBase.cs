/*
 * The shared base of the wizard pages. It holds the two config objects, hooks the navigation
 * buttons to a SyncController, and offers virtual hooks for subclasses. Previous and Next call
 * OnGoPrev or OnGoNext first, and the controller moves only if the hook returns true. Sync saves
 * the config, offers to stop a running source or target sync thread, then calls StartSync. Quit
 * and form closing go through controller.FinishSync and Finish. It also includes helpers for
 * downloading a service file, checking a login and wrapping tooltip text.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Common;
using System.Threading;
using System.IO;

namespace Ufida.T.Tool.Sync
{
    public partial class FormBase : Form
    {
        /// <summary>
        /// Assigned from outside this class. DisableButtons does nothing while it is null; the
        /// navigation and quit handlers call it directly.
        /// </summary>
        public SyncController controller;
        public string desc = string.Empty;
        /// <summary>
        /// Starts as true but is set to false by the public constructor, so only the private
        /// constructor leaves it true.
        /// </summary>
        public bool isOnceLoad = true; //表示第一次加载该Form

        public SyncConfigInfo syncConfigInfo;
        public SyncConfig etySyncConfig;

        private FormBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every page built this way opens centered and runs the Finish hook when it closes. Both
        /// config objects are kept by reference in fields, so every page works on the instances
        /// passed in.
        /// </summary>
        public FormBase(SyncConfigInfo syncConfigInfo, SyncConfig etySyncConfig)
        {
            this.InitializeComponent();

            this.isOnceLoad = false;

            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormClosing += new FormClosingEventHandler(this.FormBase_FormClosing);

            this.syncConfigInfo = syncConfigInfo;
            this.etySyncConfig = etySyncConfig;
        }

        private void FormBase_FormClosing(object sender, FormClosingEventArgs e)
        {
            this.Finish();

        }

        #region 按钮处理

        private void btnPre_Click(object sender, EventArgs e)
        {
            this.GoPrev();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            this.GoNext();
        }

        /// <summary>
        /// The config file is updated first, so the saved settings persist even if the user then
        /// declines to stop a running thread. A null thread state means no thread is recorded for
        /// that account, and only a Running state triggers the prompt.
        /// </summary>
        private void btnSync_Click(object sender, EventArgs e)
        {
            SyncConfigOperate.UpdateConfigFileFromSyncConfig(etySyncConfig);

            object sourceThread = Ufida.T.Tool.Sync.Common.LoginControl.GetSyncThreadState(syncConfigInfo.SourceAcc);
            if (sourceThread != null)
            {
                if ((System.Threading.ThreadState)sourceThread == System.Threading.ThreadState.Running)
                {
                    if (MessageBox.Show("源账套有运行中的任务,是否强制中断，并开启新任务!", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        Ufida.T.Tool.Sync.Common.LoginControl.ExitSyncThread(syncConfigInfo.SourceAcc);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            object amThread = Ufida.T.Tool.Sync.Common.LoginControl.GetSyncThreadState(syncConfigInfo.AimAcc);
            if (amThread != null)
            {
                if (((System.Threading.ThreadState)amThread == System.Threading.ThreadState.Running))
                {
                    if (MessageBox.Show("目的账套有运行中的任务,是否强制中断，并开启新任务!", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                    {
                        Ufida.T.Tool.Sync.Common.LoginControl.ExitSyncThread(syncConfigInfo.AimAcc);
                    }
                    else
                    {
                        return;
                    }
                }
            }

            // StartSync is virtual, so a page's own sync start runs before the Sync button is
            // disabled here.
            this.StartSync();
            this.btnSync.Enabled = false;
        }

        /// <summary>
        /// Only the target account's thread is checked. If it is running and the user confirms, the
        /// thread is stopped and the sync finished. If the user cancels, nothing happens and the
        /// form stays open. In every other case the controller finishes straight away.
        /// </summary>
        private void btnQuit_Click(object sender, EventArgs e)
        {
            object amThread = Ufida.T.Tool.Sync.Common.LoginControl.GetSyncThreadState(syncConfigInfo.AimAcc);
            if (amThread != null)
            {
                if ((System.Threading.ThreadState)amThread == System.Threading.ThreadState.Running) //同步线程正在运行中     
                {
                    if (CommonHelper.WarnMessageBoxOfHasOkCancel("如果退出，将强制终止同步！") == DialogResult.OK)
                    {
                        Ufida.T.Tool.Sync.Common.LoginControl.ExitSyncThread(syncConfigInfo.AimAcc);
                        controller.FinishSync();
                        return;
                    }
                }
                else
                {
                    controller.FinishSync(); //当amThread不为空时，同步线程未启动或者运行中。该表达式表示：同步线程未启动，直接关闭退出
                    return;
                }
            }
            else
            {
                this.controller.FinishSync(); //当amThread为空时，即未同步，直接关闭退出
            }
        }

        /// <summary>
        /// The log sits in a Logs folder beside the application base folder. A missing file is
        /// created empty, and its handle is disposed at once, so Notepad always opens an existing
        /// file.
        /// </summary>
        private void btnCheckLogs_Click(object sender, EventArgs e)
        {
            string fileName = "SyncErrorInfo.log";
            string currPath =
                AppDomain.CurrentDomain.SetupInformation.ApplicationBase + @"..\Logs\" + fileName;
            if (!(File.Exists(currPath)))
            {
                File.Create(currPath).Dispose();
            }
            System.Diagnostics.Process.Start("notepad.exe", currPath);
        }
        #endregion


        #region  分块读取文件

        /// <summary>
        /// Asks the remote DownLoadBlockFile method for sfile under tmpPath, then writes the
        /// returned bytes to dFile in the local temp folder. For example, temp folder C:\Temp\ and
        /// dFile a.zip give C:\Temp\a.zip. It returns the full path, or an empty string when the
        /// service returns null or any step throws.
        /// </summary>
        public string DownLoadFile(string url, string tmpPath, string sfile, string dFile)
        {
            string tmpPath1 = System.IO.Path.GetTempPath();
            object[] param = new object[] { tmpPath, sfile };
            try
            {
                object buffer = CommonHelper.ClientExcuteMethodOfGLSyncService(url, "Ufida.T.Tool.Sync.Service.SyncServiceHelper", "DownLoadBlockFile", param);
                if (buffer != null)
                {
                    string returnFile = string.Format(@"{0}{1}", tmpPath1, dFile);
                    using (FileStream file = new FileStream(returnFile, FileMode.Create))
                    {
                        file.Write((byte[])(buffer), 0, ((byte[])(buffer)).Length);
                        file.Close();
                        return returnFile;
                    }
                }
                return string.Empty;
            }
            catch
            {
                return string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Sets button state from the page's position: Previous is off on the first page, and Sync
        /// is available only on the last page, where Next is off.
        /// </summary>
        internal void DisableButtons()
        {
            if (controller == null)
            {
                return;
            }

            if (controller.IsFirstForm)
            {
                this.btnPre.Enabled = false;
            }
            else
            {
                this.btnPre.Enabled = true;
            }

            if (controller.IsLastForm)
            {
                this.btnNext.Enabled = false;
                this.btnSync.Enabled = true;
            }
            else
            {
                this.btnNext.Enabled = true;
                this.btnSync.Enabled = false;
            }
        }

        /// <summary>
        /// The controller moves back only if the page's OnGoPrev returns true.
        /// </summary>
        private void GoPrev()
        {
            if (OnGoPrev())
                controller.GoPrev();
        }

        protected virtual bool OnGoPrev()
        {
            return true;
        }

        /// <summary>
        /// A page can refuse to move on by returning false from OnGoNext, as ArchiveOption does
        /// when validation fails.
        /// </summary>
        private void GoNext()
        {
            if (OnGoNext())
                controller.GoNext();
        }

        protected virtual bool OnGoNext()
        {
            return true;
        }

        /// <summary>
        /// Locks navigation while a sync runs and enables the log button. Overrides that call the
        /// base get these states.
        /// </summary>
        protected virtual void StartSync()
        {
            this.btnPre.Enabled = false;
            this.btnSync.Enabled = false;
            this.btnNext.Enabled = false;
            this.btnCheckLogs.Enabled = true;
        }


        public virtual void FormRefresh()
        {
        }


        /// <summary>
        /// Runs on FormClosing; it is empty here, so any cleanup must be in an override.
        /// </summary>
        protected virtual void Finish()
        {

        }

        /// <summary>
        /// Disables navigation and sync but leaves Quit and the log button as they are.
        /// </summary>
        protected void onFinish()
        {
            this.btnPre.Enabled = false;
            this.btnSync.Enabled = false;
            this.btnNext.Enabled = false;
        }

        /// <summary>
        /// Tries the existing login first and falls back to a simulated login. A failure or any
        /// exception only shows a warning, and nothing is returned, so the caller cannot tell the
        /// outcome.
        /// </summary>
        protected void CheckAccountLogin(AccInfo accinfo)
        {
            try
            {
                bool status = LocalPubFun.CheckLogined(accinfo);
                if (!status)
                {
                    status = LocalPubFun.SimulationLogin(accinfo);
                }
                if (!status)
                {
                    CommonHelper.WarnMessageBoxOfHasOk("系统登录错误，请重新输入登录信息");
                }
            }
            catch
            {
                CommonHelper.WarnMessageBoxOfHasOk("系统登录错误，请重新输入登录信息");
            }
        }

        /// <summary>
        /// 截取字符串的内容
        /// </summary>
        protected string GetTooltripContent(string messageText)
        {
            int length = messageText.Length;
            int interceptLen = 15;  //截取字符串在一行中的最大长度

            if (length > interceptLen)
            {
                StringBuilder sb = new StringBuilder();//新循环，截取字符串
                int intercepStr = 0;
                int count = length / interceptLen;
                for (int i = 0; i < count; i++)
                {
                    intercepStr = i * interceptLen;
                    sb.AppendLine(messageText.Substring(intercepStr, interceptLen));
                }
                if (length % interceptLen != 0)
                {
                    sb.AppendLine(messageText.Substring(count * interceptLen));
                }

                messageText = sb.ToString();
            }

            return messageText;
        }
    }
}
