/*
 * Copies inventory locations from downloaded source data into the target database, creating only
 * those whose code the target table does not yet hold. The full run goes Sync() → SetDTO for each
 * source location → Sync(dto) → service.Create. A location found in the target by code is replaced
 * by the target's own record and is not created. SetDTO resolves a location's parent through
 * SyncReferDto, which looks the parent up in the same cached source list and creates it first if
 * needed, so parents are created before their children. Attempted and failed creates accumulate in
 * targetlist, syncSucessCount and syncNoSucess_Codes, which Synced and GetLogString later report.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 描述：同步货位
    /// </summary>
    public class SyncInvLocation : SyncBase
    {
        #region 属性
        /// <summary>
        /// Used both to create new locations and, in SetDTO, to read back the target's existing row
        /// for a code that is already present.
        /// </summary>
        private IInvLocationService service = ServiceFactory.getService<IInvLocationService>();
        //存储目标数据的列表
        private IList<InvLocationDTO> targetlist = new List<InvLocationDTO>();
        /// <summary>
        /// Cached source locations, shared by Sync() and SyncReferDto. It stays null until first
        /// needed; Sync() always reloads it, while SyncReferDto loads it only if it is still null.
        /// </summary>
        private System.Collections.IList sourcealllist = null;
        #endregion

        #region 方法

        /// <summary>
        /// 构造函数
        /// </summary>
        public SyncInvLocation()
        {
            this.ModelName = "货位";
        }

        /// <summary>
        /// 得到货位 来源的列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public System.Collections.IList GetSourceList(string strWhere)
        {
            string methodName = "FindList";
            // The data is fetched under the method name "FindList", the same name the manager
            // constructor queues. The `as` cast turns any non-IList result into null.
            return this.GetDownLoadData<IInvLocationService>(methodName) as System.Collections.IList;
        }

        /// <summary>
        /// 引用同步专用货位（直接获取更新后的）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, InvLocationDTO> SyncReferDto(List<InvLocationDTO> list)
        {
            Dictionary<string, InvLocationDTO> ht = new Dictionary<string, InvLocationDTO>();
            foreach (var dto in list)
            {
                // Keys are the input IDs as strings, and values are the synced target DTOs.
                // Dictionary.Add throws ArgumentException if two input DTOs share an ID string.
                ht.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return ht;
        }

        /// <summary>
        /// 引用同步专用货位（直接获取更新后的）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public InvLocationDTO SyncReferDto(InvLocationDTO dto)
        {
            // Loading lazily lets a parent lookup from SetDTO work even when Sync() has not run
            // yet.
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (InvLocationDTO _dto in sourcealllist)
            {
                // The IDs are compared as upper-cased strings, so two IDs whose text differs only
                // in letter case still match. If no source entry matches, the caller's dto goes on
                // to SetDTO unchanged.
                if (dto.ID.ToString().ToUpper() == _dto.ID.ToString().ToUpper())
                {
                    // Cloning keeps the cached source entries from being changed by SetDTO.
                    dto = (InvLocationDTO)_dto.Clone();
                    break;
                }
            }

            InvLocationDTO newdto = SetDTO(dto);
            // New means SetDTO found no row with this code in the target, so the location is
            // created here. Existing rows are returned as read from the target.
            if (newdto.Status == DTOStatus.New)
            {
                this.Sync(newdto);
            }
            // Marks the returned object as an existing reference for the caller. It is returned
            // even if Create failed and the failure was only logged inside Sync(dto).
            newdto.Status = DTOStatus.Default;
            return newdto;
        }

        public SyncInvLocation(SyncManager manager)
        {
            // Registers with the manager and queues one remote FindList call with arguments (empty
            // string, "1=1"). GetSourceList later reads that call's data back.
            manager.syncList.Add(this);
            ModelName = "货位";
            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "IInvLocationService";
            para.Caption = "货位";
            para.typeOfInterface = typeof(IInvLocationService);
            para.methodName = "FindList";
            para.methodArgs = new object[2];
            para.methodArgs[0] = string.Empty;
            para.methodArgs[1] = "1=1";
            AddTasksPara(para);
        }

        /// <summary>
        /// 目标库（货位）数据更新
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<InvLocationDTO> list)
        {
            foreach (InvLocationDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary>
        /// 同步（货位）到目标库
        /// </summary>
        /// <param name="dto"></param>
        public void Sync(InvLocationDTO dto)
        {
            // The DTO is added before Create is tried, so targetlist.Count counts attempts,
            // failures included.
            this.targetlist.Add(dto);
            try
            {
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                StringBuilder log = new StringBuilder();
                log.Append(ModelName).Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + Ufida.T.Tool.Sync.Common.Logs.HandleException(ex));
                // Builds a comma-separated list of failed codes: with failures "A1" then "A2" it
                // becomes "A1,A2", with no leading comma.
                if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
                {
                    this.syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    this.syncNoSucess_Codes.Append("," + dto.Code);
                }
                Logs.WriteLog(log.ToString());
            }
        }

        /// <summary>
        /// 引用返回
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, InvLocationDTO> SyncReferDtoList(List<InvLocationDTO> list)
        {
            Dictionary<string, InvLocationDTO> ht = new Dictionary<string, InvLocationDTO>();
            foreach (var dto in list)
            {
                ht.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return ht;
        }

        #endregion

        #region 重写父类函数
        /// <summary>
        ///  调用目标服务进行操作
        /// </summary>
        public override void Sync()
        {
            // When the basic-data range is Default, nothing is synced for locations.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Default)
            {
                return;
            }
            // Always reloads, replacing any list cached earlier by SyncReferDto.
            sourcealllist = GetSourceList("1=1");
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (InvLocationDTO sourceDto in sourcealllist)
                {
                    InvLocationDTO targetDto = SetDTO(sourceDto);
                    // Only locations missing from the target are created; ones that already exist
                    // are left as they are.
                    if (targetDto.Status == DTOStatus.New)
                    {
                        this.Sync(targetDto);
                    }
                }
            }
        }
        /// <summary>
        /// 输出同步结果日志
        /// </summary>
        public override void Synced()
        {
            // The summary is written only when each table is synced separately. Its total is the
            // number of attempts in targetlist.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.EachTableSync)
            {
                StringBuilder log = new StringBuilder();
                log.Append(" 同步" + ModelName + "成功，总共" + this.targetlist.Count.ToString() + "条" + ModelName).Append("， 同步成功" + this.syncSucessCount.ToString() + "条" + ModelName);
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    log.Append("，没有成功的" + ModelName + "编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(log.ToString(), LogLevel.Message);
            }
        }

        public string GetLogString()
        {
            string logInfo = string.Empty;
            StringBuilder log = new StringBuilder();
            // Builds the same summary text as Synced, but without checking the sync range.
            log.Append(" 同步" + ModelName + "成功，总共" + this.targetlist.Count.ToString() + "条" + ModelName).Append("， 同步成功" + this.syncSucessCount.ToString() + "条" + ModelName);
            if (this.syncNoSucess_Codes.Length > 0)
            {
                log.Append("，没有成功的" + ModelName + "编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            return log.ToString();
        }
        #endregion

        /// <summary>
        /// 设置要增加的DTO，主要设置一下一些下级对象
        /// </summary>
        /// <param name="ilDto"></param>
        /// <returns></returns>
        public InvLocationDTO SetDTO(InvLocationDTO ilDto)
        {
            // Works on a clone so that the passed DTO, often a cached source entry, is not
            // modified.
            InvLocationDTO invLocationDTO = (InvLocationDTO)ilDto.Clone();
            // Checks whether the target table already holds a location with this code; the code is
            // passed through covertstr before being placed in the SQL text.
            bool hadBakCode = DBNewOperate.IsTableHasData("select top 1 1 from AA_InventoryLocation where code ='" + covertstr(ilDto.Code) + "'");
            bool isNewAdd = true;
            
            //保持代码
            string oldcode = invLocationDTO.Code;
            string oldname = invLocationDTO.Name;

            if (hadBakCode)
            {
                isNewAdd = false;
            }

            if (isNewAdd)
            {
                invLocationDTO.Code = oldcode;
                invLocationDTO.Name = oldname;

                if (invLocationDTO.Parent != null)
                {
                    // Recurses through SyncReferDto, so an uncreated parent chain is created
                    // top-down before this child. Idparent then holds the target parent's ID.
                    InvLocationDTO parentDto = this.SyncReferDto(invLocationDTO.Parent);
                    invLocationDTO.Parent = parentDto;
                    if (invLocationDTO.Parent != null)
                    {
                        invLocationDTO.Idparent = parentDto.ID;
                    }
                }

                invLocationDTO.Status = DTOStatus.New;
                invLocationDTO.Disabled = false;
            }
            else
            {
                IList newfindlist = null;
                if (hadBakCode)
                    newfindlist = service.FindList("*", "Code ='" + covertstr(ilDto.Code) + "'");
                foreach (object o in newfindlist)
                {
                    invLocationDTO = (InvLocationDTO)((InvLocationDTO)o).Clone();
                }
            }
            return invLocationDTO;
        }
    }
}
