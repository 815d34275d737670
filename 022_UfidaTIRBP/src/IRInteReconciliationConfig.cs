/*
 * Builds the SQL pieces for a two-sided reconciliation query from the current search plan of the
 * IR_InteRecoDoubleList list and the scheme that plan names. One side is the opposite voucher,
 * worked out in detail for BankAccountStatement. The other is the internal-dealings voucher,
 * worked out in detail for ArapPaymentVoucher and ArapReceiveVoucher. InitConfig is the entry
 * point: it loads the plan and scheme, resolves table, DTO and voucher-type names through
 * IRHelper, and then fills each side's dictionaries and clause strings (select, search items,
 * from, special where, order by, select-as, group by, row number) plus the tick join. GetOppSumSql
 * and GetTCSumSql run last and join those pieces, with plan conditions from GetPlanItemWhere, into
 * one query per side. All results sit in fields exposed through plain get/set properties.
 */
using System;
using System.Text;
using System.Globalization;
using System.Collections.Generic;
using Ufida.T.SystemFramework;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataPersistence;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.DBLayer.Hook;
using Ufida.T.EAP.QueryObject;
using Ufida.T.EAP.SystemObject;
using Ufida.T.IR.DTO;
using Ufida.T.CS.DTO;
using Ufida.T.IR.Interface;

namespace Ufida.T.IR.BP
{
    /// <summary>
    /// 对账配置类
    /// </summary>
    public class IRInteReconciliationConfig
    {
        /// <summary>
        /// Search plan loaded by InitConfig. The sum builders index its SearchPlanItems by the keys
        /// of the search-item dictionaries, so it must be loaded before they run.
        /// </summary>
        SearchPlanInfo spinfo = new SearchPlanInfo();
        /// <summary>
        /// Scheme code taken from the plan item IRReconciliationSchemeDTO.Code; it is the only
        /// value used to find the scheme.
        /// </summary>
        string schemeCode = string.Empty;//方案Code
       /// <summary>
       /// Scheme ID as text, pasted unquoted into the tick-state and produce-state subqueries that
       /// GetPlanItemWhere builds; it stays empty when no scheme matches the code.
       /// </summary>
       public string schemeID = string.Empty;//ID
       /// <summary>
       /// Replaced by the lookup result in InitConfig, so it is null after a code that matches no
       /// scheme. Every builder called after that point reads its ReconciliationRuleDetails.
       /// </summary>
       public IRReconciliationSchemeDTO schemeDTO = new IRReconciliationSchemeDTO();//方案
         /// <summary>
         /// Keyed by output alias and valued by the SQL expression selected under that alias; the
         /// sum builders turn each pair into one "expression as alias" line.
         /// </summary>
         Dictionary<string, string> oppVoucherFields = new Dictionary<string, string>(); //对账凭证字段
         Dictionary<string, string> tCVoucherFields = new Dictionary<string, string>(); //内部往来字段
         /// <summary>
         /// Keyed by search-plan item name and valued by the column that item filters. An empty
         /// value makes the opposite side skip the item, while the internal side still passes
         /// TickState and IsGenARVoucher on to GetPlanItemWhere.
         /// </summary>
         Dictionary<string, string> oppVoucherSearchItems = new Dictionary<string, string>();
         Dictionary<string, string> tCVoucherSearchItems = new Dictionary<string, string>();
         /// <summary>
         /// Written by the sum builders. The select text has no trailing comma, and the where text
         /// starts with " where 1 = 1 " followed by one " and condition" line per plan condition.
         /// </summary>
         string oppSelectSubSql = string.Empty;//对账凭证查询字段的sql
         string tCSelectSubSql = string.Empty;//内部往来凭证查询字段SQL
         string oppWhereSubSql = string.Empty;//对账凭证条件sql
         string tCWhereSubSql = string.Empty;//内部往来凭证条件sql
         /// <summary>
         /// Side-specific filters without a leading "and"; the sum builders prefix " and " only
         /// when the text is non-empty.
         /// </summary>
         string oppSpcialWhereSubSql = string.Empty;
         string tCSpcialWhereSubSql = string.Empty;
         /// <summary>
         /// Column each side groups on. It is set in the Init...Paraments methods only for bank
         /// statements and for receive/payment vouchers, and is otherwise left empty.
         /// </summary>
         string oppGroupByKeyField = string.Empty;
         string tCGroupByKeyField = string.Empty;
         /// <summary>
         /// Checked rule fields joined by commas, with the final comma removed.
         /// </summary>
         string oppGroupByField = string.Empty;
         string tCGroupByField = string.Empty;
         /// <summary>
         /// Checked rule fields as "field as field_with_underscores,", where each entry, the last
         /// included, ends in a comma.
         /// </summary>
         string oppCheckAccSelectAsFields = string.Empty;
         string tCCheckAccSelectAsFields = string.Empty;
         /// <summary>
         /// Column that rows are ordered by when they are numbered; it stays empty unless the
         /// voucher name is one the setter handles.
         /// </summary>
         string oppRowNumOrderByField = string.Empty;
         string tCRowNumOrderByField = string.Empty;
         /// <summary>
         /// Join condition between the two ...Temp result sets, built by SetTickJoinSql from the
         /// checked rules.
         /// </summary>
         string tickJoinSql = string.Empty;
         Dictionary<string, string> oppVoucherTableFields = new Dictionary<string, string>(); //对账凭证表字段
         Dictionary<string, string> tCVoucherTableFields = new Dictionary<string, string>(); //内部往来表字段
         string oppVoucherTableSelectSubSql = string.Empty;
         string tCVoucherTableSelectSubSql = string.Empty;
        /// <summary>
        /// Column holding the voucher ID used when vouchers are generated from each side; it stays
        /// null unless the Init...Paraments methods recognise the voucher name.
        /// </summary>
        string oppVoucherGenVoucherIDKeyField;
        string tCVoucherGenVoucherIDKeyField;
        
        /// <summary>
        /// Field information keyed by the rule's FromField/TCField text. The order-by builders use
        /// its TableInfoName to tell header fields (empty) from detail fields (non-empty).
        /// </summary>
        Dictionary<string, VoucherDetailsInfo> oppVoucherDetailsInfoDic = new Dictionary<string, VoucherDetailsInfo>();
        Dictionary<string, VoucherDetailsInfo> tcVoucherDetailsInfoDic = new Dictionary<string, VoucherDetailsInfo>();

        /// <summary>
        /// The fields below have no initializer, so they are null until InitConfig or a setter
        /// assigns them; string concatenation treats a null as empty text.
        /// </summary>
        string tickOperator;
        /// <summary>
        /// Voucher names of the two sides, copied from the scheme in InitConfig and compared
        /// against literal names by many of the builders.
        /// </summary>
        string oppVoucher;
        string tCVoucher;
        /// <summary>
        /// Voucher type IDs as text, taken from the voucher type DTOs; the from clauses restrict
        /// the contrast link joins by them.
        /// </summary>
        string oppVoucherTypeID;
        string tCVoucherTypeID;
        /// <summary>
        /// Main and detail table and DTO names resolved through IRHelper. The DTO name doubles as
        /// the SQL table alias in from, where, order-by and special-where text.
        /// </summary>
        string oppTableName;
        string oppDetailTableName;
        string tCTableName;
        string tCDetailTableName;
        string oppDtoName;
        string oppDetailDtoName;
        string tCDtoName;
        string tCDetailDtoName;
        /// <summary>
        /// Parent-link property names filled through out parameters of
        /// IRHelper.GetDtoPropertyInfoByFieldName, and only when the voucher has a parent field
        /// name.
        /// </summary>
        string oppFromProperty;
        string oppToProperty;
        string tCFromProperty;
        string tCToProperty;
        /// <summary>
        /// From clause of each side, written only for bank statements and for receive/payment
        /// vouchers; it stays null for other names.
        /// </summary>
        string oppFromSubSql;
        string tCFromSubSql;
        /// <summary>
        /// " order by ..." clause or empty text; null when the scheme has no rules at all.
        /// </summary>
        string oppOrderSql;
        string tCOrderSql;
        /// <summary>
        /// Complete per-side query assembled by GetOppSumSql and GetTCSumSql.
        /// </summary>
        string oppSqlSum;
        string tCSqlSum;
        /// <summary>
        /// From clause used when rows are numbered.
        /// </summary>
        string oppRowNumFromSubSql;
        string tCRowNumFromSubSql;

