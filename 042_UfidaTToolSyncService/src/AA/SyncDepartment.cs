/*
 * Copies department records from a source account set into the target one through
 * IDepartmentService. The constructor that takes a SyncManager registers the instance and queues a
 * FindList download task. GetSourceList then fetches that data through GetDownLoadData. The full
 * run Sync() walks the source list, sends each record through SetDTO and creates those marked New.
 * SetDTO looks the department up in the target by code and returns the existing row, or prepares a
 * copy for creation after recursively creating its parent through SyncReferDtoSelf. SyncReferDto
 * serves modules that reference a department, and all paths share the lazily loaded source list
 * cached in sourcealllist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{

    /// <summary>
    /// 同步 部门
    /// </summary>
    public class SyncDepartment : SyncBase, Ufida.T.Tool.Sync.Interface.AA.ISyncDepartment
    {
        /// <summary>
        /// Used by SetDTO to reload an existing target row by code; Sync(DepartmentDTO) fetches its
        /// own service instance instead.
        /// </summary>
        private IDepartmentService service = ServiceFactory.getService<IDepartmentService>();

        /// <summary>
        /// Cache of the whole source department list, filled on first need by the refer methods and
        /// replaced on each Sync(); every lookup scans it linearly.
        /// </summary>
        IList sourcealllist = null;

        /// <summary>
        /// Sets only the module name; unlike the SyncManager constructor it neither registers the
        /// instance nor queues a download task.
        /// </summary>
        public SyncDepartment() {
            ModelName = "基础档案-部门";

        }

        public IList GetSourceList(string strWhere)
        {
            return GetDownLoadData<IDepartmentService>("FindList") as IList;

        }

        /// <summary>
        /// Keys are the incoming IDs, so a duplicate ID makes Dictionary.Add throw; a value is null
        /// when the department was not found in the source or failed to sync.
        /// </summary>
        public Dictionary<string, DepartmentDTO> SyncReferDto(List<DepartmentDTO> list)
        {
            Dictionary<string, DepartmentDTO> dict = new Dictionary<string, DepartmentDTO>();
            foreach (DepartmentDTO dto in list)
            {
                dict.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dict;
        }

        /// <summary>
        /// Matches on Code and returns null when no source record has that code. For example, if
        /// the source department is non-leaf but the existing target row with the same code is a
        /// leaf, the mismatch is logged and null is returned.
        /// </summary>
        public DepartmentDTO SyncReferDto(DepartmentDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }

            bool find = false;

            ///获取源库中的dto
            foreach (DepartmentDTO sourceDto in sourcealllist)
            {
                if (dto.Code == sourceDto.Code)
                {
                    // From here on dto is a clone of the source record, so the caller's own field
                    // values are discarded.
                    dto = (DepartmentDTO)sourceDto.Clone();
                    find = true;
                    break;
                }
            }

            if (!find)
            {
                return null;
            }
            DepartmentDTO targetDTO = SetDTO(dto);
            {
                if (targetDTO != null)
                {
                    // Only a prepared copy is created; an existing target row is used as loaded.
                    // If the create fails, Sync returns null and the leaf checks below are
                    // skipped.
                    if (targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        targetDTO = Sync(targetDTO);
                    }
                    if (targetDTO != null)
                    {
                        // Marking it Unchanged lets callers attach it as a reference without it
                        // being submitted as a new record.
                        targetDTO.Status = DTOStatus.Unchanged;

                        ///判断是否是末级
                        if (!dto.IsEndNode && targetDTO.IsEndNode)
                        {
                            WriteErrLog(targetDTO, "发现部门:" + targetDTO.Code + "是末级，与源账套不对应");
                            return null;
                        }
                        if (dto.IsEndNode && !targetDTO.IsEndNode)
                        {
                            WriteErrLog(targetDTO, "发现部门：" + targetDTO.Code + "是非末级，与源账套不对应");
                            return null;
                        }
                    }
                }
            }
            return targetDTO;
        }

        /// <summary>
        /// Matches on ID, compared as upper-case strings. If nothing matches, the incoming dto
        /// itself goes to SetDTO, which recurses through parents so every ancestor is created
        /// before its child.
        /// </summary>
        public DepartmentDTO SyncReferDtoSelf(DepartmentDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (DepartmentDTO sourceDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == sourceDto.ID.ToString().ToUpper())
                {
                    dto = (DepartmentDTO)sourceDto.Clone();
                    break;
                }
            }

            DepartmentDTO targetDTO = SetDTO(dto);
            {
                if (targetDTO != null)
                {
                    if (targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        // A failed create returns null, so the child is not created under a
                        // parent that is missing in the target.
                        if (Sync(targetDTO) == null)
                        {
                            return null;
                        }
                    }

                    targetDTO.Status = DTOStatus.Unchanged;
                }
            }
            return targetDTO;
        }

        /// <summary>
        /// Registers with the manager and queues a FindList download whose filter keeps departments
        /// with idMarketingOrgan '1' or null.
        /// </summary>
        public SyncDepartment(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "基础档案-部门";
            DTO.StructRemoteServicePara task = new DTO.StructRemoteServicePara();
            task.Key = "IDepartmentService";
            task.typeOfInterface = typeof(IDepartmentService);
            task.methodName = "FindList";
            task.Caption = "基础档案-部门";
            task.methodArgs = new object[] { string.Empty, "idMarketingOrgan='1' or idMarketingOrgan is null" };
            this.syncManager = manager;
            AddTasksPara(task);

        }

        /// <summary>
        /// Each record is created independently; a failure is logged inside Sync(dto) and the loop
        /// continues.
        /// </summary>
        public void Sync(IList<DepartmentDTO> list)
        {
            foreach (DepartmentDTO dto in list)
            {
                Sync(dto);
            }
        }

        /// <summary>
        /// Success raises both this instance's counter and the Logs.DeptSucCount counter read by
        /// GetLogString. A failure raises both fail counters, logs the error and returns null.
        /// </summary>
        public DepartmentDTO Sync(DepartmentDTO dto)
        {
            try
            {
                IDepartmentService service = ServiceFactory.getService<IDepartmentService>();
                service.Create(dto);
                syncSucessCount++;
                Logs.DeptSucCount++;
            }
            catch (System.Exception ex)
            {
                syncFailCount++;
                Logs.DeptFailCount++;
                WriteErrLog(dto, Logs.HandleException(ex));
                dto = null;
            }
            return dto;
        }


        /// <summary>
        /// Same behaviour as SyncReferDto(List): keyed by incoming ID, with null values for
        /// departments that could not be synced.
        /// </summary>
        public Dictionary<string, DepartmentDTO> SyncReferDtoList(List<DepartmentDTO> list)
        {
            Dictionary<string, DepartmentDTO> dict = new Dictionary<string, DepartmentDTO>();
            foreach (DepartmentDTO dto in list)
            {
                dict.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return dict;
        }

        /// <summary>
        /// Does nothing when the AA range is NONE. Records for which SetDTO returns null (filtered
        /// out or parent failed) are skipped, and existing ones are left untouched.
        /// </summary>
        public override void Sync()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.NONE)
            {
                return;
            }
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (DepartmentDTO dto in sourcealllist)
                {
                    DepartmentDTO targetDTO = SetDTO(dto);

                    if (targetDTO != null && targetDTO.Status == DTOStatus.New)
                    {
                        Sync(targetDTO);
                    }
                }
            }
        }
        /// <summary>
        /// Besides logging the message, it appends the code to syncNoSucess_Codes as a comma list;
        /// after codes 01 and 02 it holds "01,02". It does not change the failure counters.
        /// </summary>
        void WriteErrLog(DepartmentDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("部门")
                .Append("；编号：").Append(dto.Code)
                .Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);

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



        /// <summary>
        /// Writes a summary only for the SELFSETTING range; the total is this instance's success
        /// plus failure count.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.SELFSETTING)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步部门成功，总共" + (syncSucessCount + syncFailCount) + "条部门")
                    .Append("， 同步成功" + syncSucessCount.ToString() + "条部门");
                if (syncNoSucess_Codes.Length > 0)
                    sb.Append("，没有成功的科目编号分别为： " + syncNoSucess_Codes.ToString());
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }
        }

        /// <summary>
        /// Unlike Synced, the totals come from the Logs.Dept counters, which Sync(dto) raises on
        /// every instance.
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" 同步部门成功，总共" + (Logs.DeptSucCount + Logs.DeptFailCount) + "条部门")
                .Append("， 同步成功" + Logs.DeptSucCount.ToString() + "条部门");
            if (syncNoSucess_Codes.Length > 0)
                sb.Append("，没有成功的科目编号分别为： " + syncNoSucess_Codes.ToString());
            return sb.ToString();
        }

        /// <summary>
        /// Returns null to skip the record, the existing target row when the code is already
        /// present, or a New copy ready for creation.
        /// </summary>
        public DepartmentDTO SetDTO(DepartmentDTO deptDto)
        {
            DepartmentDTO dto = (DepartmentDTO)deptDto.Clone();
            // The existence test is by code only, run as SQL text built around covertstr's result.
            bool isExits = DBNewOperate.IsTableHasData("select * from AA_Department where code ='" + this.covertstr(deptDto.Code) + "'");
            bool isAdd = true;


            ///在页面设置好的编码、名称。
            string settingcode = dto.Code;
            string settingname = dto.Name;

            bool isMutl = false;

            // The account option IsMultiMarketing equal to "1" switches on the multi-marketing
            // rules below.
            if (Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
            {
                isMutl = true;
            }
            else
            {
                isMutl = false;
            }


            if (isMutl) //如果是上市版本
            {
                // In that mode a source department tied to a marketing organ other than "1" is
                // skipped; callers treat the null as not syncable.
                if (deptDto.IdmarketingOrgan != null &&
                    deptDto.IdmarketingOrgan.ToString() != "1") //并且引用的是非上市账套
                {
                    return null; //则不引用  跳过
                }
            }

            if (isExits)
            {
                isAdd = false;
            }


            if (isAdd)
            {
                dto.Code = settingcode;
                dto.Name = settingname;
                // The new row gets an empty inid and no director, so the source's director link is
                // not carried over.
                dto.SetFieldValue("inid", string.Empty);
                dto.Iddirector = null;
                dto.Director = null;
                // The parent is resolved and created first. Its target ID replaces the source one,
                // and a failed parent aborts this department.
                if (dto.Parent != null)
                {
                    DepartmentDTO parent = SyncReferDtoSelf(dto.Parent);
                    if (parent == null)
                    {
                        WriteErrLog(dto, "需要同步的部门的" + dto.Name + "的上级同步出错");
                        return null;
                    }

                    dto.Parent = parent;
                    if (dto.Parent != null)
                    {
                        dto.Idparent = parent.ID;
                    }
                }


                // Without multi-marketing the organ link is cleared; with it every new department
                // is assigned organ "1".
                if (!isMutl)
                {
                    dto.IdmarketingOrgan = null;
                    dto.MarketingOrgan = null;
                }
                else
                {

                    dto.IdmarketingOrgan = "1";
                }

                dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                dto.Disabled = false;
            }
            else
            {
                // This branch runs only when isExits is true, so list is assigned. If FindList
                // returns several rows the last clone wins, and if it returns none the source copy
                // is returned.
                IList list = null;
                if (isExits)
                {
                    list = service.FindList("*", "Code ='" + this.covertstr(deptDto.Code) + "'");
                }
                foreach (DepartmentDTO dt in list)
                {
                    dto = (DepartmentDTO)dt.Clone();
                }
            }
            return dto;
        }
    }
}
