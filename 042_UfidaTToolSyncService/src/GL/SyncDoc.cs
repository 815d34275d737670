/*
 * Copies general-ledger vouchers from a source account set into the target one, as one module run
 * by a sync manager. The constructor registers remote download tasks for voucher headers, entries,
 * auxiliary rows and cash-flow rows. OnSyncing joins the downloaded rows into vouchers and drops
 * those whose accounts do not match the target. It then records the voucher keys and doc type
 * codes that already exist in the target and sets three FI control options to "0". Sync maps each
 * voucher's references to target records through a set of per-type syncers and creates the
 * voucher, collecting the original codes of failures per doc type. Synced writes the summary and
 * the syncers' logs, then restores the three options.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.FI.DTO;
using Ufida.T.AA.FI.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.GL.BE;
using Ufida.T.GL.DTO.GLDoc;
using Ufida.T.GL.Interface.GLDoc;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.Tool.Sync.Common;
using Ufida.T.Tool.Sync.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tool.Sync.Service.AA;
namespace Ufida.T.Tool.Sync.Service.GL
{
    // 为了执行相应Sync类的业务，暂时使用服务器端IService的方法和客户端IService的方法。根据实际情况只能使用一种方法。如果只使用客户端IService的方法，对象的组装者（Sync）全部使用客户端DTO，同时不用考虑客户端DTO与服务器端DTO间转换的问题。如果全部使用服务器端IService，原则上Sync应全部使用服务器端DTO，但是对于服务器端IService没提供的方法须先提要求给客户端，待提供后再使用客户端DTO转服务器端DTO
    public class SyncDoc : SyncBase
    {
        /// <summary>
        /// Static, so it is shared by every instance. OnSyncing and Synced use it to read and write
        /// the three FI control options.
        /// </summary>
        private static IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
        /// <summary>
        /// Vouchers that passed the account check in HandleData, with their entries and cash flows
        /// attached. It is null when nothing was downloaded, and both Sync and the option restore
        /// in Synced check for that.
        /// </summary>
        private IList list;
        /// <summary>
        /// Used to list vouchers in PreData and GetTargetCode and to create them in Sync(DocDTO).
        /// </summary>
        public IDocService service = ServiceFactory.getService<IDocService>();
        /// <summary>
        /// Original codes of vouchers rejected by the account check, each prefixed with a comma.
        /// Synced trims the leading comma and prints the list as the unclassified part.
        /// </summary>
        private string noSucessCode = string.Empty;
        // 数据组装部分
        // Sync内部局部服务变量
        private ICurrencyService currencyService = ServiceFactory.getService<ICurrencyService>();
        /// <summary>
        /// Turns a year and period number into a PeriodDTO. GetTargetCode, GetDocWhereOql and
        /// SetDTO use it.
        /// </summary>
        protected IPeriodService periodService = ServiceFactory.getService<IPeriodService>();
        /// <summary>
        /// Gives the width of voucher ordinal numbers. It is used for codeLength and again in
        /// GetDocCodeWhereOql.
        /// </summary>
        protected IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
        /// <summary>
        /// Lists the target doc types in GetDocType, which builds the keys of codesByType.
        /// </summary>
        private IDocTypeService docType = ServiceFactory.getService<IDocTypeService>();
        /// <summary>
        /// Maps each target doc type code to the original codes of vouchers that failed while being
        /// set up or created. WriteLog fills it and Synced prints it.
        /// </summary>
        protected Dictionary<string, List<string>> codesByType = new Dictionary<string, List<string>>();
        /// <summary>
        /// Maps a source voucher ID to its code as read from the source, stored before SetDTO
        /// renumbers or pads it. WriteLog uses it to report the original code, and the entry
        /// summary prefix uses it.
        /// </summary>
        protected Dictionary<object, string> codeByCode = new Dictionary<object, string>();
        /// <summary>
        /// Values of the three FI options before OnSyncing set them to "0". Synced writes them
        /// back.
        /// </summary>
        private string IsControlWhenGenerateDoc = string.Empty;
        private string IsControlCapAndARAPDeficit = string.Empty;
        private string IsCashFlowMustInput = string.Empty;
        /// <summary>
        /// Width that original voucher codes are zero-padded to, 4 by default. Both constructors
        /// read the width from the voucher type service.
        /// </summary>
        protected int codeLength = 4;

        /// <summary>
        /// One reference syncer per kind of referenced record. Each is reused for every voucher,
        /// and Synced writes each one's log string.
        /// </summary>
        private SyncDocType syncDocType = new SyncDocType();
        private SyncAccount syncAccount = new SyncAccount();
        private SyncCurrency syncCurrency = new SyncCurrency();
        private SyncCashFlowItem syncCashFlowItem = new SyncCashFlowItem();
        private SyncPerson syncPerson = new SyncPerson();
        private SyncPartner syncPartner = new SyncPartner();
        private SyncDepartment syncDepartment = new SyncDepartment();
        private SyncInventory syncInventory = new SyncInventory();
        private SyncProject syncProject = new SyncProject();
        private SyncWarehouse syncWarehouse = new SyncWarehouse();
        private SyncInvLocation syncInvLocation = new SyncInvLocation();
        private SyncExpenseItem syncExpenseItem = new SyncExpenseItem();
        private SyncIncome syncIncome = new SyncIncome();
        private Ufida.T.Tool.Sync.Service.AA.SyncInventoryClass syncInventoryClass = new Tool.Sync.Service.AA.SyncInventoryClass();
        private SyncPartnerClass syncPartnerClass = new SyncPartnerClass();
        private SyncDocumentsUsage syncDocumentsUsage = new SyncDocumentsUsage();
        private SyncRdStyle syncRdStyle = new SyncRdStyle();
        private SyncSettleStyle syncSettleStyle = new SyncSettleStyle();
        private SyncDistrict syncDistrict = new SyncDistrict();
        private SyncBankAccount syncBankAccount = new SyncBankAccount();
        private SyncProjectClass syncProjectClass = new SyncProjectClass();

        // 构造函数
        public SyncDoc()
        {
            this.ModelName = "凭证";
            // Read again here, so the default of 4 only holds if this service call fails to run.
            codeLength = voucherTypeService.GetOrdinalNumberLength("GL0101 ");
        }
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="manager"></param>
        public SyncDoc(SyncManager manager)
        {
            // syncManager and dr must be set before PreData, because GetDocWhereOql reads dr and
            // PreData registers tasks through the manager.
            this.ModelName = "凭证";
            this.syncManager = manager;
            codeLength = voucherTypeService.GetOrdinalNumberLength("GL0101 ");
            // Voucher filter settings (doc types, period, date range, codes and numbering mode)
            // taken from the sync configuration.
            dr = syncManager.syncConfigInfo.Doc;
            // Only registers download tasks here. The data is read later through GetDownLoadData
            // in HandleData.
            PreData();
        }

        /// <summary>
        /// 同步开始时数据的获取
        /// </summary>
        public override void OnSyncing()
        {
            // 准备导出的数据
            list = HandleData();
            // Nothing was downloaded, so the target options are left unchanged. Synced relies on
            // this by skipping the restore when list is null.
            if (list == null) return;

            // 获取目标中所已经存在的凭证编号
            GetTargetCode();

            // 获取目标帐套中的凭证类别
            GetDocType();

            // 在凭证数据处理完成后，记录并修改当前目标帐套的凭证控制状态为不控制
            AccInformationDTO info1 = accountOptionService.GetAccountInfo("FI", "IsControlWhenGenerateDoc");
            // The three options are read once, before any voucher is created, so that the original
            // values can be saved.
            AccInformationDTO info2 = accountOptionService.GetAccountInfo("FI", "IsControlCapAndARAPDeficit");
            AccInformationDTO info3 = accountOptionService.GetAccountInfo("FI", "IsCashFlowMustInput");

            // The saved values are the only copy. Synced writes them back unchanged.
            IsControlWhenGenerateDoc = info1.Value;
            IsControlCapAndARAPDeficit = info2.Value;
            IsCashFlowMustInput = info3.Value;

            // Setting the options to "0" lets Create in Sync(DocDTO) run without the target's
            // voucher control checks for the rest of the run.
            info1.Value = "0";
            info2.Value = "0";
            info3.Value = "0";

            // Writes the changed options to the target before the first Sync call.
            accountOptionService.Update(info1);
            accountOptionService.Update(info2);
            accountOptionService.Update(info3);
        }
        /// <summary>
        /// 同步一切数据
        /// 包括数据组装及创建数据
        /// </summary>
        public override void Sync()
        {
            // OnSyncing left list null because there was nothing to sync.
            if (list == null)
                return;
            // Each voucher is handled on its own, so one failure does not stop the rest.
            foreach (DocDTO d in list)
            {
                try
                {
                    // Maps all of the voucher's references to target records. It throws when a
                    // required mapping is missing.
                    SetDTO(d);
                }
                catch (Exception e)
                {
                    //错误日志
                    if (!string.IsNullOrEmpty(e.Message))
                        this.WriteLog(d, e);
                    // A voucher that could not be set up is never passed to Create. It is logged
                    // only if the exception has a message.
                    continue;
                }
                // Runs only after SetDTO has succeeded for this voucher.
                Sync(d);
            }
        }
        public void Sync(DocDTO dto)
        {
            // This is the code after SetDTO has renumbered or padded it. It is restored if Create
            // fails with a business error, so the log shows it.
            string oldCode = dto.Code;

            #region 创建凭证
            try
            {
                // Same key format as built in GetTargetCode: doc type ID, year, period and code
                // joined with "-". A hit only writes a warning in Origin numbering mode. Create is
                // still attempted.
                if (targetCodes.Contains(dto.IddocType + "-" + dto.AccountingYear + "-" + dto.AccountingPeriod + "-" + dto.Code)
                    && ContextManager.syncConfigInfo.Doc.DocNewCode == DocNewCodeRegular.Origin)
                {
                    Logs.WriteLog("目的账套已经存在凭证编号为" + dto.Code + "的凭证");
                }
                // Each voucher is created separately. Failures are caught below, so the loop in
                // Sync() always moves on to the next voucher.
                service.Create(dto);
                // Only counts vouchers whose Create call returned without an exception. Synced
                // reports this count.
                syncSucessCount++;
            }
            catch (BusinessException e)
            {
                // Puts the code back for the log line after a business error.
                dto.Code = oldCode;
                this.WriteLog(dto, e);
            }
            catch (Exception e)
            {
                // Any other failure is logged without restoring the code.
                this.WriteLog(dto, e);
            }

            #endregion
        }

        /// <summary>
        /// 记录凭证同步失败的日志
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="ex"></param>
        private void WriteLog(DocDTO dto, Exception ex)
        {
            StringBuilder logSb = new StringBuilder();
            // One log line per failed voucher: doc type name (empty if the type is null), current
            // code, voucher date and the handled exception text.
            logSb.Append("凭证").Append("；凭证类别：").Append(dto.DocType == null ? string.Empty : dto.DocType.Name).Append("；编号：").Append(dto.Code).Append("；日期：").Append(TPDateTime.ToString(dto.VoucherDate, default(TPDateTime.ToStringStyle))).AppendLine(Environment.NewLine + "错误原因：" + Logs.HandleException(ex));
            // The original code is recorded only when the doc type exists in the target and SetDTO
            // reached the point where it stored the code. A voucher that fails earlier, such as in
            // the doc type mapping, gets only the log line.
            if (dto.DocType != null && codesByType.Keys.Contains(dto.DocType.Code) && codeByCode.Keys.Contains(dto.ID))
            {
                // Stores the code as read from the source, not the renumbered one, under the
                // target doc type code.
                codesByType[dto.DocType.Code].Add(codeByCode[dto.ID]);
            }
            Logs.WriteLog(logSb.ToString());
        }

        /// <summary>
        /// 同步结束时处理 （放到日志中去）
        /// </summary>
        public override void Synced()
        {
            // When the range is SdSameAsTarget, the reference syncers' logs are not written.
            if (ContextManager.syncConfigInfo.AA.AASyncRange != AARange.SdSameAsTarget)
            {
                Logs.WriteLog(syncDocType.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncAccount.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncCurrency.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncCashFlowItem.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncPerson.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncPartner.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncDepartment.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncInventory.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncProject.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncWarehouse.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncInvLocation.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncExpenseItem.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncIncome.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncInventoryClass.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncPartnerClass.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncDocumentsUsage.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncRdStyle.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncSettleStyle.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncDistrict.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncBankAccount.GetLogString(), LogLevel.Log);
                Logs.WriteLog(syncProjectClass.GetLogString(), LogLevel.Log);
            }
            StringBuilder logResult = new StringBuilder();
            // The total adds the vouchers rejected by the account check to those kept. For
            // example, 10 kept, 2 rejected and 7 created gives "总共12条凭证" and "同步成功7条凭证".
            if (list != null)
                logResult.Append(" 总共" + (list.Count + notSyncDocList.Count).ToString() + "条凭证").Append("， 同步成功" + this.syncSucessCount.ToString() + "条凭证");
            else
                logResult.Append(" 总共0条凭证").Append("， 同步成功0条凭证");
            // Builds, for each doc type with failures, a part such as " T: 1,3", with codes joined
            // by commas in the order they failed.
            foreach (string type in codesByType.Keys)
            {
                if (codesByType[type].Count > 0)
                {
                    // syncNoSucess_Codes is inherited from the base class and is appended to here.
                    this.syncNoSucess_Codes.Append(" " + type + ": ");
                    for (int i = 0; i < codesByType[type].Count; i++)
                    {
                        if (i != 0)
                            this.syncNoSucess_Codes.Append(",");
                        this.syncNoSucess_Codes.Append(codesByType[type][i]);
                    }
                }
            }
            // The unclassified list from noSucessCode is only printed when at least one doc type
            // has a failure.
            if (syncNoSucess_Codes.Length > 0)
            {
                // TrimStart removes the comma that HandleData puts in front of the first code.
                logResult.Append("，没有成功的凭证编号分别为： " + Environment.NewLine + syncNoSucess_Codes.ToString() + " 未分类：" + noSucessCode.TrimStart(new char[] { ',' }));
            }
            Logs.WriteLog(logResult.ToString(), LogLevel.Log);

            // 还原目的账套凭证控制状态
            if (list == null)
                return;
            // The options are read again here and only their Value is replaced with the values
            // saved in OnSyncing.
            AccInformationDTO info1 = accountOptionService.GetAccountInfo("FI", "IsControlWhenGenerateDoc");
            AccInformationDTO info2 = accountOptionService.GetAccountInfo("FI", "IsControlCapAndARAPDeficit");
            AccInformationDTO info3 = accountOptionService.GetAccountInfo("FI", "IsCashFlowMustInput");

            info1.Value = IsControlWhenGenerateDoc;
            info2.Value = IsControlCapAndARAPDeficit;
            info3.Value = IsCashFlowMustInput;

            // Restores the target's control settings after every voucher has been tried.
            accountOptionService.Update(info1);
            accountOptionService.Update(info2);
            accountOptionService.Update(info3);
        }
        /// <summary>
        /// 做数据的预加载到内存中，提高效率
        /// </summary>
        private void PreData()
        {
            #region doclist
            // Uses the doc type, period, date and code filters from the configuration.
            string wherestr = this.GetDocWhereOql();
            // Only the id column is fetched, to find out whether any vouchers match and to build
            // the ID list.
            IList docList = service.FindList("id", wherestr);
            StringBuilder docidSb = new StringBuilder();
            // Builds a quoted, comma-separated ID list such as 'a','b', which the entry, cash-flow
            // and auxiliary filters use.
            foreach (DocDTO dto in docList)
            {
                if (string.IsNullOrEmpty(docidSb.ToString()))
                    docidSb.Append("'" + dto.ID + "'");
                else
                    docidSb.Append(",'" + dto.ID + "'");
            }
            // No tasks are registered when no vouchers match. HandleData then finds no "docList"
            // data and returns null.
            if (docidSb.ToString().Length > 0)
            {
                StructRemoteServicePara sp = new StructRemoteServicePara();
                // Each Key is the name HandleData later passes to GetDownLoadData to collect the
                // result of that remote call.
                sp.Key = "docList";
                sp.typeOfInterface = typeof(Tool.Sync.Interface.GL.ISyncDoc);
                sp.methodName = "GetDocList";
                sp.Caption = "总账-凭证-凭证头";
                sp.methodArgs = new object[2];
                sp.methodArgs[0] = string.Empty;
                // The headers use the same where text as the ID query above.
                sp.methodArgs[1] = wherestr;

                this.AddTasksPara(sp);
                #endregion
                #region CashFlowList
                sp = new StructRemoteServicePara();
                sp.Key = "cashflowList";
                sp.typeOfInterface = typeof(Tool.Sync.Interface.GL.ISyncDoc);
                sp.methodName = "GetCashInfoList";
                sp.Caption = "总账-凭证-现金流量";
                sp.methodArgs = new object[2];
                sp.methodArgs[0] = string.Empty;
                // Cash-flow rows are limited to the selected voucher IDs.
                sp.methodArgs[1] = docidSb.Length > 0 ? " idDocDTO in (" + docidSb.ToString() + ")" : string.Empty;

                this.AddTasksPara(sp);
                #endregion
                #region EntryList

                sp = new StructRemoteServicePara();
                sp.Key = "entryList";
                sp.typeOfInterface = typeof(Tool.Sync.Interface.GL.ISyncDoc);
                sp.methodName = "GetEntryList";
                sp.Caption = "总账-凭证-分录";
                sp.methodArgs = new object[2];
                sp.methodArgs[0] = string.Empty;
                // Entries are limited to the selected voucher IDs through idDocDTO.
                sp.methodArgs[1] = docidSb.Length > 0 ? " idDocDTO in (" + docidSb.ToString() + ")" : string.Empty;

                this.AddTasksPara(sp);
                #endregion
                #region AuxiliaryInfoList

                sp = new StructRemoteServicePara();
                sp.Key = "auxiliaryinfoList";
                sp.typeOfInterface = typeof(Tool.Sync.Interface.GL.ISyncDoc);
                sp.methodName = "GetAuxiliaryInfoList";
                sp.Caption = "总账-凭证-辅助";
                sp.methodArgs = new object[2];
                sp.methodArgs[0] = string.Empty;
                // Auxiliary rows are matched through their entry, using a subquery on GL_Entry for
                // entries of the selected vouchers.
                sp.methodArgs[1] = docidSb.Length > 0 ? " IdEntryDTO in (select id from GL_Entry where IdDocDTO  in (" + docidSb.ToString() + "))" : string.Empty;

                this.AddTasksPara(sp);
            }
            #endregion
        }
        /// <summary>
        /// Keys in the form doctypeID-year-period-code for vouchers already in the target.
        /// GetTargetCode fills it and Sync(DocDTO) checks it.
        /// </summary>
        protected List<string> targetCodes;
        /// <summary>
        /// Voucher filter settings. The constructor sets them and GetTargetCode reloads them from
        /// syncConfigInfo.
        /// </summary>
        private DocRegular dr;
        #region 根据时间范围、凭证字来得到目标帐套已存在的凭证
        /// <summary>
        /// 根据时间范围、凭证字来得到目标帐套已存在的凭证
        /// </summary>
        private void GetTargetCode()
        {
            // Rebuilt each time, so only the current run's target vouchers are listed.
            this.targetCodes = new List<string>();

            StringBuilder strWhere = new StringBuilder();
            dr = syncConfigInfo.Doc;
            // SDDocType is a comma-separated list of doc type IDs. Each one is quoted, with single
            // quotes doubled, to give iddoctype in ('a','b').
            if (!string.IsNullOrEmpty(dr.SDDocType))
            {
                string[] dtsStrs = dr.SDDocType.Split(new char[] { ',' });
                strWhere.Append(" iddoctype in (");
                for (int i = 0; i < dtsStrs.Length; i++)
                {
                    if (i != 0)
                        strWhere.Append(",'" + dtsStrs[i].Replace("'", "''") + "'");
                    else
                        strWhere.Append("'" + dtsStrs[i].Replace("'", "''") + "'");
                }
                strWhere.Append(")");
            }
            // 处理目的账套中期间
            string yearstr = string.Empty;
            // Only the doc type and period filters apply here. The date and code filters from
            // GetDocWhereOql are not used for target vouchers.
            if (!string.IsNullOrEmpty(dr.SDPeriod))
            {
                // SDPeriod has the form year.period. The part before the dot is the year and the
                // part after it is the period number.
                yearstr = dr.SDPeriod.Split(new char[] { '.' })[0];
                PeriodDTO pdto = new PeriodDTO();
                // If no period is found, pdto stays null and the period condition is left out.
                periodService.GetPeriodInfo(Convert.ToInt32(yearstr), Convert.ToInt32(dr.SDPeriod.Split(new char[] { '.' })[1]), out pdto);
                if (null != pdto)
                {
                    if (strWhere.ToString() == string.Empty)
                        strWhere.Append(" idperiod='" + pdto.ID + "'");
                    else
                        strWhere.Append(" and  idperiod='" + pdto.ID + "'");
                }
            }
            // An empty filter string is passed as is when neither doc types nor a period are set.
            IList olist = this.service.FindList("iddoctype,accountingyear,accountingperiod,code", strWhere.ToString());
            foreach (DocDTO d in olist)
            {
                // Must stay in the same format as the check in Sync(DocDTO), or existing vouchers
                // will no longer be found.
                targetCodes.Add(d.IddocType + "-" + d.AccountingYear + "-" + d.AccountingPeriod + "-" + d.Code);
            }
        }
        #endregion
        #region 获取目的账套所有的凭证类别
        /// <summary>
        /// 获取目的账套所有的凭证类别
        /// </summary>
        private void GetDocType()
        {
            foreach (DocTypeDTO d in docType.FindList("id,code", (string)null))
            {
                // Every target doc type code starts with an empty failure list. WriteLog only
                // records codes whose type code is a key here.
                this.codesByType.Add(d.Code, new List<string>());
            }
        }
        #endregion

        #region 把didDocType转过来同时去找对应科目 按目标科目对比，如果数据不一致的就不去做同步,
        /// <summary>
        /// 把didDocType转过来同时去找对应科目 按目标科目对比，如果数据不一致的就不去做同步
        /// </summary>
        private IList HandleData()
        {
            //记录下不符合同步条件的科目
            Dictionary<object, string> keyValues = GetCanNotSyncAccout();
            // The result holds only vouchers with no entry or cash-flow row on a rejected account.
            IList outList = new List<DocDTO>();
            // IDs of vouchers that have at least one entry or cash-flow row on an account in
            // keyValues. Synced adds its count to the total.
            this.notSyncDocList = new List<object>();

            StringBuilder notSyncCodes = new StringBuilder();

            // A missing or empty header list makes the method return null, which stops OnSyncing
            // early.
            IList docs = GetDownLoadData("docList") as IList;
            if (docs == null || docs.Count == 0)
                return null;
            // These lists are downloaded only when PreData found vouchers. They are joined to the
            // headers by ID below.
            IList entrys = this.GetDownLoadData("entryList") as IList;
            IList auxs = this.GetDownLoadData("auxiliaryinfoList") as IList;
            IList cashFlowInfo = this.GetDownLoadData("cashflowList") as IList;

            // Three lookup tables: auxiliary rows by entry ID, entries by voucher ID and cash-flow
            // rows by voucher ID.
            Dictionary<object, List<AuxiliaryInfoDTO>> auxById = new Dictionary<object, List<AuxiliaryInfoDTO>>();
            Dictionary<object, List<EntryDTO>> entryById = new Dictionary<object, List<EntryDTO>>();
            Dictionary<object, List<CashFlowInfoDTO>> cashFlowByDocId = new Dictionary<object, List<CashFlowInfoDTO>>();

            // Groups the auxiliary rows so that each entry gets its own list.
            foreach (AuxiliaryInfoDTO aux in auxs)
            {
                if (!auxById.Keys.Contains(aux.IdentryDTO))
                    auxById.Add(aux.IdentryDTO, new List<AuxiliaryInfoDTO>());
                auxById[aux.IdentryDTO].Add(aux);
            }

            // An entry on a rejected source account marks its voucher as not syncable and is not
            // added to the voucher's entries.
            foreach (EntryDTO entry in entrys)
            {
                if (keyValues.Keys.Contains(entry.Account.ID))
                {
                    if (!notSyncDocList.Contains(entry.IddocDTO))
                        notSyncDocList.Add(entry.IddocDTO);
                    continue;
                }
                // Auxiliary rows are attached to the entry before the entry is grouped under its
                // voucher.
                if (auxById.Keys.Contains(entry.ID))
                    entry.AuxInfos = auxById[entry.ID];

                if (!entryById.Keys.Contains(entry.IddocDTO))
                    entryById.Add(entry.IddocDTO, new List<EntryDTO>());
                entryById[entry.IddocDTO].Add(entry);
            }
            // Cash-flow rows are checked the same way. A row with no account is always kept.
            foreach (CashFlowInfoDTO cashFlow in cashFlowInfo)
            {
                if (cashFlow.Account != null && keyValues.Keys.Contains(cashFlow.Account.ID))
                {
                    if (!notSyncDocList.Contains(cashFlow.IddocDTO))
                        notSyncDocList.Add(cashFlow.IddocDTO);
                    continue;
                }
                if (!cashFlowByDocId.Keys.Contains(cashFlow.IddocDTO))
                    cashFlowByDocId.Add(cashFlow.IddocDTO, new List<CashFlowInfoDTO>());
                cashFlowByDocId[cashFlow.IddocDTO].Add(cashFlow);
            }
            // Replaces each voucher's Entrys and CashFlowInfos with the grouped lists when there
            // are any.
            foreach (DocDTO dto in docs)
            {
                if (entryById.Keys.Contains(dto.ID))
                    dto.Entrys = entryById[dto.ID];
                // 如果需要赋值现金流量，赋值
                if (cashFlowByDocId.Keys.Contains(dto.ID))
                    dto.CashFlowInfos = cashFlowByDocId[dto.ID];

                // A marked voucher is logged by doc type and code and added to noSucessCode, but
                // not returned.
                if (notSyncDocList.Contains(dto.ID))
                {
                    notSyncCodes.Append(dto.DocType.Code + "-" + dto.Code + "  ");
                    noSucessCode = noSucessCode + "," + dto.Code;
                }
                else
                    outList.Add(dto);
            }
            // A single warning lists every voucher rejected because of its accounts.
            if (notSyncCodes.Length > 0)
                Logs.WriteLog("由于来源与目的账套科目不相匹配所不能做同步的凭证有：" + notSyncCodes.ToString(), LogLevel.Warn);
            // Can be empty while not null. Then OnSyncing still changes the options and Sync has
            // nothing to create.
            return outList;
        }
        #endregion
        #region 获取目的账套不相匹配的科目
        /// <summary>
        /// 获取目的账套不相匹配的科目
        /// </summary>
        /// <returns></returns>
        private Dictionary<object, string> GetCanNotSyncAccout()
        {
            // Maps a source account ID to its code for each account that vouchers must not use.
            Dictionary<object, string> dict = new Dictionary<object, string>();
            // Source accounts come from the downloaded data of the account service's FindList.
            IList sdAccounts = this.GetDownLoadData<IAccountService>("FindList") as IList;

            IAccountService service = ServiceFactory.getService<IAccountService>();
            // Target accounts are read directly through the local account service.
            IList tgAccount = service.FindList((string)null);
            Dictionary<string, Ufida.T.AA.FI.DTO.AccountDTO> sdCodes = new Dictionary<string, AccountDTO>();
            Dictionary<string, Ufida.T.AA.FI.DTO.AccountDTO> tgCodes = new Dictionary<string, AccountDTO>();

            if (sdAccounts != null)
            {
                foreach (AccountDTO d in sdAccounts)
                {
                    // Accounts are matched by year and code, such as a key made of year, "-" and
                    // code.
                    sdCodes.Add(d.AccountingYear + "-" + d.Code, d);
                }
            }
            if (tgAccount != null)
            {
                foreach (AccountDTO d in tgAccount)
                {
                    tgCodes.Add(d.AccountingYear + "-" + d.Code, d);
                }
            }
            // If either side has no accounts, nothing is rejected here and every voucher goes on
            // to SetDTO.
            if (tgCodes.Keys.Count == 0 || sdCodes.Keys.Count == 0)
                return dict;

            StringBuilder unmatchedCodes = new StringBuilder();
            // Every source account is checked against the target account with the same year and
            // code.
            foreach (string countCode in sdCodes.Keys)
            {
                // A source account with no target match is only rejected when the sync range is
                // SdSameAsTarget. Otherwise it is left to syncAccount in SetDTO, which throws if
                // the mapping returns null.
                if (!tgCodes.Keys.Contains(countCode))
                {
                        if (ContextManager.syncConfigInfo.AA.AASyncRange == AARange.SdSameAsTarget)
                        {
                            dict.Add(sdCodes[countCode].ID, sdCodes[countCode].Code);
                            unmatchedCodes.Append(sdCodes[countCode].Code + "  ");
                        }
                    continue;
                }
                else
                {
                    // Both accounts exist, so their flags are compared.
                    AccountDTO sdAcc = sdCodes[countCode];
                    AccountDTO tgAcc = tgCodes[countCode];
                    // A difference in any of these 21 flags rejects the account. They cover the
                    // aux, bank, cash, cash-equivalent and quantity flags, the six named auxiliary
                    // dimensions and ExAuxAcc1 to ExAuxAcc10.
                    if (tgAcc.IsAux != sdAcc.IsAux
                        || tgAcc.IsBank != sdAcc.IsBank
                        || tgAcc.IsCash != sdAcc.IsCash
                        || tgAcc.IsCashEquivalents != sdAcc.IsCashEquivalents
                        || tgAcc.IsQuantity != sdAcc.IsQuantity
                        || tgAcc.IsAuxAccCustomer != sdAcc.IsAuxAccCustomer
                        || tgAcc.IsAuxAccDepartment != sdAcc.IsAuxAccDepartment
                        || tgAcc.IsAuxAccInventory != sdAcc.IsAuxAccInventory
                        || tgAcc.IsAuxAccPartner != sdAcc.IsAuxAccPartner
                        || tgAcc.IsAuxAccPerson != sdAcc.IsAuxAccPerson
                        || tgAcc.IsAuxAccProject != sdAcc.IsAuxAccProject
                        || tgAcc.IsExAuxAcc1 != sdAcc.IsExAuxAcc1
                        || tgAcc.IsExAuxAcc2 != sdAcc.IsExAuxAcc2
                        || tgAcc.IsExAuxAcc3 != sdAcc.IsExAuxAcc3
                        || tgAcc.IsExAuxAcc4 != sdAcc.IsExAuxAcc4
                        || tgAcc.IsExAuxAcc5 != sdAcc.IsExAuxAcc5
                        || tgAcc.IsExAuxAcc6 != sdAcc.IsExAuxAcc6
                        || tgAcc.IsExAuxAcc7 != sdAcc.IsExAuxAcc7
                        || tgAcc.IsExAuxAcc8 != sdAcc.IsExAuxAcc8
                        || tgAcc.IsExAuxAcc9 != sdAcc.IsExAuxAcc9
                        || tgAcc.IsExAuxAcc10 != sdAcc.IsExAuxAcc10
                        )
                    {
                        // Rejected accounts are keyed by the source ID, because HandleData checks
                        // the entry's source account ID.
                        dict.Add(sdCodes[countCode].ID, sdCodes[countCode].Code);
                        unmatchedCodes.Append(sdCodes[countCode].Code + "  ");
                        continue;
                    }
                }
            }
            if (unmatchedCodes.Length > 0)
                Logs.WriteLog("来源与目的账套不相匹配的科目：" + unmatchedCodes.ToString(), LogLevel.Warn);
            // Holds only rejected accounts. Matching ones are not listed.
            return dict;
        }
        #endregion
        #region 初始化DTO
        /// <summary>
        /// 初始化DTO
        /// </summary>
        /// <param name="dto"></param>
        private void SetDTO(DocDTO dto)
        {
            // Rate set on every entry in the native currency.
            int exchangeRate = 1;
            dto.Status = DTOStatus.New;
            // Doc type, period, code and references are all replaced with target values before
            // Create. Status New makes the voucher be created.
            dto.DocType = this.syncDocType.SyncReferDto(dto.DocType);
            // IddocType is set from the mapped type, so the key check in Sync(DocDTO) uses the
            // target doc type ID.
            dto.IddocType = dto.DocType.ID;
            PeriodDTO tgpDto = new PeriodDTO();
            // If the target has no such period, the source period object and ID are kept.
            periodService.GetPeriodInfo(dto.Period.CurrentYear, dto.Period.CurrentPeriod, out tgpDto);
            if (null != tgpDto)
            {
                dto.Period = tgpDto;
                dto.Idperiod = tgpDto.ID;
            }
            // Records the source code before renumbering or padding. WriteLog and the summary
            // prefix read it.
            codeByCode.Add(dto.ID, dto.Code);
            // In New mode a fresh code is generated for the target type and period, using an empty
            // DocDTO.
            if (ContextManager.syncConfigInfo.Doc.DocNewCode == DocNewCodeRegular.New)
            {
                // In Origin mode the code is kept, and shorter codes are padded. For example, with
                // codeLength 4, "12" becomes "0012". Codes of that length or longer stay as they
                // are.
                string newCode = GLCommonHelper.GetNewCode(new DocDTO(), dto.DocType, dto.Period);
                dto.Code = newCode;
            }
            else if (ContextManager.syncConfigInfo.Doc.DocNewCode == DocNewCodeRegular.Origin && dto.Code.Length < codeLength)
                dto.Code = dto.Code.PadLeft(codeLength, '0');

            // Audit, cashier, posting and bookkeeper data are cleared so the voucher arrives in
            // the target unaudited and unposted.
            dto.IsModifiedCode = true;
            dto.Auditor = string.Empty;
            dto.AuditorId = null;
            dto.AuditedDate = new DateTime();
            dto.IsCashierAudit = false;
            dto.CashierAuditDate = new DateTime();
            dto.CashierID = null;
            dto.CashierName = string.Empty;
            dto.IsPost = false;
            dto.BookKeeperID = null;
            dto.BookKeeperName = string.Empty;
            dto.DocSourceType = null;
            dto.IsDefrence = null;
            IEnumService editor = ServiceFactory.getService<IEnumService>();
            dto.IsInvalidate = false;
            // The invalidate and error states are set from enum items fetched by their keys,
            // together with the false flags.
            dto.InvalidateState = editor.getEnumItem("682");
            dto.IsError = false;
            dto.MakeErrorState = editor.getEnumItem("679");
            // Marks the cash-flow data as entered by hand, since the rows are copied from the
            // source.
            dto.IsCashflowByHand = true;
            // 增加分录的同步现金流量项目
            if (dto.CashFlowInfos.Count > 0)
            {
                // Each cash-flow row gets status New and target account, currency and item
                // records, and is linked to this voucher.
                foreach (CashFlowInfoDTO cashFlowInfo in dto.CashFlowInfos)
                {
                    cashFlowInfo.Status = DTOStatus.New;
                    if (cashFlowInfo.Account != null)
                    {
                        this.syncAccount.syncConfigInfo = syncConfigInfo;
                        // The syncer's config is set before every call, because the same syncer
                        // instances are shared.
                        cashFlowInfo.Account = this.syncAccount.SyncReferDto(cashFlowInfo.Account);
                        cashFlowInfo.Idaccount = cashFlowInfo.Account.ID;
                    }
                    if (cashFlowInfo.Currency != null)
                    {
                        this.syncCurrency.syncConfigInfo = syncConfigInfo;
                        cashFlowInfo.Currency = this.syncCurrency.SyncReferDto(cashFlowInfo.Currency);
                        // If currency mapping returns null, the source currency object is cleared,
                        // while Idcurrency keeps its earlier value.
                        if (null != cashFlowInfo.Currency)
                        {
                            cashFlowInfo.Idcurrency = cashFlowInfo.Currency.ID;
                        }
                    }
                    if (cashFlowInfo.Cashflowitem != null)
                    {
                        this.syncCashFlowItem.syncConfigInfo = syncConfigInfo;
                        cashFlowInfo.Cashflowitem = this.syncCashFlowItem.SyncReferDto(cashFlowInfo.Cashflowitem);
                        cashFlowInfo.Idcashflowitem = cashFlowInfo.Cashflowitem.ID;
                    }
                    // Links the row back to the voucher by reference and by ID.
                    cashFlowInfo.Doc = dto;
                    cashFlowInfo.IddocDTO = dto.ID;
                }
            }
            // 处理分录
            foreach (EntryDTO entryDto in dto.Entrys)
            {
                // Every entry is created as new together with the voucher.
                entryDto.Status = DTOStatus.New;
                if (ContextManager.syncConfigInfo.Doc.IsHaveOtherItem)
                {
                    // If IsHaveOtherItem is set, the summary gets the target doc type code and the
                    // original code in front. For example, type "A", original code "7" and summary
                    // "X" give "A-7 X".
                    entryDto.Summary = dto.DocType.Code + "-" + codeByCode[dto.ID] + " " + entryDto.Summary;
                    // The prefixed summary is cut to 100 characters.
                    if (entryDto.Summary.Length > 100)
                        entryDto.Summary = entryDto.Summary.Substring(0, 100);
                }
                // The entry's account is not replaced until the end of the loop body, so the
                // checks below still see the source account through entryDto.Account.
                AccountDTO account = this.syncAccount.SyncReferDto(entryDto.Account);
                // A missing target account throws with the source account's code and name. Sync()
                // catches this and skips the whole voucher.
                if (account == null)
                {
                    throw new Exception(string.Format("目的帐套找不到对应的科目{0}!", entryDto.Account.Code + "-" + entryDto.Account.Name));
                }
                //外币核算，但是分录中存在非本位币
                if (!entryDto.Currency.IsNative && !account.IsExchange)
                    entryDto.Currency = currencyService.GetNative();
                else
                    entryDto.Currency = this.syncCurrency.SyncReferDto(entryDto.Currency);
                // If the entry is in a foreign currency but the target account does not track
                // foreign currency, the target's native currency is used. Otherwise the currency
                // is mapped.
                entryDto.Idcurrency = entryDto.Currency.ID;
                // Native-currency entries get rate 1 and an original amount equal to the credit
                // plus the debit, with null counted as 0. For example, debit 100 and credit null
                // give 100.
                if (entryDto.Currency.IsNative)
                {
                    entryDto.ExchangeRate = exchangeRate;
                    entryDto.OrigAmount = (entryDto.AmountCr ?? 0) + (entryDto.AmountDr ?? 0);
                }
                //数量核算中，不数量核算
                if (entryDto.Account.IsQuantity && !account.IsQuantity)
                {
                    // Price and quantity are cleared when the source account tracks quantity and
                    // the matched target account does not.
                    entryDto.Price = null;
                    entryDto.Quantity = null;
                }
                // Links the entry to the voucher by reference and by ID.
                entryDto.Doc = dto;
                entryDto.IddocDTO = entryDto.Doc.ID;
                // 处理分录辅助核算
                foreach (AuxiliaryInfoDTO auxInfoDto in entryDto.AuxInfos)
                {
                    // Each auxiliary row gets status New and target records for each dimension it
                    // uses. Dimensions that are null are skipped.
                    auxInfoDto.Status = DTOStatus.New;
                    if (auxInfoDto.BankAccount != null)
                    {
                        // The bank account and clerk mappings are used without a null check.
                        syncBankAccount.syncConfigInfo = syncConfigInfo;
                        auxInfoDto.BankAccount = syncBankAccount.SyncReferDto(auxInfoDto.BankAccount);
                        auxInfoDto.IdbankAccount = auxInfoDto.BankAccount.ID;
                    }
                    if (auxInfoDto.Clerk != null)
                    {
                        this.syncPerson.syncConfigInfo = syncConfigInfo;
                        auxInfoDto.Clerk = this.syncPerson.SyncReferDto(auxInfoDto.Clerk);
                        auxInfoDto.Idclerk = auxInfoDto.Clerk.ID;
                    }
                    if (auxInfoDto.SettleStyle != null)
                    {
                        this.syncSettleStyle.syncConfigInfo = syncConfigInfo;
                        SettleStyleDTO dtoss = this.syncSettleStyle.SyncReferDto(auxInfoDto.SettleStyle);
                        // A failed settle style mapping throws, and Sync() skips the voucher.
                        if (null == dtoss)
                            throw new ArgumentException("往来单位转换失败");
                        auxInfoDto.SettleStyle = dtoss;
                        auxInfoDto.IdsettleStyle = auxInfoDto.SettleStyle.ID;
                    }
                    // Links the row to the voucher ID and to its entry, by reference and by ID.
                    auxInfoDto.DocId = dto.ID;
                    auxInfoDto.Entry = entryDto;
                    auxInfoDto.IdentryDTO = auxInfoDto.Entry.ID;
                    // Customer, department, inventory, person and project mappings throw when they
                    // fail, so the voucher is skipped.
                    if (auxInfoDto.AuxAccCustomer != null)
                    {
                        this.syncPartner.syncConfigInfo = syncConfigInfo;
                        PartnerDTO dtoss = this.syncPartner.SyncReferDto(auxInfoDto.AuxAccCustomer);
                        if (null == dtoss)
                            throw new ArgumentException("往来单位转换失败");
                        auxInfoDto.AuxAccCustomer = dtoss;
                        auxInfoDto.IdauxAccCustomer = auxInfoDto.AuxAccCustomer.ID;
                    }
                    if (auxInfoDto.AuxAccDepartment != null)
                    {
                        this.syncDepartment.syncConfigInfo = syncConfigInfo;
                        DepartmentDTO dtoss = this.syncDepartment.SyncReferDto(auxInfoDto.AuxAccDepartment);
                        if (null == dtoss)
                            throw new ArgumentException("部门转换失败");
                        auxInfoDto.AuxAccDepartment = dtoss;
                        auxInfoDto.IdauxAccDepartment = auxInfoDto.AuxAccDepartment.ID;
                    }
                    if (auxInfoDto.AuxAccInventory != null)
                    {
                        this.syncInventory.syncConfigInfo = syncConfigInfo;
                        InventoryDTO dtoss = this.syncInventory.SyncReferDto(auxInfoDto.AuxAccInventory);
                        if (null == dtoss)
                            throw new ArgumentException("存货转换失败");
                        auxInfoDto.AuxAccInventory = dtoss;
                        auxInfoDto.IdauxAccInventory = auxInfoDto.AuxAccInventory.ID;
                    }
                    if (auxInfoDto.AuxAccPerson != null)
                    {
                        this.syncPerson.syncConfigInfo = syncConfigInfo;
                        PersonDTO dtoss = this.syncPerson.SyncReferDto(auxInfoDto.AuxAccPerson);
                        if (null == dtoss)
                            throw new ArgumentException("人员转换失败");
                        auxInfoDto.AuxAccPerson = dtoss;
                        auxInfoDto.IdauxAccPerson = auxInfoDto.AuxAccPerson.ID;
                    }
                    if (auxInfoDto.AuxAccProject != null)
                    {
                        this.syncProject.syncConfigInfo = syncConfigInfo;
                        ProjectDTO dtoss = this.syncProject.SyncReferDto(auxInfoDto.AuxAccProject);
                        if (null == dtoss)
                            throw new ArgumentException("项目转换失败");
                        auxInfoDto.AuxAccProject = dtoss;
                        auxInfoDto.IdauxAccProject = auxInfoDto.AuxAccProject.ID;
                    }
                    if (auxInfoDto.ExAuxAcc1 != null)
                    {
                        // Each custom dimension is resolved through GetExAucAccDTO under its own
                        // name. A null result keeps the source value and ID.
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc1, "ExAuxAcc1");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc1 = dtoss;
                            auxInfoDto.IdexAuxAcc1 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc2 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc2, "ExAuxAcc2");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc2 = dtoss;
                            auxInfoDto.IdexAuxAcc2 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc3 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc3, "ExAuxAcc3");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc3 = dtoss;
                            auxInfoDto.IdexAuxAcc3 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc4 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc4, "ExAuxAcc4");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc4 = dtoss;
                            auxInfoDto.IdexAuxAcc4 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc5 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc5, "ExAuxAcc5");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc5 = dtoss;
                            auxInfoDto.IdexAuxAcc5 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc6 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc6, "ExAuxAcc6");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc6 = dtoss;
                            auxInfoDto.IdexAuxAcc6 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc7 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc7, "ExAuxAcc7");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc7 = dtoss;
                            auxInfoDto.IdexAuxAcc7 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc8 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc8, "ExAuxAcc8");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc8 = dtoss;
                            auxInfoDto.IdexAuxAcc8 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc9 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc9, "ExAuxAcc9");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc9 = dtoss;
                            auxInfoDto.IdexAuxAcc9 = dtoss.ID;
                        }
                    }
                    if (auxInfoDto.ExAuxAcc10 != null)
                    {
                        Ufida.T.EAP.Domains.DTO dtoss = GetExAucAccDTO(auxInfoDto.ExAuxAcc10, "ExAuxAcc10");
                        if (null != dtoss)
                        {
                            auxInfoDto.ExAuxAcc10 = dtoss;
                            auxInfoDto.IdexAuxAcc10 = dtoss.ID;
                        }
                    }
                }

                // The account is swapped to the target record only after the currency, quantity
                // and auxiliary steps.
                entryDto.Account = account;
                entryDto.Idaccount = entryDto.Account.ID;
                // DataFrom is cleared on every entry.
                entryDto.DataFrom = null;
            }
        }
        #endregion

        #region 处理自定义
        /// <summary>
        /// 处理自定义
        /// </summary>
        /// <param name="auxDto">辅助核算虚dto</param>
        /// <param name="exAuxstr">存储数据testxxx 使用辅助核算名字</param>
        /// <returns></returns>
        private Ufida.T.EAP.Domains.DTO GetExAucAccDTO(Ufida.T.EAP.Domains.DTO auxDto, string exAuxstr)
        {
            // Looks up the auxiliary accounting definition by the dimension name passed in. Its
            // DTOName chooses the syncer below.
            AuxiliaryAccountingDTO oper = ServiceFactory.getService<Ufida.T.SM.AuxAccounting.Interface.IAuxiliaryAcconting>().GetAuxiliaryAccountingDTOByName(exAuxstr);
            Ufida.T.EAP.Domains.DTO newExAucDto = null;
            // No DTO type is set, so null is returned and the caller keeps the source value.
            if (string.IsNullOrEmpty(oper.DTOName))
                return newExAucDto;
            // Each case casts to the expected DTO type and maps it with the matching syncer. A
            // cast that fails returns null, and a mapping that returns null throws.
            switch (oper.DTOName)
            {
                case "WarehouseDTO":
                    WarehouseDTO dt = auxDto as WarehouseDTO;
                    if (null == dt)
                        break;
                    this.syncWarehouse.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncWarehouse.SyncReferDto(dt);
                    // The exception message names the record type, and Sync() logs it with the
                    // voucher.
                    if (newExAucDto == null)
                        throw new ArgumentException("仓库转换失败");
                    break;
                case "InvLocationDTO":
                    InvLocationDTO invDto = auxDto as InvLocationDTO;
                    if (null == invDto)
                        break;
                    this.syncInvLocation.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncInvLocation.SyncReferDto(invDto);
                    if (newExAucDto == null)
                        throw new ArgumentException("货位转换失败");
                    break;
                case "ExpenseItemDTO":
                    ExpenseItemDTO expenseItem = auxDto as ExpenseItemDTO;
                    if (null == expenseItem)
                        break;
                    this.syncExpenseItem.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncExpenseItem.SyncReferDto(expenseItem);
                    if (newExAucDto == null)
                        throw new ArgumentException("费用转换失败");
                    break;
                case "IncomeDTO":
                    IncomeDTO income = auxDto as IncomeDTO;
                    if (null == income)
                        break;
                    this.syncIncome.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncIncome.SyncReferDto(income);
                    if (newExAucDto == null)
                        throw new ArgumentException("收入转换失败");
                    break;
                case "InventoryClassDTO":
                    InventoryClassDTO invc = auxDto as InventoryClassDTO;
                    if (null == invc)
                        break;
                    this.syncInventoryClass.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncInventoryClass.SyncReferDto(invc);
                    if (newExAucDto == null)
                        throw new ArgumentException("存货分类转换失败");
                    break;
                case "PartnerClassDTO":
                    PartnerClassDTO partnerClss = auxDto as PartnerClassDTO;
                    if (null == partnerClss)
                        break;
                    this.syncPartnerClass.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncPartnerClass.SyncReferDto(partnerClss);
                    if (newExAucDto == null)
                        throw new ArgumentException("往来单位分类转换失败");
                    break;
                case "DocumentsUsageDTO":
                    DocumentsUsageDTO du = auxDto as DocumentsUsageDTO;
                    if (null == du)
                        break;
                    this.syncDocumentsUsage.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncDocumentsUsage.SyncReferDto(du);
                    if (newExAucDto == null)
                        throw new ArgumentException("票据用途转换失败");
                    break;
                case "RdStyleDTO":
                    RdStyleDTO rdst = auxDto as RdStyleDTO;
                    if (null == rdst)
                        break;
                    this.syncRdStyle.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncRdStyle.SyncReferDto(rdst);
                    if (newExAucDto == null)
                        throw new ArgumentException("出入库类别转换失败");
                    break;
                case "SettleStyleDTO":
                    SettleStyleDTO settleStyle = auxDto as SettleStyleDTO;
                    if (null == settleStyle)
                        break;
                    this.syncSettleStyle.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncSettleStyle.SyncReferDto(settleStyle);
                    if (newExAucDto == null)
                        throw new ArgumentException("结算方式转换失败");
                    break;
                case "DistrictDTO":
                    DistrictDTO dist = auxDto as DistrictDTO;
                    if (null == dist)
                        break;
                    this.syncDistrict.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncDistrict.SyncReferDto(dist);
                    if (newExAucDto == null)
                        throw new ArgumentException("地区转换失败");
                    break;
                case "BankAccountDTO":
                    BankAccountDTO bankac = auxDto as BankAccountDTO;
                    if (null == bankac)
                        break;
                    this.syncBankAccount.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncBankAccount.SyncReferDto(bankac);
                    if (newExAucDto == null)
                        throw new ArgumentException("账号转换失败");
                    break;
                case "ProjectClassDTO":
                    ProjectClassDTO projClass = auxDto as ProjectClassDTO;
                    if (null == projClass)
                        break;
                    this.syncProjectClass.syncConfigInfo = syncConfigInfo;
                    newExAucDto = this.syncProjectClass.SyncReferDto(projClass);
                    if (newExAucDto == null)
                        throw new ArgumentException("项目分类转换失败");
                    break;
                default:
                    // Any other type is looked up as a user-defined archive by the source record's
                    // code, with quotes doubled. The first search result is used.
                    newExAucDto = ServiceFactory.getService<Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleService>().SearchPage(oper.DTOName, " Code='" + (auxDto.Code ?? string.Empty).Replace("'", "''") + "'", (string)null)[0];
                    break;
            }
            return newExAucDto;
        }
        #endregion
        /// <summary>
        /// 获取查询凭证的where条件
        /// </summary>
        /// <returns></returns>
        private string GetDocWhereOql()
        {
            // Joins up to five conditions with "and": doc type list, period, voucher date range,
            // code clause and accounting year.
            StringBuilder strWhere = new StringBuilder();
            if (!string.IsNullOrEmpty(dr.SDDocType))
            {
                // Same doc type clause as in GetTargetCode, for example iddoctype in ('a','b').
                string[] dtsStrs = dr.SDDocType.Split(new char[] { ',' });
                strWhere.Append(" iddoctype in (");
                for (int i = 0; i < dtsStrs.Length; i++)
                {
                    if (i != 0)
                        strWhere.Append(",'" + dtsStrs[i].Replace("'", "''") + "'");
                    else
                        strWhere.Append("'" + dtsStrs[i].Replace("'", "''") + "'");
                }
                strWhere.Append(")");
            }
            string yearstr = string.Empty;
            if (!string.IsNullOrEmpty(dr.SDPeriod))
            {
                // The year from SDPeriod is kept for the accountingyear condition added at the
                // end.
                yearstr = dr.SDPeriod.Split(new char[] { '.' })[0];
                PeriodDTO pdto = new PeriodDTO();
                periodService.GetPeriodInfo(Convert.ToInt32(yearstr), Convert.ToInt32(dr.SDPeriod.Split(new char[] { '.' })[1]), out pdto);
                if (null != pdto)
                {
                    if (strWhere.ToString() == string.Empty)
                        strWhere.Append(" idperiod='" + pdto.ID + "'");
                    else
                        strWhere.Append(" and  idperiod='" + pdto.ID + "'");
                }
            }
            // The date range is only applied when both the start and the end are set. A start date
            // alone is ignored.
            if (dr.SDStartTime.HasValue)
            {
                if (dr.SDEndTime.HasValue)
                {
                    // The start is formatted in Day style and the end in DayEnd style, so the
                    // whole end day is included.
                    string stratSql = TPDateTime.ToSQL(dr.SDStartTime.Value, TPDateTime.ToSQLStyle.Day);
                    string endSql = TPDateTime.ToSQL(dr.SDEndTime.Value, TPDateTime.ToSQLStyle.DayEnd);
                    if (strWhere.ToString() == string.Empty)
                        strWhere.Append(" voucherdate>=" + stratSql + " and voucherdate<=" + endSql + " ");
                    else
                        strWhere.Append(" and voucherdate>=" + stratSql + " and voucherdate<=" + endSql + " ");
                }
            }
            // The code clause is put in parentheses, because it can contain "or" and must not take
            // in the conditions around it.
            if (!string.IsNullOrEmpty(dr.SDDocCode))
            {
                if (strWhere.ToString() != string.Empty)
                    strWhere.Append(" and ");
                strWhere.Append("(" + this.GetDocCodeWhereOql(dr.SDDocCode) + ")");
            }
            // Adds accountingyear only when SDPeriod gave a year.
            if (yearstr != string.Empty)
            {
                if (strWhere.ToString() == string.Empty)
                    strWhere.Append(" accountingyear=" + yearstr);
                else
                    strWhere.Append(" and accountingyear=" + yearstr);
            }
            // An empty string means no filter at all.
            return strWhere.ToString();
        }
        /// <summary>
        /// 获取凭证号码的条件
        /// </summary>
        /// <param name="docCodeStr"></param>
        /// <returns></returns>
        private string GetDocCodeWhereOql(string docCodeStr)
        {
            // Single codes are collected into docCodes, and ranges written as a-b into
            // docCodeRange.
            string docCodes = string.Empty;
            string docCodeRange = string.Empty;
            string[] docCodeArry = docCodeStr.Split(',');
            // Codes are padded to the target ordinal width so they compare as stored strings.
            int docCodeLength = voucherTypeService.GetOrdinalNumberLength("GL0101 ");
            foreach (string docCode in docCodeArry)
            {
                // A part with no '-' is a single code. It is padded first and then has its single
                // quotes doubled.
                if (docCode.IndexOf('-') == -1)
                {
                    if (!string.IsNullOrEmpty(docCodes))
                        docCodes += ",";
                    // For example, with width 4, "5" becomes '0005'.
                    docCodes = docCodes + "'" + docCode.PadLeft(docCodeLength, '0').Replace("'", "''") + "'";
                }
                else
                {
                    if (!string.IsNullOrEmpty(docCodeRange))
                        docCodeRange += " or";
                    // A part such as "10-12" becomes code between '0010' and '0012'. Only the
                    // first two pieces around '-' are used.
                    docCodeRange = docCodeRange + " code between '" + docCode.Split('-')[0].PadLeft(docCodeLength, '0').Replace("'", "''") + "' and '" + docCode.Split('-')[1].PadLeft(docCodeLength, '0').Replace("'", "''") + "'";
                }
            }
            StringBuilder docCodeBuilder = new StringBuilder();
            // Single codes go into one IN list, and ranges are joined to it with "or".
            if (docCodes.Length > 0)
                docCodeBuilder.Append("code in (" + docCodes + ")");
            if (docCodeRange.Length > 0)
            {
                if (docCodeBuilder.ToString().Length > 0)
                    docCodeBuilder.Append(" or ");
                docCodeBuilder.Append(docCodeRange);
            }

            // For example, with width 4, "5,10-12" gives code in ('0005') or  code between '0010'
            // and '0012'.
            return docCodeBuilder.ToString();
        }
        /// <summary>
        /// Filled in HandleData with IDs of vouchers that were rejected. Synced counts it in the
        /// total.
        /// </summary>
        private List<object> notSyncDocList;

    }
}
