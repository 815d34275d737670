/*
 * Copies bank account records from downloaded source data into the local data store. The
 * constructor that takes a SyncManager registers the object with the manager and queues two remote
 * fetch tasks, keyed "BankEnum" and "BankAccount". Their results are read back by the same keys
 * through GetDownLoadData. Sync() first adds any missing bank enum items. Unless the AA range is
 * UPING, it then passes each source account through SetDTO and creates those that SetDTO marks
 * New. SyncReferDto serves callers that need an account as a reference: it finds the source record
 * by Code, resolves it through SetDTO, creates it if needed and returns it marked Unchanged. The
 * inherited counters and syncNoSucess_Codes feed Synced and GetLogString.
 */
namespace Ufida.T.Tool.Sync.Service.AA
{
    using System.Collections;
    using System.Collections.Generic;
    using System;
    using System.Text;
    using Ufida.T.Tool.Sync.Common;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Core;
    using Ufida.T.EAP.Aop;
    using ContextManager = Ufida.T.Tool.Sync.ContextManager;
    using Ufida.T.EAP.Interface;
    using Ufida.T.AA.Interface;
    using Ufida.T.AA.DTO;
    using Ufida.T.Tool.Sync.Interface;
    using Ufida.T.Tool.Sync.Service;
    using Ufida.T.Tool.Sync.DTO;

    public class SyncBankAccount : SyncBase
    {
        /// <summary>
        /// SetDTO uses this instance to load an existing account by Code; Sync gets its own service
        /// instance.
        /// </summary>
        IBankAccountService service = ServiceFactory.getService<IBankAccountService>();
        /// <summary>
        /// Holds the downloaded account list. SyncReferDto fills it lazily, and Sync() reloads it;
        /// it stays null until one of them runs.
        /// </summary>
        IList sourcealllist;
        // 基础档案--开户银行enum
        EnumItem[] sourceenums;

        public SyncBankAccount()
        {
            this.ModelName = "账号";
        }
        /// <summary>
        /// Entries are keyed by the caller's ID string, so Dictionary.Add throws on a duplicate ID.
        /// A value is null when SyncReferDto rejects that entry.
        /// </summary>
        public Dictionary<string, BankAccountDTO> SyncReferDto(List<BankAccountDTO> list)
        {
            Dictionary<string, BankAccountDTO> dic = new Dictionary<string, BankAccountDTO>();
            foreach (BankAccountDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dic;
        }


        /// <summary>
        /// Returns null when there is no download data, when no source row has the same Code, when
        /// SetDTO filters the record out, or when creating it fails.
        /// </summary>
        public BankAccountDTO SyncReferDto(BankAccountDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = this.GetDownLoadData("BankAccount") as IList;
            }
            if (sourcealllist == null)
            {
                return null;
            }
            // 上层可能传进来的ID不是用户指定的，可能是系统分配的，要重新设置
            bool bfind = false;
            foreach (BankAccountDTO sourceDto in sourcealllist)
            {
                if (dto.Code == sourceDto.Code)
                {
                    // The caller's DTO is replaced by a clone of the matching source record, so
                    // later steps use source values and leave the cached list untouched.
                    dto = (BankAccountDTO)sourceDto.Clone();
                    bfind = true;
                    break;
                }
            }
            if (!bfind)
            {
                return null;
            }

            BankAccountDTO resultDto = this.SetDTO(dto);
            if (resultDto != null)
            {
                if (resultDto.Status == DTOStatus.New)
                {
                    // Sync catches its exceptions, so a change in the failure counter is the only
                    // sign that creation failed. For example, a count of 2 before and 3 after
                    // means null is returned.
                    int failCountBefore = syncFailCount;
                    this.Sync(resultDto);
                    if (syncFailCount != failCountBefore)
                    {
                        return null;
                    }
                }
                // Existing and newly created accounts both come back as Unchanged, so the caller
                // links to them rather than creating them again.
                resultDto.Status = DTOStatus.Unchanged;
            }
            return resultDto;
        }

        #region 构造，获取数据

