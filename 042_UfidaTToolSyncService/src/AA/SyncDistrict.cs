/*
 * Copies district (region) records from the source account set into the target through
 * IDistrictService. The SyncManager constructor queues a FindList download for all districts.
 * Sync() walks that list, passes each record through SetDTO and creates those marked New. SetDTO
 * checks the target by code and either reloads the existing row or prepares a New copy, creating
 * its parent first via SyncReferDtoSelf, which recurses up the hierarchy. The source list is
 * cached in sourcealllist and loaded on first need.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{

    /// <summary>
    /// 同步 地区层级
    /// </summary>
    public class SyncDistrict : SyncBase
    {
        /// <summary>
        /// Used both to create districts in Sync(dto) and to reload existing rows in SetDTO.
        /// </summary>
        public IDistrictService service = ServiceFactory.getService<IDistrictService>();
        /// <summary>
        /// Cache of the whole source district list, filled lazily by the refer methods and replaced
        /// on each Sync().
        /// </summary>
        IList sourcealllist = null;

        public SyncDistrict()
        {
            ModelName = "基础档案-地区";
        }

        /// <summary>
        /// 同步地区
        /// </summary>
        /// <param name="manager"></param>
        public SyncDistrict(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "基础档案-地区";
            // The "1=1" filter downloads every district, with no marketing-organ restriction as in
            // departments.
            DTO.StructRemoteServicePara task = new DTO.StructRemoteServicePara();
            task.Key = "IDistrictService";
            task.typeOfInterface = typeof(IDistrictService);
            task.methodName = "FindList";
            task.Caption = "基础档案-地区";
            task.methodArgs = new object[] { string.Empty, "1=1" };
            this.syncManager = manager;
            AddTasksPara(task);
            manager.syncList.Add(this);
        }

        public IList GetSourceList(string strWhere)
        {
            return GetDownLoadData<IDistrictService>("FindList") as IList;
        }

        /// <summary>
        /// Returns the existing target row when the code is present, otherwise a New copy with an
        /// empty inid and the parent's target ID. Returns null when the parent could not be synced.
        /// </summary>
        public DistrictDTO SetDTO(DistrictDTO disDto)
        {
            DistrictDTO dto = (DistrictDTO)disDto.Clone();
            // Existence is tested by code only, with SQL text built around covertstr's result.
            bool isExits = DBNewOperate.IsTableHasData("select top 1 1  from AA_District where code ='" + this.covertstr(disDto.Code) + "'");
            bool isAdd = true;


            ///在页面设置好的编码、名称。
            string settingcode = dto.Code;
            string settingname = dto.Name;

            if (isExits)
            {
                isAdd = false;
            }


            if (isAdd)
            {
                dto.Code = settingcode;
                dto.Name = settingname;
                dto.SetFieldValue("inid", string.Empty);
                dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
                if (dto.Parent != null)
                {
                    // Creating the parent first means a multi-level tree is built from the root
                    // down as each child asks for its parent.
                    DistrictDTO parent = SyncReferDtoSelf(dto.Parent);
                    if (parent == null)
                    {
                        WriteErrLog(dto, "需要同步的地区的" + dto.Name + "的上级同步出错");
                        return null;
                    }
                    dto.Parent = parent;
                    if (dto.Parent != null)
                    {
                        dto.Idparent = parent.ID;
                    }
                }
                dto.Disabled = false;
            }
            else
            {
                // Reached only when isExits is true, so list is assigned. With several rows the
                // last clone wins, and with none the source copy is returned.
                IList list = null;
                if (isExits)
                {
                    list = service.FindList("*", "Code ='" + this.covertstr(dto.Code) + "'");
                }
                foreach (DistrictDTO dt in list)
                {
                    dto = (DistrictDTO)dt.Clone();
                }
            }
            return dto;
        }

        /// <summary>
        /// Matches the source record on ID, ignoring case. The parent is created when missing and
        /// then marked UNCHANGED; null is returned when that create fails.
        /// </summary>
        public DistrictDTO SyncReferDtoSelf(DistrictDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (DistrictDTO sourceDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == sourceDto.ID.ToString().ToUpper())
                {
                    dto = (DistrictDTO)sourceDto.Clone();
                    break;
                }
            }

            DistrictDTO targetDTO = SetDTO(dto);
            {
                if (targetDTO != null)
                {
                    if (targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        // Sync returns nothing, so a change in syncFailCount is the only sign of
                        // failure. For example, a count of 2 before and 3 after means the create
                        // threw.
                        var failCount = this.syncFailCount;
                        Sync(targetDTO);
                        if (this.syncFailCount != failCount)
                        {
                            return null;
                        }
                    }

                    targetDTO.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
                }
            }
            return targetDTO;
        }

        /// <summary>
        /// Uses the same ID match as SyncReferDtoSelf. Unlike it, this method returns the DTO
        /// marked Unchanged whether or not the create succeeded.
        /// </summary>
        public DistrictDTO SyncReferDto(DistrictDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (DistrictDTO sourceDto in sourcealllist)
            {
                if (dto.ID.ToString().ToUpper() == sourceDto.ID.ToString().ToUpper())
                {
                    dto = (DistrictDTO)sourceDto.Clone();
                    break;
                }
            }
            DistrictDTO targetDTO = SetDTO(dto);
            


            if (targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
            {
                Sync(targetDTO);
            }

            targetDTO.Status = Ufida.T.EAP.Domains.DTOStatus.Unchanged;
            
            return targetDTO;
        }



        /// <summary>
        /// Skipped when the AA range is NONE. Records that SetDTO rejects or that already exist are
        /// not created.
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
                foreach (DistrictDTO dto in sourcealllist)
                {
                    DistrictDTO targetDTO = SetDTO(dto);
                    if (targetDTO != null && targetDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                    {
                        Sync(targetDTO);
                    }
                }
            }
        }

        /// <summary>
        /// Each district is created independently and failures do not stop the loop.
        /// </summary>
        public void Sync(IList<DistrictDTO> list)
        {
            foreach (DistrictDTO dto in list)
            {
                Sync(dto);
            }
        }

        /// <summary>
        /// Failures are logged and counted but not rethrown, and nothing is returned, so callers
        /// can tell a failure only by syncFailCount.
        /// </summary>
        public void Sync(DistrictDTO dto)
        {
            try
            {
                service.Create(dto);
                syncSucessCount++;
            }
            catch (System.Exception ex)
            {
                syncFailCount++;

                WriteErrLog(dto, Logs.HandleException(ex));
            }
        }

        /// <summary>
        /// Logs the message and appends the code to the comma-separated syncNoSucess_Codes; the
        /// failure counter is raised by the caller.
        /// </summary>
        private void WriteErrLog(DistrictDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("地区")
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
        /// Writes a summary only for the SELFSETTING range; the total is failures plus successes of
        /// this instance.
        /// </summary>
        public override void Synced()
        {
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.SELFSETTING)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(" 同步地区成功，总共" + (syncFailCount + syncSucessCount) + "条地区")
                    .Append("， 同步成功" + syncSucessCount.ToString() + "条地区");
                if (syncNoSucess_Codes.Length > 0)
                    sb.Append("，没有成功的地区编号分别为： " + syncNoSucess_Codes.ToString());
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }
        }

        /// <summary>
        /// Unlike the department version, the totals come from this instance's counters, not from
        /// shared Logs counters.
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(" 同步地区成功，总共" + (syncFailCount + syncSucessCount) + "条地区")
                .Append("， 同步成功" + syncSucessCount.ToString() + "条地区");
            if (syncNoSucess_Codes.Length > 0)
                sb.Append("，没有成功的地区编号分别为： " + syncNoSucess_Codes.ToString());
            return sb.ToString();
        }
    }
}