        /// <summary>
        /// 对账凭证产生凭证为ID的字段
        /// </summary>
        public string OppVoucherGenVoucherIDKeyField
        {
            get { return oppVoucherGenVoucherIDKeyField; }
            set { oppVoucherGenVoucherIDKeyField = value; }
        }

        /// <summary>
        /// 内部往来凭证产生凭证为ID的字段
        /// </summary>
        public string TCVoucherGenVoucherIDKeyField
        {
            get { return tCVoucherGenVoucherIDKeyField; }
            set { tCVoucherGenVoucherIDKeyField = value; }
        }


        /// <summary>
        /// Call once per instance. A second call adds the same keys again to the field and
        /// search-item dictionaries, and Dictionary.Add throws ArgumentException on a key that
        /// already exists. A code that matches no scheme ends the call right after schemeDTO
        /// becomes null, so the clause fields keep their initial values.
        /// </summary>
        public void InitConfig()
        {
            //获取查询服务
            ISearchService dbService = ServiceFactory.getService<ISearchService>(); //创建service  
            //获取方案
           spinfo = dbService.GetCurrentSearchPlan("IR_InteRecoDoubleList", SearchStyle.QueryDefault);
            // The plan item's BeginValue carries the scheme code, and the indexer result is
            // dereferenced directly, so the plan is expected to contain this item.
            schemeCode = spinfo.SearchPlanItems["IRReconciliationSchemeDTO.Code"].BeginValue;//获取code
            IIRReconciliationSchemeService service = ServiceFactory.getService<IIRReconciliationSchemeService>();
            schemeDTO = service.FindByCode(schemeCode);
            if (schemeDTO == null)
            {
                return;
            }
            schemeID =schemeDTO.ID.ToString();
            
            // The names must be set before GetVoucherDetailsInfo, which reads them through the
            // OppVoucher and TCVoucher properties.
            oppVoucher = schemeDTO.FromVoucher;
            tCVoucher = schemeDTO.TCVoucher;

            // The details lookup comes first because the order-by setters look rule fields up in
            // it. Each Init...Paraments call must precede the other setters of its side, since
            // they read the DTO alias, table name and voucher type ID it sets. SetTickJoinSql
            // needs both DTO names, so it follows both sides.
            GetVoucherDetailsInfo();

            //初始化对账凭证相关参数
            InitOppParaments();
            //获得对账凭证需要查询的字段
            SetOppVoucherSelectFields();
            //获得对账凭证条件字段对应的GSP方案条件字段
            SetOppVoucherSearchItems();
            //设置对账凭证特定条件源子句
            SetOppVoucherSpecialWhereSubSql();
            //获取对账凭证源子句
            SetOppVoucherFromSubSql();
            //获得对账凭证排序字句
            SetOppVoucherOrderBySubSql();

            //查询对账单凭证需要取到的字段（需要以as确定别名）
            SetOppVoucherSelectAsStr();
            //对账凭证分类汇总查询对账凭证对账相关字段
            SetOppVoucherGroupByStr();

            //对账凭证参与行号的Order Sql
            SetOppVoucherRowNumOrderByField();
            //对账凭证参与行号的Table Sql
            SetOppVoucherRowNumFromSubSql();


             //初始化内部往来凭证相关参数
            InitTCParaments();
            //获得内部往来凭证需要查询的字段
            SetTCVoucherSelectFields();
            //获得内部往来凭证条件字段对应的GSP方案条件字段
            SetTCVoucherSearchItems();
            //设置内部往来凭证特定条件源子句
            SetTCVoucherSpecialWhereSubSql();
            //获取内部往来凭证源子句
            SetTCVoucherFromSubSql();
            //获得内部往来排序字句
            SetTCVoucherOrderBySubSql();

            //查询内部往来凭证需要取到的字段（需要以as确定别名）
            SetTCVoucherSelectAsStr();
            //内部往来凭证分类汇总查询凭证对账相关字段
            SetTCVoucherGroupByStr();

            //内部往来凭证参与行号的Order Sql
            SetTCVoucherRowNumOrderByField();
            //内部往来凭证参与行号的Table Sql
            SetTCVoucherRowNumFromSubSql();

            //勾选关系
            SetTickJoinSql();

            // The sum builders run last: they read the select fields, search items, from,
            // special-where and order-by strings produced above and fill the select and where
            // pieces themselves.
            GetOppSumSql();
            GetTCSumSql();
        }

        /// <summary>
        /// 获取凭证信息
        /// </summary>
        /// <returns></returns>
        private void GetVoucherDetailsInfo()
        {
            //对账凭证
            oppVoucherDetailsInfoDic = IRHelper.getVoucherInfoToKeys(OppVoucher);

            //内部往来凭证
            tcVoucherDetailsInfoDic = IRHelper.getVoucherInfoToKeys(TCVoucher);
        }
        /// <summary>
        /// 获取查询勾选关系的SQL
        /// </summary>
        /// <returns></returns>
        private void SetTickJoinSql()
        {
            // Seeded with the groupIndex equality so the text is never empty. Example: DTO names A
            // and B with one checked rule A.X/B.Y give "ATemp.groupIndex = BTemp.groupIndex and
            // ATemp.A_X = BTemp.B_Y and ". The trim below then cuts the last "and ", leaving one
            // trailing space.
            string tickSql = oppDtoName + "Temp.groupIndex = " + tCDtoName + "Temp.groupIndex and ";
            // Only checked rules add a condition; with none checked, the result is the groupIndex
            // equality alone.
            for (int i = 0; i < schemeDTO.ReconciliationRuleDetails.Count; i++)
            {
                if (schemeDTO.ReconciliationRuleDetails[i].IsChecked)
                {
                    // This one pairing compares no columns across the sets. The statement's
                    // direction column, under the literal IRBankAccountStatementDTOTemp prefix, is
                    // pinned to 871 for ArapReceiveVoucher and to 872 otherwise, the same choice
                    // SetOppVoucherSpecialWhereSubSql makes.
                    if (schemeDTO.ReconciliationRuleDetails[i].FromField == "IRBankAccountStatementDTO.idDealDirection"
                        && schemeDTO.ReconciliationRuleDetails[i].TCField == "ArapReceivePaymentDTO.isReceiveFlag")
                    {
                        if (tCVoucher == "ArapReceiveVoucher")
                        {
                            tickSql = tickSql + "IRBankAccountStatementDTOTemp.IRBankAccountStatementDTO_idDealDirection = "+871+" and ";
                        }
                        else
                        {
                            tickSql = tickSql + "IRBankAccountStatementDTOTemp.IRBankAccountStatementDTO_idDealDirection = " + 872 + " and ";
                        }

                    }
                    else
                    {
                        // Dots become underscores to match the aliases that the select-as builders
                        // give these fields.
                        tickSql = tickSql + oppDtoName + "Temp." + schemeDTO.ReconciliationRuleDetails[i].FromField.Replace(".", "_") + " = " +
                                  tCDtoName + "Temp." + schemeDTO.ReconciliationRuleDetails[i].TCField.Replace(".", "_") + " and ";
                    }


                }
            }
            // Always true given the seed text above.
            if (tickSql.Length > 0)
            {
                tickSql = tickSql.Substring(0, tickSql.Length - 4);//去掉最后的and
            }
            tickJoinSql = tickSql;
        }

