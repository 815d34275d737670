/*
 * Copies inventory classes from the downloaded source list "InvClass" into the target account set,
 * keeping each class's parent chain. The SyncManager constructor registers one download task with
 * the filter "1=1", and Sync() then walks that list and creates each class the target lacks.
 * SetDTO loads the target's existing class by code, or prepares a New copy after resolving its
 * parent through SyncReferDtoSelf. That call recurses upward until it reaches an existing or root
 * class and marks the parent as non-leaf. SyncReferDto, which SyncInventory uses, also checks that
 * the source and target agree on whether the class is a leaf.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.GL.Interface;
using Ufida.T.Tool.Sync.Interface;
using Ufida.T.EAP;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 存货分类同步
    /// </summary>
    public class SyncInventoryClass : SyncBase
    {
        /// <summary>
        /// 获取服务
        /// </summary>
        IInventoryClassService service = ServiceFactory.getService<IInventoryClassService>();
        /// <summary>
        /// 原数据集
        /// </summary>
        System.Collections.IList sourcealllist = null;
        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public SyncInventoryClass()
        {
            this.ModelName = "存货分类";

        }
        /// <summary>
        /// 查找引用表的数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, InventoryClassDTO> SyncReferDto(List<InventoryClassDTO> list)
        {
            // Keys are source IDs as strings, so a duplicate ID throws. A value is null when
            // SyncReferDto rejects or fails that class.
            Dictionary<string, InventoryClassDTO> dir = new Dictionary<string, InventoryClassDTO>();
            foreach (InventoryClassDTO dto in list)
            {
                dir.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dir;
        }

        /// <summary>
        /// 对存货分类的所有参照进行同步
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public InventoryClassDTO SyncReferDto(InventoryClassDTO dto)
        {
            // Null means the class could be neither found nor created.
            InventoryClassDTO dtonew = SyncReferDtoSelf(dto);
            if (dtonew == null)
            {
                return null;
            }
            //把存货设置为对应的末级
            if (!dto.IsEndNode && dtonew.IsEndNode)
            {
                // The source class is non-leaf but the target's is a leaf. The mismatch is logged
                // and null is returned, so the referencing inventory gets no class.
                this.WriteErrLog(dtonew, "发现存货分类:" + dtonew.Code + "是末级，与源账套不对应");
                return null;
            }
            else if (dto.IsEndNode && !dtonew.IsEndNode)
            {
                // The reverse case: the source class is a leaf and the target's is not. It is
                // logged and rejected the same way.
                this.WriteErrLog(dtonew, "发现存货分类：" + dtonew.Code + "是非末级，与源账套不对应");
                return null;
            }
            else
            {
                return dtonew;
            }
        }

        /// <summary>
        /// 按源账套的存货分类查找并同步本身
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public InventoryClassDTO SyncReferDtoSelf(InventoryClassDTO dto)
        {
            // The download list is loaded on first use and kept for later calls on this instance;
            // Sync() reloads it on every run.
            if (sourcealllist == null)
            {
                sourcealllist = GetDownLoadData("InvClass") as System.Collections.IList;
            }
            foreach (InventoryClassDTO sourceDto in sourcealllist)
            {
                // Matching is by ID, compared case-insensitively as strings, and the reference is
                // replaced by the full source record. If no ID matches, the passed DTO is used as
                // it is.
                if (dto.ID.ToString().ToUpper() == sourceDto.ID.ToString().ToUpper())
                {
                    dto = (InventoryClassDTO)sourceDto.Clone();
                    break;
                }
            }
            InventoryClassDTO dtonew = this.SetDTO(dto);
            if (dtonew != null)
            {
                if (dtonew.Status == DTOStatus.New)
                {
                    // Sync catches its own exceptions, so a change in syncFailCount is the only
                    // sign that creation failed.
                    var failCount = this.syncFailCount;
                    this.Sync(dtonew);
                    if (this.syncFailCount != failCount)
                    {
                        return null;
                    }
                }
                // The result is marked Unchanged whether it was just created or loaded from the
                // target.
                dtonew.Status = DTOStatus.Unchanged;
            }
            return dtonew;
        }
      
        /// <summary>
        /// 初始化构造函数
        /// </summary>
        public SyncInventoryClass(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "存货分类";
            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "InvClass";
            para.Caption="存货分类";
            para.typeOfInterface = typeof(IInventoryClassService);
            para.methodName = "FindList";
            para.methodArgs = new object[2];
            para.methodArgs[0] = string.Empty;
            // The filter "1=1" downloads every source class in a single task.
            para.methodArgs[1] = "1=1";
            this.AddTasksPara(para);
        }
        /// <summary>
        /// 同步存货分类,批同步
        /// </summary>
        /// <param name="list">需要批量同步的列表</param>
        public void Sync(System.Collections.Generic.IList<Ufida.T.AA.DTO.InventoryClassDTO> list)
        {
            foreach (Ufida.T.AA.DTO.InventoryClassDTO dto in list)
            {
                this.Sync(dto);
            }
        }
        /// <summary>
        /// 同步单个存货分类
        /// </summary>
        /// <param name="dto">需要同步的存货分类</param>
        public void Sync(Ufida.T.AA.DTO.InventoryClassDTO dto)
        {
            try
            {
                IInventoryClassService inventoryClassService = ServiceFactory.getService<IInventoryClassService>();
                // Existence is checked again before Create, and an existing code still counts as a
                // success.
                bool isExist = DBNewOperate.IsTableHasData("select * from AA_InventoryClass where code ='" + covertstr(dto.Code) + "'");
                if (!isExist)
                {
                    inventoryClassService.Create(dto);
                }
                this.syncSucessCount++;
                Logs.InvClsSucCount++;
            }
            catch (Exception ex)
            {
                // A failure is counted in both the instance and the static counters, logged with
                // its code and name, and appended to syncNoSucess_Codes.
                this.syncFailCount++;
                Logs.InvClsFailCount++;
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                string sign = System.Environment.NewLine;
                str.Append("存货分类");
                str.Append("；编号：").Append(dto.Code);
                str.Append("；名称：").Append(dto.Name);
                str.AppendLine(sign + "错误原因：" + Logs.HandleException(ex));
                if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
                {
                    syncNoSucess_Codes.Append(dto.Code);
                }
                else
                {
                    syncNoSucess_Codes.Append("," + dto.Code);
                }
                Logs.WriteLog(str.ToString());
            }
        }

        /// <summary>
        /// 查找引用表的数据
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, Ufida.T.AA.DTO.InventoryClassDTO> SyncReferDtoList(List<Ufida.T.AA.DTO.InventoryClassDTO> list)
        {
            Dictionary<string, Ufida.T.AA.DTO.InventoryClassDTO> dir = new Dictionary<string, Ufida.T.AA.DTO.InventoryClassDTO>();
            foreach (Ufida.T.AA.DTO.InventoryClassDTO dto in list)
            {
                dir.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dir;
        }

        #region 反射时所做的事情
        /// <summary>
        /// 同步操作
        /// </summary>
        public override void Sync()
        {
            #region 判断是否启用存货分类
            bool isnotUsedInventoryClass = false;

            // An IsInventoryClass option other than "1" means classes are disabled in the target,
            // and Sync returns without doing anything.
            if (Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfo("AA", "IsInventoryClass").Value == "1")
            {
                isnotUsedInventoryClass = true;
            }
            else
                isnotUsedInventoryClass = false;
            #endregion

            if (!isnotUsedInventoryClass) return;
            // The range is read from ContextManager.syncConfigInfo rather than this instance's
            // syncConfigInfo field.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.NoSync) return;
            // The list is reloaded here, replacing any list loaded lazily. If a child comes before
            // its parent, SetDTO creates the parent through recursion, and when the loop reaches
            // that parent, SetDTO finds it already present and does not create it again.
            sourcealllist = GetDownLoadData("InvClass") as System.Collections.IList;
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (Ufida.T.AA.DTO.InventoryClassDTO dto in sourcealllist)
                {
                    Ufida.T.AA.DTO.InventoryClassDTO targetDto = this.SetDTO(dto);
                    if (targetDto != null)
                    {
                        if (targetDto.Status == DTOStatus.New)
                        {
                            this.Sync(targetDto);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 输出同步日志
        /// </summary>
        public override void Synced()
        {
            // The summary is written only for the AgainSync range.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.AgainSync)
            {
                StringBuilder str = new StringBuilder();
                str.Append(" 同步存货分类成功，总共" + (this.syncSucessCount + this.syncFailCount).ToString() + "条存货分类");
                str.Append("， 同步成功" + this.syncSucessCount.ToString() + "条存货分类");
                if (syncNoSucess_Codes.Length > 0)
                {
                    str.Append("，没有成功的存货分类编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(str.ToString(), LogLevel.Debug);
            }
        }

        /// <summary>
        /// 输出日志
        /// </summary>
        public string GetLogString()
        {
            StringBuilder str = new StringBuilder();
            // These totals come from the static Logs counters, not this instance's counters.
            str.Append(" 同步存货分类成功，总共" + (Logs.InvClsSucCount + Logs.InvClsFailCount).ToString() + "条存货分类");
            str.Append("， 同步成功" + Logs.InvClsSucCount.ToString() + "条存货分类");
            if (syncNoSucess_Codes.Length > 0)
            {
                str.Append("，没有成功的存货分类编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return str.ToString();
        }
        #endregion


        /// <summary>
        /// 为了防止连接云端服务器过多而连接超时，将实始化Dto的过程定义为附属于service,在每次调用设置dto时自动调用此方法
        /// </summary>
        /// <param name="icDto"></param>
        public Ufida.T.AA.DTO.InventoryClassDTO SetDTO(Ufida.T.AA.DTO.InventoryClassDTO icDto)
        {
            // SetDTO works on a clone, so the source list entry is never modified.
            Ufida.T.AA.DTO.InventoryClassDTO dto = (Ufida.T.AA.DTO.InventoryClassDTO)icDto.Clone();
            bool Exist;
            Exist = DBNewOperate.IsTableHasData("select * from AA_InventoryClass where code ='" + covertstr(icDto.Code) + "'");

            bool isSynced = true;
            string _code = dto.Code;
            string _name = dto.Name;
            if (Exist)
            {
                isSynced = false;
            }
            if (isSynced)
            {
                dto.Code = _code;
                dto.Name = _name;
                // Example: for a source class "0101" with parent "01", both missing from the
                // target, SyncReferDtoSelf("01") creates "01" first. "01" is then flagged
                // non-leaf, and "0101" is linked to it. If the parent cannot be resolved, the
                // child is logged and skipped.
                if (dto.Parent != null)
                {
                    InventoryClassDTO parentDto = SyncReferDtoSelf(dto.Parent);
                    if (parentDto == null)
                    {
                        this.WriteErrLog(dto, "需要同步的存货分类的"+dto.Code+"的上级同步出错");
                        return null;
                    }
                    else
                    {   //将上级设置为非末节点
                        // The parent is flagged non-leaf directly in the table because it now has
                        // a child. This also runs when the parent already existed in the target.
                        DBSessionFactory.getDBSession().executeNonQuery("Update AA_InventoryClass set isendnode=0 where id  ='" + parentDto.ID?.ToString() + "'");
                        dto.Parent = parentDto;
                        dto.Idparent = parentDto.ID;
                    }
                }
                dto.Status = DTOStatus.New;
                dto.Disabled = false;

            }
            else
            {
                // For an existing code, the target's row is loaded; if several rows match, the
                // last one is used.
                System.Collections.IList list = null;
                if (Exist)
                {
                    list = service.FindList("*", "Code ='" + covertstr(icDto.Code) + "'");
                }
                foreach (Ufida.T.AA.DTO.InventoryClassDTO item in list)
                {
                    dto = (InventoryClassDTO)item.Clone();
                }
            }
            return dto;

        }

        /// <summary>
        /// Writes the same log format as the failure path in Sync(InventoryClassDTO) but changes no
        /// counters. The leaf-mismatch and parent-failure checks call it.
        /// </summary>
        private void WriteErrLog(Ufida.T.AA.DTO.InventoryClassDTO dto, string errmsg)
        {
            System.Text.StringBuilder str = new System.Text.StringBuilder();
            string sign = System.Environment.NewLine;
            str.Append("存货大类");
            str.Append("；编号：").Append(dto.Code);
            str.Append("；名称：").Append(dto.Name);
            str.AppendLine(sign + "错误原因：" + errmsg);
            if (string.IsNullOrEmpty(syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }
            Logs.WriteLog(str.ToString());
        }
    }
}
