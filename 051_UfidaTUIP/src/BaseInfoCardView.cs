/*
 * Abstract base for archive card pages that declares init, save, copy and source hooks and times
 * each page instance from construction to unload. The constructor resets the stopwatch service and
 * starts an "AspNetPage" timer whose context is kept in watchContex. OnUnload runs the base unload
 * first, then stops that context and writes the timings. Operating status and source type are
 * plain stored values for subclasses and callers to set and read.
 */
using System;
using System.Web.UI;
using Ufida.T.BAP.Util;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 基础资料档案卡片界面
    /// </summary>
    public abstract class BaseInfoCardView : ViewBase
    {
        /// <summary>
        /// Set by StartStopWatch and read by EndStopWatch, so an override of one must keep the
        /// other in step.
        /// </summary>
        protected StopWatchContext watchContex;
        protected OperatingStatus operatingStatus;
        protected SourceType sourceType;

        /// <summary>
        /// 初始化卡片
        /// </summary>
        protected abstract void InitCard();

        /// <summary>
        /// 保存
        /// </summary>
        protected abstract void Save();

        /// <summary>
        /// 复制
        /// </summary>
        protected abstract void Copy();

        /// <summary>
        /// 来源
        /// </summary>
        protected abstract void GetInstance();

        protected virtual void StartStopWatch()
        {
            StopWatchService.Reset();
            watchContex = StopWatchService.Start("AspNetPage");
        }

        protected virtual void EndStopWatch()
        {
            // Stopping comes before Write so the page timer is closed when the timings are
            // written.
            StopWatchService.Stop(watchContex);
            StopWatchService.Write();
        }

        protected override void OnUnload(EventArgs e)
        {
            base.OnUnload(e);
            //结束计时
            EndStopWatch();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public BaseInfoCardView()
        {
            //开始计时
            StartStopWatch();
        }

        protected virtual void VoucherSet()
        {
        }

        /// <summary>
        /// 状态
        /// </summary>
        public OperatingStatus OperatingStatus
        {
            get { return this.operatingStatus; }
            set { this.operatingStatus = value; }
        }

        /// <summary>
        /// 状态
        /// </summary>
        public SourceType SourceType
        {
            get { return this.sourceType; }
            set { this.sourceType = value; }
        }

    }
}