       /// <summary>
        /// 获取指定条件查询子句
       /// </summary>
        /// <param name="voucherFieldName"></param>
       /// <param name="item"></param>
       /// <param name="isBetween"></param>
       /// <param name="dtoName"></param>
       /// <param name="isOppTc"></param>
       /// <returns></returns>
        private string GetPlanItemWhere(String voucherFieldName, SearchPlanItem item, bool isBetween, string dtoName, string isOppTc)
        {
            // Returns one condition with no leading "and", or empty text when the item adds
            // nothing. TickState and IsGenARVoucher are recognised by the plan item's field name
            // and build subqueries on dtoName.id, ignoring voucherFieldName. All other items
            // compare voucherFieldName with the plan values.
            string strWhere = string.Empty;

            // For TickState, a BeginValue of 601 yields "id in" and 602 yields "id not in" the
            // link table of this scheme's contrasts. Any other non-empty value yields empty text.
            if (item.SearchItem.FieldName == "TickState")
            {
                if (item.BeginValue == string.Empty)//勾选状态为空
                {
                    return string.Empty;
                }
                else if (item.BeginValue == "601")//已勾选
                {
                    // "Opp" picks the OppVoucherID link table; any other isOppTc value picks the
                    // TCVoucherID one.
                    if (isOppTc == "Opp")
                    {
                        strWhere = dtoName + ".id" + " in(" + "SELECT B.OppVoucherID " +
                                                        "FROM dbo.IR_OppTcVoucherContrast A " +
                                                        "INNER JOIN IR_OppTcVoucherContrast_OppVoucherID B ON A.id = B.idOppTcVoucherContrast " +
                                                       "WHERE A.SchemeID = " + schemeID + ")";
                    }
                    else
                    {
                        strWhere = dtoName + ".id" + " in(" + "SELECT B.TCVoucherID " +
                                                      "FROM dbo.IR_OppTcVoucherContrast A " +
                                                      "INNER JOIN IR_OppTcVoucherContrast_TCVoucherID B ON A.id = B.idOppTcVoucherContrast " +
                                                     "WHERE A.SchemeID = " + schemeID + ")";
                    }
                }
                else if (item.BeginValue == "602")//未勾选
                {
                    if (isOppTc == "Opp")
                    {
                        strWhere = dtoName + ".id" + " not in(" + "SELECT B.OppVoucherID " +
                                                        "FROM dbo.IR_OppTcVoucherContrast A " +
                                                        "INNER JOIN IR_OppTcVoucherContrast_OppVoucherID B ON A.id = B.idOppTcVoucherContrast " +
                                                       "WHERE A.SchemeID = " + schemeID + ")";
                    }
                    else
                    {
                        strWhere = dtoName + ".id" + " not in(" + "SELECT B.TCVoucherID " +
                                                      "FROM dbo.IR_OppTcVoucherContrast A " +
                                                      "INNER JOIN IR_OppTcVoucherContrast_TCVoucherID B ON A.id = B.idOppTcVoucherContrast " +
                                                     "WHERE A.SchemeID = " + schemeID + ")";
                    }
                }
                return strWhere;
            }
            else if (item.SearchItem.FieldName == "IsGenARVoucher")
            {
                if (item.BeginValue == string.Empty)//产生状态为空
                {
                    return string.Empty;//不在where条件添加此字段
                }
                else if (item.BeginValue == "57347")//未产生
                {
                    if (isOppTc == "Opp")//对账凭证参与
                    {
                        strWhere = dtoName + ".id" + " not in(select FromVoucherID From IR_Reconciliation_Callback where SchemeID = " + schemeID + " and produceState = 57346)";
                    }
                }
                else
                {
                    if (isOppTc == "Opp")//对账凭证参与
                    {
                        strWhere = dtoName + ".id" + " in(select FromVoucherID From IR_Reconciliation_Callback where SchemeID = " + schemeID + " and produceState = 57346)";
                    }
                }
                return strWhere;
            }
            else if (isBetween)
            {
                if ((item != null) && (item.BeginValue != null) && (item.BeginValue.Length > 0))
                {
                    strWhere = strWhere + voucherFieldName + " >= " + GetWhereValue((string)item.BeginValue);
                }

                if ((item != null) && (item.EndValue != null) && (item.EndValue.Length > 0))
                {
                    // " and " is added only when a begin bound was written, so an end-only range
                    // starts directly with the column.
                    strWhere = string.IsNullOrEmpty(strWhere) ? string.Empty : strWhere + " and ";
                    strWhere = strWhere + voucherFieldName + " <= " + GetWhereValue((string)item.EndValue);
                }

                return strWhere;
            }
            else
            {
                // Single-value items with no begin value add nothing.
                if ((item == null) || (string.IsNullOrEmpty(item.BeginValue)))
                {
                    return string.Empty;
                }

                if ((item.SearchItem != null) && (!string.IsNullOrEmpty(item.SearchItem.CompareSign)))
                {
                    // An "=" sign, after trimming, goes through GetEqualsValue so that numeric
                    // values stay unquoted.
                    if (string.Compare(item.SearchItem.CompareSign.Trim(), "=") == 0)
                    {
                        return voucherFieldName + " = " + GetEqualsValue((string)item.BeginValue);
                    }

                    // Any other sign is used as a format string, with the begin value (its single
                    // quotes doubled) as argument {0}. Quoting must therefore come from the sign
                    // text, and a sign without {0} yields just the column followed by the sign.
                    return string.Format(voucherFieldName + " " + (string)item.SearchItem.CompareSign, item.BeginValue.Replace("'", "''"));
                }
                else
                {
                    // Items with neither a search item nor a sign add nothing.
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// A value that parses as a plain decimal under the invariant culture is returned
        /// unchanged; only a leading sign and a decimal point are allowed, with no spaces,
        /// thousands separators or exponent. Anything else becomes a quoted literal with a leading
        /// space and doubled single quotes. Example: -12.5 stays -12.5, while 1,000 or " 5" come
        /// back quoted.
        /// </summary>
        private string GetEqualsValue(string value)
        {
            decimal number;
            if (decimal.TryParse(value, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out number))
            {
                return value;
            }
            return " '" + value.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Text that IRHelper.IsDate accepts becomes a date literal through TPDateTime in its Oledb
        /// style. Everything else is quoted with doubled single quotes, so unlike GetEqualsValue,
        /// numbers are quoted here.
        /// </summary>
        private string GetWhereValue(string whereValue)
        {
            if (IRHelper.IsDate(whereValue))
            {
                return TPDateTime.ToSQL(TPDateTime.ToDateTime(whereValue), TPDateTime.ToSQLStyle.Oledb);
            }
            else
            {
                return " '" + whereValue.Replace("'", "''") + "'";
            }
        }
        /// <summary>
        /// The properties only read and write their fields. Setting one after InitConfig changes
        /// what callers read, but no derived clause or assembled query is rebuilt.
        /// </summary>
        public string TickOperator
        {
            set { tickOperator = value; }
            get { return tickOperator; }
        }
        public string OppVoucher
        {
            set { oppVoucher = value; }
            get { return oppVoucher; }
        }
        public string TCVoucher
        {
            set { tCVoucher = value; }
            get { return tCVoucher; }
        }
        public string OppVoucherTypeID
        {
            set { oppVoucherTypeID = value; }
            get { return oppVoucherTypeID; }
        }
        public string TCVoucherTypeID
        {
            set { tCVoucherTypeID = value; }
            get { return tCVoucherTypeID; }
        }
        public string OppTableName
        {
            set { oppTableName = value; }
            get { return oppTableName; }
        }
        public string OppDetailTableName
        {
            set { oppDetailTableName = value; }
            get { return oppDetailTableName; }
        }
        public string TCTableName
        {
            set { tCTableName = value; }
            get { return tCTableName; }
        }
        public string TCDetailTableName
        {
            set { tCDetailTableName = value; }
            get { return tCDetailTableName; }
        }
        public string OppDtoName
        {
            set { oppDtoName = value; }
            get { return oppDtoName; }
        }
        public string OppDetailDtoName
        {
            set { oppDetailDtoName = value; }
            get { return oppDetailDtoName; }
        }
        public string TCDtoName
        {
            set { tCDtoName = value; }
            get { return tCDtoName; }
        }
        public string TCDetailDtoName
        {
            set { tCDetailDtoName = value; }
            get { return tCDetailDtoName; }
        }
        public string OppFromProperty
        {
            set { oppFromProperty = value; }
            get { return oppFromProperty; }
        }
        public string OppToProperty
        {
            set { oppToProperty = value; }
            get { return oppToProperty; }
        }
        public string TCFromProperty
        {
            set { tCFromProperty = value; }
            get { return tCFromProperty; }
        }
        public string TCToProperty
        {
            set { tCToProperty = value; }
            get { return tCToProperty; }
        }
        public Dictionary<string, string> OppVoucherFields
        {
            set { oppVoucherFields = value; }
            get { return oppVoucherFields; }
        }
        public Dictionary<string, string> TCVoucherFields
        {
            set { tCVoucherFields = value; }
            get { return tCVoucherFields; }
        }
        public Dictionary<string, string> OppVoucherSearchItems
        {
            set { oppVoucherSearchItems = value; }
            get { return oppVoucherSearchItems; }
        }
        public Dictionary<string, string> TCVoucherSearchItems
        {
            set { tCVoucherSearchItems = value; }
            get { return tCVoucherSearchItems; }
        }
        public string OppSelectSubSql
        {
            set { oppSelectSubSql = value; }
            get { return oppSelectSubSql; }
        }
        public string TCSelectSubSql
        {
            set { tCSelectSubSql = value; }
            get { return tCSelectSubSql; }
        }
        public string OppWhereSubSql
        {
            set { oppWhereSubSql = value; }
            get { return oppWhereSubSql; }
        }
        public string TCWhereSubSql
        {
            set { tCWhereSubSql = value; }
            get { return tCWhereSubSql; }
        }
        public string OppSpcialWhereSubSql
        {
            set { oppSpcialWhereSubSql = value; }
            get { return oppSpcialWhereSubSql; }
        }
        public string TCSpcialWhereSubSql
        {
            set { tCSpcialWhereSubSql = value; }
            get { return tCSpcialWhereSubSql; }
        }
        public string OppFromSubSql
        {
            set { oppFromSubSql = value; }
            get { return oppFromSubSql; }
        }
        public string TCFromSubSql
        {
            set { tCFromSubSql = value; }
            get { return tCFromSubSql; }
        }
        public string OppOrderSql
        {
            set { oppOrderSql = value; }
            get { return oppOrderSql; }
        }
        public string TCOrderSql
        {
            set { tCOrderSql = value; }
            get { return tCOrderSql; }
        }
        /// <summary>
        /// Holds the query text assembled during InitConfig; it is not recomputed when its parts
        /// are changed through their setters.
        /// </summary>
        public string OppSqlSum
        {
            set { oppSqlSum = value; }
            get { return oppSqlSum; }
        }
        public string TCSqlSum
        {
            set { tCSqlSum = value; }
            get { return tCSqlSum; }
        }
        public string OppGroupByKeyField
        {
            set { oppGroupByKeyField = value; }
            get { return oppGroupByKeyField; }
        }
        public string TCGroupByKeyField
        {
            set { tCGroupByKeyField = value; }
            get { return tCGroupByKeyField; }
        }

        public string OppGroupByField
        {
            set { oppGroupByField = value; }
            get { return oppGroupByField; }
        }
        public string TCGroupByField
        {
            set { tCGroupByField = value; }
            get { return tCGroupByField; }
        }
        public string OppCheckAccSelectAsFields
        {
            set { oppCheckAccSelectAsFields = value; }
            get { return oppCheckAccSelectAsFields; }
        }
        public string TCCheckAccSelectAsFields
        {
            set { tCCheckAccSelectAsFields = value; }
            get { return tCCheckAccSelectAsFields; }
        }
        public string OppRowNumOrderByField
        {
            set { oppRowNumOrderByField = value; }
            get { return oppRowNumOrderByField; }
        }
        public string TCRowNumOrderByField
        {
            set { tCRowNumOrderByField = value; }
            get { return tCRowNumOrderByField; }
        }
        public string OppRowNumFromSubSql
        {
            set { oppRowNumFromSubSql = value; }
            get { return oppRowNumFromSubSql; }
        }
        public string TCRowNumFromSubSql
        {
            set { tCRowNumFromSubSql = value; }
            get { return tCRowNumFromSubSql; }
        }

        /// <summary>
        /// Joins sets aliased &lt;OppDtoName&gt;Temp and &lt;TCDtoName&gt;Temp, whose columns must
        /// carry the underscore aliases produced by the select-as strings.
        /// </summary>
        public string TickJoinSql
        {
            set { tickJoinSql = value; }
            get { return tickJoinSql; }
        }

        public Dictionary<string, string> OppVoucherTableFields
        {
            set { oppVoucherTableFields = value; }
            get { return oppVoucherTableFields; }
        }
        public Dictionary<string, string> TCVoucherTableFields
        {
            set { tCVoucherTableFields = value; }
            get { return tCVoucherTableFields; }
        }
        public string OppVoucherTableSelectSubSql
        {
            set { oppVoucherTableSelectSubSql = value; }
            get { return oppVoucherTableSelectSubSql; }
        }
        public string TCVoucherTableSelectSubSql
        {
            set { tCVoucherTableSelectSubSql = value; }
            get { return tCVoucherTableSelectSubSql; }
        }
        /// <summary>
        /// Field information keyed by rule field text, filled by GetVoucherDetailsInfo.
        /// </summary>
        public Dictionary<string, VoucherDetailsInfo> OppVoucherDetailsInfoDic
        {
            set { oppVoucherDetailsInfoDic = value; }
            get { return oppVoucherDetailsInfoDic; }
        }
        public Dictionary<string, VoucherDetailsInfo> TcVoucherDetailsInfoDic
        {
            set { tcVoucherDetailsInfoDic = value; }
            get { return tcVoucherDetailsInfoDic; }
        }

        /// <summary>
        /// 对账凭证源子句
        /// </summary>
        /// <returns></returns>
        private  void SetOppVoucherFromSubSql()
        {
            // Only BankAccountStatement gets a from clause, and other opposite vouchers leave it
            // null. The aliases EI, EI1, EI2, EI4, BankAccountDTO, CurrencyDTO and
            // OppTcVoucherContrast are the names SetOppVoucherSelectFields refers to. The currency
            // join pins the native currency ID as a literal, and the contrast link join is
            // restricted to this voucher's type ID.
            if (oppVoucher == "BankAccountStatement")
            {
                // the statements under the voucher's DTO name, as the where and order parts name them (they were named IRBankAccountStatementDTO here)
                oppFromSubSql =
                    "from BEI_BankAccountStatement " + oppDtoName + " \r\n" +
                    "                                    left join eap_EnumItem EI on " + oppDtoName + ".idDealDirection = EI.ID\r\n" +
                    "                                    left join eap_EnumItem EI1 on " + oppDtoName + ".idCheckState = EI1.ID\r\n" +
                    "                                    left join eap_EnumItem EI2 on " + oppDtoName + ".idProduceState = EI2.ID\r\n" +
                    "                                    left join AA_BankAccount BankAccountDTO on " + oppDtoName + ".idBankAccount = BankAccountDTO.ID\r\n" +
                    "                                    left join eap_EnumItem EI4 on BankAccountDTO.BankName = EI4.ID\r\n" +
                    "                                    left join AA_Currency CurrencyDTO on CurrencyDTO.ID = " + IRHelper.GetNativeCurrencyDTO().ID.ToString() + "\r\n" +
                    "                                    left join BEI_OppTcVoucherContrast_OppVoucherID OppTcVoucherContrast_OppVoucherID on " + oppDtoName + ".ID = OppTcVoucherContrast_OppVoucherID.OppVoucherID and OppTcVoucherContrast_OppVoucherID.idOppVoucherType = " + oppVoucherTypeID + "\r\n" +
                    "                                    left join BEI_OppTcVoucherContrast OppTcVoucherContrast on OppTcVoucherContrast_OppVoucherID.idOppTcVoucherContrast = OppTcVoucherContrast.id";
            }
        }
        /// <summary>
        /// 内部往来源子句
        /// </summary>
        /// <returns></returns>
        private void SetTCVoucherFromSubSql()
        {
            // Receive and payment vouchers share the ARAP_ReceivePayment table. The voucher type
            // join takes 92 for receive and 95 otherwise, matching idVoucherType in
            // SetTCVoucherSelectFields. EI resolves to enum item 602 when beiVoucherID is null or
            // 0 and to 601 otherwise, the two values GetPlanItemWhere tests for TickState. Other
            // voucher names leave the clause null.
            if (tCVoucher == "ArapPaymentVoucher" || tCVoucher == "ArapReceiveVoucher")
            {
                tCFromSubSql =
                    "from ARAP_ReceivePayment ArapReceivePaymentDTO inner join AA_Partner PartnerDTO on ArapReceivePaymentDTO.idpartner = PartnerDTO.ID\r\n" +
                    "                                        inner join SM_VoucherType VoucherTypeDTO on VoucherTypeDTO.ID = " + (tCVoucher == "ArapReceiveVoucher" ? "92" : "95") + "inner join EAP_EnumItem EI on EI.ID = (case when isnull(ArapReceivePaymentDTO.beiVoucherID,0) = 0 then 602 else 601 end)\r\n" +
                    "                                        left join IR_OppTcVoucherContrast_TCVoucherID OppTcVoucherContrast_TCVoucherID on ArapReceivePaymentDTO.ID = OppTcVoucherContrast_TCVoucherID.TCVoucherID and OppTcVoucherContrast_TCVoucherID.idTCVoucherType = " + tCVoucherTypeID + "\r\n" +
                    "                                        left join IR_OppTcVoucherContrast OppTcVoucherContrast on OppTcVoucherContrast_TCVoucherID.idOppTcVoucherContrast = OppTcVoucherContrast.id\r\n" +
                    "                                        ";
            }
        }
        /// <summary>
        /// 获得对账凭证排序字句（多个）
        /// </summary>
        /// <returns></returns>
        private  void SetOppVoucherOrderBySubSql()
        {
            // One column per rule field found in the details dictionary, taken in rule order and
            // including unchecked rules; fields missing from the dictionary are skipped.
            string strOppOrderBy = string.Empty;
            if (schemeDTO.ReconciliationRuleDetails.Count > 0)
            {
                foreach (IRReconciliationRuleDTO oin in schemeDTO.ReconciliationRuleDetails)
                {
                    if (oin.FromField != null)
                    {
                        // Header field: the DTO alias plus the stored column name. Example:
                        // FieldName X under alias A gives "A.X,".
                        if (oppVoucherDetailsInfoDic.ContainsKey(oin.FromField) && oppVoucherDetailsInfoDic[oin.FromField].TableInfoName.Length == 0)//不是明细字段
                        {
                            strOppOrderBy = strOppOrderBy + oppDtoName + "." + oppVoucherDetailsInfoDic[oin.FromField].FieldName + ",";
                        }
                        else if (oppVoucherDetailsInfoDic.ContainsKey(oin.FromField) && oppVoucherDetailsInfoDic[oin.FromField].TableInfoName.Length > 0)//明细字段
                        {
                            // Detail field: the DTO alias plus the detail column name that
                            // IRHelper returns for the text before the rule field's first dot. The
                            // part after the dot is not appended here.
                            strOppOrderBy = strOppOrderBy + oppDtoName + "." + IRHelper.GetDtoDetailsColsName(oppVoucher, oppDtoName, oin.FromField.Substring(0, oin.FromField.IndexOf("."))) + ",";
                        }
                    }
                }

                if (strOppOrderBy.Length > 0)
                {
                    // Drops the final comma; when no field qualifies, the clause stays empty text.
                    strOppOrderBy = " order by " + strOppOrderBy.Substring(0, strOppOrderBy.Length - 1);//去掉最后的逗号
                }
                // Assigned inside the count check, so a scheme without rules leaves oppOrderSql
                // null.
                oppOrderSql = strOppOrderBy;
            }
        }
        /// <summary>
        /// 获取内部往来凭证排序子句
        /// </summary>
        /// <returns></returns>
        private  void SetTCVoucherOrderBySubSql()
        {
            // Same procedure as the opposite side, applied to TCField under the internal DTO
            // alias.
            string strTCOrderBy = string.Empty;
            if (schemeDTO.ReconciliationRuleDetails.Count > 0)
            {
                foreach (IRReconciliationRuleDTO oin in schemeDTO.ReconciliationRuleDetails)
                {
                    if (oin.TCField != null)
                    {
                        if (tcVoucherDetailsInfoDic.ContainsKey(oin.TCField) && (tcVoucherDetailsInfoDic[oin.TCField].TableInfoName.Length == 0))//不是明细字段
                        {
                            strTCOrderBy = strTCOrderBy + tCDtoName + "." + tcVoucherDetailsInfoDic[oin.TCField].FieldName + ",";
                        }
                        else if (tcVoucherDetailsInfoDic.ContainsKey(oin.TCField) && tcVoucherDetailsInfoDic[oin.TCField].TableInfoName.Length > 0)//明细字段
                        {
                            // For detail fields, the name after the first dot is appended to the
                            // detail column name. Example: rule field D.Y gives "<alias>.<detail
                            // name>.Y,".
                            strTCOrderBy = strTCOrderBy + tCDtoName + "." + IRHelper.GetDtoDetailsColsName(tCVoucher, tCDtoName, oin.TCField.Substring(0, oin.TCField.IndexOf(".")))
                                                + "." + oin.TCField.Substring(oin.TCField.IndexOf(".") + 1) + ",";
                        }
                    }
                }

                if (strTCOrderBy.Length > 0)
                {
                    strTCOrderBy = " order by " + strTCOrderBy.Substring(0, strTCOrderBy.Length - 1);//去掉最后的逗号
                }
                tCOrderSql = strTCOrderBy;
            }
        }
        /// <summary>
        /// 对账单凭证参与行号的Order Sql
        /// </summary>
        private void SetOppVoucherRowNumOrderByField()
        {
            // Statements are numbered in id order, under the fixed alias IRBankAccountStatementDTO
            // rather than oppDtoName.
            if (oppVoucher == "BankAccountStatement")
            {
                oppRowNumOrderByField = "IRBankAccountStatementDTO.id";
            }
        }
        /// <summary>
        /// 内部往来凭证参与行号的Order Sql
        /// </summary>
        private  void SetTCVoucherRowNumOrderByField()
        {
            // Receive and payment rows are numbered in id order; other names leave the field null.
            if (tCVoucher == "ArapPaymentVoucher" || tCVoucher == "ArapReceiveVoucher")
            {
                tCRowNumOrderByField = "ArapReceivePaymentDTO.id";
            }
        }

        /// <summary>
        /// 设置对账凭证条件字段对应的方案条件字段
        /// </summary>
        private  void SetOppVoucherSearchItems()
        {
            // Every branch adds the same six keys, so both sides are looked up by identical plan
            // item names. Partner.ID maps to empty text, which GetOppSumSql skips for this side.
            if (oppVoucher == "BankAccountStatement")//对账凭证为银行对账单
            {
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.VoucherDate", "BEIBankAccountStatementDTO.DealTime");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount", "BEIBankAccountStatementDTO.CpAccountNo");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount_Name", "BEIBankAccountStatementDTO.CpAccountName");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.Partner.ID", "");
                oppVoucherSearchItems.Add("IsGenARVoucher", "IRBankAccountStatementDTO.idProduceState");
                oppVoucherSearchItems.Add("TickState", "IRBankAccountStatementDTO.idCheckState");

            }
            else if (oppVoucher ==  "TOPSFWLDZC")//对账凭证为物流对账单
            {
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.VoucherDate", "IRLogisticsStatementDTO.VoucherDate");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount", "IRLogisticsStatementDTO.otherBankAccount");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount_Name", "IRLogisticsStatementDTO.otherAccountName");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.Partner.ID", "");
                oppVoucherSearchItems.Add("IsGenARVoucher", "IRLogisticsStatementDTO.produceState");
                oppVoucherSearchItems.Add("TickState", "IRLogisticsStatementDTO.checkState");
            }
            else
            {
                // Any other voucher name falls back to columns under oppDtoName.
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.VoucherDate", oppDtoName + ".VoucherDate");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount", oppDtoName + ".otherBankAccount");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount_Name", oppDtoName + ".otherAccountName");
                oppVoucherSearchItems.Add("IRBankAccountStatementDTO.Partner.ID", "");
                oppVoucherSearchItems.Add("IsGenARVoucher", oppDtoName + ".produceState");
                oppVoucherSearchItems.Add("TickState", oppDtoName + ".checkState");
            }
        }
        /// <summary>
        /// 设置内部往来凭证条件字段对应的方案条件字段
        /// </summary>
        private  void SetTCVoucherSearchItems()
        {
            // The first switch picks the DTO alias for the voucher name. The second adds the same
            // six keys as the opposite side, filling only the date and partner columns.
            string strtDtoName = string.Empty;
            switch (tCVoucher)
            {
                case "ArapPaymentVoucher":
                case "ArapReceiveVoucher":
                    strtDtoName = "ArapReceivePaymentDTO";
                    break;
                case "SaleDispatchVoucher":
                case "PurchaseReceiveVoucher":
                    strtDtoName = "RDRecordDTO";
                    break;
                case "PuArrival":
                    strtDtoName = "PurchaseArrivalDTO";
                    break;
                case "PurchaseInvoice":
                    strtDtoName = "PurchaseInvoiceDTO";
                    break;
                case "ExpenseVoucher":
                    strtDtoName = "ExpenseVoucherDTO";
                    break;
                case "SaleDelivery":
                    strtDtoName = "SaleDeliveryDTO";
                    break;
                case "SaleInvoice":
                    strtDtoName = "SaleInvoiceDTO";
                    break;
                default:
                    strtDtoName = "";
                    break;
            }

            switch (tCVoucher)
            {
                case "ArapPaymentVoucher":
                case "ArapReceiveVoucher":
                case "SaleDispatchVoucher":
                case "PurchaseReceiveVoucher":
                case "PuArrival":
                case "PurchaseInvoice":
                case "ExpenseVoucher":
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.VoucherDate", strtDtoName + ".VoucherDate");
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount", "");
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount_Name", "");
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.Partner.ID", strtDtoName + ".idPartner");
                    tCVoucherSearchItems.Add("IsGenARVoucher", "");
                    tCVoucherSearchItems.Add("TickState", "");
                    break;
                case "SaleDelivery":
                case "SaleInvoice":
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.VoucherDate", strtDtoName + ".VoucherDate");
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount", "");
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.OppBankAccount_Name", "");
                    // Sales delivery and invoice vouchers keep their partner in idcustomer rather
                    // than idPartner.
                    tCVoucherSearchItems.Add("IRBankAccountStatementDTO.Partner.ID", strtDtoName + ".idcustomer");
                    tCVoucherSearchItems.Add("IsGenARVoucher", "");
                    tCVoucherSearchItems.Add("TickState", "");
                    break;
                // Unknown voucher names add no search items, so no plan condition reaches the
                // internal side.
                default:
                    strtDtoName = "";
                    break;
            }
        }
        /// <summary>
        /// 查询对账凭证需要取到的字段（需要以as确定别名）
        /// </summary>
        private  void  SetOppVoucherSelectAsStr()
        {
            // Lists each checked rule's FromField with a dotted-to-underscored alias. Example: A.X
            // gives "A.X as A_X,". The trailing comma is kept, and no checked rule gives empty
            // text.
            string strOppVoucherFields = string.Empty;
            foreach (IRReconciliationRuleDTO oin in schemeDTO.ReconciliationRuleDetails)
            {
                if (oin.IsChecked)
                {
                    strOppVoucherFields = strOppVoucherFields + oin.FromField + " as " + oin.FromField.Replace(".", "_") + ",";
                }
            }
            oppCheckAccSelectAsFields = strOppVoucherFields;
        }
        /// <summary>
        /// 查询内部往来凭证需要取到的字段（需要以as确定别名）
        /// </summary>
        private  void  SetTCVoucherSelectAsStr()
        {
            // Same construction over TCField.
            string strTCVoucherFields = string.Empty;
            foreach (IRReconciliationRuleDTO oin in schemeDTO.ReconciliationRuleDetails)
            {
                if (oin.IsChecked)
                {
                    strTCVoucherFields = strTCVoucherFields + oin.TCField + " as " + oin.TCField.Replace(".", "_") + ",";
                }
            }
            tCCheckAccSelectAsFields = strTCVoucherFields;
        }
        /// <summary>
        /// 对账凭证分类汇总查询对账凭证对账相关字段
        /// </summary>
        private  void  SetOppVoucherGroupByStr()
        {
            // Example: checked rules A.X and A.Z give "A.X,A.Z".
            string strGroupBy = string.Empty;
            foreach (var item in schemeDTO.ReconciliationRuleDetails)
            {
                if (item.IsChecked)
                    strGroupBy = strGroupBy + item.FromField + ",";
            }
            if (strGroupBy.Length > 0)
                strGroupBy = strGroupBy.Substring(0, strGroupBy.Length - 1);//去掉哈最后的逗号
            oppGroupByField = strGroupBy;
        }
        /// <summary>
        /// 内部往来凭证分类汇总查询凭证对账相关字段
        /// </summary>
        private  void  SetTCVoucherGroupByStr()
        {
            string strGroupBy = string.Empty;
            foreach (var item in schemeDTO.ReconciliationRuleDetails)
            {
                if (item.IsChecked)
                    strGroupBy = strGroupBy + item.TCField + ",";
            }
            if (strGroupBy.Length > 0)
                strGroupBy = strGroupBy.Substring(0, strGroupBy.Length - 1);//去掉哈最后的逗号
            tCGroupByField = strGroupBy;
        }
        /// <summary>
        /// 对账凭证参与行号的Table Sql
        /// </summary>
        private void SetOppVoucherRowNumFromSubSql()
        {
            // Uses OppTableName under the DTO alias for any opposite voucher name.
            oppRowNumFromSubSql = " from " + OppTableName + " " + oppDtoName;
        }
        /// <summary>
        /// 内部往来凭证参与行号的Table Sql
        /// </summary>
        private  void SetTCVoucherRowNumFromSubSql()
        {
            // Joins partner bank info, whose PartnerBankAccount column is the group key
            // InitTCParaments sets for these vouchers. Because the join is inner, only partners
            // that have bank info rows are numbered.
            if (tCVoucher == "ArapPaymentVoucher" || tCVoucher == "ArapReceiveVoucher")
            {
                tCRowNumFromSubSql =
                    " from ARAP_ReceivePayment ArapReceivePaymentDTO inner join AA_Partner PartnerDTO on ArapReceivePaymentDTO.idpartner = PartnerDTO.ID \r\n" +
                    "                                            inner join AA_PartnerBankInfo PartnerBankInfoDTO on PartnerDTO.id = PartnerBankInfoDTO.IdPartner";

            }
        }

