/*
 * Copies measurement unit groups from a source system into the target through IUnitGroupService,
 * creating a group only when AA_UnitGroup has no row with the same name. The constructor that
 * takes a SyncManager queues a remote FindList fetch keyed "UnitGroup". Sync() reads that list
 * together with the unit list downloaded under "IUnitService", attaches each unit to its group's
 * UnitDTOs marked New, and then creates the groups SetDTO marked New. SyncReferDto resolves single
 * groups for SyncUnit with a lazily cached source list, and SetDTO decides between a new group and
 * an existing group of the same name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.AopBase;
using System.Collections;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.BE;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.PE;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.GL.Interface;
using Ufida.T.GL.BE;
using Ufida.T.GL.DTO;
using System.Text;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 计量单位组
    /// </summary>
    public class SyncUnitGroup : SyncBase
    {
        #region 变量
        /// <summary>
        /// Cached source groups; null until first loaded by SyncReferDto or Sync().
        /// </summary>
        IList sourcealllist = null;
        /// <summary>
        /// Source units used only by Sync() to fill each group's UnitDTOs.
        /// </summary>
        IList sourceallunitlist = null;
        /// <summary>
        /// Groups marked New; Synced reports their count as the total attempted.
        /// </summary>
        IList<UnitGroupDTO> targetlist = new List<UnitGroupDTO>();
        IUnitGroupService service = ServiceFactory.getService<IUnitGroupService>();
        #endregion

        #region 参与同步方法
        /// <summary>
        /// 不参与同步执行，获取数据用
        /// </summary>
        public SyncUnitGroup()
        {
            ModelName = "计量单位组";
        }

        #region 供升级工具调用的方法
        /// <summary>
        /// 同步关联对象
        /// </summary>
        /// <param name="list"></param>
        /// <returns>key：原来对象ID value:目标对象</returns>
        public Dictionary<string, UnitGroupDTO> SyncReferDto(List<UnitGroupDTO> list)
        {
            Dictionary<string, UnitGroupDTO> dic = new Dictionary<string, UnitGroupDTO>();
            foreach (var item in list)
            {
                // Keys are the IDs passed in and values are the target DTOs; a repeated ID makes
                // Dictionary.Add throw.
                dic.Add(item.ID.ToString(), SyncReferDto(item));
            }

            return dic;
        }

        /// <summary>
        /// 同步关联对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns>目标对象</returns>
        public UnitGroupDTO SyncReferDto(UnitGroupDTO dto)
        {
            // Loaded once per instance, so a new SyncUnitGroup loads it again.
            if (sourcealllist == null)
            {
                sourcealllist = GetDownLoadData("UnitGroup") as IList;
            }

            //取出原对象信息ID代码 2017-6-30
            foreach (UnitGroupDTO item in sourcealllist)
            {
                // IDs are compared as upper-cased strings; without a match, the caller's DTO is
                // used as given.
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as UnitGroupDTO;
                    break;
                }
            }

            //设置目标数据
            UnitGroupDTO determineDto = SetDTO(dto);

            if (determineDto.Status == DTOStatus.New)
            {
                // Only a group with no same-name row in the target is created here.
                Sync(determineDto);
            }
            // Reset after the create attempt so the returned group reads as existing.
            determineDto.Status = DTOStatus.Unchanged;

            return determineDto;
        }
        #endregion

        /// <summary>
        /// 带参，参与同步执行
        /// </summary>
        /// <param name="manager"></param>
        public SyncUnitGroup(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "计量单位组";
            //获取源数据参数
            StructRemoteServicePara para = new StructRemoteServicePara();
            // The key "UnitGroup" is the one GetDownLoadData reads back in Sync() and
            // SyncReferDto.
            para.Key = "UnitGroup";
            para.Caption = "计量单位组";
            para.typeOfInterface = typeof(IUnitGroupService);
            para.methodName = "FindList";
            para.methodArgs = new object[2] { string.Empty, "1=1" };
            AddTasksPara(para);
        }
        #endregion
        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<UnitGroupDTO> list)
        {
            foreach (UnitGroupDTO item in list)
            {
                Sync(item);
            }
        }
        /// <summary>
        /// 同步
        /// </summary>
        /// <param name="dto"></param>
        public void Sync(UnitGroupDTO dto)
        {
            try
            {
                service.Create(dto);
                // Counts only creates that did not throw.
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("计量单位组").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name)
                    .AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
                // Failed codes are joined with commas, with no comma before the first code.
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

        }

        /// <summary>
        /// 同步关联对象
        /// </summary>
        /// <param name="list"></param>
        /// <returns>key：原来对象ID value:目标对象</returns>
        public Dictionary<string, UnitGroupDTO> SyncReferDtoList(List<UnitGroupDTO> list)
        {
            Dictionary<string, UnitGroupDTO> dic = new Dictionary<string, UnitGroupDTO>();
            foreach (var item in list)
            {
                // Same loop as SyncReferDto(List), with the same duplicate-key rule.
                dic.Add(item.ID.ToString(), SyncReferDto(item));
            }

            return dic;
        }

        #region 重载方法
        public override void Sync()
        {
            sourcealllist = GetDownLoadData("UnitGroup") as IList;
            // This key is the one SyncUnit's constructor queues for units.
            sourceallunitlist = GetDownLoadData("IUnitService") as IList;

            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (UnitGroupDTO item in sourcealllist)
                {
                    // Every unit is scanned for every group; for example, a group with ID x
                    // gathers each unit whose IdunitGroup reads x when compared by upper-cased
                    // strings.
                    foreach (UnitDTO unItem in sourceallunitlist)
                    {
                        // Units with no group are skipped here.
                        if (unItem.IdunitGroup != null && unItem.IdunitGroup.ToString().ToUpper() == item.ID.ToString().ToUpper())
                        {
                            // Marked New so they travel as new children of the group DTO passed to
                            // Create.
                            unItem.Status = DTOStatus.New;
                            item.UnitDTOs.Add(unItem);
                        }
                    }
                    // SetDTO clones the group, so the units attached above come along in the
                    // target DTO.
                    UnitGroupDTO targetDTO = SetDTO(item);
                    if (targetDTO.Status == DTOStatus.New)
                    {
                        targetlist.Add(targetDTO);
                    }
                }
                if (targetlist != null && targetlist.Count > 0)
                {
                    Sync(targetlist);
                }
            }
        }
        public override void Synced()
        {
            // The summary is written only when the AA sync range is Part.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Part)
            {
                StringBuilder sb = new StringBuilder();
                // The total is the number of groups marked New, not the number of source groups.
                sb.Append(" 同步计量单位组成功，总共" + targetlist.Count.ToString() + "条计量单位组").Append("， 同步成功" + syncSucessCount.ToString() + "条计量单位组");

                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的计量单位组编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }


        }
        #endregion


        #region UnitGroupDTO设置方法
        /// <summary>
        /// 同步单位组对象(权限按升级时设置的)
        /// </summary>
        /// <param name="ugDto"></param>
        /// <returns>目标属性的状态(值为null的不判断，绑定的 则ID为null)</returns>
        public UnitGroupDTO SetDTO(UnitGroupDTO ugDto)
        {
            // Works on a clone so the cached source group is not modified.
            UnitGroupDTO dto = ugDto.Clone() as UnitGroupDTO;
            // Groups are matched by name only; units, by contrast, also compare their group.
            bool hasData = DBNewOperate.IsTableHasData("select * from AA_UnitGroup where name ='" + covertstr(ugDto.Name) + "'");
            bool syncTarget = true;
            string code = dto.Code;
            string name = dto.Name;

            if (hasData)
            {
                syncTarget = false;
            }

            if (syncTarget)
            {
                dto.Code = code;
                dto.Name = name;
                // New makes Sync() and SyncReferDto issue a Create for this group.
                dto.Status = DTOStatus.New;
                dto.Disabled = false;

            }

            else
            {
                IList sameNameGroups = null;
                if (hasData)
                {
                    // Fetches the existing target group or groups with the same name.
                    sameNameGroups = service.FindList("*", "Name ='" + covertstr(ugDto.Name) + "'");
                }
                foreach (UnitGroupDTO item in sameNameGroups)
                {
                    // The loop has no break, so the last matching group is the one returned.
                    dto = item.Clone() as UnitGroupDTO;
                }
            }
            return dto;
        }
        #endregion
    }
}
