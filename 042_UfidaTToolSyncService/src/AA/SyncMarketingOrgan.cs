/*
 * Copies marketing organisations from downloaded source data into the target database, matching on
 * code and refusing to create one whose name the target already uses. Sync(IList) pushes a batch
 * through Sync(dto), while SyncReferDto resolves single references from a lazily cached source
 * list through SetDTO. SetDTO either returns the target's existing row for the code or a clone
 * marked New with its parent resolved recursively, so parents are created before children.
 * SyncReferDto throws if creating a New organisation fails, which stops any caller that depends on
 * it. Success and failure tallies are kept in the base-class counters and the failed-code list for
 * Synced.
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
    /// 描述：同步机构
    /// </summary>
    public class SyncMarketingOrgan : SyncBase
    {
        #region 属性
        /// <summary>
        /// Creates organisations and reads back existing target rows by code.
        /// </summary>
        private IMarketingOrganService service = ServiceFactory.getService<IMarketingOrganService>();
        //存储目标数据的列表
        private IList<MarketingOrganDTO> targetlist = new List<MarketingOrganDTO>();
        /// <summary>
        /// The source list is cached here and loaded on first use by SyncReferDto only.
        /// </summary>
        private System.Collections.IList sourcealllist = null;
        #endregion

        #region 方法
        /// <summary>
        /// 引用同步专用机构（直接获取更新后的）
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        public Dictionary<string, MarketingOrganDTO> SyncReferDto(List<MarketingOrganDTO> list)
        {
            Dictionary<string, MarketingOrganDTO> ht = new Dictionary<string, MarketingOrganDTO>();
            foreach (var dto in list)
            {
                // Keyed by input ID string; a repeated ID makes Dictionary.Add throw
                // ArgumentException.
                ht.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return ht;
        }

        /// <summary>
        /// 引用同步专用机构（直接获取更新后的）
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public MarketingOrganDTO SyncReferDto(MarketingOrganDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList("1=1");
            }
            foreach (MarketingOrganDTO _dto in sourcealllist)
            {
                // The IDs are compared as upper-cased strings. With no match, the caller's own dto
                // is used as is.
                if (dto.ID.ToString().ToUpper() == _dto.ID.ToString().ToUpper())
                {
                    dto = (MarketingOrganDTO)_dto.Clone();
                    break;
                }
            }

            MarketingOrganDTO newdto = SetDTO(dto);
            if (newdto.Status == DTOStatus.New)
            {
                // A failed Create is caught inside Sync(dto) and only logged. Comparing the
                // success counter before and after is how this method detects that failure.
                var beforeCount = this.syncSucessCount;
                this.Sync(newdto);
                if (this.syncSucessCount == beforeCount)
                {
                    // Throwing here means a parent that cannot be created aborts the SetDTO call
                    // of the child that asked for it, instead of returning a parent that does not
                    // exist in the target.
                    throw new Exception("在转换机构时：同步机构失败" + newdto.Code + "");
                }
            }
            // Returned as a plain reference rather than a pending insert.
            newdto.Status = DTOStatus.Default;
            return newdto;
        }

        /// <summary>
        /// 得到机构 来源的列表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public System.Collections.IList GetSourceList(string strWhere)
        {
            string methodName = "FindList";
            // Returns the downloaded data for the queued FindList call; the `as` cast gives null
            // for a non-IList result.
            return this.GetDownLoadData<IMarketingOrganService>(methodName) as System.Collections.IList;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SyncMarketingOrgan()
        {
            this.ModelName = "基础档案-机构";
        }

        public SyncMarketingOrgan(SyncManager manager)
        {
            // Registers with the manager, keeps a reference to it in syncManager, and queues
            // FindList with arguments (empty string, "1=1").
            manager.syncList.Add(this);
            ModelName = "基础档案-机构";
            StructRemoteServicePara para = new StructRemoteServicePara();
            para.Key = "IMarketingOrganService";
            para.typeOfInterface = typeof(IMarketingOrganService);
            para.methodName = "FindList";
            para.Caption = "基础档案-机构";
            para.methodArgs = new object[2];
            para.methodArgs[0] = string.Empty;
            para.methodArgs[1] = "1=1";
            this.syncManager = manager;
            AddTasksPara(para);
        }
        /// <summary>
        /// 目标库（机构）数据更新
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<MarketingOrganDTO> list)
        {
            // Each item goes through Sync(dto) directly, without SetDTO, so callers must pass DTOs
            // already prepared for the target.
            foreach (MarketingOrganDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        /// <summary>
        /// 同步（机构）到目标库
        /// </summary>
        /// <param name="dto"></param>
        public void Sync(MarketingOrganDTO dto)
        {
            // Added before the create attempt, so failures are counted in the total too.
            this.targetlist.Add(dto);
            try
            {
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                StringBuilder log = new StringBuilder();
                log.Append("机构").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + Ufida.T.Tool.Sync.Common.Logs.HandleException(ex));
                // Failed codes are joined with commas, for example "01" then "02" gives "01,02".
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
        public Dictionary<string, MarketingOrganDTO> SyncReferDtoList(List<MarketingOrganDTO> list)
        {
            Dictionary<string, MarketingOrganDTO> ht = new Dictionary<string, MarketingOrganDTO>();
            foreach (var dto in list)
            {
                ht.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return ht;
        }

        public override void Synced()
        {
            // Writes the summary only under per-table syncing; the total is the number of
            // attempts, the success figure is syncSucessCount.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.EachTableSync)
            {
                StringBuilder log = new StringBuilder();
                log.Append(" 同步机构成功，总共" + this.targetlist.Count.ToString() + "条机构").Append("， 同步成功" + this.syncSucessCount.ToString() + "条机构");
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    log.Append("，没有成功的机构编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(log.ToString(), LogLevel.Message);
            }
        }
        #endregion


        /// <summary>
        /// 设置要增加的DTO，主要设置一下一些下级对象
        /// </summary>
        /// <param name="moDto"></param>
        /// <returns></returns>
        public MarketingOrganDTO SetDTO(MarketingOrganDTO moDto)
        {
            // Works on a clone so the cached source entry stays untouched.
            MarketingOrganDTO marketingOrganDTO = (MarketingOrganDTO)moDto.Clone();
            bool hadBakCode = DBNewOperate.IsTableHasData("select * from AA_MarketingOrgan where code ='" + covertstr(moDto.Code) + "'");
            bool hadBakName = DBNewOperate.IsTableHasData("select * from AA_MarketingOrgan where name ='" + covertstr(moDto.Name) + "'");
            // Fixed at 1, which selects the code-based branch below; the value 0 would make the
            // name decide reuse instead.
            int desorderInfo = 1;//1从编收发送码规则 其他从名称
            // Stays true, so the else-branches that depend on it are not reached with the current
            // values.
            bool isNewAdd = true;
            bool shNew = true;
            string destCode = moDto.Code;
            string destName = moDto.Name;

            if (desorderInfo == 0)
            {
                if (hadBakName)
                {
                    shNew = false;
                }
                if (isNewAdd)
                {
                    if (shNew && hadBakCode)
                    {
                        throw new Exception("在转换机构时：发现重名的编码"+moDto.Code+"");
                    }
                }
                else
                {
                     if (shNew && hadBakCode)
                    {
                        destCode = moDto.Code;
                    }
                }
            }
            else
            {
                // An existing code means the organisation is reused and not created. For example,
                // source code "02" already present in the target gives shNew false.
                if (hadBakCode)
                {
                    shNew = false;
                }
                if (isNewAdd)
                {
                    // A new code whose name is already used in the target is rejected. For
                    // example, code "02" named "East" when the target has "East" under another
                    // code throws.
                    if (shNew && hadBakName)
                    {
                        throw new Exception("在转换机构时：发现重名的名称"+moDto.Name+"");
                    }
                }
                else
                {
                    if (shNew && hadBakName)
                    {
                        destName = moDto.Name + "1";
                    }
                }
            }

            if (shNew)
            {
                marketingOrganDTO.Code = destCode;
                marketingOrganDTO.Name = destName;
                if (marketingOrganDTO.Parent != null)
                {
                    // Resolves the parent through SyncReferDto, which creates it first or throws.
                    // Idparent is stored as the ID's string form here.
                    MarketingOrganDTO newParentDto = this.SyncReferDto(marketingOrganDTO.Parent);
                    marketingOrganDTO.Parent = newParentDto;
                    if (marketingOrganDTO.Parent != null)
                    {
                        marketingOrganDTO.Idparent = newParentDto.ID.ToString();
                    }
                }
                marketingOrganDTO.Disabled = false;
                marketingOrganDTO.Status = DTOStatus.New;
            }
            else
            {
 // Reads the target's row for this code; the loop keeps a clone of the last row found.
 IList newfindlist = service.FindList("*", "Code ='" + covertstr(moDto.Code) + "'");
                foreach (object o in newfindlist)
                {
                   marketingOrganDTO  = (MarketingOrganDTO)((MarketingOrganDTO)o).Clone();
                }           
           
            }
            return marketingOrganDTO;
        }
    }
}