        /// <summary>
        /// 对账凭证特定条件源子句
        /// </summary>
        /// <returns></returns>
        private void SetOppVoucherSpecialWhereSubSql()
        {
            // Bank statements are limited to direction 871 when the internal side is
            // ArapReceiveVoucher and to 872 for any other, the same pairing SetTickJoinSql uses.
            if (oppVoucher == "BankAccountStatement")
            {
                oppSpcialWhereSubSql =  oppDtoName + ".idDealDirection = " + (tCVoucher == "ArapReceiveVoucher" ? 871 : 872);
            }
            else if (oppVoucher == "")
            {
                // Other names keep the initial empty text, so no special filter is appended.
                OppSpcialWhereSubSql = string.Empty;
            }
        }
        /// <summary>
        /// 设置内部往来凭证特定条件源子句
        /// </summary>
        /// <returns></returns>
        private void SetTCVoucherSpecialWhereSubSql()
        {

            // Every internal voucher gets the voucherstate 189 filter, with null counted as 0.
            // This text is therefore never empty, and GetTCSumSql always appends it.
            tCSpcialWhereSubSql = " isnull(" + tCDtoName + ".voucherstate,0) = 189";

            // Payment and receive vouchers are split by isReceiveFlag 0 and 1, and dispatch and
            // receipt vouchers by idvouchertype 19 and 8.
            if (tCVoucher == "ArapPaymentVoucher")
            {
                tCSpcialWhereSubSql = tCSpcialWhereSubSql + " and " + tCDtoName +".isReceiveFlag = 0 ";
            }
            else if (tCVoucher == "ArapReceiveVoucher")
            {
                tCSpcialWhereSubSql = tCSpcialWhereSubSql + " and " + tCDtoName + ".isReceiveFlag = 1 ";
            }
            else if (tCVoucher == "SaleDispatchVoucher")
            {
                tCSpcialWhereSubSql = tCSpcialWhereSubSql + " and " + tCDtoName + ".idvouchertype = 19";
            }
            else if (tCVoucher == "PurchaseReceiveVoucher")
            {
                tCSpcialWhereSubSql = tCSpcialWhereSubSql+ " and " + tCDtoName + ".idvouchertype = 8";
            }
        }
        /// <summary>
        /// 查询对账单凭证字段
        /// </summary>
        private  void GetOppSumSql()
        {
            // Assembles select, from, where, special filter and order by into oppSqlSum, each on
            // its own line.
            StringBuilder selectStrBuilder = new StringBuilder();
            string whereStr = string.Empty;
            int i = 0;
            selectStrBuilder.Append("select ");
            // One "expression as alias" line per entry in the dictionary's enumeration order; the
            // counter leaves the comma off the last entry. An empty dictionary gives just "select
            // ".
            foreach (string strField in oppVoucherFields.Keys)
            {
                if (i == oppVoucherFields.Count - 1)
                    selectStrBuilder.AppendLine(oppVoucherFields[strField] + " as " + strField);
                else
                    selectStrBuilder.AppendLine(oppVoucherFields[strField] + " as " + strField + ",");
                i++;
            }
            oppSelectSubSql = selectStrBuilder.ToString();

            selectStrBuilder.Clear();
            // The always-true seed lets each condition start with " and ".
            selectStrBuilder.Append(" where 1 = 1 ");
            foreach (string strField in oppVoucherSearchItems.Keys)
            {
                // Only items with a mapped column and a plan entry count, so Partner.ID, mapped to
                // empty text on this side, never filters it.
                if (oppVoucherSearchItems[strField].Length > 0 && spinfo.SearchPlanItems[strField] != null)
                {
                    whereStr = GetPlanItemWhere(oppVoucherSearchItems[strField], spinfo.SearchPlanItems[strField], spinfo.SearchPlanItems[strField].SearchItem.IsBetween, oppDtoName, "Opp");
                    if (whereStr.Length > 0)
                        selectStrBuilder.AppendLine(" and " + whereStr);
                }
            }
            oppWhereSubSql = selectStrBuilder.ToString();

            selectStrBuilder.Clear();
            selectStrBuilder.AppendLine(oppSelectSubSql);
            selectStrBuilder.AppendLine(oppFromSubSql);
            selectStrBuilder.AppendLine(oppWhereSubSql);
            // The special filter follows the plan conditions with its own " and ".
            if (oppSpcialWhereSubSql.Length > 0)
            {
                selectStrBuilder.AppendLine(" and " + oppSpcialWhereSubSql);
            }
            // May be null or empty, in which case AppendLine adds only a line break.
            selectStrBuilder.AppendLine(oppOrderSql);
            oppSqlSum = selectStrBuilder.ToString();
        }
        /// <summary>
        /// 查询内部往来凭证字段
        /// </summary>
        private  void GetTCSumSql()
        {
            // Same assembly as GetOppSumSql, for the internal side.
            StringBuilder selectStrBuilder = new StringBuilder();
            int i = 0;
            i = 0;
            selectStrBuilder.Append("select ");
            foreach (string strField in tCVoucherFields.Keys)
            {
                if (i == tCVoucherFields.Count - 1)
                    selectStrBuilder.AppendLine(tCVoucherFields[strField] + " as " + strField);
                else
                    selectStrBuilder.AppendLine(tCVoucherFields[strField] + " as " + strField + ",");
                i++;
            }
            tCSelectSubSql = selectStrBuilder.ToString();
            selectStrBuilder.Clear();
            string whereStr = string.Empty;
            i = 0;
            selectStrBuilder.Append(" where 1 = 1 ");
            foreach (string strField in tCVoucherSearchItems.Keys)
            {
                // Unlike the opposite side, TickState and IsGenARVoucher pass even with empty
                // column names, because GetPlanItemWhere builds their subqueries from the DTO
                // alias. IsGenARVoucher still yields nothing for this side.
                if (tCVoucherSearchItems[strField].Length > 0 || strField == "IsGenARVoucher" || strField == "TickState")
                {
                    if (spinfo.SearchPlanItems[strField] != null)
                    {
                        whereStr = GetPlanItemWhere(tCVoucherSearchItems[strField], spinfo.SearchPlanItems[strField], spinfo.SearchPlanItems[strField].SearchItem.IsBetween, tCDtoName, "Tc");
                        if (whereStr.Length > 0)
                            selectStrBuilder.AppendLine(" and " + whereStr);
                    }
                }
                i++;
            }
            tCWhereSubSql = selectStrBuilder.ToString();

            selectStrBuilder.Clear();
            selectStrBuilder.AppendLine(tCSelectSubSql);
            selectStrBuilder.AppendLine(tCFromSubSql);
            selectStrBuilder.AppendLine(tCWhereSubSql);
            if (tCSpcialWhereSubSql.Length > 0)
            {
                selectStrBuilder.AppendLine(" and " + tCSpcialWhereSubSql);
            }
            selectStrBuilder.AppendLine(tCOrderSql);
            tCSqlSum = selectStrBuilder.ToString();
        }

