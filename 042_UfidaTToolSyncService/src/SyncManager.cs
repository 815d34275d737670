/*
 * Runs a sync in two phases, first against a source account and then against a target account.
 * AdvanceGetSourceData logs into the source and has SourceSyncInit build sync objects against this
 * manager. It then reads the static SyncBase.downLoadTasksPara list, turns each selected task into
 * a data file through a local service, and posts the file list to listeners as a serialized
 * download task. StartSync logs into the target, merges and unzips the uploaded block files,
 * re-registers their parameters and builds syncList from the auxiliary accounting enabled on both
 * sides. It then runs each entry's ExecuteSync in order. Each phase sets a running task ID, keeps
 * a five-minute re-login timer and clears the task ID in its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.Tool.Sync.Service.AA;
using Ufida.T.Tool.Sync.Service.GL;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.SM.AuxAccounting.Interface;

namespace Ufida.T.Tool.Sync.Service
{
    public class SyncManager
    {

        /// <summary>
        /// Starts empty, and "syncBegin" is the only other value assigned. Nothing in this class
        /// resets it, so once StartSync gets past its guard, later StartSync calls on the same
        /// instance return early.
        /// </summary>
        public string syncState;
        /// <summary>
        /// 待同步的所有接口的List
        /// </summary>

        public List<ISyncBase> syncList = new List<ISyncBase>();

        /// <summary>
        /// Only the second constructor sets this. StartSync iterates it, so an instance used for
        /// StartSync must be built with a file list.
        /// </summary>
        private List<SendObjectFileInfomation> sendObjectFileInfomation;

        /// <summary>
        /// A new timer is created in each phase. It is disposed inside the try on success and again
        /// in finally; a second Dispose on a Threading.Timer has no further effect.
        /// </summary>
        private System.Threading.Timer timer;
        /// <summary>
        /// The account the timer callback and the per-module checks log back into: the source
        /// account during AdvanceGetSourceData, the target account during StartSync.
        /// </summary>
        private AccInfo currentAcc;
        public SyncConfigInfo syncConfigInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Source-side constructor: no uploaded file list, so only AdvanceGetSourceData has its
        /// inputs.
        /// </summary>
        public SyncManager(SyncConfigInfo syncConfigInfo)
        {
            syncState = String.Empty;
            this.syncConfigInfo = syncConfigInfo;

        }


        /// <summary>
        /// Target-side constructor: the file list describes the uploaded block files that StartSync
        /// merges, unzips and registers.
        /// </summary>
        public SyncManager(SyncConfigInfo syncConfigInfo, List<SendObjectFileInfomation> fileInfomation)
        {
            syncState = String.Empty;
            this.syncConfigInfo = syncConfigInfo;
            sendObjectFileInfomation = fileInfomation;

        }

        /// <summary>
        /// 预取数据，并通过任务代理发送待下载的数据
        /// </summary>
        public void AdvanceGetSourceData()
        {
            // The task list is static and shared across instances, so it is emptied first to keep
            // tasks from an earlier run from being processed again.
            if (SyncBase.downLoadTasksPara != null)
                SyncBase.downLoadTasksPara.Clear();

            // Set before the timer starts, so a timer tick re-logs into the source account rather
            // than a stale one.
            currentAcc = syncConfigInfo.SourceAcc;

            // A failed simulated login throws before the task ID and timer are set, so nothing
            // needs cleanup on that path.
            if (!LocalPubFun.LocalCheckLogined(this.syncConfigInfo.SourceAcc))
            {
                if (!LocalPubFun.SimulationLogin(this.syncConfigInfo.SourceAcc))
                {
                    throw new Exception("SimulationLogin Error In AdvanceGetSourceData");
                }
            }

            //账套启动标识
            SyncRunningTask.SetTask(currentAcc.SyncTaskID);
            //设定线程,5分钟一次
            timer = new System.Threading.Timer(timer_Elapsed, null, 300000, 300000);
            // The timer's first tick and every later tick are 300000 ms (five minutes) apart; each
            // tick runs timer_Elapsed on a pool thread to keep the session alive during long
            // exports.
            try
            {
            // Reads the source auxiliary accounts and creates the sync objects; the loop below
            // then walks whatever tasks SyncBase.downLoadTasksPara holds afterwards.
            this.SourceSyncInit();

            var fileInfomations = new List<SendObjectFileInfomation>();
            foreach (var param in SyncBase.downLoadTasksPara)
            {

                // Every caption containing "-凭证" maps to the single selection name "凭证", so one
                // FunctionSelection entry enables all of them; e.g. "A-凭证" becomes "凭证", while
                // "部门" stays as is.
                string caption = string.Empty;
                if (param.Caption.Contains("-凭证"))
                    caption = "凭证";
                else
                    caption = param.Caption;

                // Set on every iteration, before the selection check and the service call, so the
                // call context holds a fresh value for each task.
                System.Runtime.Remoting.Messaging.CallContext.SetData("s_m_Attribute", new EAP.Aop.Imp.ServiceMethod()); //---危险代码--切勿移动-------------

                // A null FunctionSelection selects every task; otherwise the mapped caption must
                // be in it.
                if (syncConfigInfo.FunctionSelection == null || syncConfigInfo.FunctionSelection.Contains(caption))
                {
                    // When a task has no caption, the progress text falls back to
                    // "interface->method---key" so the message still identifies it.
                    string s = string.Format("正在预处理:{0}",
            param.Caption == string.Empty
                ? param.InterfaceTypeName + "->" + param.methodName + "---" + param.Key
                : param.Caption);
                    this.AddMessageToListener(s);
                    var fileInfomation = new SendObjectFileInfomation();
                    try
                    {

                        // The export runs against the source server IP, and divRangeLenth is
                        // passed through to split the output. A null result adds nothing to the
                        // list.
                        fileInfomation = CommonHelper.GetSourceDataFileByLocalService(syncConfigInfo.SourceAcc.ServerIP,
                        param.typeOfInterface, param.methodName, param.methodArgs, param.divRangeLenth);
                        //修改预处理的数据文件名，添加Key值
                        if (fileInfomation != null)
                        {

                            // The object name and block count are copied back onto the task
                            // parameter. That parameter then rides along as ServicePara, so the
                            // target side can unzip with its Key and re-register it.
                            param.objectName = fileInfomation.objectName;
                            param.divCount = fileInfomation.divCount;
                            fileInfomation.ServicePara = param;
                            fileInfomation.Caption = param.Caption;
                            fileInfomations.Add(fileInfomation);

                        }
                    }
                    catch
                    {
                        // Any failure in one export is reported as a message and swallowed. That
                        // task is left out of the list and the loop moves on to the next one.
                        this.AddMessageToListener("预处理数据时" + "调用接口 " + param.typeOfInterface.ToString() + " 错误");
                    }

                    // 500 ms pause between consecutive exports.
                    System.Threading.Thread.Sleep(500);
                    #region 有效代码
                    try
                    {
                        // Re-logs in if the session was lost during the export. Failures here are
                        // only logged, so the loop continues with a possibly logged-out session.
                        if (!LocalPubFun.LocalCheckLogined(currentAcc))
                        {

                            LocalPubFun.SimulationLogin(currentAcc);

                            // Runs only after a re-login, restoring the shared config for later
                            // calls.
                            ContextManager.syncConfigInfo = syncConfigInfo;

                        }
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteLog(ex);
                    }
                    #endregion
                }

            }
            //关闭线程
            timer.Dispose();

            //通过网络发送给客户端一个要下载的列表
            this.AddDownTaskToListener("收到下载任务共 " + fileInfomations.Count.ToString(), fileInfomations);
            // By this point the file list has been serialized and queued as a download task; an
            // empty list is still sent, with a count of 0.
            System.Threading.Thread.Sleep(500);
            }
            finally
            {
                // Runs on success and on exception, so the timer is stopped and the running task
                // ID is cleared even if an export step throws.
                timer.Dispose();
                //取消任务ID
                SyncRunningTask.ClearTask();
            }
        }

        /// <summary>
        /// 开始同步
        /// </summary>
        public void StartSync()
        {
            // Marks the start of this target account's entries in the log.
            Logs.WriteLog("-------------记录账套【" + syncConfigInfo.AimAcc.Acc + "】同步日志---------------", LogLevel.Info);
            //初始下账套是否是登录状态，如果不是，则登录
            if (!LocalPubFun.LocalCheckLogined(this.syncConfigInfo.AimAcc))
            {
                // Failing login throws before syncState is touched, so a later retry on the same
                // instance is still allowed.
                if (!LocalPubFun.SimulationLogin(this.syncConfigInfo.AimAcc))
                {
                    throw new Exception("SimulationLogin Error In AdvanceGetSourceData");
                }
            }

            // This guard runs before the task ID is set and the timer started. A second call
            // on the same instance returns here.
            if (syncState == "syncBegin")
                return;
            // Set before the try block. If anything below throws, the state stays "syncBegin" and
            // this instance will not run StartSync again.
            syncState = "syncBegin";

            //账套启动标识
            currentAcc = this.syncConfigInfo.AimAcc;
            // The running task ID now refers to the target account's sync task.
            SyncRunningTask.SetTask(currentAcc.SyncTaskID);
            //设定线程,5分钟一次
            timer = new System.Threading.Timer(timer_Elapsed, null, 300000, 300000);
            try
            {
            #region 新下载数据的方式


            // Published before any SyncBase runs, so modules and the selection filter read this
            // run's configuration.
            ContextManager.syncConfigInfo = this.syncConfigInfo;
            // Replaces the static list with an empty one that is filled only from the uploaded
            // file infos below.
            SyncBase.downLoadTasksPara = new List<StructRemoteServicePara>();

            foreach (var info in sendObjectFileInfomation)
            {
                // Merges the blocks into info.mergeFileName, then unzips that file under the
                // parameter's Key before the parameter is registered as a task.
                CommonHelper.MergeFiles("UpLoadBlockFiles", info);
                CommonHelper.UnZipFile("UpLoadBlockFiles", info.mergeFileName, info.ServicePara.Key);
                SyncBase.stAddTasksPara(info.ServicePara);
            }
            #endregion

            // Runs only after every uploaded file is unpacked and registered; it pulls the source
            // auxiliary list through SyncPub.GetDownLoadData.
            this.SyncInit();
            this.AddMessageToListener("开始同步...");
            // Each ISyncBase is cast to SyncBase here, so an entry of another type raises
            // InvalidCastException. Modules run in the order SyncInit added them.
            foreach (SyncBase syncBase in this.syncList)
            {
                // Filters on ModelName rather than task captions; a null FunctionSelection runs
                // every module.
                if (ContextManager.syncConfigInfo.FunctionSelection == null ||
                    ContextManager.syncConfigInfo.FunctionSelection.Contains(syncBase.ModelName))
                {
                    this.AddMessageToListener(DateTime.Now + " " + syncBase.ModelName + "开始同步");
                    // The current config is handed to each module just before it executes.
                    syncBase.syncConfigInfo = this.syncConfigInfo;
                    syncBase.ExecuteSync();
                    // Forces a collection between modules, followed by a 500 ms pause.
                    System.GC.Collect();
                    System.Threading.Thread.Sleep(500);
                    #region 有效代码
                    try
                    {
                        // Re-logs into the target account after each module if needed; a failed
                        // re-login is only logged.
                        if (!LocalPubFun.LocalCheckLogined(currentAcc))
                        {

                            LocalPubFun.SimulationLogin(currentAcc);

                            ContextManager.syncConfigInfo = syncConfigInfo;

                        }
                    }
                    catch (Exception e)
                    {
                        Logs.WriteLog(e);
                    }
                    #endregion


                }
            }

            // Temporary upload files are deleted only after logs are copied and completion is
            // reported. If an ExecuteSync throws, the temp directory stays in place.
            CommonHelper.CopyLogs();
            //关闭线程
            timer.Dispose();

            // Both completion messages are queued only when every module finished without
            // throwing.
            this.AddMessageToListener(DateTime.Now + " 同步完成，谢谢使用！");
            this.AddMessageToListener(DateTime.Now + " 请重启目标服务器的T+服务,否则会出现数据错误。");
            // The static task list is also cleared after cleanup, so later code sees no leftover
            // tasks.
            CommonHelper.DeleteTempDir("UpLoadBlockFiles");
            if (SyncBase.downLoadTasksPara != null)
                SyncBase.downLoadTasksPara.Clear();
            System.Threading.Thread.Sleep(500);
            }
            finally
            {
                timer.Dispose();
                //取消任务ID
                SyncRunningTask.ClearTask();
            }

        }

        /// <summary>
        /// 确定对应的辅助核算项目是否已经启用
        /// </summary>
        /// <param name="list"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        private bool ExistInCollet(IList<AuxiliaryAccountingDTO> list, string key)
        {
            // A null list means the enabled set is unknown, and every key counts as enabled.
            // Otherwise the result is true only for an exact DTOName match with IsApply set; e.g.
            // {DTOName "PersonDTO", IsApply false} returns false.
            bool exist = false;

            if (list == null)
            {
                exist = true;
                return exist;
            }

            foreach (var item in list)
            {
                if (item.DTOName == key && item.IsApply)
                {
                    exist = true;
                    break;
                }
            }
            return exist;
        }
        /// <summary>
        /// 待下载文件的初始化
        /// </summary>
        private void SourceSyncInit()
        {
            // Queried on the source session and stored as ContextManager.sourceAuxList before any
            // sync object is created.
            var serviceAccount = ServiceFactory.getService<IAuxiliaryAcconting>();

            var auxList = serviceAccount.GetAuxiliaryAccounts();
            ContextManager.sourceAuxList = auxList;


            //0. 先写一个公共类，包括获取Tree中的数据，下载处理异常等，之后所有的功能都继承这个类来实现 
            new SyncPub(this);
            //1. 部门档案
            new SyncDepartment(this);




            //2. 人员档案
            if (ExistInCollet(auxList, "PersonDTO"))
                new SyncPerson(this);

            //3.1 仓库
            if (ExistInCollet(auxList, "WarehouseDTO"))
                new SyncWarehouse(this);

            //3.2  银行账号
            new SyncBankAccount(this);

            //3.3 结算方式
            new SyncSettleStyle(this);

            //3.5 货位
            if (ExistInCollet(auxList, "InvLocationDTO"))
                new SyncInvLocation(this);

            //3. 收发类别
            if (ExistInCollet(auxList, "RdStyleDTO"))
                new SyncRdStyle(this);

            //4. 费用项目
            if (ExistInCollet(auxList, "ExpenseItemDTO"))
                new SyncExpenseItem(this);

            //5. 收支项目
            if (ExistInCollet(auxList, "IncomeDTO"))
                new SyncIncome(this);

            //6. 单据用途
            if (ExistInCollet(auxList, "DocumentsUsageDTO"))
                new SyncDocumentsUsage(this);

            //7. 计量单位组
            new SyncUnitGroup(this);

            //8. 计量单位
            new SyncUnit(this);

            //9. 存货分类
            if (ExistInCollet(auxList, "InventoryDTO") || ExistInCollet(auxList, "InventoryClassDTO"))
            {
                // Inventory classes are exported when InventoryDTO or InventoryClassDTO is
                // enabled, matching the target side.
                new SyncInventoryClass(this);
            }
            // Inventory itself needs InventoryDTO, while its class only needs either key.
            if (ExistInCollet(auxList, "InventoryDTO"))
            {
                //10. 存货
                new SyncInventory(this);
            }

            //3.4  币种 
            new SyncCurrency(this);

            //11.客户供应商分类
            bool isExists = false;
            // isExists keeps SyncDistrict from being created twice when DistrictDTO and a partner
            // key are both enabled.
            if (ExistInCollet(auxList, "DistrictDTO"))
            {
                isExists = true;
                new SyncDistrict(this);
            }
            if (ExistInCollet(auxList, "PartnerDTO") || ExistInCollet(auxList, "PartnerClassDTO"))
            {
                if (!isExists)
                {
                    new SyncDistrict(this);
                }
                new SyncPartnerClass(this);

                //12. 客户供应商
                new SyncPartner(this);
            }


            //15.科目档案
            new SyncAccount(this);

            //16.项目档案
            if (ExistInCollet(auxList, "ProjectDTO") || ExistInCollet(auxList, "ProjectClassDTO"))
            {
                // Project classes are created before projects whenever either project key is
                // enabled.
                new SyncProjectClass(this);
                new SyncProject(this);

            }

            //21.业务类型
            new SyncDocType(this);

            // Created unconditionally, as are the user-defined article objects below.
            new SyncMarketingOrgan(this);

            new SyncUserDefineArticleDict(this);
            new SyncUserDefineArticle(this);


            //17.现金流量项目分类
            new SyncCashFlowItemClass(this);
            //18.现金流量项目
            new SyncCashFlowItem(this);
            //22.单据
            if (this.syncConfigInfo.Doc.IsSyncDoc)
                new SyncDoc(this);
        }



        /// <summary>
        /// 待上传的文件的初始化
        /// </summary>
        private void SyncInit()
        {
            // Counters are reset before each target-side run.
            Logs.ClearCounts();

            // A fresh list, so modules from an earlier run are not repeated.
            this.syncList = new List<ISyncBase>();
            var service = ServiceFactory.getService<IAuxiliaryAcconting>();
            // The target list is fetched only when ContextManager has none yet, and is then reused
            // by later runs.
            if (ContextManager.targetAuxList == null)
                ContextManager.targetAuxList = service.GetAuxiliaryAccounts();

            // The "as" cast yields null if the downloaded data is another type. ExistInCollet then
            // treats every source key as enabled, so the target list alone decides.
            var pub = new SyncPub();
            ContextManager.sourceAuxList = pub.GetDownLoadData("IAuxiliaryAcconting") as IList<AuxiliaryAccountingDTO>;
            //0. 部门档案
            this.syncList.Add(new SyncDepartment());
            //2. 人员档案
            if (ExistInCollet(ContextManager.sourceAuxList, "PersonDTO") &&
                ExistInCollet(ContextManager.targetAuxList, "PersonDTO"))
            {
                // Target-side modules need the key enabled in both the source and the target
                // lists.
                this.syncList.Add(new SyncPerson());
            }
            //3.1 仓库
            if (ExistInCollet(ContextManager.sourceAuxList, "WarehouseDTO") && ExistInCollet(ContextManager.targetAuxList, "WarehouseDTO"))
                this.syncList.Add(new SyncWarehouse());

            //3.2 银行账号
            this.syncList.Add(new SyncBankAccount());

            //3.3 结算方式  
            this.syncList.Add(new SyncSettleStyle());

            //3.5 货位
            if (ExistInCollet(ContextManager.sourceAuxList, "InvLocationDTO") && ExistInCollet(ContextManager.targetAuxList, "InvLocationDTO"))
                this.syncList.Add(new SyncInvLocation());
            //3.RAP 收发类别
            if (ExistInCollet(ContextManager.sourceAuxList, "RdStyleDTO") && ExistInCollet(ContextManager.targetAuxList, "RdStyleDTO"))
                this.syncList.Add(new SyncRdStyle());
            //4. 费用项目
            if (ExistInCollet(ContextManager.sourceAuxList, "ExpenseItemDTO") && ExistInCollet(ContextManager.targetAuxList, "ExpenseItemDTO"))
                this.syncList.Add(new SyncExpenseItem());
            //5. 收支项目
            if (ExistInCollet(ContextManager.sourceAuxList, "IncomeDTO") && ExistInCollet(ContextManager.targetAuxList, "IncomeDTO"))
                this.syncList.Add(new SyncIncome());
            //6. 单据用途
            if (ExistInCollet(ContextManager.sourceAuxList, "DocumentsUsageDTO") && ExistInCollet(ContextManager.targetAuxList, "DocumentsUsageDTO"))
                this.syncList.Add(new SyncDocumentsUsage());
            //7. 计量单位组
            this.syncList.Add(new SyncUnitGroup());
            //8. 计量单位
            this.syncList.Add(new SyncUnit());
            //9. 存货分类
            if ((ExistInCollet(ContextManager.sourceAuxList, "InventoryDTO") && ExistInCollet(ContextManager.targetAuxList, "InventoryDTO")) ||
                (ExistInCollet(ContextManager.sourceAuxList, "InventoryClassDTO") && ExistInCollet(ContextManager.targetAuxList, "InventoryClassDTO")))
            {
                // Unlike SourceSyncInit, SyncInventory is added under the same condition as the
                // class, so it also runs when only InventoryClassDTO is enabled on both sides.
                this.syncList.Add(new SyncInventoryClass());
                //10. 存货
                this.syncList.Add(new SyncInventory());
            }

            //3.4  币种 
            this.syncList.Add(new SyncCurrency());
            //11.客户供应商分类
            bool isExists = false;
            if (ExistInCollet(ContextManager.sourceAuxList, "DistrictDTO") && ExistInCollet(ContextManager.targetAuxList, "DistrictDTO"))
            {
                isExists = true;
                // Marks the district as already queued, so the partner branch does not add it
                // twice.
                this.syncList.Add(new SyncDistrict());
            }
            if ((ExistInCollet(ContextManager.sourceAuxList, "PartnerDTO") && ExistInCollet(ContextManager.targetAuxList, "PartnerDTO"))
                || (ExistInCollet(ContextManager.sourceAuxList, "PartnerClassDTO") && ExistInCollet(ContextManager.targetAuxList, "PartnerClassDTO")))
            {
                if (!isExists)
                {
                    // Districts are queued ahead of partner classes when only the partner
                    // condition holds.
                    this.syncList.Add(new SyncDistrict());
                }
            
                // Partner classes are queued before partners, and both follow any district entry.
                this.syncList.Add(new SyncPartnerClass());

                //12. 客户供应商
                this.syncList.Add(new SyncPartner());

            }
            //15.科目档案
            this.syncList.Add(new SyncAccount());
            //16.项目档案
            if ((ExistInCollet(ContextManager.sourceAuxList, "ProjectDTO") && ExistInCollet(ContextManager.targetAuxList, "ProjectDTO")) ||
                (ExistInCollet(ContextManager.sourceAuxList, "ProjectClassDTO")
                && ExistInCollet(ContextManager.targetAuxList, "ProjectClassDTO")))
            {
                // Classes precede projects in execution order.
                this.syncList.Add(new SyncProjectClass());
                this.syncList.Add(new SyncProject());
            }

            //21.业务类型
            this.syncList.Add(new SyncDocType());

            // Marketing organisation is always synced; it has no auxiliary accounting check.
            this.syncList.Add(new SyncMarketingOrgan());

            //25.自定义资料
            this.syncList.Add(new SyncUserDefineArticleDict());
            // The dictionary entry is queued just before the articles, so it runs first.
            this.syncList.Add(new SyncUserDefineArticle());
            //26.现金流量项目分类
            this.syncList.Add(new SyncCashFlowItemClass());
            //27.现金流量项目
            this.syncList.Add(new SyncCashFlowItem());
            //28.单据
            if (this.syncConfigInfo.Doc.IsSyncDoc)
                this.syncList.Add(new SyncDoc());
        }




        #region 消息发送和处理
        /// <summary>
        /// Queues a Caption-type parameter on the running task, which listeners read as a progress
        /// line.
        /// </summary>
        public void AddMessageToListener(string caption)
        {
            SyncRunningTask.AddTaskPara(new TaskParameter
            {
                Name = caption,
                TaskType = TaskParameterType.Caption

            });
        }
        /// <summary>
        /// 添加下载任务
        /// </summary>
        /// <param name="caption"></param>
        /// <param name="taskPara"></param>
        public void AddDownTaskToListener(string caption, object taskPara)
        {
            // The payload object is serialized to bytes and queued as a DwonLoadTask-type
            // parameter.
            SyncRunningTask.AddTaskPara(new TaskParameter
            {
                Name = caption,
                TaskType = TaskParameterType.DwonLoadTask,
                Parameters = CommonHelper.SerializeObjectToByte(taskPara)
            });
        }
        /// <summary>
        /// 任务调度
        /// </summary>
        /// <param name="sender"></param>
        private void timer_Elapsed(object sender)
        {

            // Ticks run on thread-pool threads, so the lock keeps two overlapping ticks from
            // logging in at once. The work loops do not take this lock.
            lock (this)
            {
                try
                {
                    // Logs in again without first checking the session. Exceptions are logged
                    // rather than rethrown, since an unhandled exception in a timer callback would
                    // end the process.
                    LocalPubFun.SimulationLogin(currentAcc);
                    ContextManager.syncConfigInfo = syncConfigInfo;
                }
                catch (Exception ex)
                {
                    Logs.WriteLog(ex);
                }
            }

        }
        #endregion
    }
}
