/*
 * Copies cash flow items from downloaded source data into the local data store. The constructor
 * that takes a SyncManager registers the object and queues one FindList task keyed "CashFlowItem",
 * whose result GetDownLoadData returns by that key. Unless the range is UPING, Sync() passes each
 * source item through SetDTO and creates those marked New. SetDTO treats an item whose Code
 * already exists in AA_CashFlowItem as existing and loads the local copy. Otherwise it resolves
 * the item class through SyncCashFlowItemClass, clears the account details and marks the item New.
 * SyncReferDto matches by ID instead of Code and returns the resolved item marked Unchanged.
 */
namespace Ufida.T.Tool.Sync.Service.AA
{
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using System.Text;
    using Ufida.T.Tool.Sync.Common;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Core;
    using Ufida.T.EAP.Aop;
    using ContextManager = Ufida.T.Tool.Sync.ContextManager;
    using Ufida.T.AA.Interface;
    using Ufida.T.AA.DTO;
    using Ufida.T.SM.Interface;
    using Ufida.T.SM.DTO;
    using Ufida.T.Tool.Sync.Interface;
    using Ufida.T.Tool.Sync.Service;
    using Ufida.T.Tool.Sync.DTO;
    using Ufida.T.AA.FI.Interface;
    using Ufida.T.AA.FI.DTO;

    public class SyncCashFlowItem : SyncBase
    {
        ICashFlowItemService service = ServiceFactory.getService<ICashFlowItemService>();
        /// <summary>
        /// Cached source list, loaded lazily by SyncReferDto and reloaded by Sync().
        /// </summary>
        IList sourcealllist;

        public SyncCashFlowItem()
        {
            this.ModelName = "现金流量项目";
        }
        /// <summary>
        /// Keys by the caller's ID string; a duplicate ID makes Dictionary.Add throw.
        /// </summary>
        public Dictionary<string, CashFlowItemDTO> SyncReferDto(List<CashFlowItemDTO> list)
        {
            Dictionary<string, CashFlowItemDTO> dic = new Dictionary<string, CashFlowItemDTO>();
            foreach (CashFlowItemDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dic;
        }


        /// <summary>
        /// IDs are compared as upper-cased strings, so "ab12" matches "AB12". When nothing matches,
        /// the caller's own DTO goes to SetDTO unchanged. A failed creation is logged by Sync, but
        /// the DTO is still returned.
        /// </summary>
        public CashFlowItemDTO SyncReferDto(CashFlowItemDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = this.GetDownLoadData("CashFlowItem") as IList;
            }
            // 上层可能传进来的ID不是用户指定的，可能是系统分配的，要重新设置
            foreach (CashFlowItemDTO sourceDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == sourceDto.ID.ToString().ToUpper())
                {
                    dto = (CashFlowItemDTO)sourceDto.Clone();
                    break;
                }
            }

            CashFlowItemDTO resultDto = this.SetDTO(dto);
            if (resultDto != null)
            {
                if (resultDto.Status == DTOStatus.New)
                {
                    this.Sync(resultDto);
                }
                // Marked Unchanged so the caller treats it as an existing reference.
                resultDto.Status = DTOStatus.Unchanged;
            }
            return resultDto;
        }

        #region 构造，获取数据

        public SyncCashFlowItem(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "现金流量项目";

            StructRemoteServicePara para_1 = new StructRemoteServicePara();
            para_1.Key = "CashFlowItem";
            para_1.Caption = "现金流量项目";
            para_1.typeOfInterface = typeof(Ufida.T.AA.FI.Interface.ICashFlowItemService);
            para_1.methodName = "FindList";
            // The "1=1" filter asks FindList for every item.
            para_1.methodArgs = new object[] { string.Empty, "1=1" };
            this.AddTasksPara(para_1);
        }

        #endregion

        #region 同步

        public void Sync(IList<CashFlowItemDTO> list)
        {
            foreach (CashFlowItemDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary>
        /// Exceptions from Create are counted and logged, not rethrown.
        /// </summary>
        public void Sync(CashFlowItemDTO dto)
        {
            ICashFlowItemService service = ServiceFactory.getService<ICashFlowItemService>();
            try
            {
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                syncFailCount++;
                this.WriteErrLog(dto, Logs.HandleException(ex));
            }
        }
        /// <summary>
        /// Failed codes are joined with commas in the order they fail; the first one has no leading
        /// comma.
        /// </summary>
        private void WriteErrLog(CashFlowItemDTO dto, string errmsg)
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append("现金流量项目").
                 Append("；编号：").
                 Append(dto.Code).
                 Append("；名称：").
                 Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);
            if (string.IsNullOrEmpty(this.syncNoSucess_Codes.ToString()))
            {
                this.syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                this.syncNoSucess_Codes.Append("," + dto.Code);
            }
            Common.Logs.WriteLog(strReturn.ToString());
        }
        #endregion