        private void InitOppParaments()
        {
            // Resolves the DTO, table, detail names and voucher type from schemeDTO.FromVoucher.
            // Most later opposite-side builders read these values, so this runs first.
            VoucherInfo oppVoucherInfo = IRHelper.GetVoucherInfoByName(schemeDTO.FromVoucher);
            DTOInfo oppDtoInfo = IRHelper.GetDTOInfoByName(oppVoucherInfo.DtoName);
            oppTableName = oppDtoInfo.TableName;
            oppDtoName = oppVoucherInfo.DtoName;
            oppDetailTableName = IRHelper.GetDetailTableNameByVoucherName(schemeDTO.FromVoucher);
            oppDetailDtoName = IRHelper.GetDetailDtoNameByVoucherName(schemeDTO.FromVoucher);
            string fromPropertyStr = IRHelper.GetVoucherTableParentFieldName(schemeDTO.FromVoucher);
            // Parent-link properties are looked up only when the voucher has a parent field name;
            // otherwise they stay null.
            if (fromPropertyStr.Length > 0)
            {
                IRHelper.GetDtoPropertyInfoByFieldName(OppDtoName, fromPropertyStr, out oppFromProperty, out oppToProperty);
            }

            SM.VoucherSetting.DTO.VoucherTypeDTO oppVoucherTypeDTO = IRHelper.GetVoucherTypeDTOByVoucherName(schemeDTO.FromVoucher);
            oppVoucherTypeID = oppVoucherTypeDTO.ID.ToString();

            // The group key and generate-voucher key are set only for bank statements.
            switch (oppVoucher)
            {
                case "BankAccountStatement":
                    oppGroupByKeyField = "IRBankAccountStatementDTO.cpAccountNo";
                    oppVoucherGenVoucherIDKeyField = "IRBankAccountStatementDTO.ID";
                    break;
                default: break;
            }
        }

