/*
 * Reconciles external (Opp) vouchers, such as bank statement lines, against internal (TC) vouchers
 * by composing T-SQL text from an IRInteReconciliationConfig and running it through a DBSession.
 * Most search, tick and batch entry points set the config's TickOperator and call InitConfig
 * first. The config then supplies the table names, DTO aliases, voucher type IDs and where
 * fragments that the tick and search statements are built from. AutoTick and HandTick walk the
 * scheme's rule fields with AnalyseCheckField and stage matched pairs in a per-user table. Each
 * match is then recorded as an IR_OppTcVoucherContrast header plus Opp and TC link rows, tied
 * together by a timestamp batch key. The untick methods remove those groups, BatchGenVoucher
 * passes matched vouchers to voucher generation, and small helpers escape quoted text and
 * normalise numeric IDs before they are spliced into SQL.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.FI.Base;
using Ufida.T.IR.BE;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;

namespace Ufida.T.IR.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 银企对账
    /// </summary>
    public class IRInteReconciliationBP : BusinessEntityBpBase<IRInteReconciliation, IRBankFlowOppVoucherDTO>
    {
        /// <summary>
        /// Search service, used by FetchBankAccountByAdvancedQuery to read the current search plan
        /// of the double-list reconciliation view.
        /// </summary>
        private ISearchService queryService = ServiceFactory.getService<ISearchService>();

        /// <summary>
        /// Bank account service. BankFlowAndRecPayVoucherTick filters it by bank number, and
        /// FetchBankAccountByAdvancedQuery casts it to IEntityFindService&lt;BankAccountDTO&gt; to
        /// load one account by ID, so the object behind it must support both uses.
        /// </summary>
        private IBankAccountService bankService = ServiceFactory.getService<IBankAccountService>();

        /// <summary>
        /// 银行存款流水对账单
        /// </summary>
        private IList<IRBankFlowOppVoucherDTO> lstCash = new List<IRBankFlowOppVoucherDTO>();

        //付款||收款对账单
        private IList<IRRecPayAccountVoucherDTO> lstbks = new List<IRRecPayAccountVoucherDTO>();

        /// <summary>
        /// 银企对账单勾对条件设置
        /// </summary>
        IRInteReconciliationConfig checkAccountConfig = new IRInteReconciliationConfig();

        /// <summary>
        /// 用于勾对、自动勾对的条件设置
        /// </summary>
        IRInteReconciliationConfig tickCheckAccountConfig = new IRInteReconciliationConfig();

        /// <summary>
        /// dbSession,可以执行SQL
        /// </summary>
        DBSession dbsession = DBSessionFactory.getDBSession();

        private const string TRUE = "1";
        private const string FALSE = "0";
        private const string CURRENT_UI = "CURRENT_UI";
        private const string TRADE_DATE = "TRADE_DATE";

        /// <summary>
        /// 查询对账明细
        /// </summary>
        /// <param name="oppVoucher"></param>
        /// <param name="tcVoucher"></param>
        public void FindCheckAccountTable(out UFTable oppVoucher, out UFTable tcVoucher)
        {
            // As in the other entry points that call InitConfig, TickOperator is assigned first.
            // FindUFTable then reads OppSqlSum and TCSqlSum from this same config instance, so the
            // assignment, the InitConfig call and the query must stay in this order. Searching
            // uses checkAccountConfig, which is separate from tickCheckAccountConfig, so it does
            // not disturb the settings the tick paths read.
            this.checkAccountConfig.TickOperator = "Search";
            this.checkAccountConfig.InitConfig();

            this.FindUFTable(out oppVoucher, out tcVoucher);
        }

        private void FindUFTable(out UFTable oppVoucher, out UFTable tcVoucher, bool? isTick = null)
        {
            // Runs the two summary queries held by the config, one for the Opp side and one for
            // the TC side, and returns each as its own UFTable with no merging between them.
            oppVoucher = dbsession.findTable(this.checkAccountConfig.OppSqlSum);
            tcVoucher = dbsession.findTable(this.checkAccountConfig.TCSqlSum);
        }

        /// <summary>
        /// 查询明细，并转换成dto列表
        /// </summary>
        /// <param name="oppVoucherDtos"></param>
        /// <param name="tcVoucherDtos"></param>
        public void FindRecoVoucherDtos(out List<DTO> oppVoucherDtos, out List<DTO> tcVoucherDtos)
        {
            this.checkAccountConfig.TickOperator = "Search";
            this.checkAccountConfig.InitConfig();

            try
            {
                // The factory picks a handler by voucher name. Each handler gets the same config
                // object through SetConfigObj before GetVoucherDtos runs, so both sides are read
                // under the filters prepared by the InitConfig call above.
                var oppForGetDtos = IRInteReconciliationFactory.GetInatnce(checkAccountConfig.OppVoucher);
                oppForGetDtos.SetConfigObj(checkAccountConfig);
                oppVoucherDtos = oppForGetDtos.GetVoucherDtos();

                var tcForGetDtos = IRInteReconciliationFactory.GetInatnce(checkAccountConfig.TCVoucher);
                tcForGetDtos.SetConfigObj(checkAccountConfig);
                tcVoucherDtos = tcForGetDtos.GetVoucherDtos();
            }
            catch (Exception ex)
            {
                // Any failure on either side, including the factory lookup, is rethrown as a
                // BusinessException with a fixed user-facing message. The original exception is
                // kept as the inner exception, and neither out list reaches the caller.
                throw new BusinessException("低代码平台单据有问题，请联系软件生产商处理数据错误！", ex);
            }
        }

        /// <summary>
        /// 通用【勾对】
        /// </summary>
        /// <param name="oppVoucherIDs">外部单据DTO ID逗号分隔，</param>
        /// <param name="tcVoucherIDs">内部单据DTO ID逗号分隔，</param>
        private void BankFlowAndRecPayVoucherTick(string oppVoucherIDs, string tcVoucherIDs)
        {
            // Ticks vouchers one group-key value at a time. For each distinct OppGroupByKeyField
            // value it validates the bank account and stages the matching Opp and TC rows in two
            // per-user tables. It then writes contrast rows linking them and stamps checker data
            // on both sides. Every SQL piece comes from checkAccountConfig, so that config must
            // already be initialised. When either ID list is empty, that side is not narrowed by
            // ID.
            string strSql = string.Empty;
            string strTickSql = string.Empty;
            string idCheckerUserID = BusinessContext.UserInfo.UserID;
            string personName = BusinessContext.UserInfo.PersonName;
            // The staging table names embed the current user ID. Different users therefore get
            // different tables, while the same user's runs drop and recreate the same two tables
            // on every loop pass.
            string strOppVouchTempName = "TEMP_0_" + idCheckerUserID + "_CheckAccountOppVoucher";
            string strTcVouchTempName = "TEMP_0_" + idCheckerUserID + "_CheckAccountTcVoucher";

            ////外部单据勾对单
            strSql = @"select distinct " + this.checkAccountConfig.OppGroupByKeyField + @" 
                                " + this.checkAccountConfig.OppFromSubSql + @" 
                                " + this.checkAccountConfig.OppWhereSubSql + @" 
                                " + (this.checkAccountConfig.OppSpcialWhereSubSql.Length > 0 ? " and " + this.checkAccountConfig.OppSpcialWhereSubSql : "");
            // Lists each distinct group-key value among Opp rows that pass the config's filters,
            // including the special filter when it is non-empty. Each returned row drives one pass
            // of the loop below, and its value is later compared with bankNo.
            UFTable oppTable = dbsession.findTable(strSql);

            string strBankNEList = string.Empty;

            for (int i = 0; i < oppTable.DataTable.Rows.Count; ++i)
            {
                BankAccountDTO bankDTO = new BankAccountDTO();
                // Quotes in the key value are doubled by EscapeSqlValue before it goes into the
                // filter text. When no account matches, bankDTO keeps the freshly constructed
                // object rather than becoming null, so CheckTick receives a non-null object for
                // it.
                UFTable bankTable = bankService.FindTable("BankAccountDTO.bankNo = '" + EscapeSqlValue(oppTable.DataTable.Rows[i][0].ToString()) + "'");
                if (bankTable.Count > 0)
                {
                    bankDTO = bankTable.getDTO(new BankAccountDTO(), 0) as BankAccountDTO;
                }
                // CheckTick throws for a null or disabled account, which ends the whole loop.
                // Statements already executed for earlier key values in this loop are not undone
                // by this method.
                this.CheckTick(bankDTO);

                strBankNEList = oppTable.DataTable.Rows[i][0].ToString();

                // An empty key value skips the pass, so no staging, contrast or update statements
                // run for rows without a key.
                if (strBankNEList.Length > 0)
                {
                    // Rebuilds the Opp staging table: an old table of that name is dropped, then
                    // SELECT INTO copies the configured columns and IDs. Rows are restricted to
                    // the current key value and, when IDs were passed, to those IDs. row_number
                    // numbers rows within each OppGroupByField partition in OppRowNumOrderByField
                    // order, e.g. three rows with equal group values get groupIndex 1, 2 and 3.
                    // How staged rows pair up is decided by TickJoinSql from the config.
                    strSql = @"if exists(select 1 from sysobjects where id = object_id('" + strOppVouchTempName + @"'))
                                        drop table " + strOppVouchTempName + @"
                                    select row_number() over(partition by " + this.checkAccountConfig.OppGroupByField + @" order by " + this.checkAccountConfig.OppRowNumOrderByField + @") as groupIndex," + this.checkAccountConfig.OppCheckAccSelectAsFields + this.checkAccountConfig.OppDtoName + @".ID
                                    into " + strOppVouchTempName + @"
                                    " + this.checkAccountConfig.OppRowNumFromSubSql + @" 
                                    " + this.checkAccountConfig.OppWhereSubSql +
                                    @" and " + this.checkAccountConfig.OppGroupByKeyField + @" = '" + EscapeSqlValue(strBankNEList) + @"'" +
                                    (this.checkAccountConfig.OppSpcialWhereSubSql.Length > 0 ? " and " + this.checkAccountConfig.OppSpcialWhereSubSql : "") +
                                    (oppVoucherIDs.Length > 0 ? " and " + this.checkAccountConfig.OppVoucherGenVoucherIDKeyField + " in(" + oppVoucherIDs + ") " : "");
                    dbsession.executeNonQuery(strSql);

                    // Same rebuild for the TC side, using the TC group, order, from, where and
                    // special-where pieces and the TC ID list. It is filtered by the same key
                    // value as the Opp side, so both tables describe one key.
                    strSql = @"if exists(select 1 from sysobjects where id = object_id('" + strTcVouchTempName + @"'))
                                        drop table " + strTcVouchTempName + @"
                                    select row_number() over(partition by " + this.checkAccountConfig.TCGroupByField + @" order by " + this.checkAccountConfig.TCRowNumOrderByField + @") as groupIndex," + this.checkAccountConfig.TCCheckAccSelectAsFields + this.checkAccountConfig.TCDtoName + @".ID
                                    into " + strTcVouchTempName + @"
                                    " + this.checkAccountConfig.TCRowNumFromSubSql + @" 
                                    " + this.checkAccountConfig.TCWhereSubSql +
                                    @" and " + this.checkAccountConfig.TCGroupByKeyField + @" = '" + EscapeSqlValue(strBankNEList) + @"'" +
                                    (this.checkAccountConfig.TCSpcialWhereSubSql.Length > 0 ? " and " + this.checkAccountConfig.TCSpcialWhereSubSql : "") +
                                    (tcVoucherIDs.Length > 0 ? " and " + this.checkAccountConfig.TCVoucherGenVoucherIDKeyField + " in(" + tcVoucherIDs + ") " : "");
                    dbsession.executeNonQuery(strSql);

                    ////勾对对账单
                    strSql = @"declare @checkAccountBatchNum nvarchar(200);
                                    select @checkAccountBatchNum = replace(replace(replace(replace(CONVERT(varchar(100), GETDATE(), 121),'-',''),' ',''),':',''),'.','')

                                    insert into IR_OppTcVoucherContrast(CreatedTime,CheckAccountBatchNum)
                                    select GETDATE(), @checkAccountBatchNum + '_" + this.checkAccountConfig.OppVoucherTypeID + @"_' + cast(" + this.checkAccountConfig.OppDtoName + @".id as nvarchar(30)) 
                                    from 
                                        " + this.checkAccountConfig.OppTableName + @" as " + this.checkAccountConfig.OppDtoName + @"
                                        inner join " + strOppVouchTempName + @" as " + this.checkAccountConfig.OppDtoName + @"Temp on " + this.checkAccountConfig.OppDtoName + @".id = " + this.checkAccountConfig.OppDtoName + @"Temp.id
                                        inner join " + strTcVouchTempName + @" as " + this.checkAccountConfig.TCDtoName + @"Temp on
                                            " + this.checkAccountConfig.TickJoinSql + @"
                                    insert into IR_OppTcVoucherContrast_OppVoucherID(CreatedTime,idOppVoucherType,OppVoucherID,idOppTcVoucherContrast)
                                    select GETDATE()," + this.checkAccountConfig.OppVoucherTypeID + @"," + this.checkAccountConfig.OppDtoName + @".id,OppTcVoucherContrast.id  
                                    from 
                                        " + this.checkAccountConfig.OppTableName + @" as " + this.checkAccountConfig.OppDtoName + @"
                                        inner join " + strOppVouchTempName + @" as " + this.checkAccountConfig.OppDtoName + @"Temp on " + this.checkAccountConfig.OppDtoName + @".id = " + this.checkAccountConfig.OppDtoName + @"Temp.id
                                        inner join IR_OppTcVoucherContrast OppTcVoucherContrast on OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + '_" + this.checkAccountConfig.OppVoucherTypeID + @"_' + cast(" + this.checkAccountConfig.OppDtoName + @".id as nvarchar(30))
                                        inner join " + strTcVouchTempName + @" as " + this.checkAccountConfig.TCDtoName + @"Temp on
                                            " + this.checkAccountConfig.TickJoinSql + @"
                                    insert into IR_OppTcVoucherContrast_TCVoucherID(CreatedTime,idTCVoucherType,TCVoucherID,idOppTcVoucherContrast)
                                    select GETDATE()," + this.checkAccountConfig.TCVoucherTypeID + @"," + this.checkAccountConfig.TCDtoName + @".id,OppTcVoucherContrast.id
                                    from
                                        " + this.checkAccountConfig.TCTableName + @" as " + this.checkAccountConfig.TCDtoName + @" 
                                        inner join " + strTcVouchTempName + @" as " + this.checkAccountConfig.TCDtoName + @"Temp on " + this.checkAccountConfig.TCDtoName + @".id = " + this.checkAccountConfig.TCDtoName + @"Temp.id
                                        inner join " + strOppVouchTempName + @" as " + this.checkAccountConfig.OppDtoName + @"Temp on " + this.checkAccountConfig.TickJoinSql + @"
                                        inner join IR_OppTcVoucherContrast OppTcVoucherContrast on OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + '_" + this.checkAccountConfig.OppVoucherTypeID + @"_' + cast(" + this.checkAccountConfig.OppDtoName + @"Temp.id as nvarchar(30)) ";
                    // Writes the contrast records in one batch. CONVERT style 121 yields
                    // yyyy-mm-dd hh:mi:ss.mmm, and stripping '-', ' ', ':' and '.' leaves 17
                    // digits. Each header's CheckAccountBatchNum is those digits + '_' +
                    // OppVoucherTypeID + '_' + Opp id. Both link inserts find their header by
                    // recomputing that text from the same variable, which is why the three inserts
                    // run together in one statement batch.
                    dbsession.executeNonQuery(strSql);

                    strTickSql = @"update " + this.checkAccountConfig.OppDtoName + @" 
                                   set 
                                        " + this.checkAccountConfig.OppDtoName + @".idCheckState = 601,
                                        " + this.checkAccountConfig.OppDtoName + @".checkTime = " + TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.有毫秒) + @",
                                        " + this.checkAccountConfig.OppDtoName + @".checkerId = " + idCheckerUserID + @",
                                        " + this.checkAccountConfig.OppDtoName + @".checker = '" + EscapeSqlValue(personName) + @"'
                                    from 
                                        " + this.checkAccountConfig.OppTableName + @" as " + this.checkAccountConfig.OppDtoName + @"
                                        inner join " + strOppVouchTempName + @" as " + this.checkAccountConfig.OppDtoName + @"Temp on " + this.checkAccountConfig.OppDtoName + @".id = " + this.checkAccountConfig.OppDtoName + @"Temp.id
                                        inner join " + strTcVouchTempName + @" as " + this.checkAccountConfig.TCDtoName + @"Temp on
                                            " + this.checkAccountConfig.TickJoinSql;
                    // Marks Opp rows that joined to a TC staging row: idCheckState becomes 601,
                    // and the check time with milliseconds, checker ID and escaped checker name
                    // are written. It runs after the contrast inserts but uses the same joins, so
                    // the rows marked are the ones just linked.
                    dbsession.executeNonQuery(strTickSql);

                    strTickSql = @"update " + this.checkAccountConfig.TCDtoName + @"
                                   set 
                                        " + this.checkAccountConfig.TCDtoName + @".idBeiVoucherType = 50077,
                                        " + this.checkAccountConfig.TCDtoName + @".beiVoucherID = " + this.checkAccountConfig.OppDtoName + @"Temp.id,
                                        " + this.checkAccountConfig.TCDtoName + @".beiCheckTime = " + TPDateTime.ToSQL(DateTime.Now, TPDateTime.ToSQLStyle.有毫秒) + @",
                                        " + this.checkAccountConfig.TCDtoName + @".beiCheckerId = " + idCheckerUserID + @",
                                        " + this.checkAccountConfig.TCDtoName + @".beiChecker = '" + EscapeSqlValue(personName) + @"'
                                    from
                                        " + this.checkAccountConfig.TCTableName + @" as " + this.checkAccountConfig.TCDtoName + @" 
                                        inner join " + strTcVouchTempName + @" as " + this.checkAccountConfig.TCDtoName + @"Temp on " + this.checkAccountConfig.TCDtoName + @".id = " + this.checkAccountConfig.TCDtoName + @"Temp.id
                                        inner join " + strOppVouchTempName + @" as " + this.checkAccountConfig.OppDtoName + @"Temp on " + this.checkAccountConfig.TickJoinSql;
                    // Marks the matched TC rows with idBeiVoucherType 50077 and the joined Opp
                    // staging row's ID as beiVoucherID. The same check time and checker data as
                    // the Opp side are also written.
                    dbsession.executeNonQuery(strTickSql);
                }
            }
        }

        /// <summary>
        /// 通用勾对，插入保存对账的sql语句
        /// </summary>
        /// <param name="idOppVoucherType"></param>
        /// <param name="idTCVoucherType"></param>
        /// <param name="oppVouchID"></param>
        /// <param name="tcVoucherID"></param>
        public void InsertOppTcVoucherContrast(string idOppVoucherType, string idTCVoucherType, string oppVouchID, string tcVoucherID)
        {
            // Each argument must parse as a whole number. ToIdValue drops surrounding spaces and
            // re-renders the value, so ' 42' becomes '42', while null or '4.2' throws
            // ArgumentException before any SQL runs.
            idOppVoucherType = ToIdValue(idOppVoucherType);
            idTCVoucherType = ToIdValue(idTCVoucherType);
            oppVouchID = ToIdValue(oppVouchID);
            tcVoucherID = ToIdValue(tcVoucherID);
            string strSql = string.Empty;
            // Stores a single manual pairing: one header row keyed by the 17-digit timestamp + '_'
            // + Opp type + '_' + Opp ID, then one Opp link row and one TC link row that find that
            // header by recomputing the same key. Unlike the tick methods, no check-state or
            // checker columns on the vouchers themselves are changed here.
            strSql = @"declare @checkAccountBatchNum nvarchar(200);
                                    select @checkAccountBatchNum = replace(replace(replace(replace(CONVERT(varchar(100), GETDATE(), 121),'-',''),' ',''),':',''),'.','')

                                    insert into IR_OppTcVoucherContrast(CreatedTime,CheckAccountBatchNum)
                                    values (GETDATE(), @checkAccountBatchNum + '_" + idOppVoucherType + @"_' + cast(" + oppVouchID + @" as  nvarchar(30))) 

                                    insert into IR_OppTcVoucherContrast_OppVoucherID(CreatedTime,idOppVoucherType,OppVoucherID,idOppTcVoucherContrast)
                                    select GETDATE()," + idOppVoucherType + "," + oppVouchID + @",OppTcVoucherContrast.id  
                                    from IR_OppTcVoucherContrast OppTcVoucherContrast 
                                    where OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + + '_" + idOppVoucherType + @"_' + cast(" + oppVouchID + @" as  nvarchar(30))
                            
                                    insert into IR_OppTcVoucherContrast_TCVoucherID(CreatedTime,idTCVoucherType,TCVoucherID,idOppTcVoucherContrast)
                                    select GETDATE()," + idTCVoucherType + "," + tcVoucherID + @",OppTcVoucherContrast.id
                                    from IR_OppTcVoucherContrast OppTcVoucherContrast 
                                    where OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + + '_" + idOppVoucherType + @"_' + cast(" + oppVouchID + @" as  nvarchar(30))";
            dbsession.executeNonQuery(strSql);
        }

        /// <summary>
        /// 通用【取消勾对】
        /// </summary>
        /// <param name="oppVoucherIDs">外部单据DTO ID逗号分隔，：收款单-银行存款流水对账单</param>
        /// <param name="tcVoucherIDs">内部单据DTO ID逗号分隔，：收款单-银行存款流水对账单</param>
        public void BankFlowAndRecPayVoucherUnTick(string oppVoucherIDs, string tcVoucherIDs)
        {
            // Both lists are validated item by item, so '7, 8' becomes '7,8', and a non-numeric
            // item throws ArgumentException. A null or empty list is returned unchanged.
            oppVoucherIDs = ToIdList(oppVoucherIDs);
            tcVoucherIDs = ToIdList(tcVoucherIDs);
            // When no earlier call on this instance has set TickOperator, these defaults point the
            // statements at the bank account statement and receive/payment tables. If an earlier
            // call such as FindCheckAccountTable already ran InitConfig, the names it set are used
            // instead.
            if (string.IsNullOrEmpty(this.checkAccountConfig.TickOperator))
            {
                this.checkAccountConfig.OppDtoName = "IRBankAccountStatementDTO";
                this.checkAccountConfig.OppTableName = "IR_BankAccountStatement";
                this.checkAccountConfig.TCDtoName = "ArapReceivePaymentDTO";
                this.checkAccountConfig.TCTableName = "ARAP_ReceivePayment";
            }

            string strTickSql = string.Empty;
            string strTickSqlTemp = string.Empty;
            string strCheckAccountBatchNum = string.Empty;
            string idCheckerUserID = BusinessContext.UserInfo.UserID;
            string personName = BusinessContext.UserInfo.PersonName;

            ////勾对对账单
            /// 这里为什么有两个保存勾对组关系的列表？
            ///  idOppTcVoucherContrast_TCVoucherID的关系是：可能外部单据多选关联2次了，其中有1次被取消了勾对，另1个没有取消
            ///  idOppTcVoucherContrast_OppVoucherID 的关系是：可能内部单据多选关联2次了，其中有1次被取消了勾对，另1个没有取消
            ///  所以，取消勾对时，必须2个条件都在过滤时使用or
            string strOppContrastEnable = @"select id
                                from IR_OppTcVoucherContrast
                                where id in(select idOppTcVoucherContrast from IR_OppTcVoucherContrast_TCVoucherID where TCVoucherID in(" + tcVoucherIDs + @") and idTCVoucherType in(92,95)) 
	                                or id in(select idOppTcVoucherContrast from IR_OppTcVoucherContrast_OppVoucherID where OppVoucherID in(" + oppVoucherIDs + @") and idOppVoucherType = '50077')
                                ";

            // Resets every Opp voucher of each affected contrast group, not just the IDs passed:
            // idCheckState becomes 602 and the check time and checker fields are cleared. A group
            // is affected when a link row matches a passed TC ID with TC type 92 or 95, or a
            // passed Opp ID with Opp type 50077. For example, if group 5 links Opp vouchers 10 and
            // 11, passing only 10 resets both.
            strTickSql = @" update " + this.checkAccountConfig.OppDtoName + @" 
                            set 
                                " + this.checkAccountConfig.OppDtoName + @".idCheckState = 602,
                                " + this.checkAccountConfig.OppDtoName + @".checkTime = null,
                                " + this.checkAccountConfig.OppDtoName + @".checkerId = null,
                                " + this.checkAccountConfig.OppDtoName + @".checker = null
                            from 
                                " + this.checkAccountConfig.OppTableName + @" as " + this.checkAccountConfig.OppDtoName + @" 
                            where " + this.checkAccountConfig.OppDtoName + @".id in(
                                select OppVoucherID from IR_OppTcVoucherContrast_OppVoucherID where idOppTcVoucherContrast in(" + strOppContrastEnable + @")
                            )";
            this.dbsession.executeNonQuery(strTickSql);

            // Clears the bei* link fields on every TC voucher of the same affected groups, using
            // the same subquery text, so both sides of a group are released together.
            strTickSql = @"update " + this.checkAccountConfig.TCDtoName + @"
                            set 
                                " + this.checkAccountConfig.TCDtoName + @".idBeiVoucherType = null,
                                " + this.checkAccountConfig.TCDtoName + @".beiVoucherID = null,
                                " + this.checkAccountConfig.TCDtoName + @".beiCheckTime = null,
                                " + this.checkAccountConfig.TCDtoName + @".beiCheckerId = null,
                                " + this.checkAccountConfig.TCDtoName + @".beiChecker = null
                            from
                                " + this.checkAccountConfig.TCTableName + @" as " + this.checkAccountConfig.TCDtoName + @" 
                            where " + this.checkAccountConfig.TCDtoName + @".ID in(
                                select TCVoucherID from IR_OppTcVoucherContrast_TCVoucherID where idOppTcVoucherContrast in(" + strOppContrastEnable + @")
                            )";
            this.dbsession.executeNonQuery(strTickSql);

            // Collects the affected group IDs into a comma list starting with -1, e.g. groups 5
            // and 9 give '-1,5,9', which keeps the IN lists valid when nothing matches. The
            // dynamic SQL then deletes the headers and both link tables for those groups. This
            // must run after the two updates above, because they find the vouchers through the
            // link rows deleted here.
            strTickSql = @"declare @mainIDs nvarchar(max);
                            set @mainIDs = '-1';
                            select @mainIDs = @mainIDs + ',' + cast(id as nvarchar(20))
                            from IR_OppTcVoucherContrast 
                            where id in(select idOppTcVoucherContrast from IR_OppTcVoucherContrast_TCVoucherID where TCVoucherID in(" + tcVoucherIDs + @") and idTCVoucherType  in(92,95)) 
	                            or id in(select idOppTcVoucherContrast from IR_OppTcVoucherContrast_OppVoucherID where OppVoucherID in(" + oppVoucherIDs + @") and idOppVoucherType = '50077')
 
                            declare @sql nvarchar(max);
                            set @sql ='
                                delete from IR_OppTcVoucherContrast where id in(' + @mainIDs + ')
                                delete from IR_OppTcVoucherContrast_OppVoucherID where idOppTcVoucherContrast in(' + @mainIDs + ')
                                delete from IR_OppTcVoucherContrast_TCVoucherID where idOppTcVoucherContrast in(' + @mainIDs + ')
                            '
                            execute(@sql);
                            " + strTickSqlTemp;
            this.dbsession.executeNonQuery(strTickSql);
        }

        #region 自动勾对

        public void AutoTick()
        {
            // Uses tickCheckAccountConfig with the AutoTick operator, leaving checkAccountConfig
            // as the search paths set it. The method builds one ranked subquery per side and joins
            // them on the scheme's rule expressions plus equal groupIndex. It stores the resulting
            // pairs in a per-user table, then writes contrast headers and link rows from that
            // table.
            this.tickCheckAccountConfig.TickOperator = "AutoTick";
            this.tickCheckAccountConfig.InitConfig();

            string idCheckerUserID = BusinessContext.UserInfo.UserID;
            string personName = BusinessContext.UserInfo.PersonName;
            // HandTick uses the same staging table name, so for one user the two methods overwrite
            // each other's staged pairs.
            string strOppVouchTempName = "TEMP_0_" + idCheckerUserID + "_CheckAccountVoucher";
            string strOppSql = string.Empty, strTcSql = string.Empty;
            string strInsertSql = string.Empty;
            string strOppSelectFields = string.Empty, strTcSelectFields = string.Empty;
            string strOppStatisticFields = string.Empty, strTcStatisticFields = string.Empty;
            string strStatisticFields = string.Empty, strRowNumFields = string.Empty;
            string strOppTableInfo = string.Empty, strTcTableInfo = string.Empty;
            // The ORDER BY lists for the ranking start with the header ID. AnalyseCheckField
            // appends detail IDs for detail-collection fields, and the trailing comma is cut off
            // later.
            string strOppSubSql = tickCheckAccountConfig.OppDtoName + ".ID,", strTcSubSql = tickCheckAccountConfig.TCDtoName + ".ID,";
            string strTickSql = string.Empty;
            string strOppJoinSql = string.Empty, strTcJoinSql = string.Empty;
            //外部单据勾对单
            strInsertSql = @"IF EXISTS ( SELECT 1 FROM sys.tables WHERE name = '" + strOppVouchTempName + @"') 
                                    drop table " + strOppVouchTempName + @"
                                select " + tickCheckAccountConfig.OppDtoName + ".id as OppVoucherID," + tickCheckAccountConfig.TCDtoName + ".id as TcVoucherID,";

            string strOppIDField = string.Empty, strTcIDField = string.Empty;
            Dictionary<string, string> dicOppIDFields = new Dictionary<string, string>();
            Dictionary<string, string> dicTcIDFields = new Dictionary<string, string>();

            bool flg;
            bool testflg = true;
            string strRelation = string.Empty;
            string strQueryDetail = string.Empty;

            // Alias-to-ON-condition maps, filled by AnalyseCheckField for each related table it
            // adds. The main DTO has no entry because it is the first table and needs no ON clause
            // of its own.
            Dictionary<string, string> dicOppDtoNameJoinSql = new Dictionary<string, string>();
            Dictionary<string, string> dicTcDtoNameJoinSql = new Dictionary<string, string>();

            // Alias-to-table-name maps. The main DTO is added first, and the loops below turn the
            // first alias enumerated into the FROM table and each later one into a join.
            Dictionary<string, string> tempOppDtoNameTableName = new Dictionary<string, string>();
            Dictionary<string, string> tempTcDtoNameTableName = new Dictionary<string, string>();

            // Holds a single key, Relation, whose value is every qualifying rule's 'Opp expression
            // = TC expression', joined with ' and '.
            Dictionary<string, string> dicRelation = new Dictionary<string, string>();

            //操作几乎每个dto时，就添加一次from/join表+where字段关联（不可能只出来主次的关系）
            if (tickCheckAccountConfig.schemeDTO.ReconciliationRuleDetails.Count > 0)
            {
                // Each rule describes one compared value. A rule whose FromField or TCField is
                // null is skipped entirely.
                foreach (IRReconciliationRuleDTO ruleDto in tickCheckAccountConfig.schemeDTO.ReconciliationRuleDetails)
                {
                    if (ruleDto.FromField != null && ruleDto.TCField != null)
                    {
                        bool bCanOpp = true;
                        bool bCanTc = true;
                        strOppIDField = string.Empty;
                        strTcIDField = string.Empty;

                        if (!tempOppDtoNameTableName.ContainsKey(tickCheckAccountConfig.OppDtoName))
                            tempOppDtoNameTableName.Add(tickCheckAccountConfig.OppDtoName, tickCheckAccountConfig.OppTableName);
                        if (!tempTcDtoNameTableName.ContainsKey(tickCheckAccountConfig.TCDtoName))
                            tempTcDtoNameTableName.Add(tickCheckAccountConfig.TCDtoName, tickCheckAccountConfig.TCTableName);

                        // SplitField returns a dictionary keyed by field path. The keys are
                        // checked against the voucher definitions below, and each value is passed
                        // to AnalyseCheckField as operatorStr.
                        Dictionary<string, string> dicOppField = IRHelper.SplitField(ruleDto.FromField);
                        Dictionary<string, string> dicTcField = IRHelper.SplitField(ruleDto.TCField);
                        foreach (string key in dicOppField.Keys)
                        {
                            // A single field path missing from the Opp voucher definition
                            // disqualifies the rule's Opp side, and the TC side is checked the
                            // same way. A rule adds no fields, tables or relation unless both
                            // sides pass.
                            if (!this.tickCheckAccountConfig.OppVoucherDetailsInfoDic.ContainsKey(key))
                            {
                                bCanOpp = false;
                                break;
                            }
                        }
                        //这里的循环是为了检查，是否提交的对账规则dict关系字段，在当前对账的单据上是否定义了？
                        foreach (string key in dicTcField.Keys)
                        {
                            if (!this.tickCheckAccountConfig.TcVoucherDetailsInfoDic.ContainsKey(key))
                            {
                                bCanTc = false;
                                break;
                            }
                        }
                        //只有配置了对应单据，对应关系组的所有字段才允许添加
                        if (bCanOpp && bCanTc)
                        {
                            //这个循环的作用是，提取dicOppField这个对账规则中的 单据关系字段定义
                            foreach (string key in dicOppField.Keys)
                            {
                                // Walks the dotted path for the Opp side, and argument order maps
                                // the locals onto AnalyseCheckField's ref parameters.
                                // strOppIDField receives the compared expression,
                                // strOppStatisticFields the ranking partition list, strOppSubSql
                                // the ranking order list, and strOppSelectFields the inner select
                                // list. strInsertSql gains the outer columns.
                                AnalyseCheckField(
                                    "AutoTick",
                                    "Opp",
                                    0,
                                    key,
                                    tickCheckAccountConfig.OppVoucher,
                                    tickCheckAccountConfig.OppDtoName,
                                    dicOppField[key],
                                    ref strInsertSql,
                                    ref strOppIDField,
                                    ref dicOppDtoNameJoinSql,
                                    ref tempOppDtoNameTableName,
                                    ref strOppStatisticFields,
                                    ref strOppSubSql,
                                    ref strOppSelectFields,
                                    ref strStatisticFields,
                                    ref strRowNumFields
                                    );
                            }
                            //这个循环的作用是，提取dicTcField这个对账规则中的 单据关系字段定义
                            foreach (string key in dicTcField.Keys)
                            {
                                // Same walk for the TC side. strStatisticFields and
                                // strRowNumFields sit in the group-by slots, which
                                // AnalyseCheckField writes only in HandTick mode.
                                AnalyseCheckField(
                                    "AutoTick",
                                    "Tc",
                                    0,
                                    key,
                                    tickCheckAccountConfig.TCVoucher,
                                    tickCheckAccountConfig.TCDtoName,
                                    dicTcField[key],
                                    ref strInsertSql,
                                    ref strTcIDField,
                                    ref dicTcDtoNameJoinSql,
                                    ref tempTcDtoNameTableName,
                                    ref strTcStatisticFields,
                                    ref strTcSubSql,
                                    ref strTcSelectFields,
                                    ref strStatisticFields,
                                    ref strRowNumFields
                                    );
                            }
                        }
                        //到这里，已经将对账主子关系的from、join、关系确定了，下面是取where部分的信息
                        if (strOppIDField.Length > 0 && strTcIDField.Length > 0)
                        {
                            // A rule yields a condition only when both sides produced an
                            // expression. For example, a rule giving 'isnull(A.Code,'') =
                            // isnull(B.Code,'')' followed by a rule comparing names ends up as one
                            // Relation with the two parts joined by ' and '.
                            strQueryDetail = strOppIDField + " = " + strTcIDField;
                            //配置1个对账规则时，多个字段，使用and连接，以下是为1个对账规则时做的过滤
                            if (!dicRelation.ContainsKey("Relation"))
                            {
                                dicRelation.Add("Relation", strQueryDetail);
                            }
                            else
                            {
                                dicRelation["Relation"] = dicRelation["Relation"] + " and " + strQueryDetail;
                            }
                        }
                    }
                }
            }

            flg = true;
            testflg = true;
            //如果没有明细，需要拼上null，否则 的插入临时表有问题
            if (strInsertSql.IndexOf("OppDetailID") < 0)
            {

                // When no detail-collection field added an OppDetailID column, a null column of
                // that name is added so the staged table always has it. flg then records that the
                // Opp side joins at header level only; the TC side below is handled the same way
                // with testflg.
                strInsertSql += "null as OppDetailID,";
                flg = false;
            }
            //如果没有明细，需要拼上null，否则 的插入临时表有问题
            if (strInsertSql.IndexOf("TcDetailID") < 0)
            {
                strInsertSql += "null as TcDetailID,";
                testflg = false;
            }

            if (strOppStatisticFields.Length > 0)
            {
                // Each builder ends with a comma after its last item, and this cut turns
                // 'A.x,B.y,' into 'A.x,B.y'. The Sub builders always hold at least the header ID,
                // so their ORDER BY is never empty.
                strOppStatisticFields = strOppStatisticFields.Substring(0, strOppStatisticFields.Length - 1);
            }
            if (strTcStatisticFields.Length > 0)
            {
                strTcStatisticFields = strTcStatisticFields.Substring(0, strTcStatisticFields.Length - 1);
            }
            if (strOppSelectFields.Length > 0)
            {
                strOppSelectFields = strOppSelectFields.Substring(0, strOppSelectFields.Length - 1);
            }
            if (strTcSelectFields.Length > 0)
            {
                strTcSelectFields = strTcSelectFields.Substring(0, strTcSelectFields.Length - 1);
            }
            if (strOppSubSql.Length > 0)
            {
                strOppSubSql = strOppSubSql.Substring(0, strOppSubSql.Length - 1);
            }
            if (strTcSubSql.Length > 0)
            {
                strTcSubSql = strTcSubSql.Substring(0, strTcSubSql.Length - 1);
            }

            if (strInsertSql.Length > 0)
            {
                // Drops the select list's trailing comma and adds INTO. The statement thus drops
                // the old staging table if present, then runs SELECT ... INTO it.
                strInsertSql = strInsertSql.Substring(0, strInsertSql.Length - 1) + " into " + strOppVouchTempName;
            }
            // Numbers Opp rows within each set of equal rule values, ordered by header ID and then
            // detail IDs. The TC query is numbered the same way and the final join requires equal
            // groupIndex, so equal values pair one to one in ID order. Two Opp rows of amount 100
            // (IDs 7 and 9) and two TC rows of 100 (IDs 20 and 21) pair 7 with 20 and 9 with 21,
            // not four ways.
            strOppSql = "select row_number() over(partition by " + strOppStatisticFields +
                                " ORDER by " + strOppSubSql + ") as groupIndex," + strOppSelectFields + ",";
            if (flg)
            {
                // With details, the detail ID is exposed as DetailID so the outer join can match
                // the exact detail row as well as the header.
                strOppSql = strOppSql + tickCheckAccountConfig.OppDtoName + ".ID, ";
                strOppSql = strOppSql + tickCheckAccountConfig.OppDetailDtoName + ".ID as DetailID ";
            }
            else
            {
                strOppSql = strOppSql + tickCheckAccountConfig.OppDtoName + ".ID ";
            }
            foreach (string key in tempOppDtoNameTableName.Keys)
            {
                // The first alias becomes the FROM table. The test looks for lowercase 'from',
                // which this builder only writes here; until then the text holds just the select
                // list.
                if (strOppSql.IndexOf("from") <= 0)
                {
                    strOppSql = strOppSql + " from " + tempOppDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    //如果是枚举定义，则使用left join，否则使用inner join
                    if (tempOppDtoNameTableName[key].ToLower().IndexOf("aa_") >= 0 || tempOppDtoNameTableName[key].ToLower().IndexOf("eap_enumitem") >= 0)
                        strOppSql += @" left join ";
                    else
                        strOppSql += @" inner join ";

                    // Each joined alias needs an entry in dicOppDtoNameJoinSql. AnalyseCheckField
                    // adds the ON condition whenever it adds a table, so the two maps stay in
                    // step.
                    strOppSql = strOppSql + tempOppDtoNameTableName[key] + " as " + key + " on " + dicOppDtoNameJoinSql[key];
                }
            }

            strOppSql += tickCheckAccountConfig.OppWhereSubSql;
            // The special filter is joined with ' and ' when the text so far contains lowercase
            // 'where' anywhere; otherwise it opens its own WHERE. An empty special filter adds
            // nothing.
            if (strOppSql.IndexOf("where") >= 0)
                strOppSql += (tickCheckAccountConfig.OppSpcialWhereSubSql.Length > 0 ? " and " + tickCheckAccountConfig.OppSpcialWhereSubSql : "");
            else
                strOppSql += (tickCheckAccountConfig.OppSpcialWhereSubSql.Length > 0 ? " where " + tickCheckAccountConfig.OppSpcialWhereSubSql : "");

            // TC ranking subquery, built like the Opp one from the TC builders and TC where
            // pieces.
            strTcSql = "select row_number() over(partition by " + strTcStatisticFields +
                                 " ORDER by " + strTcSubSql + ") as groupIndex," + strTcSelectFields + ",";
            if (testflg)
            {
                strTcSql = strTcSql + tickCheckAccountConfig.TCDtoName + ".ID, ";
                strTcSql = strTcSql + tickCheckAccountConfig.TCDetailDtoName + ".ID  as DetailID ";
            }
            else
            {
                strTcSql = strTcSql + tickCheckAccountConfig.TCDtoName + ".ID ";
            }
            foreach (string key in tempTcDtoNameTableName.Keys)
            {
                if (strTcSql.IndexOf("from") <= 0)
                {
                    strTcSql = strTcSql + " from " + tempTcDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    if (tempTcDtoNameTableName[key].ToLower().IndexOf("aa_") >= 0 || tempTcDtoNameTableName[key].ToLower().IndexOf("eap_enumitem") >= 0)
                        strTcSql += @" left join ";
                    else
                        strTcSql += @" inner join ";
                    strTcSql = strTcSql + tempTcDtoNameTableName[key] + " as " + key + " on " + dicTcDtoNameJoinSql[key];
                }
            }
            strTcSql += tickCheckAccountConfig.TCWhereSubSql;
            if (strTcSql.IndexOf("where") >= 0)
                strTcSql += (tickCheckAccountConfig.TCSpcialWhereSubSql.Length > 0 ? " and " + tickCheckAccountConfig.TCSpcialWhereSubSql : "");
            else
                strTcSql += (tickCheckAccountConfig.TCSpcialWhereSubSql.Length > 0 ? " where " + tickCheckAccountConfig.TCSpcialWhereSubSql : "");
            // Rebuilds the join chain for the outer query. The outer select list names real
            // aliases such as Child.Name, so each ranked row must be joined back to the tables.
            // The first table's ON is not written inside this loop.
            int intIdx = 0;
            foreach (string key in tempOppDtoNameTableName.Keys)
            {
                if (tempOppDtoNameTableName[key].ToLower().IndexOf("aa_") >= 0 || tempOppDtoNameTableName[key].ToLower().IndexOf("eap_enumitem") >= 0)
                    strOppJoinSql += @" left join ";
                else
                    strOppJoinSql += @" inner join ";

                if (intIdx == 0)
                {
                    strOppJoinSql = strOppJoinSql + tempOppDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    strOppJoinSql = strOppJoinSql + tempOppDtoNameTableName[key] + " as " + key + " on " + dicOppDtoNameJoinSql[key];
                }
                ++intIdx;
            }
            // Closes the first join. In the chain 'Temp JOIN T0 JOIN T1 ON c1 ... ON Temp.ID =
            // T0.ID', T-SQL's nested join form attaches this last ON to the first table, linking
            // each ranked row back to its header.
            strOppJoinSql = strOppJoinSql + " on " + tickCheckAccountConfig.OppDtoName + "Temp.ID = " + tickCheckAccountConfig.OppDtoName + ".ID ";
            if (flg)
            {
                // With details, the ranked row must also match the detail row, so a header with
                // several details joins only its own detail.
                strOppJoinSql = strOppJoinSql + " and " + tickCheckAccountConfig.OppDtoName + "Temp.DetailID = " + tickCheckAccountConfig.OppDetailDtoName + ".ID";
            }

            intIdx = 0;
            foreach (string key in tempTcDtoNameTableName.Keys)
            {
                if (tempTcDtoNameTableName[key].ToLower().IndexOf("aa_") >= 0 || tempTcDtoNameTableName[key].ToLower().IndexOf("eap_enumitem") >= 0)
                    strTcJoinSql += @" left join ";
                else
                    strTcJoinSql += @" inner join ";
                if (intIdx == 0)
                {
                    strTcJoinSql = strTcJoinSql + tempTcDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    strTcJoinSql = strTcJoinSql + tempTcDtoNameTableName[key] + " as " + key + " on " + dicTcDtoNameJoinSql[key];
                }
                ++intIdx;
            }
            // TC counterpart of the Opp closing join, including the detail match when testflg is
            // set.
            strTcJoinSql = strTcJoinSql + " on " + tickCheckAccountConfig.TCDtoName + "Temp.ID = " + tickCheckAccountConfig.TCDtoName + ".ID ";
            if (testflg)
            {
                strTcJoinSql = strTcJoinSql + " and " + tickCheckAccountConfig.TCDtoName + "Temp.DetailID = " + tickCheckAccountConfig.TCDetailDtoName + ".ID";
            }
            //字段的对账规则 from后的sql：是有了left join和inner join进行判定
            strInsertSql = strInsertSql + " from (" + strOppSql + ") as " + tickCheckAccountConfig.OppDtoName + "Temp " + strOppJoinSql + @"
                            inner join (" + strTcSql + ") as " + tickCheckAccountConfig.TCDtoName + "Temp " + strTcJoinSql;
            //单单据判定
            strInsertSql = strInsertSql + " on " + dicRelation["Relation"] +
                " and " + tickCheckAccountConfig.OppDtoName + @"Temp.groupIndex = " + tickCheckAccountConfig.TCDtoName + "Temp.groupIndex";

            // Creates the staging table, with one row per matched pair holding OppVoucherID,
            // TcVoucherID, the detail ID columns and the outer columns. The statement's ON reads
            // dicRelation["Relation"], so at least one rule must have produced a pair of
            // expressions; otherwise the indexer throws KeyNotFoundException before any SQL runs.
            dbsession.executeNonQuery(strInsertSql);
            // Writes contrast records from the staged pairs with the 17-digit batch key, also
            // storing SchemeID, CheckTime and CheckerId. DISTINCT gives one header per Opp
            // voucher: if Opp 7 paired with TC 20 and 21, one header keyed '<digits>_<type>_7'
            // gets two TC link rows. Detail IDs go into link rows only when the config defines a
            // detail DTO for that side.
            strTickSql = @"declare @checkAccountBatchNum nvarchar(200);
                            select @checkAccountBatchNum = replace(replace(replace(replace(CONVERT(varchar(100), GETDATE(), 121),'-',''),' ',''),':',''),'.','')

                            insert into IR_OppTcVoucherContrast(CreatedTime,CheckAccountBatchNum,SchemeID,CheckTime,CheckerId)
                            select DISTINCT GETDATE(), @checkAccountBatchNum + '_" + tickCheckAccountConfig.OppVoucherTypeID + "_' + cast(OppVoucherID as nvarchar(30))," + tickCheckAccountConfig.schemeID + @",GETDATE()," + idCheckerUserID + @"
                            from " + strOppVouchTempName + @" TempTable 
                            insert into IR_OppTcVoucherContrast_OppVoucherID(CreatedTime,idOppVoucherType,OppVoucherID,OppVoucherDetailID,idOppTcVoucherContrast)
                            select DISTINCT GETDATE()," + tickCheckAccountConfig.OppVoucherTypeID + @",OppVoucherID," + (tickCheckAccountConfig.OppDetailDtoName.Length > 0 ? "OppDetailID" : "null") + @",OppTcVoucherContrast.id  
                            from " + strOppVouchTempName + @" TempTable INNER JOIN IR_OppTcVoucherContrast OppTcVoucherContrast ON 
                                OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + '_" + tickCheckAccountConfig.OppVoucherTypeID + "_' + cast(TempTable.OppVoucherID as nvarchar(30))" +
                @"
                            insert into IR_OppTcVoucherContrast_TCVoucherID(CreatedTime,idTCVoucherType,TCVoucherID,TCVoucherDetailID,idOppTcVoucherContrast)
                            select DISTINCT GETDATE()," + tickCheckAccountConfig.TCVoucherTypeID + @",TcVoucherID," + (tickCheckAccountConfig.TCDetailDtoName.Length > 0 ? "TcDetailID" : "null") + @",OppTcVoucherContrast.id  
                            from " + strOppVouchTempName + @" TempTable INNER JOIN IR_OppTcVoucherContrast OppTcVoucherContrast ON 
                                OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + '_" + tickCheckAccountConfig.OppVoucherTypeID + @"_' + cast(TempTable.OppVoucherID as nvarchar(30))";
            dbsession.executeNonQuery(strTickSql);
        }
        #endregion

        /// <summary>
        /// 手动勾对
        /// </summary>
        /// <param name="oppVoucherIDs"></param>
        /// <param name="oppVoucherDetailIDs"></param>
        /// <param name="tcVoucherIDs"></param>
        /// <param name="tcVoucherDetailIDs"></param>
        /// <returns></returns>
        private string HandTick(string oppVoucherIDs, string oppVoucherDetailIDs, string tcVoucherIDs, string tcVoucherDetailIDs)
        {
            // Stores a user-chosen match after checking it against the scheme rules. It builds one
            // aggregated query per side over the selected IDs and joins them on the rule
            // expressions. When no row comes back it returns '-4' and writes nothing. Otherwise it
            // stages every selected Opp row against every selected TC row, writes contrast headers
            // and links like AutoTick, and returns '0'.
            string idCheckerUserID = BusinessContext.UserInfo.UserID;
            string personName = BusinessContext.UserInfo.PersonName;
            string strOppVouchTempName = "TEMP_0_" + idCheckerUserID + "_CheckAccountVoucher";
            string strOppSql = string.Empty, strTcSql = string.Empty;
            string strInsertSql = string.Empty;
            string strOppSelectFields = string.Empty, strTcSelectFields = string.Empty;
            string strOppStatisticFields = string.Empty, strTcStatisticFields = string.Empty;
            string strOppSubSql = tickCheckAccountConfig.OppDtoName + ".ID,", strTcSubSql = tickCheckAccountConfig.TCDtoName + ".ID,";
            string strTickSql = string.Empty;
            string strQuerySql = string.Empty;
            string strQueryDetail = string.Empty;
            string strQueryIDList = string.Empty;
            // Group-by builders used in HandTick mode. AnalyseCheckField puts plain, enum and
            // reference fields here, while decimal fields are summed in the select lists instead.
            string strOppGroupBySelectFields = string.Empty, strTcGroupBySelectFields = string.Empty;
            string strOppGroupByFields = string.Empty, strTcGroupByFields = string.Empty;
            //外部单据勾对单
            strInsertSql = @"IF EXISTS ( SELECT 1 FROM sys.tables WHERE name = '" + strOppVouchTempName + @"') 
                                    drop table " + strOppVouchTempName + @"
                                select " + tickCheckAccountConfig.OppDtoName + ".id as OppVoucherID," + tickCheckAccountConfig.TCDtoName + ".id as TcVoucherID,";

            string strOppIDField = string.Empty, strTcIDField = string.Empty;
            Dictionary<string, string> dicOppIDFields = new Dictionary<string, string>();
            Dictionary<string, string> dicTcIDFields = new Dictionary<string, string>();
            Dictionary<string, string> dicOppDtoNameTableName = new Dictionary<string, string>();
            Dictionary<string, string> dicTcDtoNameTableName = new Dictionary<string, string>();
            Dictionary<string, string> dicOppDtoNameJoinSql = new Dictionary<string, string>();
            Dictionary<string, string> dicTcDtoNameJoinSql = new Dictionary<string, string>();
            string strOppTableInfo = string.Empty, strTcTableInfo = string.Empty;
            bool flg;
            bool testflg = true;
            string strRelation = string.Empty;
            string fromSql = string.Empty, whereSql = string.Empty;
            string tableOpp = string.Empty, tableTc = string.Empty;

            //操作几乎每个dto时，就添加一次from/join表+where字段关联
            if (tickCheckAccountConfig.schemeDTO.ReconciliationRuleDetails.Count > 0)
            {
                foreach (IRReconciliationRuleDTO ruleDto in tickCheckAccountConfig.schemeDTO.ReconciliationRuleDetails)
                {
                    if (ruleDto.FromField != null && ruleDto.TCField != null)
                    {
                        bool bCanOpp = true;
                        bool bCanTc = true;
                        strOppIDField = string.Empty;
                        strTcIDField = string.Empty;

                        if (!dicOppDtoNameTableName.ContainsKey(tickCheckAccountConfig.OppDtoName))
                            dicOppDtoNameTableName.Add(tickCheckAccountConfig.OppDtoName, tickCheckAccountConfig.OppTableName);
                        if (!dicTcDtoNameTableName.ContainsKey(tickCheckAccountConfig.TCDtoName))
                            dicTcDtoNameTableName.Add(tickCheckAccountConfig.TCDtoName, tickCheckAccountConfig.TCTableName);

                        Dictionary<string, string> dicOppField = IRHelper.SplitField(ruleDto.FromField);
                        Dictionary<string, string> dicTcField = IRHelper.SplitField(ruleDto.TCField);
                        foreach (string key in dicOppField.Keys)
                        {
                            if (!this.tickCheckAccountConfig.OppVoucherDetailsInfoDic.ContainsKey(key))
                            {
                                bCanOpp = false;
                                break;
                            }
                        }
                        //这里的循环是为了检查，是否提交的对账规则dict关系字段，在当前对账的单据上是否定义了？
                        foreach (string key in dicTcField.Keys)
                        {
                            if (!this.tickCheckAccountConfig.TcVoucherDetailsInfoDic.ContainsKey(key))
                            {
                                bCanTc = false;
                                break;
                            }
                        }
                        //只有配置了对应单据，对应关系组的所有字段才允许添加
                        if (bCanOpp && bCanTc)
                        {
                            //这个循环的作用是，提取dicOppField这个对账规则中的 单据关系字段定义
                            foreach (string key in dicOppField.Keys)
                            {
                                AnalyseCheckField(
                                    "HandTick",
                                    "Opp",
                                    0,
                                    key,
                                    tickCheckAccountConfig.OppVoucher,
                                    tickCheckAccountConfig.OppDtoName,
                                    dicOppField[key],
                                    ref strInsertSql,
                                    ref strOppIDField,
                                    ref dicOppDtoNameJoinSql,
                                    ref dicOppDtoNameTableName,
                                    ref strOppStatisticFields,
                                    ref strOppSubSql,
                                    ref strOppSelectFields,
                                    ref strOppGroupBySelectFields,
                                    ref strOppGroupByFields
                                    );
                            }
                            //这个循环的作用是，提取dicTcField这个对账规则中的 单据关系字段定义
                            foreach (string key in dicTcField.Keys)
                            {
                                AnalyseCheckField(
                                    "HandTick",
                                    "Tc",
                                    0,
                                    key,
                                    tickCheckAccountConfig.TCVoucher,
                                    tickCheckAccountConfig.TCDtoName,
                                    dicTcField[key],
                                    ref strInsertSql,
                                    ref strTcIDField,
                                    ref dicTcDtoNameJoinSql,
                                    ref dicTcDtoNameTableName,
                                    ref strTcStatisticFields,
                                    ref strTcSubSql,
                                    ref strTcSelectFields,
                                    ref strTcGroupBySelectFields,
                                    ref strTcGroupByFields
                                    );
                            }
                        }
                        //到这里，已经将对账主子关系的from、join、关系确定了，下面是取where部分的信息
                        if (strOppIDField.Length > 0 && strTcIDField.Length > 0)
                        {
                            // Joins every rule condition with ' and '. The expressions still hold
                            // {Oppdto} and {Tcdto} placeholders, which are replaced further down
                            // once the aliases of the aggregated subqueries are known.
                            strQueryDetail = strOppIDField + " = " + strTcIDField;
                            //参考银企对账的ui/select语句，就是 对账关系<--1--*-->对账字段，通常会有多个字段 and
                            if (strQuerySql.Length <= 0)
                                strQuerySql = strQuerySql + strOppIDField + " = " + strTcIDField;
                            else
                                strQuerySql = strQuerySql + " and " + strQueryDetail;
                        }
                    }
                }
            }


            flg = true;
            testflg = true;
            //如果没有明细，需要拼上null，否则 的插入临时表有问题
            if (strInsertSql.IndexOf("OppDetailID") < 0)
            {

                // As in AutoTick, a missing detail column is added as null. flg and testflg then
                // decide whether the detail ID filters and detail aliases are used.
                strInsertSql += "null as OppDetailID,";
                flg = false;
            }
            //如果没有明细，需要拼上null，否则 的插入临时表有问题
            if (strInsertSql.IndexOf("TcDetailID") < 0)
            {
                strInsertSql += "null as TcDetailID,";
                testflg = false;
            }

            if (strOppStatisticFields.Length > 0)
            {
                strOppStatisticFields = strOppStatisticFields.Substring(0, strOppStatisticFields.Length - 1);
            }
            if (strTcStatisticFields.Length > 0)
            {
                strTcStatisticFields = strTcStatisticFields.Substring(0, strTcStatisticFields.Length - 1);
            }
            if (strOppSelectFields.Length > 0)
            {
                strOppSelectFields = strOppSelectFields.Substring(0, strOppSelectFields.Length - 1);
            }
            if (strTcSelectFields.Length > 0)
            {
                strTcSelectFields = strTcSelectFields.Substring(0, strTcSelectFields.Length - 1);
            }
            if (strOppSubSql.Length > 0)
            {
                strOppSubSql = strOppSubSql.Substring(0, strOppSubSql.Length - 1);
            }
            if (strTcSubSql.Length > 0)
            {
                strTcSubSql = strTcSubSql.Substring(0, strTcSubSql.Length - 1);
            }
            // Trims the group-by builders. RemoveStringEndComma drops the last character whatever
            // it is, which here is the comma every builder appends.
            strOppGroupBySelectFields = RemoveStringEndComma(strOppGroupBySelectFields);
            strTcGroupBySelectFields = RemoveStringEndComma(strTcGroupBySelectFields);
            strOppGroupByFields = RemoveStringEndComma(strOppGroupByFields);
            strTcGroupByFields = RemoveStringEndComma(strTcGroupByFields);

            // Aggregated Opp query over the selected vouchers. Decimal rule fields are summed and
            // the other rule fields grouped on, so selected rows sharing those values collapse
            // into one row. With a rule comparing an amount and a partner name, one Opp row of 100
            // can match two selected TC rows of 30 and 70 for the same partner, because the TC
            // side sums to 100.
            strOppSql = @"select " + strOppSelectFields +
                (strOppGroupBySelectFields.Length > 0 ? "," + strOppGroupBySelectFields : "");
            foreach (string key in dicOppDtoNameTableName.Keys)
            {
                if (strOppSql.IndexOf("from") <= 0)
                {
                    strOppSql = strOppSql + " from " + dicOppDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    // Unlike AutoTick, every related table here is inner-joined, so a selected row
                    // lacking a referenced value drops out of the check.
                    strOppSql = strOppSql + " inner join " + dicOppDtoNameTableName[key] + " as " + key + " on " + dicOppDtoNameJoinSql[key];
                }
            }

            // Header IDs always filter this query. Detail IDs are added only when the Opp side is
            // joined at detail level.
            strOppSql = strOppSql + " where " + tickCheckAccountConfig.OppDtoName + ".id in(" + oppVoucherIDs + ")";
            if (flg)
            {
                strOppSql = strOppSql + " and " + tickCheckAccountConfig.OppDetailDtoName + ".id in(" + oppVoucherDetailIDs + ")";
            }
            if (strOppGroupByFields.Length > 0)
            {
                strOppSql = strOppSql + " group by " + strOppGroupByFields;
            }

            strTcSql = @"select " + strTcSelectFields +
                (strTcGroupBySelectFields.Length > 0 ? "," + strTcGroupBySelectFields : "");
            foreach (string key in dicTcDtoNameTableName.Keys)
            {
                if (strTcSql.IndexOf("from") <= 0)
                {
                    strTcSql = strTcSql + " from " + dicTcDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    strTcSql = strTcSql + " inner join " + dicTcDtoNameTableName[key] + " as " + key + " on " + dicTcDtoNameJoinSql[key];
                }
            }
            // TC rows are limited to VoucherState 189 as well as to the selected IDs, so selected
            // TC vouchers in any other state drop out of the check.
            strTcSql = strTcSql + " where " + tickCheckAccountConfig.TCDtoName + @".VoucherState = 189";
            strTcSql = strTcSql + " and " + tickCheckAccountConfig.TCDtoName + @".ID in(" + tcVoucherIDs + ")";
            if (testflg)
            {
                strTcSql = strTcSql + " and " + tickCheckAccountConfig.TCDetailDtoName + @".ID in(" + tcVoucherDetailIDs + ")";
            }
            if (strTcGroupByFields.Length > 0)
            {
                strTcSql = strTcSql + " group by " + strTcGroupByFields;
            }

            // The aggregated subqueries are aliased with the detail DTO name when details are
            // involved, otherwise with the header DTO name. The placeholders in the rule text
            // become these aliases. Columns such as Child_Name resolve because the inner selects
            // alias Child.Name that way.
            string tempOppDto = flg ? tickCheckAccountConfig.OppDetailDtoName : tickCheckAccountConfig.OppDtoName;
            string tempTcDto = testflg ? tickCheckAccountConfig.TCDetailDtoName : tickCheckAccountConfig.TCDtoName;

            fromSql = " from (" + strOppSql + ") as " + tempOppDto + "  inner join (" + strTcSql + ") as " + tempTcDto;
            fromSql = fromSql + " on " + strQuerySql.Replace("{Oppdto}", tempOppDto).Replace("{Tcdto}", tempTcDto);
            // Runs the check. whereSql is still empty, so the result depends only on the two
            // aggregates and the rule conditions. Zero rows means the selection does not satisfy
            // the scheme, and '-4' is returned before the staging table is touched.
            UFTable oppTcTempTable = dbsession.findTable("select * " + fromSql + whereSql);
            if (oppTcTempTable.DataTable.Rows.Count == 0)
                return "-4";
            if (strInsertSql.Length > 0)
            {
                strInsertSql = strInsertSql.Substring(0, strInsertSql.Length - 1) + " into " + strOppVouchTempName;
            }

            // Plain join chains for each side, reused for the staging insert.
            foreach (string key in dicOppDtoNameTableName.Keys)
            {
                if (tableOpp.Length == 0)
                {
                    tableOpp = tableOpp + dicOppDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    tableOpp = tableOpp + " inner join " + dicOppDtoNameTableName[key] + " as " + key + " on " + dicOppDtoNameJoinSql[key];
                }
            }

            foreach (string key in dicTcDtoNameTableName.Keys)
            {
                if (tableTc.Length == 0)
                {
                    tableTc = tableTc + dicTcDtoNameTableName[key] + " as " + key;
                }
                else
                {
                    tableTc = tableTc + " inner join " + dicTcDtoNameTableName[key] + " as " + key + " on " + dicTcDtoNameJoinSql[key];
                }
            }
            // The two chains are combined with a comma, i.e. a cross join. The rule conditions are
            // not applied here, because the check above already accepted the selection. With one
            // selected Opp row and two selected TC rows, the staging table gets two pairs.
            fromSql = " from " + tableOpp + "," + tableTc;
            // The ID filter is added only when both ID lists are non-empty. Each side filters on
            // detail IDs when joined at detail level, otherwise on header IDs.
            if (oppVoucherIDs.Length > 0 && tcVoucherIDs.Length > 0)
            {
                whereSql = whereSql + " where ";
                if (!flg)
                {
                    whereSql = whereSql + tickCheckAccountConfig.OppDtoName + @".ID in (" + oppVoucherIDs + ") and ";
                }
                else
                {
                    whereSql = whereSql + tickCheckAccountConfig.OppDetailDtoName + @".ID in( " + oppVoucherDetailIDs + ") and ";
                }
                if (!testflg)
                {
                    whereSql = whereSql + tickCheckAccountConfig.TCDtoName + @".ID in (" + tcVoucherIDs + ") ";
                }
                else
                {
                    whereSql = whereSql + tickCheckAccountConfig.TCDetailDtoName + @".ID in (" + tcVoucherDetailIDs + ") ";
                }
            }

            // Stages the pairs. strInsertSql begins by dropping this user's previous staging
            // table.
            dbsession.executeNonQuery(strInsertSql + fromSql + whereSql);

            // Same contrast writes as AutoTick: one header per distinct Opp voucher, keyed by the
            // 17-digit batch digits, Opp type and Opp ID, plus link rows for the staged Opp and TC
            // IDs.
            strTickSql = @"declare @checkAccountBatchNum nvarchar(200);
                            select @checkAccountBatchNum = replace(replace(replace(replace(CONVERT(varchar(100), GETDATE(), 121),'-',''),' ',''),':',''),'.','')

                            insert into IR_OppTcVoucherContrast(CreatedTime,CheckAccountBatchNum,SchemeID,CheckTime,CheckerId)
                            select DISTINCT GETDATE(), @checkAccountBatchNum + '_" + tickCheckAccountConfig.OppVoucherTypeID + "_' + cast(OppVoucherID as nvarchar(30))," + tickCheckAccountConfig.schemeID + @",GETDATE()," + idCheckerUserID + @"
                            from " + strOppVouchTempName + @" TempTable 
                            insert into IR_OppTcVoucherContrast_OppVoucherID(CreatedTime,idOppVoucherType,OppVoucherID,OppVoucherDetailID,idOppTcVoucherContrast)
                            select DISTINCT GETDATE()," + tickCheckAccountConfig.OppVoucherTypeID + @",OppVoucherID," + (tickCheckAccountConfig.OppDetailDtoName.Length > 0 ? "OppDetailID" : "null") + @",OppTcVoucherContrast.id  
                            from " + strOppVouchTempName + @" TempTable INNER JOIN IR_OppTcVoucherContrast OppTcVoucherContrast ON 
                                OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + '_" + tickCheckAccountConfig.OppVoucherTypeID + "_' + cast(TempTable.OppVoucherID as nvarchar(30))" +
                @"
                            insert into IR_OppTcVoucherContrast_TCVoucherID(CreatedTime,idTCVoucherType,TCVoucherID,TCVoucherDetailID,idOppTcVoucherContrast)
                            select DISTINCT GETDATE()," + tickCheckAccountConfig.TCVoucherTypeID + @",TcVoucherID," + (tickCheckAccountConfig.TCDetailDtoName.Length > 0 ? "TcDetailID" : "null") + @",OppTcVoucherContrast.id  
                            from " + strOppVouchTempName + @" TempTable INNER JOIN IR_OppTcVoucherContrast OppTcVoucherContrast ON 
                                OppTcVoucherContrast.CheckAccountBatchNum = @checkAccountBatchNum + '_" + tickCheckAccountConfig.OppVoucherTypeID + "_' + cast(TempTable.OppVoucherID as nvarchar(30))";
            dbsession.executeNonQuery(strTickSql);
            // '0' signals success; the public HandTick overload does not pass either result on.
            return "0";
        }

        private void AnalyseCheckField(
            string tickType,
            string oppOrTc,
            int iLevel,
            string key,
            string voucherName,
            string dtoName,
            string operatorStr,
            ref string strInsertSql,
            ref string strSubJoinSql,
            ref Dictionary<string, string> dicDtoNameJoinSql,
            ref Dictionary<string, string> dicDtoNameTableName,
            ref string strRowNumSelectFields,
            ref string strOrderByFields,
            ref string strSelectFields,
            ref string strGroupBySelectFields,
            ref string strGroupByFields
            )
        {
            // Resolves one dotted field path, one segment per call, and appends SQL pieces to the
            // caller's builders. The first segment is looked up on dtoName; its type decides
            // between joining a table (dto, dtocollection, enum) and comparing the value directly
            // (decimal, other). The call then recurses with the rest of the path and the joined
            // DTO. tickType picks AutoTick output (real aliases, ranking lists) or HandTick output
            // (placeholders, group-by lists, sums).
            string childDtoName = string.Empty;
            string tableName = string.Empty;
            string relateDtoName = string.Empty;
            string relateFieldName = string.Empty;
            string fieldName;
            string relateFieldValue = string.Empty;

            // An empty path ends the recursion. Each call strips one segment, so a three-segment
            // path makes three productive calls and one final call that does nothing.
            if (key.Length > 0)
            {
                if (key.IndexOf(".") > 0)
                {
                    // For 'Partner.Name', relateDtoName becomes 'Partner' and the remaining key
                    // 'Name'. A path without a dot consumes the whole key, so the next call stops.
                    relateDtoName = key.Substring(0, key.IndexOf("."));
                    key = key.Substring(key.IndexOf(".") + 1);
                }
                else
                {
                    relateDtoName = key;
                    key = string.Empty;
                }

                // The lowercased Type property of the segment picks the branch. Any type other
                // than dto, dtocollection, enum or decimal falls to the default text comparison.
                switch (IRHelper.GetDtoPropertyInfoByFieldName(dtoName, relateDtoName, "Type").ToLower())
                {
                    case "dto":
                        childDtoName = IRHelper.GetChildDtoName(dtoName, relateDtoName);
                        tableName = IRHelper.GetTableNameByDtoName(childDtoName);
                        // Enum items share one table, so the alias is prefixed with the segment
                        // name. This lets two enum references on one DTO join under different
                        // aliases.
                        if (childDtoName.ToLower() == "eap_enumitemdto")
                        {
                            childDtoName = relateDtoName + childDtoName;
                        }

                        // Gets the parent column and the child column used for the join. The
                        // condition is stored once per alias, so a later path through the same DTO
                        // reuses the first join.
                        IRHelper.GetDtoPropertyInfoByFieldName(dtoName, relateDtoName, out relateFieldName, out fieldName);
                        if (!dicDtoNameTableName.ContainsKey(childDtoName))
                        {
                            dicDtoNameTableName.Add(childDtoName, tableName);
                        }
                        if (!dicDtoNameJoinSql.ContainsKey(childDtoName))
                        {
                            dicDtoNameJoinSql.Add(childDtoName, dtoName + "." + relateFieldName + @" = " + childDtoName + "." + fieldName);
                        }
                        // Only the final segment of a path writes columns; intermediate dto
                        // segments just add joins.
                        if (key.Length == 0)
                        {
                            string strType = IRHelper.GetDtoPropertyInfoByFieldName(dtoName, relateDtoName, "Type");

                            string strToDtoName = IRHelper.GetDtoPropertyInfoByFieldName(dtoName, relateDtoName, "toDtoName");
                            if (strType.ToLower() == "dto")
                            {
                                if (strToDtoName.IndexOf("Eap_EnumItemDTO") > 0)
                                {
                                    // A reference to an enum item is compared through the parent's
                                    // 'id' + segment column, e.g. parent 'Voucher' with segment
                                    // 'Status' gives 'Voucher.idStatus'.
                                    strSubJoinSql = dtoName + @".id" + relateDtoName;
                                    strInsertSql = strInsertSql + dtoName + @".id" + relateDtoName + ",";
                                    if (tickType == "AutoTick")
                                    {
                                        strRowNumSelectFields = strRowNumSelectFields + dtoName + @".id" + relateDtoName + ",";
                                        strSelectFields = strSelectFields + dtoName + @".id" + relateDtoName + ",";
                                    }
                                    else
                                    {
                                        strGroupBySelectFields = strGroupBySelectFields + dtoName + @".id" + relateDtoName + ",";
                                        strGroupByFields = strGroupByFields + dtoName + @".id" + relateDtoName + ",";
                                    }
                                }
                                else
                                {
                                    // Other references compare the child's Name, which the outer
                                    // select exposes as <alias>_Name. In HandTick mode the
                                    // comparison uses '{Opp|Tc}dto.<alias>_Name', because it runs
                                    // against the aggregated subquery, which groups on Name and
                                    // selects it under that alias.
                                    strInsertSql = strInsertSql + childDtoName + ".Name as " + childDtoName + @"_Name,";
                                    if (tickType == "AutoTick")
                                    {
                                        strSubJoinSql = "isnull(" + childDtoName + ".Name,'')";
                                        strRowNumSelectFields = strRowNumSelectFields + childDtoName + ".Name,";
                                        strSelectFields = strSelectFields + childDtoName + ".Name as " + childDtoName + @"_Name,";
                                    }
                                    else
                                    {
                                        strSubJoinSql = "isnull({" + oppOrTc + "dto}." + childDtoName + @"_Name,'')";
                                        strGroupBySelectFields = strGroupBySelectFields + childDtoName + ".Name as " + childDtoName + @"_Name,";
                                        strGroupByFields = strGroupByFields + childDtoName + ".Name,";
                                    }
                                }
                            }
                        }
                        break;
                    case "dtocollection":
                        // Detail collection: the child DTO and table come from the voucher's table
                        // metadata. The parent-side column is the configured ParentFieldName, or
                        // the concatenation of the names returned by the voucher info when either
                        // is non-empty.
                        childDtoName = IRHelper.GetFieldValueOfVoucherTable(voucherName, relateDtoName, "DtoName");
                        tableName = IRHelper.GetTableNameByDtoName(childDtoName);
                        if (IRHelper.GetFieldNameOfVoucherInfoByName(voucherName, relateDtoName, string.Empty).Length == 0 &&
                            IRHelper.GetFieldNameOfVoucherInfoByName(voucherName, relateDtoName, childDtoName).Length == 0)
                        {
                            relateFieldValue = IRHelper.GetFieldValueOfVoucherTable(voucherName, relateDtoName, "ParentFieldName");
                        }
                        else
                        {
                            relateFieldValue = IRHelper.GetFieldNameOfVoucherInfoByName(voucherName, relateDtoName, string.Empty) +
                                IRHelper.GetFieldNameOfVoucherInfoByName(voucherName, relateDtoName, childDtoName);
                        }

                        IRHelper.GetDtoPropertyInfoByFieldName(dtoName, relateFieldValue, out relateFieldName, out fieldName);
                        if (!dicDtoNameTableName.ContainsKey(childDtoName))
                        {
                            dicDtoNameTableName.Add(childDtoName, tableName);
                        }
                        if (!dicDtoNameJoinSql.ContainsKey(childDtoName))
                        {
                            dicDtoNameJoinSql.Add(childDtoName, dtoName + "." + relateFieldName + @" = " + childDtoName + "." + fieldName);
                        }
                        // Only the first detail collection of a side adds a detail ID column.
                        // AutoTick and HandTick later test for 'OppDetailID' or 'TcDetailID' in
                        // strInsertSql to decide detail-level joining.
                        if (strInsertSql.IndexOf(oppOrTc + "DetailID") < 0)
                        {
                            if (oppOrTc == "Opp")
                            {
                                strInsertSql = strInsertSql + childDtoName + ".id as OppDetailID,";
                            }
                            else
                            {
                                strInsertSql = strInsertSql + childDtoName + ".id as TcDetailID,";
                            }
                        }
                        // Detail IDs extend the ranking order, so in AutoTick the rows of one
                        // header are numbered in detail ID order.
                        strOrderByFields = strOrderByFields + childDtoName + ".ID,";
                        break;
                    case "enum"://枚举单独处理
                        // Enum fields join eap_EnumItem under the alias segment + 'EnumItemDto',
                        // on parent.segment = alias.id. The comparison and grouping still use the
                        // raw parent column.
                        childDtoName = relateDtoName + "EnumItemDto";
                        tableName = @"eap_EnumItem";
                        relateFieldName = relateDtoName;
                        fieldName = "id";

                        if (!dicDtoNameTableName.ContainsKey(relateDtoName + "EnumItemDto"))
                        {
                            dicDtoNameTableName.Add(relateDtoName + "EnumItemDto", tableName);
                        }
                        if (!dicDtoNameJoinSql.ContainsKey(relateDtoName + "EnumItemDto"))
                        {
                            dicDtoNameJoinSql.Add(relateDtoName + "EnumItemDto", dtoName + "." + relateFieldName + @" = " + childDtoName + "." + fieldName);
                        }

                        // Appended rather than assigned, unlike the dto branch; the callers reset
                        // this expression at the start of each rule.
                        strSubJoinSql = strSubJoinSql + dtoName + "." + relateDtoName;
                        strInsertSql = strInsertSql + dtoName + "." + relateDtoName + ",";
                        if (tickType == "AutoTick")
                        {
                            strRowNumSelectFields = strRowNumSelectFields + dtoName + "." + relateDtoName + ",";
                            strSelectFields = strSelectFields + dtoName + "." + relateDtoName + ",";
                        }
                        else
                        {
                            strGroupBySelectFields = strGroupBySelectFields + dtoName + "." + relateDtoName + ",";
                            strGroupByFields = strGroupByFields + dtoName + "." + relateDtoName + ",";
                        }
                        break;
                    case "decimal":
                        childDtoName = dtoName;
                        if (tickType == "AutoTick")
                        {
                            // Amounts are null-safe, with null counted as 0. operatorStr, the
                            // value SplitField gave for this key, is appended right after the
                            // expression and becomes part of the comparison text. In HandTick mode
                            // the column is summed in the select lists instead of grouped on, so
                            // details of 30 and 70 give 100.
                            strSubJoinSql = strSubJoinSql + @"isnull(" + dtoName + "." + relateDtoName + ",0)" + operatorStr;
                            strRowNumSelectFields = strRowNumSelectFields + dtoName + "." + relateDtoName + ",";
                            strSelectFields = strSelectFields + dtoName + "." + relateDtoName + ",";
                        }
                        else
                        {
                            strSubJoinSql = strSubJoinSql + @"isnull({" + oppOrTc + "dto}." + relateDtoName + ",0)" + operatorStr;
                            strRowNumSelectFields = strRowNumSelectFields + @"sum(" + dtoName + "." + relateDtoName + ") as " + relateDtoName + @",";
                            strSelectFields = strSelectFields + @"sum(" + dtoName + "." + relateDtoName + ") as " + relateDtoName + @",";
                        }
                        break;
                    default:
                        childDtoName = dtoName;
                        if (tickType == "AutoTick")
                        {
                            // Other fields compare as text, with null treated as ''. In HandTick
                            // mode they go into the group-by lists.
                            strSubJoinSql = strSubJoinSql + @"isnull(" + dtoName + "." + relateDtoName + ",'')";
                            strRowNumSelectFields = strRowNumSelectFields + dtoName + "." + relateDtoName + ",";
                            strSelectFields = strSelectFields + dtoName + "." + relateDtoName + ",";
                        }
                        else
                        {
                            strSubJoinSql = strSubJoinSql + @"isnull({" + oppOrTc + "dto}." + relateDtoName + ",'')";
                            strGroupBySelectFields = strGroupBySelectFields + dtoName + "." + relateDtoName + ",";
                            strGroupByFields = strGroupByFields + dtoName + "." + relateDtoName + ",";
                        }
                        break;
                }

                // Recurses with the remaining path. For decimal and default fields, childDtoName
                // is the current DTO, so any further segment is looked up on that same DTO.
                ++iLevel;
                this.AnalyseCheckField(
                    tickType,
                    oppOrTc,
                    iLevel,
                    key,
                    voucherName,
                    childDtoName,
                    operatorStr,
                    ref strInsertSql,
                    ref strSubJoinSql,
                    ref dicDtoNameJoinSql,
                    ref dicDtoNameTableName,
                    ref strRowNumSelectFields,
                    ref strOrderByFields,
                    ref strSelectFields,
                    ref strGroupBySelectFields,
                    ref strGroupByFields
                    );
            }
        }

        /// <summary>
        /// 界面上调用
        /// </summary>
        /// <param name="oppVoucherIDs"></param>
        /// <param name="tcVoucherIDs"></param>
        public void HandTick(string oppVoucherIDs, string tcVoucherIDs)
        {
            // Screen entry point. Each comma-separated item has the form header_detail, optionally
            // followed by '|' and text that is ignored. For example, '15_301|x,16_NoDetail' gives
            // Opp IDs '15,16' and detail IDs '301'. An item without '_' makes strIds[1] throw
            // IndexOutOfRangeException, and a non-numeric ID throws ArgumentException from
            // ToIdValue.
            string oppVoucherIDsSeparattedByComma = string.Empty;
            string oppVoucherDetailIDsSeparattedByComma = string.Empty;
            string tcVoucherIDsSeparattedByComma = string.Empty;
            string tcVoucherDetailIDsSeparattedByComma = string.Empty;

            // Manual ticking loads the AutoTick configuration, so both tick paths read the same
            // rules and where pieces.
            this.tickCheckAccountConfig.TickOperator = "AutoTick";
            this.tickCheckAccountConfig.InitConfig();

            if (!string.IsNullOrEmpty(oppVoucherIDs))
            {
                foreach (string voucherID in oppVoucherIDs.Split(','))
                {

                    string[] strIds = voucherID.Split('|')[0].Split('_');
                    oppVoucherIDsSeparattedByComma = oppVoucherIDsSeparattedByComma + ToIdValue(strIds[0]) + ",";
                    // An empty detail part or 'NoDetail' adds no detail ID, but the header ID is
                    // still listed.
                    if (strIds[1].Length > 0 && strIds[1] != "NoDetail")
                    {
                        oppVoucherDetailIDsSeparattedByComma = oppVoucherDetailIDsSeparattedByComma + ToIdValue(strIds[1]) + ",";
                    }
                }
                if (oppVoucherIDsSeparattedByComma.Length > 0)
                {
                    oppVoucherIDsSeparattedByComma = oppVoucherIDsSeparattedByComma.Substring(0, oppVoucherIDsSeparattedByComma.Length - 1);
                }
                if (oppVoucherDetailIDsSeparattedByComma.Length > 0)
                {
                    oppVoucherDetailIDsSeparattedByComma = oppVoucherDetailIDsSeparattedByComma.Substring(0, oppVoucherDetailIDsSeparattedByComma.Length - 1);
                }
            }
            if (!string.IsNullOrEmpty(tcVoucherIDs))
            {

                foreach (string voucherID in tcVoucherIDs.Split(','))
                {
                    string[] strIds = voucherID.Split('|')[0].Split('_');
                    tcVoucherIDsSeparattedByComma = tcVoucherIDsSeparattedByComma + ToIdValue(strIds[0]) + ",";
                    if (strIds[1].Length > 0 && strIds[1] != "NoDetail")
                    {
                        tcVoucherDetailIDsSeparattedByComma = tcVoucherDetailIDsSeparattedByComma + ToIdValue(strIds[1]) + ",";
                    }

                }
                if (tcVoucherIDsSeparattedByComma.Length > 0)
                {
                    tcVoucherIDsSeparattedByComma = tcVoucherIDsSeparattedByComma.Substring(0, tcVoucherIDsSeparattedByComma.Length - 1);
                }
                if (tcVoucherDetailIDsSeparattedByComma.Length > 0)
                {
                    tcVoucherDetailIDsSeparattedByComma = tcVoucherDetailIDsSeparattedByComma.Substring(0, tcVoucherDetailIDsSeparattedByComma.Length - 1);
                }
            }
            // The '-4' or '0' result of the private overload is not returned from here.
            this.HandTick(oppVoucherIDsSeparattedByComma, oppVoucherDetailIDsSeparattedByComma, tcVoucherIDsSeparattedByComma, tcVoucherDetailIDsSeparattedByComma);
        }

        /// <summary>
        /// 通用取消
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <param name="oppVoucherIDs"></param>
        /// <param name="tcVoucherIDs"></param>
        public void UnTick(string schemeCode, string oppVoucherIDs, string tcVoucherIDs)
        {
            // Each list starts with -1 and gets ',id' per item: '15_301' makes '-1,15' for headers
            // and '-1,301' for details. The IN lists are therefore never empty, even when no IDs
            // or details are passed. Item format and failures match the public HandTick.
            string oppVoucherIDsSeparattedByComma = "-1";
            string oppVoucherDetailIDsSeparattedByComma = "-1";
            string tcVoucherIDsSeparattedByComma = "-1";
            string tcVoucherDetailIDsSeparattedByComma = "-1";

            this.tickCheckAccountConfig.TickOperator = "UnTick";
            this.tickCheckAccountConfig.InitConfig();

            if (!string.IsNullOrEmpty(oppVoucherIDs))
            {

                foreach (string voucherID in oppVoucherIDs.Split(','))
                {
                    string[] strIds = voucherID.Split('|')[0].Split('_');
                    oppVoucherIDsSeparattedByComma = oppVoucherIDsSeparattedByComma + "," + ToIdValue(strIds[0]);
                    if (strIds[1].Length > 0 && strIds[1] != "NoDetail")
                    {
                        oppVoucherDetailIDsSeparattedByComma = oppVoucherDetailIDsSeparattedByComma + "," + ToIdValue(strIds[1]);
                    }
                }
            }
            if (!string.IsNullOrEmpty(tcVoucherIDs))
            {

                foreach (string voucherID in tcVoucherIDs.Split(','))
                {
                    string[] strIds = voucherID.Split('|')[0].Split('_');
                    tcVoucherIDsSeparattedByComma = tcVoucherIDsSeparattedByComma + "," + ToIdValue(strIds[0]);
                    if (strIds[1].Length > 0 && strIds[1] != "NoDetail")
                    {
                        tcVoucherDetailIDsSeparattedByComma = tcVoucherDetailIDsSeparattedByComma + "," + ToIdValue(strIds[1]);
                    }
                }
            }

            string strSql = string.Empty;
            string strTickSql = string.Empty;
            string strTickSqlTemp = string.Empty;
            string strCheckAccountBatchNum = string.Empty;
            string idCheckerUserID = BusinessContext.UserInfo.UserID;
            string personName = BusinessContext.UserInfo.PersonName;
            bool oppDtoRes = true, tcDtoRes = true;
            // The config's detail DTO names decide the filter per side. With a detail DTO, link
            // rows are matched on detail IDs; otherwise on header IDs.
            if (tickCheckAccountConfig.OppDetailDtoName.Length == 0)
            {
                oppDtoRes = false;
            }
            if (tickCheckAccountConfig.TCDetailDtoName.Length == 0)
            {
                tcDtoRes = false;
            }

            // Finds contrast groups of the named scheme, with quotes in the code escaped. A group
            // matches when an Opp link row has a selected ID with the Opp voucher type, or a TC
            // link row has a selected ID with the TC voucher type.
            strTickSqlTemp = @"declare @mainIDs nvarchar(max);
                            set @mainIDs = '-1';
                            select @mainIDs = @mainIDs + ',' + cast(id as nvarchar(20))
                            from IR_OppTcVoucherContrast 
                            where id in (SELECT id FROM IR_OppTcVoucherContrast WHERE SchemeID IN(SELECT id FROM dbo.IR_Reconciliation_Scheme WHERE code = '" + EscapeSqlValue(schemeCode) +
                                @"'))
                                and (id in(select idOppTcVoucherContrast from IR_OppTcVoucherContrast_OppVoucherID where " + (oppDtoRes ? @"OppVoucherDetailID in(" + oppVoucherDetailIDsSeparattedByComma + ")" : "OppVoucherID in(" + oppVoucherIDsSeparattedByComma + ")") + " and idOppVoucherType = " + tickCheckAccountConfig.OppVoucherTypeID +
                                @")
	                            or id in(select idOppTcVoucherContrast from IR_OppTcVoucherContrast_TCVoucherID where " + (tcDtoRes ? @"TCVoucherDetailID in(" + tcVoucherDetailIDsSeparattedByComma + ")" : "TCVoucherID in (" + tcVoucherIDsSeparattedByComma + ")") + @" and idTCVoucherType  in(" + tickCheckAccountConfig.TCVoucherTypeID + @"))) 

                            ";
            // Deletes the header rows and both link tables for the collected groups via dynamic
            // SQL. Unlike BankFlowAndRecPayVoucherUnTick, no voucher check-state or checker
            // columns are changed here.
            strTickSql = strTickSqlTemp +
                            @"declare @sql nvarchar(max);
                            set @sql ='
                                delete from IR_OppTcVoucherContrast where id in(' + @mainIDs + ')
                                delete from IR_OppTcVoucherContrast_OppVoucherID where idOppTcVoucherContrast in(' + @mainIDs + ')
                                delete from IR_OppTcVoucherContrast_TCVoucherID where idOppTcVoucherContrast in(' + @mainIDs + ')
                            '
                            execute(@sql);
                            ";
            dbsession.executeNonQuery(strTickSql);
        }

        /// <summary>
        /// 批量生单（仅仅支持表头数据，对于外部单据没有分录的不可以）
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <param name="dicSettleStyle">dictionary中的int为外部单据id列表，分离的id列表中应保证id相同的外部单据对应相同的结算信息</param>
        /// <returns></returns>
        public Dictionary<string, int> BatchGenVoucher(string schemeCode, Dictionary<int, int> dicSettleStyle)
        {
            //外部单据
            this.checkAccountConfig.TickOperator = "AutoTick";
            // Loads checkAccountConfig with the AutoTick operator. The where pieces, DTO names,
            // voucher type IDs and schemeID used below come from this InitConfig.
            this.checkAccountConfig.InitConfig();

            //选中的外部单据id
            string ids = string.Empty;
            // The dictionary keys are the selected Opp voucher IDs, so keys 3 and 8 give '3,8'.
            foreach (int i in dicSettleStyle.Keys)
            {
                ids += i.ToString() + ",";
            }
            if (ids.Length > 0)
            {
                ids = ids.Substring(0, ids.Length - 1);
            }

            // Nothing selected: a message is written to the batch-voucher log under the current
            // user name with the value 4. Zero success and fail counts are returned without
            // calling the generator.
            if (ids.Length == 0)
            {
                Dictionary<string, int> value = new Dictionary<string, int>();
                List<string> listMsg = new List<string>();

                value.Add("Success", 0);
                value.Add("Fail", 0);
                listMsg.Add("未选择要生单的外部单据！");

                BatchVoucherHelper.WriteBatchVoucherLog(listMsg, BusinessContext.Current.UserInfo.UserName, 4);

                return value;
            }

            // The first settlement setting for this scheme and user supplies settle style and bank
            // account. A missing row or an unparsable value leaves -1, which later sets the DTO
            // field to null.
            UFTable resultTable = dbsession.findTable("select top 1 IdSettleStyle,IdBankAccount from IR_SettlementInfoSetting where SchemeID = " + this.checkAccountConfig.schemeID + " and UserId = " + BusinessContext.Current.UserInfo.UserID.ToString());
            int idSettleStyle = -1;
            int idBankAccount = -1;
            if (resultTable.DataTable.Rows.Count > 0)
            {
                if (!int.TryParse(resultTable.DataTable.Rows[0][0].ToString(), out idSettleStyle))
                    idSettleStyle = -1;
                if (!int.TryParse(resultTable.DataTable.Rows[0][1].ToString(), out idBankAccount))
                    idBankAccount = -1;
            }

            List<DTO> oppDtos = new List<DTO>();//用于生单参数
            List<DTO> tcDtos = new List<DTO>();//用于生单参数

            resultTable = new UFTable();

            DTO dtoTemp = new DTO();//外部单据单
            string strSqlWhere = string.Empty;
            string strSql = string.Empty;
            string dtoName = string.Empty;
            string dtoNameOpp = string.Empty;
            string dtoNameTc = string.Empty;
            string tableName = string.Empty;
            string fieldName = string.Empty;
            strSqlWhere = checkAccountConfig.OppWhereSubSql;
            if (checkAccountConfig.OppSpcialWhereSubSql.Length > 0)
                strSqlWhere = strSqlWhere + " and " + checkAccountConfig.OppSpcialWhereSubSql;

            dtoNameOpp = this.checkAccountConfig.OppDtoName;
            dtoNameTc = this.checkAccountConfig.TCDtoName;
            dtoName = "OppVoucherDtoName";
            tableName = this.checkAccountConfig.OppVoucher;
            string TableNameTc = this.checkAccountConfig.TCVoucher;
            if (ids.Length > 0)
                strSqlWhere += " and " + dtoNameOpp + ".ID in(" + ids + ")";

            IRHelper.GetFieldValueOfOppTcVoucherContrastViewSetCode(this.checkAccountConfig.OppVoucher, this.checkAccountConfig.TCVoucher, dtoName);

            string strTableName = IRHelper.GetTableNameByVoucherName(tableName);
            dtoTemp = DTOObjectPool.getDTOByName(dtoNameOpp);

            // Re-reads the selected IDs through the config's where and special filters, so
            // selected vouchers that no longer pass them are left out of generation.
            resultTable = dbsession.findTable("select id from " + strTableName + " as " + dtoNameOpp + @" " + strSqlWhere);
            DTO dtoTemp1 = new DTO();//内部单据

            Dictionary<string, string> dicGenerator = new Dictionary<string, string>();//生单关系
            Dictionary<string, DTO> cownedDTO = new Dictionary<string, DTO>();
            if (ids.Length > 0)
            {
                dtoTemp1 = DTOObjectPool.getDTOByName(dtoNameTc);

                // Maps each selected Opp ID to its contrast group within this scheme.
                // Dictionary.Add throws ArgumentException if one Opp ID appears in two groups of
                // the scheme.
                foreach (System.Data.DataRow dr in dbsession.findTable(@"SELECT DISTINCT idOppTcVoucherContrast,OppVoucherID 
                                                        FROM IR_OppTcVoucherContrast_OppVoucherID 
                                                        WHERE OppVoucherID IN(" + ids + @") 
                                                            and idOppVoucherType = " + this.checkAccountConfig.OppVoucherTypeID + @"
                                                            and idOppTcVoucherContrast IN(SELECT id FROM IR_OppTcVoucherContrast WHERE SchemeID IN(SELECT id FROM dbo.IR_Reconciliation_Scheme WHERE code = '" + EscapeSqlValue(schemeCode) + "'))").DataTable.Rows)
                {
                    dicGenerator.Add(dr["OppVoucherID"].ToString(), dr["idOppTcVoucherContrast"].ToString());
                }
            }

            string strOppTcVoucherContrast1 = string.Empty;
            // Each Opp voucher is loaded in full, with associations and details, and receives the
            // settlement style and bank account from the setting above.
            foreach (System.Data.DataRow dr in resultTable.DataTable.Rows)
            {
                //外部单据，单据数据
                DTO dtoOpp = new NewDTOPersister().SearchByID(dtoTemp, dr["id"].ToString(), new OqlCommand()
                {
                    StandardLevel = LoadDTOStandardLevel.FULL,
                    IncludeAssociation = true,
                    IncludeDetail = true
                });

                //结算方式维护
                if (idSettleStyle == -1)
                {
                    dtoOpp.SetFieldValue("IdSettleStyle", null);
                }
                else
                {
                    dtoOpp.SetFieldValue("IdSettleStyle", idSettleStyle);
                }
                //账号维护
                if (idBankAccount == -1)
                {
                    dtoOpp.SetFieldValue("IdBankAccount", null);
                }
                else
                {
                    dtoOpp.SetFieldValue("IdBankAccount", idBankAccount);
                }

                //调整后的外部单据与内部单据的关系
                string tcIds = string.Empty;
                if (dicGenerator.ContainsKey(dr["id"].ToString()))
                {
                    // strOppTcVoucherContrast1 holds the group whose TC vouchers were loaded last,
                    // and loading happens only when the group changes. tcIds is reset for every
                    // row. With consecutive Opp 3 and 4 in group 12 linking TC 20 and 21, voucher
                    // 3 gets TCVouchers '20,21' and voucher 4 gets none, while tcDtos still holds
                    // the two loaded DTOs.
                    if (strOppTcVoucherContrast1 != dicGenerator[dr["id"].ToString()])
                    {
                        //如果没有生单进行过，那么新建对象
                        strOppTcVoucherContrast1 = dicGenerator[dr["id"].ToString()];
                        tcDtos = new List<DTO>();

                        //生单关系中的内部单据
                        foreach (System.Data.DataRow drTemp in dbsession.findTable("SELECT DISTINCT TCVoucherID FROM IR_OppTcVoucherContrast_TCVoucherID WHERE idOppTcVoucherContrast = " + dicGenerator[dr["id"].ToString()]).DataTable.Rows)
                        {
                            DTO dtoEBBill =
                            new NewDTOPersister().SearchByID(dtoTemp1, drTemp["TCVoucherID"].ToString(), new OqlCommand()
                            {
                                StandardLevel = LoadDTOStandardLevel.FULL,
                                IncludeAssociation = true,
                                IncludeDetail = true
                            });
                            tcDtos.Add(dtoEBBill);
                            tcIds = tcIds + drTemp["TCVoucherID"].ToString() + ",";
                        }
                    }
                }
                if (tcDtos.Count > 0 && tcIds.Length > 0)
                {
                    // Cuts the trailing comma, so '20,21,' becomes '20,21'.
                    dtoOpp.SetDynamicFieldValue("TCVouchers", tcIds.Substring(0, tcIds.LastIndexOf(",")));
                }
                oppDtos.Add(dtoOpp);
            }
            // All Opp DTOs, with or without TC links, go to the generator together with the
            // scheme, and its dictionary result is returned unchanged.
            return new CreateVoucherBase().ReconciliationDocument(oppDtos, this.checkAccountConfig.schemeDTO);
        }

        /// <summary>
        /// 核查核对（不需要调用）
        /// </summary>
        /// <param name="bankAccountDTO"></param>
        protected void CheckTick(BankAccountDTO bankAccountDTO)
        {
            // Throws a BusinessException with one message code for a missing account and another
            // for a disabled one. A usable account returns without effect.
            if (bankAccountDTO == null)
            {
                throw new BusinessException("IR_IRInteReconciliation_00011");
            }
            if (bankAccountDTO.Disabled)
            {
                throw new BusinessException("IR_IRInteReconciliation_00009");
            }
        }

        /// <summary>
        /// 根据高级查询取得 当前使用银行账户
        /// </summary>
        /// <returns></returns>
        public BankAccountDTO FetchBankAccountByAdvancedQuery()
        {
            BankAccountDTO bankDto = null;

            // Reads the current search plan of the IR_InteRecoDoubleList view and takes the begin
            // value of its bank account ID condition.
            SearchPlanDTO searchPlanDto = this.queryService.GetCurrentSearchPlan("IR_InteRecoDoubleList", SearchStyle.EXTEND_CAT);

            //取出银行账号ID
            string strBankId = (searchPlanDto.SearchPlanItems["IRBankAccountStatementDTO.BankAccount.ID"]).BeginValue;

            // An empty value leaves the result null; otherwise the account is loaded by ID through
            // the bank service.
            if (strBankId.Length > 0)
            {
                bankDto = ((IEntityFindService<BankAccountDTO>)this.bankService).FindById(strBankId);
            }

            return bankDto;
        }

        /// <summary>
        /// 通过对账方案获得对账视图
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        public string GetViewSetCodeFromSchemeCode(string schemeCode)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Only the exact empty string takes this branch and returns the view set with the
            // lowest id. Any other code, including null, goes through the scheme lookup by from
            // and TC voucher names. When nothing is found, the result is an empty string.
            if (schemeCode == string.Empty)
            {
                UFTable uf = dbSession.findTable("select top 1 * from IR_OppTcVoucherContrastViewSetCode order by id");
                if (uf.DataTable.Rows.Count > 0)
                    return uf.DataTable.Rows[0]["ViewSetCode"].ToString();
            }
            else
            {
                IRReconciliationSchemeDTO dto = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode(schemeCode);
                if (dto != null)
                {
                    UFTable uf = dbSession.findTable("select * from IR_OppTcVoucherContrastViewSetCode where OppVoucher = '" + dto.FromVoucher +
                        "' and TcVoucher = '" + dto.TCVoucher + "'");
                    if (uf.DataTable.Rows.Count > 0)
                        return uf.DataTable.Rows[0]["ViewSetCode"].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获得外部或内部单据名称
        /// </summary>
        /// <param name="oppGridName"></param>
        /// <param name="tcGridName"></param>
        /// <param name="oppOrTc"></param>
        /// <returns></returns>
        public string GetGridTitleByGridName(string oppGridName, string tcGridName, string oppOrTc)
        {
            string strGridTitle = string.Empty;
            DBSession dbSession = DBSessionFactory.getDBSession();

            string strVoucherName = string.Empty;
            // Finds the voucher name for the requested side from the view setting whose table
            // names match both grids. 'Opp' picks the Opp column, and any other value picks the TC
            // one.
            UFTable uf = dbSession.findTable("select TOP 1 * from IR_OppTcVoucherContrastViewSetCode WHERE OppVoucherTableName = '" + EscapeSqlValue(oppGridName) + @"' AND TcVoucherTableName = '" + EscapeSqlValue(tcGridName) + "'");
            if (uf.DataTable.Rows.Count > 0)
            {
                if (oppOrTc == "Opp")
                {
                    strVoucherName = uf.DataTable.Rows[0]["OppVoucher"].ToString();
                }
                else
                {
                    strVoucherName = uf.DataTable.Rows[0]["TcVoucher"].ToString();
                }
            }

            if (strVoucherName.Length > 0)
            {
                // The first choice for the title is the default detail entry for that voucher
                // name.
                uf = dbSession.findTable(@"SELECT top 1 * FROM IR_Reconciliation_DefaultDetail WHERE VoucherName = '" + EscapeSqlValue(strVoucherName) + "'");
                if (uf.DataTable.Rows.Count > 0)
                {
                    strGridTitle = uf.DataTable.Rows[0]["VoucherTitle"].ToString();
                }
            }
            if (strGridTitle.Length == 0)
            {
                // The fallback is the voucher type name joined through the menu code. This query
                // also runs when no voucher name was found, and then matches an empty VoucherName.
                uf = dbSession.findTable("select B.Name from EAP_DevVchConfig A INNER JOIN dbo.SM_VoucherType B ON A.MenuCode = B.code WHERE b.VoucherName = '" + EscapeSqlValue(strVoucherName) + "'");
                if (uf.DataTable.Rows.Count > 0)
                {
                    strGridTitle = uf.DataTable.Rows[0]["Name"].ToString();
                }
            }
            return strGridTitle;
        }

        /// <summary>
        /// 根据单据类型ID，查询外部、内部单据的金额字段，没有就使用无税金额字段
        /// </summary>
        /// <param name="oppGridName"></param>
        /// <param name="tcGridName"></param>
        /// <param name="oppOrTc">外部或内部单据</param>
        /// <returns></returns>
        public string GetVoucherAmountFieldByGridNames(string oppGridName, string tcGridName, string oppOrTc)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            string strVoucherName = string.Empty;
            UFTable uf = dbSession.findTable("select TOP 1 * from IR_OppTcVoucherContrastViewSetCode WHERE OppVoucherTableName = '" + EscapeSqlValue(oppGridName) + @"' AND TcVoucherTableName = '" + EscapeSqlValue(tcGridName) + "'");
            if (uf.DataTable.Rows.Count > 0)
            {
                if (oppOrTc == "Opp")
                {
                    strVoucherName = uf.DataTable.Rows[0]["OppVoucher"].ToString();
                }
                else
                {
                    strVoucherName = uf.DataTable.Rows[0]["TcVoucher"].ToString();
                }
            }

            // Maps the voucher name to its amount column, and unlisted names return an empty
            // string. GetVoucherAmountFieldBySchemeID holds the same table, so a change to one
            // mapping needs the same change in the other.
            switch (strVoucherName)
            {
                case "ArapReceiveVoucher":
                case "ArapPaymentVoucher":
                    return "DetailOrigAmount";
                case "ExpenseVoucher":
                    return "DetailOrigAmount";
                case "SaleDispatchVoucher":
                    return "DetailOrigAmount";
                case "PurchaseReceiveVoucher":
                    return "DetailOrigAmount";
                case "SaleDelivery":
                    return "DetailOrigTaxAmount";
                case "SaleInvoice":
                    return "DetailOrigTaxAmount";
                case "PuArrival":
                    return "DetailOrigTaxAmount";
                case "PurchaseInvoice":
                    return "DetailOrigTaxAmount";
                case "BankAccountStatement":
                    return "Amount";
                case "TOPSFWLDZC":
                    return "ApAmount";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 根据对账方案ID，查询外部、内部单据的金额字段，没有就使用无税金额字段
        /// </summary>
        /// <param name="schemeID"></param>
        /// <param name="oppOrTc"></param>
        /// <returns></returns>
        public string GetVoucherAmountFieldBySchemeID(string schemeID, string oppOrTc)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            string strVoucherName = string.Empty;
            // Same lookup as the grid-name version but keyed by SchemeID, whose value is escaped
            // and compared as text.
            UFTable uf = dbSession.findTable("select TOP 1 * from IR_OppTcVoucherContrastViewSetCode WHERE SchemeID = '" + EscapeSqlValue(schemeID) + "'");
            if (uf.DataTable.Rows.Count > 0)
            {
                if (oppOrTc == "Opp")
                {
                    strVoucherName = uf.DataTable.Rows[0]["OppVoucher"].ToString();
                }
                else
                {
                    strVoucherName = uf.DataTable.Rows[0]["TcVoucher"].ToString();
                }
            }
            // Identical mapping to the switch in GetVoucherAmountFieldByGridNames.
            switch (strVoucherName)
            {
                case "ArapReceiveVoucher":
                case "ArapPaymentVoucher":
                    return "DetailOrigAmount";
                case "ExpenseVoucher":
                    return "DetailOrigAmount";
                case "SaleDispatchVoucher":
                    return "DetailOrigAmount";
                case "PurchaseReceiveVoucher":
                    return "DetailOrigAmount";
                case "SaleDelivery":
                    return "DetailOrigTaxAmount";
                case "SaleInvoice":
                    return "DetailOrigTaxAmount";
                case "PuArrival":
                    return "DetailOrigTaxAmount";
                case "PurchaseInvoice":
                    return "DetailOrigTaxAmount";
                case "BankAccountStatement":
                    return "Amount";
                case "TOPSFWLDZC":
                    return "ApAmount";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// 通过对账方案，得到要生成单据的中文名
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        public string GetToVoucherTitleFromSchemeCode(string schemeCode)
        {
            IIRReconciliationSchemeService schemeSrv = ServiceFactory.getService<IIRReconciliationSchemeService>();
            IVoucherService voucherSrv = ServiceFactory.getService<IVoucherService>();
            DBSession dbSession = DBSessionFactory.getDBSession();
            // Reads ToVoucher from the scheme found by code. An empty name or an unknown voucher
            // returns an empty string; otherwise the voucher info's title is returned.
            string strToVoucher = schemeSrv.FindByCode(schemeCode).ToVoucher;
            VoucherInfo voucherInfo;
            if (strToVoucher.Length > 0)
            {
                voucherInfo = voucherSrv.getVoucherInfo(strToVoucher);
                if (voucherInfo != null)
                {
                    return voucherInfo.Title;
                }
            }
            else
            {
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据对账方案判断是否要求生单成功
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        public string GetCreateRuleFromSchemeCode(string schemeCode)
        {
            IRReconciliationSchemeDTO irReconciliationSchemeDTO = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode(schemeCode);
            // Returns 'checked' only when the scheme's SuccessCreateFlag id equals 57674,
            // otherwise 'unchecked'.
            string strSuccessCreateFlag = irReconciliationSchemeDTO.SuccessCreateFlag.Id == "57674" ? "checked" : "unchecked";
            return strSuccessCreateFlag;
        }

        /// <summary>
        /// 根据对账方案ID，查询外部单据生成的单据id列表
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        public string GetCreatedOppVoucherIDs(string schemeCode)
        {
            IRReconciliationSchemeDTO irReconciliationSchemeDTO = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode(schemeCode);
            string strIDs = string.Empty;
            if (irReconciliationSchemeDTO != null)
            {
                string oppVouch = irReconciliationSchemeDTO.FromVoucher;
                // schemeID comes from checkAccountConfig as set by the last InitConfig on this
                // instance; the scheme found by code supplies only FromVoucher. For IDs 5 and 6
                // the result is ',5,6'. A scheme with no callback rows gives ',', and an unknown
                // scheme code gives ''.
                UFTable table = dbsession.findTable("select FromVoucherID from IR_Reconciliation_Callback where FromVoucher = '" + oppVouch + "' and SchemeID = " + checkAccountConfig.schemeID);
                // The result starts with "," whenever the scheme exists. The ids are appended
                // after it, separated by commas.
                strIDs = ",";
                if (table.DataTable.Rows.Count > 0)
                    for (int i = 0; i < table.DataTable.Rows.Count; ++i)
                        strIDs = strIDs + (i > 0 ? "," : "") + table.DataTable.Rows[i]["FromVoucherID"].ToString();
            }
            return strIDs;
        }

        private string RemoveStringEndComma(string str)
        {
            // Removes the final character whatever it is; callers pass lists ending in a comma, so
            // 'a,b,' becomes 'a,b'. Empty input is returned unchanged.
            if (str.Length > 0)
            {
                str = str.Substring(0, str.Length - 1);
            }
            return str;
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes so a value can sit inside a quoted SQL literal, e.g. it's
            // becomes it''s; null stays null.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string ToIdValue(string value)
        {
            long id;
            // NumberStyles.Integer allows surrounding spaces and a leading sign, and the
            // invariant-culture round trip normalises the text, so '+042' becomes '42'. Null,
            // empty, decimal or out-of-range values throw ArgumentException.
            if (value == null || !long.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
            {
                throw new ArgumentException("Invalid ID: " + value);
            }
            return id.ToString(CultureInfo.InvariantCulture);
        }

        private static string ToIdList(string values)
        {
            if (string.IsNullOrEmpty(values))
            {
                // Null or empty input is returned as it is.
                return values;
            }
            string[] parts = values.Split(',');
            for (int i = 0; i < parts.Length; ++i)
            {
                // Every item must be a valid ID: '1, 2' becomes '1,2', while '1,,2' throws because
                // the empty item fails ToIdValue.
                parts[i] = ToIdValue(parts[i]);
            }
            return string.Join(",", parts);
        }

    }
}