        #region 引用档案处理

        /// <summary>
        /// Does the same as the list overload of SyncReferDto.
        /// </summary>
        public Dictionary<string, CashFlowItemDTO> SyncReferDtoList(List<CashFlowItemDTO> list)
        {
            Dictionary<string, CashFlowItemDTO> dic = new Dictionary<string, CashFlowItemDTO>();
            foreach (CashFlowItemDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dic;
        }
        #endregion 引用档案处理

        #region Override functions
        public override void Sync()
        {
            // UPING ends the pass before any download data is read.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.UPING)
            {
                return;
            }
            this.sourcealllist = this.GetDownLoadData("CashFlowItem") as IList;
            if (this.sourcealllist != null && this.sourcealllist.Count > 0)
            {
                foreach (CashFlowItemDTO sourceDto in this.sourcealllist)
                {
                    CashFlowItemDTO dto = this.SetDTO(sourceDto);
                    // SetDTO returns existing items with the status FindFirst gives them, so only
                    // items that must be created reach Sync.
                    if (dto != null && dto.Status == DTOStatus.New)
                    {
                        this.Sync(dto);
                    }
                }
            }
        }

        public override void Synced()
        {
            // The summary is logged only in DOWNING mode; GetLogString returns the same text in
            // any mode.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.DOWNING)
            {
                StringBuilder strReturn = new StringBuilder();
                strReturn.Append(" 同步现金流量项目成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条现金流量项目").Append("， 同步成功" + syncSucessCount.ToString() + "条现金流量项目");
                if (syncNoSucess_Codes.Length > 0)
                {
                    strReturn.Append("，没有成功的现金流量项目编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(strReturn.ToString(), LogLevel.Info);
            }
        }


        public string GetLogString()
        {
            string returnMsg = string.Empty;
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(" 同步现金流量项目成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条现金流量项目").Append("， 同步成功" + syncSucessCount.ToString() + "条现金流量项目");
            if (syncNoSucess_Codes.Length > 0)
            {
                strReturn.Append("，没有成功的现金流量项目编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return strReturn.ToString();
        }

        public CashFlowItemDTO SetDTO(CashFlowItemDTO ciDto)
        {
            CashFlowItemDTO resultDto = (CashFlowItemDTO)ciDto.Clone();
            bool exists = DBNewOperate.IsTableHasData("select * from AA_CashFlowItem where code ='" + covertstr(ciDto.Code) + "'");

            bool bCreate = true;

            string oldCode = resultDto.Code;
            string oldName = resultDto.Name;
            if (exists)
            {
                bCreate = false;
            }
            if (bCreate)
            {
                resultDto.Code = oldCode;
                resultDto.Name = oldName;

                // The class is resolved, and possibly created, by its own syncer.
                // IdcashFlowItemClass is set only when that returns a class, so a null result
                // leaves the item with no class object and its ID unchanged.
                if (resultDto.CashFlowItemClass != null)
                {
                    SyncCashFlowItemClass syncItemClass = new SyncCashFlowItemClass() { syncConfigInfo = syncConfigInfo };
                    CashFlowItemClassDTO refitemClassDto = syncItemClass.SyncReferDto(resultDto.CashFlowItemClass);
                    resultDto.CashFlowItemClass = refitemClassDto;
                    if (resultDto.CashFlowItemClass != null)
                    {
                        resultDto.IdcashFlowItemClass = refitemClassDto.ID;
                    }
                }
                // The source item's account detail lines are dropped, so the item is created
                // without them.
                resultDto.CashItemAccountDetails.Clear();
                resultDto.Status = DTOStatus.New;

            }
            else
            {
                int temp0 = 0;
                // The clone is replaced by the local item with the same Code. The out count is not
                // used.
                resultDto = (CashFlowItemDTO)service.FindFirst(out temp0, resultDto, "Code ='" + covertstr(ciDto.Code) + "'", 2);
            }
            return resultDto;
        }
        #endregion
    }
}