        public SyncBankAccount(SyncManager manager)
        {
            manager.syncList.Add(this);
            this.ModelName = "账号";

            // The enum task calls GetEnumItems with the arguments shown; Sync() reads its result
            // under the key "BankEnum".
            StructRemoteServicePara para_1 = new StructRemoteServicePara();
            para_1.Key = "BankEnum";
            para_1.Caption = "账号";
            para_1.typeOfInterface = typeof(Ufida.T.EAP.Interface.IEnumService);
            para_1.methodName = "GetEnumItems";
            para_1.methodArgs = new object[] { "103", 0 };
            this.AddTasksPara(para_1);

            StructRemoteServicePara para_2 = new StructRemoteServicePara();
            para_2.Key = "BankAccount";
            para_2.Caption = "账号";
            para_2.typeOfInterface = typeof(Ufida.T.AA.Interface.IBankAccountService);
            para_2.methodName = "FindList";
            // FindList gets an empty first argument and a filter that keeps accounts whose
            // idMarketingOrgan is '1' or null.
            para_2.methodArgs = new object[] { string.Empty, "idMarketingOrgan='1' or idMarketingOrgan is null" };
            this.AddTasksPara(para_2);
        }

        #endregion

        #region 同步

        /// <summary>
        /// Each item is handled on its own; a failure is counted and logged, not thrown, so the
        /// loop goes on.
        /// </summary>
        public void Sync(IList<BankAccountDTO> list)
        {
            foreach (BankAccountDTO dto in list)
            {
                this.Sync(dto);
            }
        }

        public void Sync(BankAccountDTO dto)
        {
            IBankAccountService service = ServiceFactory.getService<IBankAccountService>();
            try
            {
                service.Create(dto);
                syncSucessCount++;
            }
            catch (Exception ex)
            {
                syncFailCount++;
                this.WriteErrLog(dto, Logs.HandleException(ex));
            }
        }
        /// <summary>
        /// The first failed code is appended without a separator and later ones with a leading
        /// comma, so failures on A01 and then A02 give "A01,A02".
        /// </summary>
        private void WriteErrLog(BankAccountDTO dto, string errmsg)
        {
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append("账号").
                 Append("；编号：").
                 Append(dto.Code).
                 Append("；名称：").
                 Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);
            if (string.IsNullOrEmpty(this.syncNoSucess_Codes.ToString()))
            {
                this.syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                this.syncNoSucess_Codes.Append("," + dto.Code);
            }
            Common.Logs.WriteLog(strReturn.ToString());
        }
        #endregion

        #region 引用档案处理

        /// <summary>
        /// Does the same as the list overload of SyncReferDto.
        /// </summary>
        public Dictionary<string, BankAccountDTO> SyncReferDtoList(List<BankAccountDTO> list)
        {
            Dictionary<string, BankAccountDTO> dic = new Dictionary<string, BankAccountDTO>();
            foreach (BankAccountDTO dto in list)
            {
                dic.Add(dto.ID.ToString(), this.SyncReferDto(dto));
            }
            return dic;
        }
        #endregion 引用档案处理

        #region Override functions
        public override void Sync()
        {
            // 账号里面的开户银行要根据账号的开户银行的枚举值同步
            sourceenums = this.GetDownLoadData("BankEnum") as EnumItem[];
            if (sourceenums != null)
            {
                IEnumService enumService = ServiceFactory.getService<IEnumService>();
                foreach (EnumItem item in sourceenums)
                {
                    // Items with any of the three inline names are skipped. Other items are added
                    // only when no EAP_EnumItem row matches by id, or by enum id and name
                    // together, so a second run adds no duplicates.
                    if (item.Name != "建设银行" && item.Name != "工商银行" && item.Name != "中国银行" && !DBNewOperate.IsTableHasData("select * from EAP_EnumItem where id='" + covertstr(Convert.ToString(item.Id)) + "' or (idenum='" + covertstr(Convert.ToString(item.EnumId)) + "' and Name='" + covertstr(item.Name) + "')"))
                    {
                        enumService.addEnumValue("103", item);
                    }
                }
            }

            // The enum pass above still runs in UPING mode; only the account pass is skipped.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.UPING)
            {
                return;
            }

            this.sourcealllist = this.GetDownLoadData("BankAccount") as IList;
            if (this.sourcealllist != null && this.sourcealllist.Count > 0)
            {
                foreach (BankAccountDTO sourceDto in this.sourcealllist)
                {
                    BankAccountDTO dto = this.SetDTO(sourceDto);
                    // SetDTO returns null for accounts of another marketing organ, and here only
                    // records marked New are created.
                    if (dto != null && dto.Status == DTOStatus.New)
                    {
                        this.Sync(dto);
                    }
                }
            }
        }