        private void InitTCParaments()
        {
            // Same resolution for the internal voucher, from schemeDTO.TCVoucher.
            VoucherInfo tCVoucherInfo = IRHelper.GetVoucherInfoByName(schemeDTO.TCVoucher);
            DTOInfo tCDtoInfo = IRHelper.GetDTOInfoByName(tCVoucherInfo.DtoName);
            tCTableName = tCDtoInfo.TableName;
            tCDtoName = tCVoucherInfo.DtoName;
            tCDetailTableName = IRHelper.GetDetailTableNameByVoucherName(schemeDTO.TCVoucher);
            tCDetailDtoName = IRHelper.GetDetailDtoNameByVoucherName(schemeDTO.TCVoucher);
            string tCPropertyStr = IRHelper.GetVoucherTableParentFieldName(schemeDTO.TCVoucher);
            if (tCPropertyStr.Length > 0)
            {
                IRHelper.GetDtoPropertyInfoByFieldName(tCDtoName, tCPropertyStr, out tCFromProperty, out tCToProperty);
            }

            SM.VoucherSetting.DTO.VoucherTypeDTO tCVoucherTypeDTO = IRHelper.GetVoucherTypeDTOByVoucherName(schemeDTO.TCVoucher);
            tCVoucherTypeID = tCVoucherTypeDTO.ID.ToString();

            // Receive and payment vouchers group on the partner's bank account, the column joined
            // in by SetTCVoucherRowNumFromSubSql.
            switch (tCVoucher)
            {
                case "ArapPaymentVoucher":
                case "ArapReceiveVoucher":
                    tCGroupByKeyField = "PartnerBankInfoDTO.PartnerBankAccount";
                    tCVoucherGenVoucherIDKeyField = "ArapReceivePaymentDTO.ID";
                    break;
                default: break;
            }
        }

