/*
 * Copies cash-flow item classes from a downloaded source list into the target database, creating
 * only those whose code the target table lacks. The constructor that takes a manager registers the
 * instance and queues a FindList download keyed "CashFlowItemClass"; Sync() later reads that
 * download and passes each entry through SetDTO, creating those marked New. SetDTO resolves a new
 * entry's parent through SyncReferDtoSelf, which finds the parent in the shared cached source list
 * and creates it if needed, so a parent's Create runs before its child's. Successes and failures
 * are counted, and failing codes collect into a list that Synced reports when the range is Self.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.Domains;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP.DBLayer;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncCashFlowItemClass : SyncBase
    {
        /// <summary>
        /// Used by SetDTO to read existing target rows; Sync(dto) fetches its own service instance
        /// for Create.
        /// </summary>
        ICashFlowItemClassService service = ServiceFactory.getService<ICashFlowItemClassService>();
        /// <summary>
        /// Source records from the download, shared by every lookup method; loaded on first use by
        /// the refer methods and reloaded by Sync().
        /// </summary>
        IList sourcealllist;
        public SyncCashFlowItemClass()
        {
            this.ModelName = "现金流量项目大类";
        }

        /// <summary>
        /// Maps each input ID string to its synced result, which is null when the leaf flags
        /// disagree; Dictionary.Add throws on a repeated ID.
        /// </summary>
        public Dictionary<string, CashFlowItemClassDTO> SyncReferDto(List<CashFlowItemClassDTO> list)
        {
            Dictionary<string, CashFlowItemClassDTO> dictResult = new Dictionary<string, CashFlowItemClassDTO>();
            foreach (CashFlowItemClassDTO dto in list)
            {
                dictResult.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dictResult;
        }

        /// <summary>
        /// 同步参照的现金流量项目大类
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public CashFlowItemClassDTO SyncReferDto(CashFlowItemClassDTO dto)
        {
            if (this.sourcealllist == null)
            {
                // Loaded once and then reused, so repeated reference lookups do not refetch the
                // download.
                sourcealllist = (this.GetDownLoadData("CashFlowItemClass") as IList);
            }
            // IDs are compared as upper-cased strings, so "ab12" matches "AB12"; with no match the
            // caller's dto goes to SetDTO unchanged.
            foreach (CashFlowItemClassDTO ssDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == ssDto.ID.ToString().ToUpper())
                {
                    dto = (CashFlowItemClassDTO)ssDto.Clone();
                    break;
                }
            }
            CashFlowItemClassDTO syncDto = SetDTO(dto);
            if (syncDto != null)
            {
                // Only New entries are created; entries already in the target come back as the
                // target copy.
                if (syncDto.Status == DTOStatus.New)
                {
                    this.Sync(syncDto);
                }
                // Marked Unchanged so the returned DTO is not treated as still pending.
                syncDto.Status = DTOStatus.Unchanged;
            }

            //判断类型是否一致
            if (dto.IsEndNode == false && syncDto.IsEndNode == true)
            {
                WriteErrLog(syncDto, "发现现金流量项目大类:" + syncDto.Code + "是末级，与源账套不对应");
                return null;
            }
            // The source's IsEndNode must equal the resolved entry's; a mismatch either way is
            // logged and yields null for that reference.
            if (dto.IsEndNode == true && syncDto.IsEndNode == false)
            {
                WriteErrLog(syncDto, "发现现金流量项目大类：" + syncDto.Code + "是非末级，与源账套不对应");
                return null;
            }                            
            return syncDto;
        }

        /// <summary>
        /// 同步参照的现金流量项目大类
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public CashFlowItemClassDTO SyncReferDtoSelf(CashFlowItemClassDTO dto)
        {
            // Same lookup and create path as SyncReferDto but without the leaf check; SetDTO uses
            // it for parents, so a parent is never rejected on its IsEndNode flag.
            if (this.sourcealllist == null)
            {
                sourcealllist = (this.GetDownLoadData("CashFlowItemClass") as IList);
            }
            foreach (CashFlowItemClassDTO ssDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == ssDto.ID.ToString().ToUpper())
                {
                    dto = (CashFlowItemClassDTO)ssDto.Clone();
                    break;
                }
            }
            CashFlowItemClassDTO syncDto = SetDTO(dto);
            if (syncDto != null)
            {
                if (syncDto.Status == DTOStatus.New)
                {
                    this.Sync(syncDto);
                }
                syncDto.Status = DTOStatus.Unchanged;

            }

            return syncDto;
        }

        public SyncCashFlowItemClass(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "现金流量项目大类";

            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "CashFlowItemClass";
            para.Caption = "现金流量项目大类";
            para.typeOfInterface = typeof(ICashFlowItemClassService);
            para.methodName = "FindList";
            // "1=1" is a where-condition that matches every row, so the whole source table is
            // downloaded.
            para.methodArgs = new object[] { string.Empty, "1=1" };
            this.AddTasksPara(para);
        }
        public void Sync(IList<CashFlowItemClassDTO> list)
        {
            foreach (CashFlowItemClassDTO dto in list)
            {
                this.Sync(dto);
            }
        }
        /// <summary>
        /// Each call adds exactly one to either the success or the failure count, which Synced sums
        /// into the total.
        /// </summary>
        public void Sync(CashFlowItemClassDTO dto)
        {
            try
            {
                ICashFlowItemClassService service = ServiceFactory.getService<ICashFlowItemClassService>();
                service.Create(dto);
                this.syncSucessCount++;
            }
            catch (Exception e)
            {
                this.syncFailCount++;
                WriteErrLog(dto, Logs.HandleException(e));
            }

        }

        /// <summary>
        /// Writes the error to the log and appends the code to the failure list, with a comma only
        /// from the second entry on: "A01", then "A01,A02".
        /// </summary>
        private void WriteErrLog(CashFlowItemClassDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("现金流量项目分类")
            .Append("；编号：").Append(dto.Code)
            .Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);

            //记录失败的编号
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }
            //日志记录
            Logs.WriteLog(sb.ToString());
        }

        public Dictionary<string, CashFlowItemClassDTO> SyncReferDtoList(List<CashFlowItemClassDTO> list)
        {
            Dictionary<string, CashFlowItemClassDTO> dictResult = new Dictionary<string, CashFlowItemClassDTO>();
            foreach (CashFlowItemClassDTO dto in list)
            {
                dictResult.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dictResult;
        }
        /// <summary>
        /// With range NoSync nothing is read or written; here the statuses of the processed entries
        /// are left as SetDTO set them.
        /// </summary>
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.NoSync)
            {
                return;
            }
            sourcealllist = (this.GetDownLoadData("CashFlowItemClass") as IList);
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (CashFlowItemClassDTO dto in sourcealllist)
                {
                    CashFlowItemClassDTO syncDto = this.SetDTO(dto);
                    if (syncDto != null)
                    {
                        if (syncDto.Status == DTOStatus.New)
                        {
                            this.Sync(syncDto);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Total is successes plus failures, for example 8 created and 2 failed give "10".
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Self)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步现金流量项目分类成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条")
                .Append("， 同步成功" + syncSucessCount.ToString() + "条");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的项目分类编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sb.ToString(), LogLevel.INFO);
            }
        }


        /// <summary>
        /// 设置DTO
        /// </summary>
        /// <param name="csDto"></param>
        /// <returns></returns>
        public CashFlowItemClassDTO SetDTO(CashFlowItemClassDTO csDto)
        {
            // All edits go to the result of Clone; csDto itself is only read.
            CashFlowItemClassDTO dto = (CashFlowItemClassDTO)csDto.Clone();
            // Existence is decided by code alone, passed through covertstr before it goes into the
            // query.
            bool hasData = DBNewOperate.IsTableHasData("select * from AA_CashFlowItemClass where code ='" + this.covertstr(csDto.Code) + "'");
            bool isNew = true;
            string tempCode = dto.Code;
            string tempName = dto.Name;
            if (hasData)
            {
                isNew = false;
            }
            if (isNew)
            {
                dto.Code = tempCode;
                dto.Name = tempName;
                if (dto.Parent != null)
                {

                    // Recursion walks up the parent chain; if the lookup returns null, Parent is
                    // cleared and Idparent keeps the cloned value.
                    CashFlowItemClassDTO parentDto = this.SyncReferDtoSelf(dto.Parent);
                    dto.Parent = parentDto;
                    if (dto.Parent != null)
                    {
                        dto.Idparent = parentDto.ID;
                    }
                }
                dto.Status = DTOStatus.New;
            }
            else
            {
                IList dtoarray = null;

                if (hasData)
                {
                    // For an existing code the result becomes a clone of the target row with that
                    // code, carrying the target's own ID and status.
                    dtoarray = service.FindList("*", "Code ='" + this.covertstr(csDto.Code) + "'");
                }
                foreach (CashFlowItemClassDTO ssDto in dtoarray)
                {
                    dto = (CashFlowItemClassDTO)ssDto.Clone();
                }
            }
            return dto;
        }
    }
}