        public override void Synced()
        {
            // The summary is logged only when the range is DOWNING; GetLogString builds the same
            // text whatever the range.
            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.DOWNING)
            {
                StringBuilder strReturn = new StringBuilder();
                strReturn.Append(" 同步账号成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条账号").Append("， 同步成功" + syncSucessCount.ToString() + "条账号");
                if (syncNoSucess_Codes.Length > 0)
                {
                    strReturn.Append("，没有成功的账号分别为： " + syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(strReturn.ToString(), LogLevel.Info);
            }
        }


        public string GetLogString()
        {
            string returnMsg = string.Empty;
            StringBuilder strReturn = new StringBuilder();
            strReturn.Append(" 同步账号成功，总共" + (syncSucessCount + syncFailCount).ToString() + "条账号").Append("， 同步成功" + syncSucessCount.ToString() + "条账号");
            if (syncNoSucess_Codes.Length > 0)
            {
                strReturn.Append("，没有成功的账号分别为： " + syncNoSucess_Codes.ToString());
            }
            return strReturn.ToString();
        }

        /// <summary>
        /// Decides, by whether AA_BankAccount already holds the Code, whether the source record
        /// must be created (a prepared clone marked New) or already exists (the local record).
        /// </summary>
        public BankAccountDTO SetDTO(BankAccountDTO bcDto)
        {
            BankAccountDTO resultDto = (BankAccountDTO)bcDto.Clone();
            bool isExistsSql = DBNewOperate.IsTableHasData("select * from AA_BankAccount where code ='" + covertstr(bcDto.Code) + "'");

            bool bCreate = true;

            string oldCode = resultDto.Code;
            string oldName = resultDto.Name;
            bool isMultiMarket = false;
            if (ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfo("APP", "IsMultiMarketing").Value == "1")
            {
                isMultiMarket = true;
            }
            else
            {
                isMultiMarket = false;
            }
            // In multi-marketing mode, an account that belongs to an organ other than "1" is
            // dropped. For example, IdmarketingOrgan "2" returns null, while null or "1" goes on.
            if (isMultiMarket && resultDto.IdmarketingOrgan != null && resultDto.IdmarketingOrgan.ToString() != "1")
            {
                return null;
            }
            if (isExistsSql)
            {
                bCreate = false;
            }
            if (bCreate)
            {
                resultDto.Code = oldCode;
                resultDto.Name = oldName;
                resultDto.Status = DTOStatus.New;
                // Currency and department references are resolved through their own syncers, which
                // may create them locally, and the local IDs replace the source IDs.
                if (bcDto.Currency != null)
                {
                    SyncCurrency syncCurrency = new SyncCurrency() { syncConfigInfo = syncConfigInfo };
                    CurrencyDTO refcurrencyDto = syncCurrency.SyncReferDto(bcDto.Currency);
                    resultDto.Currency = refcurrencyDto;
                    resultDto.Idcurrency = refcurrencyDto.ID;
                }
                if (bcDto.Department != null)
                {
                    SyncDepartment syncDepartment = new SyncDepartment() { syncConfigInfo = syncConfigInfo };
                    DepartmentDTO refdepartmentDto = syncDepartment.SyncReferDto(bcDto.Department);
                    resultDto.Department = refdepartmentDto;
                    resultDto.Iddepartment = refdepartmentDto.ID;
                }
                // The organ reference is cleared in single-market mode and set to "1" in
                // multi-market mode, which matches the filter used for the download.
                if (!isMultiMarket)
                {
                    resultDto.IdmarketingOrgan = null;
                    resultDto.MarketingOrgan = null;
                }
                else
                {
                    resultDto.IdmarketingOrgan = "1";
                }
                resultDto.Disabled = false;
            }
            else
            {
                IList list = null;
                if (isExistsSql)
                {
                    list = service.FindList("*", "Code ='" + covertstr(bcDto.Code) + "'");
                }
                // If FindList returns more than one row, the last one is used.
                foreach (object obj in list)
                {
                    resultDto = (BankAccountDTO)((BankAccountDTO)obj).Clone();
                }
            }
            return resultDto;
        }
        #endregion
    }
}
