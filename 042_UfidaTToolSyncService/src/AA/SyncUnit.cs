/*
 * Copies measurement units from a source system into the target through IUnitService, creating a
 * unit only when the target's AA_Unit table has no unit with the same name (and, for a grouped
 * unit, the same group name). The constructor that takes a SyncManager queues a remote FindList
 * fetch keyed "IUnitService". Sync() later reads that downloaded list, passes each item through
 * SetDTO and creates the ones marked New. SyncReferDto lets other sync classes resolve one
 * referenced unit on demand, using a lazily loaded source list. SetDTO hands a unit's group to a
 * fresh SyncUnitGroup, so the group exists in the target before the unit takes its ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.Tool.Sync.Interface.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP.AopBase;    
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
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
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Common;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 计量单位
    /// </summary>
    public class SyncUnit : SyncBase
    {
        #region 变量
        /// <summary>
        /// Cached source units, shared by Sync() and SyncReferDto; stays null until the first load,
        /// and Sync() reloads it.
        /// </summary>
        IList sourcealllist = null;
		/// <summary>
		/// Holds only the units SetDTO marked New; Synced reports its count as the total attempted.
		/// </summary>
		IList<UnitDTO> targetlist = new List<UnitDTO>();
        IUnitService service = ServiceFactory.getService<IUnitService>();
        #endregion

        /// <summary>
        /// 不参与同步执行，获取数据用
        /// </summary>
        public SyncUnit()
        {
            ModelName = "计量单位";
        }
		
        #region 供升级工具调用的方法
        /// <summary>
        /// 获取源体统数据
        /// </summary>
        /// <param name="strWhere">过滤条件</param>
        /// <returns></returns>
        public IList GetSourceList(string strWhere)
        {
            // The result is cast with "as", so any result that is not an IList comes back as null.
            return this.GetDownLoadData<IUnitService>("FindList") as IList;
        }

        /// <summary>
        /// 同步关联对象
        /// </summary>
        /// <param name="list"></param>
        /// <returns>key：原来对象ID value:目标对象</returns>
        public Dictionary<string, UnitDTO> SyncReferDto(List<UnitDTO> list)
        {
            Dictionary<string, UnitDTO> dic = new Dictionary<string, UnitDTO>();
            foreach (var item in list)
            {
               // Keys are the IDs passed in, while values are the target DTOs whose IDs may
               // differ; a repeated ID in the list makes Dictionary.Add throw.
               dic.Add(item.ID.ToString(), SyncReferDto(item));
            }
          
            return dic;
        }

        /// <summary>
        /// 同步关联对象
        /// </summary>
        /// <param name="dto"></param>
        /// <returns>目标对象</returns>
        public UnitDTO SyncReferDto(UnitDTO dto)
        {
            // The source list loads once per instance and is then reused by later calls.
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            //取出原对象信息ID代码 2017-6-30
            foreach (UnitDTO item in sourcealllist)
            {
                // IDs are compared as upper-cased strings, so the match ignores case; if nothing
                // matches, the caller's DTO is used unchanged.
                if (dto.ID.ToString().ToUpper() == item.ID.ToString().ToUpper())
                {
                    dto = item.Clone() as UnitDTO;
                    break;
                }
            }

            //设置目标数据
            UnitDTO determineDto = SetDTO(dto);

            // Only a non-null result is created or has its status reset.
            if (determineDto != null)
            {
                //目标不存在数据，则同步过去
                if (determineDto.Status == DTOStatus.New)
                {
                    // A failed create is logged and counted inside Sync, and the DTO is still
                    // returned.
                    Sync(determineDto);
                }
                // The status is reset whether the unit was just created or already existed, so the
                // returned DTO reads as existing.
                determineDto.Status = DTOStatus.Unchanged;
            }

            return determineDto;
        }
        #endregion
        /// <summary>
        /// 带参，参与同步执行
        /// </summary>
        /// <param name="manager"></param>
        public SyncUnit(SyncManager manager)
        {
            // Registers this instance in the manager's syncList.
            manager.syncList.Add(this);
            ModelName = "计量单位";
            //获取源数据参数
            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "IUnitService";
            para.Caption = "计量单位";
            para.typeOfInterface = typeof(IUnitService);
            para.methodName = "FindList";
            // The first argument is empty and the second is the filter, which matches every row.
            para.methodArgs = new object[2] { string.Empty, "1=1" };
            AddTasksPara(para);
        }

        /// <summary>
        /// 同步 批量
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<UnitDTO> list)
        {
            foreach (UnitDTO item in list)
            {
                Sync(item);
            }
        }
        /// <summary>
        /// 同步 
        /// </summary>
        /// <param name="dto"></param>
        public void Sync(UnitDTO dto)
        {
            try
            {
                service.Create(dto);
                // Counts only creates that did not throw; Synced reports this number.
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append("计量单位").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name)
                    .AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
                // Builds a comma-separated list of failed codes; for example, failures for A and
                // then B give "A,B".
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
        #region 不再使用的方法
        /// <summary>
        /// 同步关联对象
        /// </summary>
        /// <param name="list"></param>
        /// <returns>key：原来对象ID value:目标对象</returns>
        public Dictionary<string, UnitDTO> SyncReferDtoList(List<UnitDTO> list)
        {
            Dictionary<string, UnitDTO> dic = new Dictionary<string, UnitDTO>();
            foreach (var item in list)
            {
                dic.Add(item.ID.ToString(), SyncReferDto(item));
            }

            return dic;
        }
        #endregion

        #region 重载方法
        public override void Sync()
        {
            // Reloads the downloaded source list, replacing any list cached by SyncReferDto.
            sourcealllist = GetSourceList("1=1");
            if(sourcealllist!=null && sourcealllist.Count >0)
            {
                foreach (UnitDTO item in sourcealllist)
                {
                    UnitDTO targetDTO = SetDTO(item);
                    if (targetDTO.Status == DTOStatus.New)
                    {
                        // Units that already exist in the target are skipped here, so they are
                        // neither created nor counted in the total.
                        targetlist.Add(targetDTO);
                    }
                }
            }
            if (targetlist != null && targetlist.Count > 0)
            {
                // Creates are issued only after every source unit has been checked.
                Sync(targetlist);
            }
        }

        public override void Synced()
        {
            // The summary is written only when the AA sync range is Part.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Part)
            {
                StringBuilder sb = new StringBuilder();
                // For example, 10 new units with 8 successful creates yield a total of 10, a
                // success count of 8, and then the two failed codes.
                sb.Append(" 同步计量单位成功，总共" + targetlist.Count.ToString() + "条计量单位").Append("， 同步成功" + syncSucessCount.ToString() + "条计量单位");

                if (syncNoSucess_Codes.Length > 0)
                {
                    sb.Append("，没有成功的计量单位编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sb.ToString(), LogLevel.Info);
            }


        }
        #endregion


        #region UnitDTO设置方法
        /// <summary>
        /// 同步单位对象(权限按升级时设置的)
        /// </summary>
        /// <param name="unDto"></param>
        /// <returns>目标属性的状态(值为null的不判断，绑定的 则ID为null)</returns>
        public UnitDTO SetDTO(UnitDTO unDto)
        {
            // Works on a clone so the cached source DTO is not modified.
            UnitDTO dto = unDto.Clone() as UnitDTO;
            bool hasData = false;

            // A unit with no group is matched by name only among target units that also have no
            // group; a grouped unit needs both the unit name and its group's name to match.
            if (null == unDto.IdunitGroup)
            {
                hasData = DBNewOperate.IsTableHasData("select * from AA_Unit where name ='" + covertstr(unDto.Name) + "' and idunitgroup is null");
            }
            else
            {
                hasData = DBNewOperate.IsTableHasData("select ugroup .name ,unit.name  from AA_Unit  unit ,AA_UnitGroup as ugroup where unit.idunitgroup=ugroup .id and unit.name ='" + covertstr(unDto.Name) + "' and ugroup.name ='" + covertstr(unDto.UnitGroup.Name) + "'");
            }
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
                #region 设置单位组相关信息
                //单位组
                SyncUnitGroup ug = new SyncUnitGroup();
                ug.syncConfigInfo = this.syncConfigInfo;
                if (null != dto.UnitGroup)
                {
                    // The returned group is the target-side one, and its ID replaces the source
                    // group ID so the unit points at the target row.
                    UnitGroupDTO returnDto = ug.SyncReferDto(dto.UnitGroup);
                    dto.UnitGroup = returnDto;
                    if (null != dto.UnitGroup)
                    {
                        dto.IdunitGroup = returnDto.ID;
                    }

                }
                // Copies the conversion settings from the original source DTO.
                dto.IsMainUnit = unDto.IsMainUnit;
                dto.IsGroup = unDto.IsGroup;
                dto.IsSingleUnit = unDto.IsSingleUnit;
                dto.ChangeRate = unDto.ChangeRate;
                dto.ChangeType = unDto.ChangeType;
                dto.ChangeType1 = unDto.ChangeType1;
                dto.RateDescription = unDto.RateDescription;

                #endregion
                // New is the status that Sync() and SyncReferDto test before calling Create.
                dto.Status = DTOStatus.New;
                dto.Disabled = false;

            }
            else
            {
                // In this branch a matching target unit exists, so it is fetched with the same
                // name (and group) filter.
                IList sameNameUnits = null;
                if (null == unDto.IdunitGroup)
                {
                    if (hasData)
                    {
                        sameNameUnits = service.FindList("*", "name ='" + covertstr(unDto.Name) + "' and idunitgroup is null");
                    }
                }
                else
                {
                    if (hasData)
                    {
                        sameNameUnits = service.FindList("*", "name ='" + covertstr(unDto.Name) + "' and unitgroup.name ='" + covertstr(unDto.UnitGroup.Name) + "'");
                    }
                }
                // Only the first match is taken.
                foreach (UnitDTO item in sameNameUnits)
                {
                    dto = item.Clone() as UnitDTO;
                    break;
                }
                // Unchanged tells callers not to create this unit again.
                dto.Status = DTOStatus.Unchanged;

            }
            return dto;
        }
        #endregion
    }
}
