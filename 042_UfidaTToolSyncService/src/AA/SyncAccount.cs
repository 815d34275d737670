/*
 * Copies chart-of-accounts entries for the current accounting year from a source account set into
 * the target one. The manager-based constructor registers this class with the SyncManager and
 * queues a remote FindList call that is filtered by year. Sync() walks the downloaded list, and
 * SetDTO marks each entry New or Unchanged against the target. Sync(AccountDTO) creates an account
 * only when neither its code nor a same-named account under the same parent prefix already exists.
 * SyncReferDto resolves single referenced accounts on demand. All of these share the lazily loaded
 * source list and the success, failure and failed-code counters.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using System.Data;
using System.Collections;
using Ufida.T.Tool.Sync.Common;
using System.Text;
using Ufida.T.SM.AccountOption.Interface;

using Ufida.T.Tool.Sync.Interface;

using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;

using Ufida.T.Tool.Sync.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.SM.AuxAccounting.Interface;
using Ufida.T.SM.AuxAccounting.DTO;
using System.Linq;

namespace Ufida.T.Tool.Sync.Service.AA
{
    /// <summary>
    /// 科目
    /// </summary>
    public class SyncAccount : SyncBase
    {

        public SyncAccount()
        {
            ModelName = "基础档案-科目";
        }

        /// <summary>
        /// Source accounts for the current year. Sync() fills it, and the SyncReferDto methods load
        /// it on first use if it is still null; after that it is reused for every lookup.
        /// </summary>
        IList sourcealllist;


        /// <summary>
        /// Target-side account service. SetDTO queries it on every call.
        /// </summary>
        IAccountService service = ServiceFactory.getService<IAccountService>();

        public IList GetSourceList()
        {
            return GetDownLoadData<IAccountService>("FindList") as IList;
        }


        /// <summary>
        /// Maps each input account's ID string to its resolved target account, which may be null.
        /// Dictionary.Add throws if two inputs share an ID.
        /// </summary>
        public Dictionary<string, AccountDTO> SyncReferDto(List<AccountDTO> list)
        {
            Dictionary<string, AccountDTO> NewRef = new Dictionary<string, AccountDTO>();

            foreach (AccountDTO dto in list)
            {
                NewRef.Add(dto.ID.ToString(), SyncReferDto(dto));
            }


            return NewRef;
        }

        /// <summary>
        /// Replaces the caller's account with the cloned source entry that has the same code in the
        /// current year, then finds or creates it in the target. It returns null when creation
        /// fails, or when the end-node flag of the source and the target differ. For example, a
        /// source leaf that the target holds as a parent is logged and yields null.
        /// </summary>
        public AccountDTO SyncReferDto(AccountDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList();
            }
            // The first matching code wins. If nothing matches, the caller's own DTO is used
            // unchanged.
            foreach (AccountDTO tdto in sourcealllist)
            {
                if (dto.Code == tdto.Code && tdto.AccountingYear == ContextManager.userInfo.AccountantYear)
                {
                    dto = (AccountDTO)tdto.Clone();
                    break;
                }
            }


            AccountDTO newdto = SetDTO(dto);
            if (newdto != null)
            {
                // Only accounts that are missing from the target are passed to Sync. Existing ones
                // are taken as they are.
                if (newdto.Status == DTOStatus.New)
                {
                    newdto = Sync(newdto);
                }
                if (newdto != null)
                {
                    newdto.Status = DTOStatus.UnChanged;
                    // dto is the source side and newdto is the target side, so this compares leaf
                    // status across the two account sets.
                    if (!dto.IsEndNode && newdto.IsEndNode)
                    {
                        WriteErrLog(newdto, "发现科目:" + newdto.Code + "是末级，与源账套不对应");
                        return null;
                    }
                    else if (dto.IsEndNode && !newdto.IsEndNode)
                    {
                        WriteErrLog(newdto, "发现科目：" + newdto.Code + "是非末级，与源账套不对应");
                        return null;
                    }
                }
            }
            return newdto;
        }

        /// <summary>
        /// 用于导入界面专用
        /// </summary>
        public AccountDTO SyncReferDtoForSelf(AccountDTO dto)
        {
            if (sourcealllist == null)
            {
                sourcealllist = GetSourceList();
            }
            foreach (AccountDTO tdto in sourcealllist)
            {
                if (dto.Code == tdto.Code && tdto.AccountingYear == ContextManager.userInfo.AccountantYear)
                {
                    dto = (AccountDTO)tdto.Clone();
                    break;
                }
            }


            AccountDTO newdto = SetDTO(dto);
            if (newdto != null)
            {
                if (newdto.Status == DTOStatus.New)
                {
                    newdto = Sync(newdto);
                }
                if (newdto != null)
                {
                    newdto.Status = DTOStatus.UnChanged;
                }
            }
            return newdto;
        }


        /// <summary>
        /// Registers this instance with the manager and describes the remote FindList download,
        /// with empty fields and a year filter, that GetSourceList later reads. It also loads the
        /// source auxiliary-accounting list into the shared ContextManager.
        /// </summary>
        public SyncAccount(SyncManager manager)
        {
            manager.syncList.Add(this);
            ModelName = "基础档案-科目";

            StructRemoteServicePara rspara = new StructRemoteServicePara();
            rspara.Caption = "基础档案-科目";
            rspara.Key = "IAccountService";
            rspara.typeOfInterface = typeof(IAccountService);
            rspara.methodName = "FindList";
            rspara.methodArgs = new object[2] { string.Empty, " accountingyear = " + ContextManager.userInfo.AccountantYear };
            this.AddTasksPara(rspara);
            syncManager = manager;
            ContextManager.sourceAuxList = ServiceFactory.getService<IAuxiliaryAcconting>().GetAuxiliaryAccounts();
        }




        public void Sync(IList<AccountDTO> list)
        {
            foreach (AccountDTO dto in list)
            {

                this.Sync(dto);
            }
        }

        /// <summary>
        /// Creates the account in the target unless it is blocked, and returns the same DTO, or
        /// null if an exception occurred. Success counters move only when Create actually runs.
        /// </summary>
        public AccountDTO Sync(AccountDTO dto)
        {

            try
            {
                IAccountService tservice = ServiceFactory.getService<IAccountService>();

                // hasdata is true when an account with this code already exists in the current
                // year.
                bool hasdata = DBNewOperate.IsTableHasData("select Top 1 1 from AA_Account where (code ='" + covertstr(dto.Code) + "') and accountingyear =" + ContextManager.userInfo.AccountantYear.ToString());
                bool legal = false;


                //预置科目是从aa_account表取的，如果科目分段码与当前预置不一致时会发生错误所以先行判断科目是否在当前所设置的科目范围内
                DataSet ds = DBNewOperate.FindNewDataSet("select code,depth from AA_Account where name='" + (dto.Name ?? string.Empty).Replace("'", "''") + "' and accountingyear =" + ContextManager.userInfo.AccountantYear.ToString());
                // precode is the per-level code length setting, split on '-'. For example "4-2-2"
                // means level 1 uses 4 digits and levels 2 and 3 use 2 each.
                string precode = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("FI", "AccountCodingLevelItemLength").Value;
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string code = dr["code"].ToString();
                        // precodelength sums the lengths of the levels above this row's depth.
                        // With "4-2-2" and depth 3 it is 4+2=6. With depth 1 it is 0, so any
                        // same-named row blocks creation.
                        int depth = int.Parse(dr["depth"].ToString());
                        string[] strs = precode.Split('-');
                        int precodelength = 0;
                        for (int i = 0; i < strs.Length; i++)
                        {
                            if (i < depth - 1)
                            {
                                precodelength += int.Parse(strs[i]);
                            }
                        }
                        // legal means a same-named account exists under the same parent prefix.
                        // For example, an existing "66020101" and an incoming "66020199" share
                        // "660201" when the length is 6, so the incoming account is not created.
                        if (precodelength == 0 || ((dto.Code.Length >= precodelength) && (code.Length >= precodelength &&
                            code.Substring(0, precodelength) == dto.Code.Substring(0, precodelength))))
                        {
                            legal = true;
                            break;
                        }
                    }
                }

                if ((!hasdata && !legal))
                {
                    tservice.Create(dto);

                    this.syncSucessCount++;
                    Logs.AccountSucCount++;
                }
            }
            catch (System.Exception e)
            {
                // Any failure is logged with the account's code and name, and the method reports
                // it by returning null.
                WriteErrLog(dto, Logs.HandleException(e));
                dto = null;
            }
            return dto;
        }

        /// <summary>
        /// 目的账套本年已有同编码科目时取它(Unchanged)，否则为待新建的源科目(New)
        /// </summary>
        public AccountDTO SetDTO(AccountDTO acDto)
        {
            // Defaults to a New clone of the source account. If a target account in the current
            // year has the same code, its clone replaces the default as Unchanged. The last match
            // in the list wins because the loop does not break.
            AccountDTO dto = (AccountDTO)acDto.Clone();
            dto.Status = DTOStatus.New;
            // A null result from FindList is treated as an empty list.
            foreach (AccountDTO tDto in service.FindList("*", "accountingyear = " + ContextManager.userInfo.AccountantYear) ?? new ArrayList())
            {
                if (tDto.Code == acDto.Code)
                {
                    dto = (AccountDTO)tDto.Clone();
                    dto.Status = DTOStatus.Unchanged;
                }
            }
            return dto;
        }

        /// <summary>
        /// Counts one failure for this instance and in the global Logs totals. It adds the code to
        /// the comma-separated list of failed codes, with no leading comma for the first entry, and
        /// writes the detailed error text.
        /// </summary>
        private void WriteErrLog(AccountDTO dto, string errmsg)
        {
            this.syncFailCount++;
            Logs.AccountFailCount++;
            StringBuilder sbLog = new StringBuilder();
            sbLog.Append("科目").Append("；编号：").Append(dto.Code).Append("；名称：").Append(dto.Name).AppendLine(Environment.NewLine + "错误原因：" + errmsg);
            if (string.IsNullOrEmpty(this.syncNoSucess_Codes.ToString()))
            {
                syncNoSucess_Codes.Append(dto.Code);
            }
            else
            {
                syncNoSucess_Codes.Append("," + dto.Code);
            }
            Logs.WriteLog(sbLog.ToString());
        }

        /// <summary>
        /// Does the same as SyncReferDto(List); it throws on duplicate IDs and may hold null
        /// values.
        /// </summary>
        public Dictionary<string, AccountDTO> SyncReferDtoList(List<AccountDTO> list)
        {

            Dictionary<string, AccountDTO> NewRef = new Dictionary<string, AccountDTO>();

            foreach (AccountDTO dto in list)
            {
                NewRef.Add(dto.ID.ToString(), SyncReferDto(dto));
            }

            return NewRef;
        }

        /// <summary>
        /// Loads the target auxiliary-accounting list into ContextManager before anything else, so
        /// this runs even when the sync range is Null. It then sends each source account that is
        /// missing from the target to Sync.
        /// </summary>
        public override void Sync()
        {
            ContextManager.targetAuxList = ServiceFactory.getService<IAuxiliaryAcconting>().GetAuxiliaryAccounts();

            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.Null)
                return;


            sourcealllist = GetSourceList();


            if (sourcealllist != null && sourcealllist.Count > 0)
            {
                foreach (AccountDTO dto in sourcealllist)
                {

                    AccountDTO tdto = SetDTO(dto);
                    if ((tdto != null) && ((tdto.Status == DTOStatus.New)))
                    {

                        this.Sync(tdto);
                    }
                }
            }



        }
        /// <summary>
        /// Writes the per-instance summary, with total = successes + failures, and lists failed
        /// codes only when the range is AllEntry.
        /// </summary>
        public override void Synced()
        {

            if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.AllEntry)
            {
                StringBuilder sbResult = new StringBuilder();
                sbResult.Append(" 同步科目成功，总共" + (this.syncSucessCount + this.syncFailCount).ToString() + "条科目").Append("， 同步成功" + this.syncSucessCount.ToString() + "条科目");
                if (this.syncNoSucess_Codes.Length > 0)
                {
                    sbResult.Append("，没有成功的科目编号分别为： " + this.syncNoSucess_Codes.ToString());
                }
                Logs.WriteLog(sbResult.ToString(), LogLevel.Info);
            }


        }

        /// <summary>
        /// Totals come from the global Logs counters, while the failed-code list comes from this
        /// instance.
        /// </summary>
        public string GetLogString()
        {
            StringBuilder sbResult = new StringBuilder();
            sbResult.Append(" 同步科目成功，总共" + (Logs.AccountSucCount + Logs.AccountFailCount).ToString() + "条科目").Append("， 同步成功" + Logs.AccountSucCount.ToString() + "条科目");
            if (this.syncNoSucess_Codes.Length > 0)
            {
                sbResult.Append("，没有成功的科目编号分别为： " + this.syncNoSucess_Codes.ToString());
            }
            return sbResult.ToString();
        }

        /// <summary>
        /// Returns the 1-based position of the first applied entry whose DTOName equals key, or 0
        /// when none matches.
        /// </summary>
        private int FindPosInCollet(IList<AuxiliaryAccountingDTO> list, string key)
        {
            int i = 0;
            int pos = 0;
            foreach (AuxiliaryAccountingDTO dto in list)
            {
                pos++;
                if (dto.DTOName == key && dto.IsApply)
                {
                    i = pos;
                    break;
                }
            }
            return i;
        }

        /// <summary>
        /// Returns the DTOName of the first entry whose Name equals key, or an empty string when
        /// none matches.
        /// </summary>
        private string FindDTONameByKey(IList<AuxiliaryAccountingDTO> list, string key)
        {
            string str = string.Empty;
            foreach (AuxiliaryAccountingDTO dto in list)
            {
                if (dto.Name == key)
                {
                    str = dto.DTOName;
                    break;
                }
            }
            return str;
        }

        /// <summary>
        /// Returns the Description of the first entry whose Name equals key, or an empty string
        /// when none matches.
        /// </summary>
        private string FindDescByKey(IList<AuxiliaryAccountingDTO> list, string key)
        {
            string str = string.Empty;
            foreach (AuxiliaryAccountingDTO dto in list)
            {
                if (dto.Name == key)
                {
                    str = dto.Description;
                    break;
                }
            }
            return str;
        }
    }
}
