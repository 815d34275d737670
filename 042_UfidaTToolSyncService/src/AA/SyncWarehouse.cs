/*
 * Copies warehouse records from downloaded source data into the local warehouse service. It
 * creates only the records whose code is not yet in AA_Warehouse. Sync() loads the source list and
 * passes each record through SetDTO, which filters by marketing organ and marks unknown codes New.
 * It collects those into targetlist and creates each one through the service, counting successes
 * and recording the codes that failed. Synced and GetLogString report from that shared state. The
 * SyncReferDto overloads resolve single records by ID against the cached source list and create
 * new ones on demand.
 */
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Ufida.T.Tool.Sync.Service.AA
{
    public class SyncWarehouse : SyncBase
    {
        /// <summary>
        /// Cached source rows. SyncReferDto fills this cache lazily, while Sync() reloads it on
        /// every call.
        /// </summary>
        private IList sourcealllist;
        private IWarehouseService service = Ufida.T.EAP.Aop.ServiceFactory.getService<IWarehouseService>();//Iwarehouse为接口类型

        /// <summary>
        /// Holds only the DTOs that SetDTO marked New during Sync(). Its count is the total shown
        /// in the log text, so records created through SyncReferDto are not counted in it.
        /// </summary>
        private IList<Ufida.T.AA.DTO.WarehouseDTO> targetlist = new List<Ufida.T.AA.DTO.WarehouseDTO>();
        public SyncWarehouse()
        {
            ModelName = "仓库";
        }
        /// <summary>
        /// 获取源数据表
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public IList GetSourceList(string strWhere)
        {
            // strWhere is not used. The data comes from the FindList task that the manager
            // constructor queued.
            return this.GetDownLoadData<Ufida.T.AA.Interface.IWarehouseService>("FindList") as IList;
        }

        public Dictionary<string, WarehouseDTO> SyncReferDto(List<WarehouseDTO> list)
        {
            // Results are keyed by the ID string. A duplicate ID in the list makes Dictionary.Add
            // throw. A value is null when the ID is missing from the source or SetDTO filtered the
            // record out.
            Dictionary<string, WarehouseDTO> result = new Dictionary<string, WarehouseDTO>();

            foreach (WarehouseDTO dto in list)
            {
                result.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return result;
        }

        public WarehouseDTO SyncReferDto(WarehouseDTO dto)
        {
            // The source is loaded only once, and later calls reuse the cached list.
            if (sourcealllist == null)
            {
                sourcealllist = this.GetSourceList("1=1");
            }
            bool isHaveRef = false;
            foreach (WarehouseDTO sourceDTO in sourcealllist)
            {
                // IDs are compared case-insensitively by upper-casing both sides. The matching
                // source row is cloned, so later changes leave the cached row untouched.
                if (dto.ID.ToString().ToUpper() == sourceDTO.ID.ToString().ToUpper())
                {
                    dto = sourceDTO.Clone() as WarehouseDTO;
                    isHaveRef = true;
                    break;
                }
            }
            if (!isHaveRef)
            {
                return null;
            }

            // SetDTO returns one of three things: null for a warehouse of another marketing organ,
            // a New copy for an unknown code, or the existing local record.
            WarehouseDTO qinDTO = this.SetDTO(dto);
           
            if (qinDTO != null)
            {
                // Only New records are created. Fresh is set afterwards whether or not Create
                // succeeded, because Sync logs failures instead of throwing them.
                if (qinDTO.Status == DTOStatus.New)
                {
                    this.Sync(qinDTO);
                }
                qinDTO.Status = DTOStatus.Fresh;
            }
            return qinDTO;
        }

        /// <summary>
        /// 如果加载时候调用这个构造方法，并且使用同步工具的界面操作就需要调用这个方法
        /// </summary>
        /// <param name="manager"></param>
        public SyncWarehouse(SyncManager manager)
        {
            manager.syncList.Add(this);//set到同步管理器中
            ModelName = "仓库";


            StructRemoteServicePara pars = new StructRemoteServicePara();
            pars.Key = "IWarehouseService";
            pars.Caption = "仓库";
            pars.typeOfInterface = typeof(IWarehouseService);
            pars.methodName = "FindList";
            // Takes two arguments: an empty first argument and a filter that keeps warehouses of
            // organ '1' or with no organ.
            pars.methodArgs = new object[2];
            pars.methodArgs[0] = string.Empty;
            pars.methodArgs[1] = "idMarketingOrgan='1' or idMarketingOrgan is null" + "";

            AddTasksPara(pars);//set到任务列表
        }

        /// <summary>
        /// 批量同步
        /// </summary>
        /// <param name="list"></param>
        public void Sync(IList<WarehouseDTO> list)
        {
            // A failure on one item does not stop the loop, because the single-item Sync catches
            // every exception.
            foreach (WarehouseDTO dto in list)
            {
                this.Sync(dto);
            }
        }


        /// <summary>
        /// 同步单个数据
        /// </summary>
        /// <param name="dto"></param>
        public void Sync(WarehouseDTO dto)
        {
            try
            {
                // The counter only advances when Create returns normally. Any exception goes to
                // WriteErrLog instead.
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                WriteErrLog(dto, Logs.HandleException(ex));
            }
        }

        /// <summary>
        /// 写入同步错误日志
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="errmsg"></param>
        private void WriteErrLog(WarehouseDTO dto, string errmsg)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("仓库").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);

            // Builds a comma-separated list of failed codes. For example, W01 and then W02 give
            // "W01,W02".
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
        /// 同步引用
        /// </summary>
        /// <param name="list"></param>
        public Dictionary<string, WarehouseDTO> SyncReferDtoList(List<WarehouseDTO> list)
        {
            // Behaves the same as the list overload of SyncReferDto, including throwing on
            // duplicate IDs.
            Dictionary<string, WarehouseDTO> result = new Dictionary<string, WarehouseDTO>();
            foreach (WarehouseDTO dto in list)
            {
                result.Add(dto.ID.ToString(), SyncReferDto(dto));
            }
            return result;
        }


        #region  不使用同步工具的界面操作

        /// <summary>
        /// 同步
        /// </summary>
        public override void Sync()
        {
            // With the Used range, the whole bulk sync is skipped.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Used)
            {
                return;
            }
            // Replaces any cache that SyncReferDto built earlier.
            sourcealllist = this.GetSourceList("1=1");
            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (WarehouseDTO dto in sourcealllist)
                {
                    WarehouseDTO dtoTarget = this.SetDTO(dto);
                    // Only New records are queued. Records that are null (other organs) or already
                    // present locally are skipped.
                    if (dtoTarget != null && dtoTarget.Status == DTOStatus.New)
                    {
                        targetlist.Add(dtoTarget);
                    }
                }
            }


            if (targetlist != null && targetlist.Count > 0)
            {
                this.Sync(targetlist);
            }
        }

        public override void Synced()
        {
            //开启日志详细时，写入同步完成信息
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.UsedHaveLog)
            {
                // Writes the summary only when the range is UsedHaveLog. The text is identical to
                // GetLogString.
                StringBuilder sbloginfo = new StringBuilder();
                sbloginfo.Append(" 同步仓库成功，总共" + targetlist.Count.ToString() + "条仓库").
                    Append("， 同步成功" + syncSucessCount.ToString() + "条仓库");

                if (syncNoSucess_Codes.Length > 0)
                {
                    sbloginfo.Append("，没有成功的仓库编号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sbloginfo.ToString(), LogLevel.Info);//写入工具日志
            }
        }

        /// <summary>
        /// Builds the same summary as Synced, but returns it without writing it and regardless of
        /// the range.
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sbloginfo = new StringBuilder();
            sbloginfo.Append(" 同步仓库成功，总共" + targetlist.Count.ToString() + "条仓库").
                Append("， 同步成功" + syncSucessCount.ToString() + "条仓库");

            if (syncNoSucess_Codes.Length > 0)
            {
                sbloginfo.Append("，没有成功的仓库编号分别为： " + syncNoSucess_Codes.ToString());
            }
            return sbloginfo.ToString();
        }
       

        public WarehouseDTO SetDTO(WarehouseDTO whDto)
        {
            WarehouseDTO qinDto = whDto.Clone() as WarehouseDTO;
            // Existence is checked by code in AA_Warehouse, not by ID.
            bool isHave = DBNewOperate.IsTableHasData("select top 1 1 from AA_Warehouse where code ='" + covertstr(whDto.Code) + "'");


            bool IsAdd = true;
            string code = qinDto.Code;
            string name = qinDto.Name;

            bool IsMultiMarketing = false;
            IAccountOptionService ser = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>();
            // Multi-marketing is on only when the account option value is exactly "1".
            if (ser.GetAccountInfo("APP", "IsMultiMarketing").Value=="1")
            {
                IsMultiMarketing = true;
            }
            else
            {
                IsMultiMarketing = false;
            }

            // When multi-marketing is on, a warehouse with organ "2" returns null, while a null
            // organ or organ "1" goes on.
            if (IsMultiMarketing && qinDto.IdmarketingOrgan != null && qinDto.IdmarketingOrgan.ToString() != "1")
            {
                return null;
            }

            if (isHave)
            {
                IsAdd = false;
            }

            if (IsAdd)
            {
                qinDto.Code = code;
                qinDto.Name = name;


                // Without multi-marketing, the organ link is cleared. With it, the organ is forced
                // to "1".
                if (!IsMultiMarketing)
                {
                    qinDto.IdmarketingOrgan = null;
                    qinDto.MarketingOrgan = null;
                }
                else
                {
                    qinDto.IdmarketingOrgan = "1";
                }

                // New status marks the copy for creation, and it is enabled as well.
                qinDto.Status = DTOStatus.New;
                qinDto.Disabled = false;
            }
            else
            {
                IList list = null;
                if (isHave)
                {
                    // This branch is reached only when isHave is true, so list is always assigned.
                    // Each matching row overwrites qinDto, so the last one wins. If nothing
                    // matches, the clone of the source is returned with its source status.
                    list = service.FindList("*", "Code ='" + covertstr(whDto.Code) + "'");
                }
                foreach (object Currentdto in list)
                {
                    qinDto = (Currentdto as WarehouseDTO).Clone() as WarehouseDTO;
                }

            }
            return qinDto;
        }

        #endregion
    }
}