        /// <summary>
        /// 对账凭证参与查询的字段
        /// </summary>
        /// <returns></returns>
        private void SetOppVoucherSelectFields()
        {
            // Keys are result aliases and values are SQL expressions, where "''" selects an empty
            // string. The EI, BankAccountDTO, CurrencyDTO and OppTcVoucherContrast prefixes are
            // aliases defined in SetOppVoucherFromSubSql's clause.
            if (oppVoucher == "BankAccountStatement")
            {//对账凭证为银行对账单
                oppVoucherFields.Add("ID", oppDtoName + ".ID");
                oppVoucherFields.Add("AccountSerialNumber", oppDtoName + ".AccountSerialNumber");
                oppVoucherFields.Add("CreatedTime", oppDtoName + ".CreatedTime");

                oppVoucherFields.Add("BankName_ID", "EI4.ID");
                oppVoucherFields.Add("BankName_Code", "EI4.Code");
                oppVoucherFields.Add("BankName_Name", "EI4.Name");

                oppVoucherFields.Add("IdBankAccount", "IdBankAccount");
                oppVoucherFields.Add("BankAccount_ID", "BankAccountDTO.ID");
                oppVoucherFields.Add("cpAccountNo", "cpAccountNo");
                oppVoucherFields.Add("cpAccountName", "cpAccountName");
                oppVoucherFields.Add("cpBankName", "cpBankName");
                oppVoucherFields.Add("Usage", "''");
                oppVoucherFields.Add("Comments", "Comments");
                // The native currency ID is selected as a literal number.
                oppVoucherFields.Add("idCurrency", IRHelper.GetNativeCurrencyDTO().ID.ToString());
                oppVoucherFields.Add("Currenty_ID", "CurrencyDTO.ID");
                oppVoucherFields.Add("Currenty_Code", "CurrencyDTO.Code");
                oppVoucherFields.Add("Currenty_Name", "CurrencyDTO.Name");
                oppVoucherFields.Add("idTCBankAccount", "IdBankAccount");
                oppVoucherFields.Add("TCBankAccount_ID", "BankAccountDTO.ID");
                oppVoucherFields.Add("TCBankAccount_Code", "BankAccountDTO.Code");
                oppVoucherFields.Add("TCBankAccount_Name", "BankAccountDTO.Name");
                oppVoucherFields.Add("TCBankAccount_BankNo", "BankAccountDTO.BankNo");
                oppVoucherFields.Add("DealDirection_ID", "EI.ID");
                oppVoucherFields.Add("DealDirection_Code", "EI.Code");
                oppVoucherFields.Add("DealDirection_Name", "EI.Name");
                oppVoucherFields.Add("amount", "amount");
                oppVoucherFields.Add("serviceChargeAmount", "serviceChargeAmount");
                oppVoucherFields.Add("DealTime", "DealTime");
                oppVoucherFields.Add("balance", "balance");
                oppVoucherFields.Add("dealSerialNumber", "dealSerialNumber");
                oppVoucherFields.Add("UserDefField", "''");
                oppVoucherFields.Add("CheckState_ID", "EI1.ID");
                oppVoucherFields.Add("CheckState_Code", "EI1.Code");
                oppVoucherFields.Add("CheckState_Name", "EI1.Name");
                oppVoucherFields.Add("checkerId", "checkerId");
                oppVoucherFields.Add("checker", "checker");
                oppVoucherFields.Add("ProduceState_ID", "EI2.ID");
                oppVoucherFields.Add("ProduceState_Code", "EI2.Code");
                oppVoucherFields.Add("ProduceState_Name", "EI2.Name");
                oppVoucherFields.Add("produceTime", "produceTime");
                oppVoucherFields.Add("producerId", "producerId");
                oppVoucherFields.Add("producer", "producer");
                oppVoucherFields.Add("TS", oppDtoName + ".TS");
                oppVoucherFields.Add("CheckAccountBatchNum", "OppTcVoucherContrast.CheckAccountBatchNum");

        }
            else if (oppVoucher == "TOPSFWLDZC")
            {//对账凭证为物流账单
                // Logistics statement columns use bare names, with "''" for fields that have no
                // column.
                oppVoucherFields.Add("ID", "ID");
                oppVoucherFields.Add("LogSerialNumber", "''");
                oppVoucherFields.Add("VoucherDate", "VoucherDate");
                oppVoucherFields.Add("SendDate", "postDate");
                oppVoucherFields.Add("SysVoucherCode", "sysVoucherCode");
                oppVoucherFields.Add("Partner", "partnerName");
                oppVoucherFields.Add("idPartner", "''");
                oppVoucherFields.Add("LogisticsNetwork", "logisticsNet");
                oppVoucherFields.Add("idLogisticsNetwork", "''");
                oppVoucherFields.Add("VoucherType", "voucherType");
                oppVoucherFields.Add("idVoucherType", "''");
                oppVoucherFields.Add("LogisticsStatus", "logisticsStatus");
                oppVoucherFields.Add("TransDocNo", "trackingNumber");
                oppVoucherFields.Add("CpDistrict", "otherRegion");
                oppVoucherFields.Add("CpAccountNo", "otherBankAccount");
                oppVoucherFields.Add("CpAccountName", "otherAccountName");
                oppVoucherFields.Add("RealAgencyAmount", "proxyCollectionCrAmount");
                oppVoucherFields.Add("ServiceFee", "serviceFee");
                oppVoucherFields.Add("PayAmount", "apAmount");
                oppVoucherFields.Add("Handler", "handler");
                oppVoucherFields.Add("idHandler", "''");
                oppVoucherFields.Add("RecDisPerson", "dispatcher");
                oppVoucherFields.Add("LogisticsBusiType_ID", "EI1.ID");
                oppVoucherFields.Add("LogisticsBusiType_Code", "EI1.Code");
                oppVoucherFields.Add("LogisticsBusiType_Name", "EI1.Name");
                oppVoucherFields.Add("CheckState_ID", "EI2.ID");
                oppVoucherFields.Add("CheckState_Code", "EI2.Code");
                oppVoucherFields.Add("CheckState_Name", "EI2.Name");
                oppVoucherFields.Add("CheckTime", "checkTime");
                oppVoucherFields.Add("Checker", "checkerName");
                oppVoucherFields.Add("CheckerId", "checkerId");
                oppVoucherFields.Add("ProduceState_ID", "EI3.ID");
                oppVoucherFields.Add("ProduceState_Code", "EI3.Code");
                oppVoucherFields.Add("ProduceState_Name", "EI3.Name");
                oppVoucherFields.Add("ProduceTime", "produceTime");
                oppVoucherFields.Add("Producer", "producerName");
                oppVoucherFields.Add("idProducer", "producerId");
                oppVoucherFields.Add("PartnerConfirmState_ID", "EI4.ID");
                oppVoucherFields.Add("PartnerConfirmState_Code", "EI4.Code");
                oppVoucherFields.Add("PartnerConfirmState_Name", "EI4.Name");
                oppVoucherFields.Add("PartnerConfirmTime", "ConfirmTime");
                oppVoucherFields.Add("PartnerConfirmPerson", "ConfirmerName");
                oppVoucherFields.Add("CheckAccountBatchNum", "ConfirmerId");

            }

        }
        /// <summary>
        /// 内部往来参与查询的字段
        /// </summary>
        /// <returns></returns>
        private  void SetTCVoucherSelectFields()
        {
            // Only receive and payment vouchers get columns; other names leave the select as just
            // "select ".
            if (tCVoucher == "ArapPaymentVoucher" || tCVoucher == "ArapReceiveVoucher")
            {

                tCVoucherFields.Add("VoucherDate", "ArapReceivePaymentDTO.VoucherDate");
                tCVoucherFields.Add("idPartner", "ArapReceivePaymentDTO.idPartner");
                tCVoucherFields.Add("Partner_ID", "PartnerDTO.ID");
                tCVoucherFields.Add("Partner_Code", "PartnerDTO.Code");
                tCVoucherFields.Add("Partner_Name", "PartnerDTO.Name");
                tCVoucherFields.Add("VoucherCode", "ArapReceivePaymentDTO.Code");
                tCVoucherFields.Add("ID", "ArapReceivePaymentDTO.ID");
                // Literal type ID, the same 92/95 choice made in the from clause's voucher type
                // join.
                tCVoucherFields.Add("idVoucherType", tCVoucher == "ArapReceiveVoucher" ? "92" : "95");
                tCVoucherFields.Add("VoucherType_ID", "VoucherTypeDTO.ID");
                tCVoucherFields.Add("VoucherType_Code", "VoucherTypeDTO.Code");
                tCVoucherFields.Add("VoucherType_Name", "VoucherTypeDTO.Name");
                tCVoucherFields.Add("HeadTotalAmount", "ArapReceivePaymentDTO.origAmount");
                tCVoucherFields.Add("CheckState_ID", "EI.ID");
                tCVoucherFields.Add("CheckState_Code", "EI.Code");
                tCVoucherFields.Add("CheckState_Name", "EI.Name");
                tCVoucherFields.Add("checkerId", "ArapReceivePaymentDTO.beiCheckerId");
                tCVoucherFields.Add("checker", "ArapReceivePaymentDTO.beiChecker");
                tCVoucherFields.Add("CheckTime", "ArapReceivePaymentDTO.beiCheckTime");
                // Comes from the left-joined contrast table, so it is null for vouchers that have
                // no contrast row.
                tCVoucherFields.Add("CheckAccountBatchNum", "OppTcVoucherContrast.CheckAccountBatchNum");
            }
        }

    }
}
