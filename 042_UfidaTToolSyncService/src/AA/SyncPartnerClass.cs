/*
 * Copies partner classes from a downloaded source set into the target account through
 * IPartnerClassService. The constructor that takes a manager registers the instance with
 * SyncManager and hands AddTasksPara a FindList call filtered to marketing organ '1' or no organ;
 * GetSourceList later reads that download back. Sync() walks the whole source list, and SetDTO
 * decides for each class whether the target already has it by code or it must be built as new. New
 * classes are created one at a time, so a parent made through SyncReferDtoSelf exists before its
 * child. Counts and failed codes build up on the instance and on Logs, and Synced or GetLogString
 * turn them into a summary.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.BAP.Base;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 往来单位分类
    /// </summary>
    public class SyncPartnerClass : SyncBase
    {
        /// <summary>
        /// Source classes, loaded on first use by SyncReferDtoSelf or SyncReferDto; Sync() reloads
        /// it on every run.
        /// </summary>
        IList sourcealllist;
        /// <summary>
        /// Target-account service, used both for the code lookup of existing classes and for
        /// Create.
        /// </summary>
        public IPartnerClassService service = ServiceFactory.getService<IPartnerClassService>();

        public SyncPartnerClass()
        {
            ModelName = "基础档案-往来单位分类";
        }

        public SyncPartnerClass(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "基础档案-往来单位分类";

            
            // Describes the download as a remote call: FindList on IPartnerClassService with an
            // empty first argument and a filter keeping classes of marketing organ '1' or with no
            // organ.
            StructRemoteServicePara _para = new StructRemoteServicePara();
            _para.Key = "IPartnerClassService";
            _para.typeOfInterface = typeof(IPartnerClassService);
            _para.methodName = "FindList";
            _para.Caption = "基础档案-往来单位分类";
            _para.methodArgs = new object[2];
            _para.methodArgs[0] = string.Empty;
            _para.methodArgs[1] = "IdMarketingOrgan='1' or IdMarketingOrgan is null";

            syncManager = manager;
            AddTasksPara(_para);
            manager.syncList.Add(this);
        }

        public IList GetSourceList(string strWhere)
        {
            // The as cast yields null when the stored download is not a list.
            return GetDownLoadData<IPartnerClassService>("FindList") as IList;
        }


        /// <summary>
        /// 设置往来单位分类DTO
        /// </summary>
        /// <param name="pcDto"></param>
        /// <returns></returns>
        public PartnerClassDTO SetDTO(PartnerClassDTO pcDto)
        {
            // Works on a clone so the entry in sourcealllist stays untouched. Whether the class
            // exists in the target is decided by code alone, through a one-row query on
            // AA_PartnerClass.
            PartnerClassDTO pcDtoNew = (PartnerClassDTO)pcDto.Clone();
            bool isExistDt = DBNewOperate.IsTableHasData("select top  1 1  from AA_PartnerClass where code ='" + covertstr(pcDto.Code) + "'");

            bool isUpdate = true;
            if (isExistDt)
            {
                isUpdate = false;
            }
            bool IsMultiMarketing = false;
            // Multi-marketing mode is read from the APP account option, and only the exact value
            // "1" turns it on.
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
            {
                IsMultiMarketing = true;
            }
            else
            {
                IsMultiMarketing = false;
            }

            // In multi-marketing mode, a class owned by any organ other than "1" is dropped with
            // null. Sync() skips a null result, and SyncReferDtoSelf passes it back, so a child
            // reports its parent as failed.
            if (IsMultiMarketing && pcDtoNew.IdMarketingOrgan != null && pcDtoNew.IdMarketingOrgan.ToString() != "1")
            {
                return null;
            }

            if (isExistDt)
            {
                isUpdate = false;
            }
            // New-class branch. Example: for source class "0201" whose parent "02" is not yet in
            // the target, the parent goes through SyncReferDtoSelf, which creates "02" first and
            // returns it. "0201" then takes both Parent and Idparent from that result.
            if (isUpdate)
            {
                if (pcDtoNew.Parent != null)
                {
                    PartnerClassDTO pcParentDto = SyncReferDtoSelf(pcDtoNew.Parent);
                    if (pcParentDto == null)
                    {
                        // A parent that cannot be prepared or created makes the child fail too.
                        // The child's code joins the failed list, but no counter changes here.
                        WriteErrLog(pcDtoNew, "需要同步的往来单位分类" + pcDtoNew.Name + "的上级分类同步出错");
                        return null;
                    }
                    pcDtoNew.Parent = pcParentDto;
                    if (pcDtoNew.Parent != null)
                    {
                        pcDtoNew.Idparent = pcParentDto.ID;
                    }
                }
                // Status New is what makes Sync() and SyncReferDtoSelf call Create.
                pcDtoNew.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                pcDtoNew.Disabled = false;

                // Organ ownership follows the target: cleared when multi-marketing is off, forced
                // to "1" when it is on.
                if (!IsMultiMarketing)
                {
                    pcDtoNew.IdMarketingOrgan = null;
                    pcDtoNew.MarketingOrgan = null;
                }
                else
                {
                    pcDtoNew.IdMarketingOrgan = "1";
                }
            }
            else
            {
                // Existing class: the target's own record replaces the source copy, so its ID is
                // the one callers link to. If several rows come back, the last one wins, and the
                // status is left as FindList returned it.
                foreach (object pcObj in service.FindList("*", "Code ='" + covertstr(pcDto.Code) + "'"))
                {
                    pcDtoNew = (PartnerClassDTO)((PartnerClassDTO)pcObj).Clone();
                }
            }
            return pcDtoNew;
        }

        /// <summary>
        /// Finds the parent by ID in the source list (case-insensitive), prepares it with SetDTO
        /// and creates it if new. If the ID is not found, the passed DTO is used as it is. The
        /// result is marked Unchanged so callers do not create it again; null when the create fails.
        /// </summary>
        public PartnerClassDTO SyncReferDtoSelf(PartnerClassDTO dto)
        {
            // Loads the list lazily, so a parent lookup made before Sync() still has source data.
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            //首先去当前集合里取得当前ID的实体

            foreach (PartnerClassDTO thePartnerClassDTO in sourcealllist)
            {


                if (dto.ID.ToString().ToUpper() == thePartnerClassDTO.ID.ToString().ToUpper())
                {
                    dto = (PartnerClassDTO)thePartnerClassDTO.Clone();
                    break;
                }
            }
            PartnerClassDTO pcDto = SetDTO(dto);
            if (pcDto != null)
            {
                if (pcDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    // Sync(PartnerClassDTO) returns nothing, so a failed Create is detected by the
                    // failure counter changing during the call.
                    var failCount = this.syncFailCount;
                    Sync(pcDto);
                    if (this.syncFailCount != failCount)
                    {
                        return null;
                    }
                }
                pcDto.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            }
            return pcDto;
        }

        /// <summary>
        /// Resolves a class by exact, case-sensitive Code instead of ID, returning null when the
        /// source list has no such code. Otherwise it prepares the class with SetDTO, creates it
        /// when it is new, and returns it marked Unchanged whether or not the create succeeded.
        /// </summary>
        public PartnerClassDTO SyncReferDto(PartnerClassDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }

            bool IsFind = false;
            foreach (PartnerClassDTO thePartnerClassDTO in sourcealllist)
            {

                if (dto.Code == thePartnerClassDTO.Code)
                {
                    dto = (PartnerClassDTO)thePartnerClassDTO.Clone();
                    IsFind = true;
                    break;
                }
            }

            if (!IsFind)
            {
                return null;
            }

            PartnerClassDTO pcDto = SetDTO(dto);
            if (pcDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
            {
                Sync(pcDto);
            }
            pcDto.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            return pcDto;
        }

        public override void Sync()
        {
            bool IsPartnerClass = false;
            // Nothing is synced unless the target account has partner classes turned on, that is,
            // AA option IsPartnerClass equal to "1".
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("AA", "IsPartnerClass").Value == "1")
            {
                IsPartnerClass = true;
            }
            else
            {
                IsPartnerClass = false;
            }
            if (!IsPartnerClass)
            {
                return;
            }
            // With the AA range set to AARange.所有, this step returns without doing anything.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == DTO.AARange.所有)
            {
                return;
            }

            // Reloads the source list even if a reference lookup already cached it.
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null)
            {
                if (sourcealllist.Count > 0)
                {
                    foreach (PartnerClassDTO thePartnerClassDTO in sourcealllist)
                    {
                        PartnerClassDTO pcDto = SetDTO(thePartnerClassDTO);
                        if (pcDto != null)
                        {
                            // Each new class is created at once rather than batched. A parent
                            // created earlier in this loop, directly or through recursion,
                            // therefore already exists when its own turn comes. SetDTO then sends
                            // it to the lookup branch, which never sets New, so it is not created
                            // twice.
                            if (pcDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                            {
                                Sync(pcDto);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates the given DTOs in list order through the single-item Sync. A failure is logged
        /// for that item and does not stop the loop.
        /// </summary>
        public void Sync(IList<PartnerClassDTO> list)
        {
            foreach (PartnerClassDTO dto in list)
            {
                Sync(dto);
            }
        }

        public void Sync(PartnerClassDTO dto)
        {
            try
            {
                // Any exception from Create is caught, counted on both this instance and Logs, and
                // logged with the class code and name; it is not rethrown.
                service.Create(dto);
                syncSucessCount++;
                Logs.PartnerClsSucCount++;
            }
            catch (System.Exception ex)
            {
                syncFailCount++;
                Logs.PartnerClsFailCount++;
                WriteErrLog(dto, Logs.HandleException(ex));
            }
        }
        private void WriteErrLog(PartnerClassDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("往来单位分类")
              .Append("；编号：" + dto.Code)
              .Append("；名称：" + dto.Name)
              .AppendLine(System.Environment.NewLine + "错误原因：" + errmsg);

            // Failed codes form a comma-separated list: first "A1", then "A1,A2".
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }


            Logs.WriteLog(sb.ToString());
        }
        public override void Synced()
        {
            // The summary is written only when the range is AARange.仅基础档案. The total is successes
            // plus failures, so 8 created and 2 failed gives a total of 10.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == DTO.AARange.仅基础档案)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步往来单位分类成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条往来单位分类")
                    .Append("， 同步成功" + syncSucessCount.ToString() + "条往来单位分类");
                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的往来单位分类编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }

        }

        /// <summary>
        /// 同步完成后，写日志
        /// </summary>
        public string GetLogString()
        {
            // Uses the Logs counters instead of this instance's, so the figures cover everything
            // added to PartnerClsSucCount and PartnerClsFailCount. The failed codes still come
            // from this instance.
            StringBuilder sb = new StringBuilder();
            sb.Append(" 同步往来单位分类成功，总共" + (Logs.PartnerClsSucCount + Logs.PartnerClsFailCount).ToString() + "条往来单位分类")
                .Append("， 同步成功" + Logs.PartnerClsSucCount.ToString() + "条往来单位分类");
            if (syncNoSucess_Codes.Length > 0)
            {
                sb.Append("，没有成功的往来单位分类编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return sb.ToString();
        }

    }
}
