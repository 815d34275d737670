/*
 * Reads voucher, DTO and reconciliation metadata, mostly by running single-row SQL queries on a
 * DBSession and returning one column as a string, or an empty string when no row matches. Caller
 * strings are put into the SQL text after SqlEscape, and caller-chosen column names after
 * SqlQuoteIdentifier. Voucher definitions come from IVoucherService, DTO metadata from ORM and
 * state items from IEnumService, and several helpers chain these, for example voucher name to DTO
 * name to table name. The reconciliation state readers take a scheme ID, a voucher ID, an optional
 * detail ID and a side switch, where exactly "Opp" selects the business-side columns and any other
 * value the financial side.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.IR.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IR.BP
{
    /// <summary>
    /// Holds name constants that pair each document kind with its voucher name, DTO name, table,
    /// amount column and default detail-collection name, plus lookup methods; the class has no
    /// fields, and each call obtains its own session or service. Some constants share values: the
    /// dispatch and purchase-receive documents map to the same DTO name and table, and several
    /// amount columns are identical, so code branching on these strings alone cannot tell such
    /// documents apart.
    /// </summary>
    public class IRHelper
    {
        #region 初始化单据默认值参数

        /// <summary>
        /// 凭单名称常量 银行流水凭证名称
        /// </summary>
        public const string VoucherName_OppBankFlowVoucherName = "BankAccountStatement";

        /// <summary>
        /// 凭单名称常量 物流稽查单凭证名称
        /// </summary>
        public const string VoucherName_OppLogisticsVoucherName = "TOPSFWLDZC";

        /// <summary>
        /// 凭单名称常量 应收款单
        /// </summary>
        public const string VoucherName_TCArapReiciveVoucherName = "ArapReceiveVoucher";

        /// <summary>
        /// 凭单名称常量 应付款单
        /// </summary>
        public const string VoucherName_TCArapPaymentVoucherName = "ArapPaymentVoucher";

        /// <summary>
        /// 凭单名称常量 销售发货单
        /// </summary>
        public const string VoucherName_TCSaleDeliveryVoucherName = "SaleDelivery";

        /// <summary>
        /// 凭单名称常量 销售发票
        /// </summary>
        public const string VoucherName_TcSaleInvoiceVoucherName = "SaleInvoice";

        /// <summary>
        /// 凭单名称常量 采购到货单
        /// </summary>
        public const string VoucherName_TcPurchaseArrivalVoucherName = "PuArrival";

        /// <summary>
        /// 凭单名称常量 采购发票
        /// </summary>
        public const string VoucherName_TcPurchaseInvoiceVoucherName = "PurchaseInvoice";

        /// <summary>
        /// 凭单名称常量 发货单
        /// </summary>
        public const string VoucherName_TCSaleDispatchVoucherName = "SaleDispatchVoucher";

        /// <summary>
        /// 凭单名称常量 采购入库单
        /// </summary>
        public const string VoucherName_TcPurchaseReceiveVoucherName = "PurchaseReceiveVoucher";

        /// <summary>
        /// 凭单名称常量 费用单
        /// </summary>
        public const string VoucherName_TCExpenseVoucherName = "ExpenseVoucher";



        /// <summary>
        /// dto名称常量 银行流水DTO名称
        /// </summary>
        public const string DtoName_OppBankFlowDtoName = "BEIBankAccountStatementDTO";

        /// <summary>
        /// dto名称常量 物流稽查单凭证名称
        /// </summary>
        public const string DtoName_OppLogisticsDtoName = "IRLogisticsStatementDTO";

        /// <summary>
        /// dto名称常量 收付款单名称
        /// </summary>
        public const string DtoName_TCArapRecPayDtoName = "ArapReceivePaymentDTO";

        /// <summary>
        /// dto名称常量 销售发货单
        /// </summary>
        public const string DtoName_TcSaleDeliveryDtoName = "SaleDeliveryDTO";

        /// <summary>
        /// dto名称常量 销售发票
        /// </summary>
        public const string DtoName_TcSaleInvoiceDtoName = "SaleInvoiceDTO";

        /// <summary>
        /// dto名称常量 采购到货单
        /// </summary>
        public const string DtoName_TcPurchaseArrivalDtoName = "PurchaseArrivalDTO";

        /// <summary>
        /// dto名称常量 采购发票
        /// </summary>
        public const string DtoName_TcPurchaseInvoiceDtoName = "PurchaseInvoiceDTO";

        /// <summary>
        /// dto名称常量 发货单
        /// </summary>
        public const string DtoName_TcSaleDispatchDtoName = "RDRecordDTO";

        /// <summary>
        /// dto名称常量 采购入库单
        /// </summary>
        public const string DtoName_TcPurchaseReceiveDtoName = "RDRecordDTO";

        /// <summary>
        /// dto名称常量 费用单名称
        /// </summary>
        public const string DtoName_TcExpenseVoucherDtoName = "ExpenseVoucherDTO";



        /// <summary>
        /// 表名名称常量 银行流水表名名称
        /// </summary>
        public const string TableName_OppBankFlowTableName = "BEI_BankAccountStatement";

        /// <summary>
        /// 表名名称常量 物流稽查单凭证名称
        /// </summary>
        public const string TableName_OppLogisticsTableName = "IR_LogisticsStatement";

        /// <summary>
        /// 表名名称常量 收付款单名称
        /// </summary>
        public const string TableName_TCArapRecPayTableName = "ARAP_ReceivePayment";

        /// <summary>
        /// 表名名称常量 销售发货单
        /// </summary>
        public const string TableName_TcSaleDeliveryTableName = "SA_SaleDelivery";

        /// <summary>
        /// 表名名称常量 销售发票
        /// </summary>
        public const string TableName_TcSaleInvoiceTableName = "SA_SaleInvoice";

        /// <summary>
        /// 表名名称常量 采购到货单
        /// </summary>
        public const string TableName_TcPurchaseArrivalTableName = "PU_PurchaseArrival";

        /// <summary>
        /// 表名名称常量 采购发票
        /// </summary>
        public const string TableName_TcPurchaseInvoiceTableName = "PU_PurchaseInvoice";

        /// <summary>
        /// 表名名称常量 发货单
        /// </summary>
        public const string TableName_TcSaleDispatchTableName = "ST_RDRecord";

        /// <summary>
        /// 表名名称常量 采购入库单
        /// </summary>
        public const string TableName_TcPurchaseReceiveTableName = "ST_RDRecord";

        /// <summary>
        /// 表名名称常量 费用单名称
        /// </summary>
        public const string TableName_TcExpenseVoucherTableName = "CS_ExpenseVoucher";
        

        #region 金额字段
        /// <summary>
        /// 表名名称常量 银行流水表金额字段
        /// </summary>
        public const string AmountField_OppBankFlow = "Amount";

        /// <summary>
        /// 表名名称常量 物流稽查单凭证金额字段
        /// </summary>
        public const string AmountField_OppLogistics = "ApAmount";

        /// <summary>
        /// 表名名称常量 收付款单金额字段
        /// </summary>
        public const string AmountField_TCArapRecPay = "DetailOrigAmount";

        /// <summary>
        /// 表名名称常量 销售发货单金额字段
        /// </summary>
        public const string AmountField_TcSaleDelivery = "DetailOrigTaxAmount";

        /// <summary>
        /// 表名名称常量 销售发票金额字段
        /// </summary>
        public const string AmountField_TcSaleInvoice = "DetailOrigTaxAmount";

        /// <summary>
        /// 表名名称常量 采购到货单金额字段
        /// </summary>
        public const string AmountField_TcPurchaseArrival = "DetailOrigTaxAmount";

        /// <summary>
        /// 表名名称常量 采购发票金额字段
        /// </summary>
        public const string AmountField_TcPurchaseInvoice = "DetailOrigTaxAmount";

        /// <summary>
        /// 表名名称常量 发货单金额字段
        /// </summary>
        public const string AmountField_TcSaleDispatch = "DetailOrigAmount";

        /// <summary>
        /// 表名名称常量 采购入库单
        /// </summary>
        public const string AmountField_TcPurchaseReceive = "DetailOrigAmount";

        /// <summary>
        /// 表名名称常量 费用单金额字段
        /// </summary>
        public const string AmountField_TcExpenseVoucher = "DetailOrigAmount";


        #endregion 金额字段



        #region 收付 ，就是收款单C，付款单B

        /// <summary>
        /// 应收单A
        /// </summary>
        public const string IRArapReceiveVoucher_A = "A";

        /// <summary>
        /// 应付单B
        /// </summary>
        public const string IRArapReceiveVoucher_B = "B";

        /// <summary>
        /// 收付款单C
        /// </summary>
        public const string IRArapReceiveVoucher_C = "C";


        #endregion

        #region 财务单据，单据表体的默认名称

        /// <summary>
        /// 应收单表体名称 ArapMultiSettleDetails
        /// </summary>
        public const string defaultDetailsName_ArapReceiveVoucher = "ArapMultiSettleDetails";

        /// <summary>
        /// 应付单表体名称 ArapMultiSettleDetails
        /// </summary>
        public const string defaultDetailsName_ArapPaymentVoucher = "ArapMultiSettleDetails";

        /// <summary>
        /// 费用单表体名称 Details
        /// </summary>
        public const string defaultDetailsName_ExpenseVoucher = "Details";

        /// <summary>
        /// 发货单表体名称 RDRecordDetails
        /// </summary>
        public const string defaultDetailsName_SaleDispatchVoucher = "RDRecordDetails";

        /// <summary>
        /// 采购入库单表体名称 RDRecordDetails
        /// </summary>
        public const string defaultDetailsName_PurchaseReceiveVoucher = "RDRecordDetails";

        /// <summary>
        /// 销售发货单表体名称 SaleDeliveryDetails
        /// </summary>
        public const string defaultDetailsName_SaleDelivery = "SaleDeliveryDetails";

        /// <summary>
        /// 销售发票表体名称 SaleInvoiceDetails
        /// </summary>
        public const string defaultDetailsName_SaleInvoice = "SaleInvoiceDetails";

        /// <summary>
        /// 采购到货单表体名称 Details
        /// </summary>
        public const string defaultDetailsName_PuArrival = "Details";

        /// <summary>
        /// 采购发票表体名称 PurchaseInvoiceDetails
        /// </summary>
        public const string defaultDetailsName_PurchaseInvoice = "PurchaseInvoiceDetails";

        /// <summary>
        /// 银行流水表体名称
        /// 没有表体
        /// </summary>
        public const string defaultDetailsName_BankAccountStatement = "";



        /// <summary>
        /// 费用项目
        /// </summary>
        public const string defaultValue_ExpenseItem = "ExpenseItem";

        /// <summary>
        /// 单据类型
        /// </summary>
        public const string defaultValue_BillType = "BillType";

        /// <summary>
        /// 税率
        /// </summary>
        public const string defaultValue_TaxRate = "TaxRate";

        /// <summary>
        /// 结算方式
        /// </summary>
        public const string defaultValue_SettleStyle = "SettleStyle";

        /// <summary>
        /// 银行账号
        /// </summary>
        public const string defaultValue_BankAccount = "BankAccount";

        /// <summary>
        /// 业务类型
        /// </summary>
        public const string defaultValue_BusiType = "BusiType";
        #endregion 财务单据，单据表体的默认名称

        #endregion 初始化单据默认值参数

        /// <summary>
        /// SQL字符串常量转义
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string SqlEscape(string value)
        {
            // Doubles every single quote so the value can sit inside a '...' SQL literal, so a'b
            // becomes a''b. A null input returns null, which string concatenation then turns into
            // an empty literal.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// SQL标识符（列名）转义
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private static string SqlQuoteIdentifier(string name)
        {
            // Wraps the name in square brackets and doubles any closing bracket inside it, so a]b
            // becomes [a]]b]; a null name yields [].
            return "[" + (name ?? string.Empty).Replace("]", "]]") + "]";
        }

        /// <summary>
        /// 判断字符串是否是日期类型
        /// </summary>
        /// <param name="strDate">需要判断的字符串</param>
        /// <returns>判断的布尔值</returns>
        public static bool IsDate(string strDate)
        {
            // DateTime.Parse follows the current culture's date formats, so the same text can pass
            // under one culture and fail under another; any exception, including the one a null
            // argument raises, becomes false.
            try
            {
                DateTime.Parse(strDate);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 获取本位币
        /// </summary>
        /// <returns></returns>
        public static CurrencyDTO GetNativeCurrencyDTO()
        {
            // Resolves the currency service on each call and returns what GetNative reports;
            // nothing is cached here.
            ICurrencyService icsi = Ufida.T.EAP.Aop.ServiceFactory.getService<ICurrencyService>();
            return icsi.GetNative();
        }

        /// <summary>
        /// 验证字符串 是否为空
        /// </summary>
        /// <param name="o">字符串</param>
        /// <param name="errorCode">错误码</param>
        public static void validIsNullOrEmpty(object o, string errorCode)
        {
            // Null, an empty string and whitespace-only text all count as empty; non-string
            // objects are judged by their ToString output, so an object whose ToString yields only
            // spaces also fails.
            if ((o == null) || (o.ToString().Trim() == string.Empty))
            {
                // Only the error code is passed; GetResourceValue in this class can later turn
                // such a code into display text.
                throw new BusinessException(errorCode);
            }
        }

        /// <summary>
        /// 使用事务执行SQL
        /// </summary>
        /// <param name="sql">要执行的SQL</param>
        /// <param name="dsName"></param>
        /// <returns></returns>
        public static UFTable GetData(string sql, string dsName)
        {
            // The empty table only holds the variable's place; it is replaced by the query result
            // before being returned.
            UFTable ut = new UFTable();
            // This is a user-controlled transaction session on the named data source, so the
            // begin, commit and close calls below are this method's responsibility.
            DBSession dbs = DBSessionFactory.getUserCtrlTranSession(dsName);
            try
            {
                // Begin, find and commit run in this order; if findTable throws, commit is skipped
                // and the exception reaches the caller unchanged through the rethrow.
                dbs.beginTransaction();
                ut = dbs.findTable(sql);
                dbs.commit();
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // Closing in finally releases the session whether the read succeeded or threw.
                dbs.close();
            }
            return ut;
        }

        /// <summary>
        /// 获取凭证相关的信息,这个方法会读取数据库.
        /// </summary>
        /// <param name="voucherName">凭证定义的名字，例如:SACustomer.</param>
        /// <returns>返回一个 凭证相关对象,获取失败返回空.</returns>
        public static VoucherInfo GetVoucherInfoByName(string voucherName)
        {
            // Each call asks IVoucherService again; no definition is cached in this class.
            IVoucherService ivs = Ufida.T.EAP.Aop.ServiceFactory.getService<IVoucherService>();
            return ivs.getVoucherInfo(voucherName);
        }

        /// <summary>
        /// 查找单据的主表字段值
        /// </summary>
        /// <param name="voucherName">单据名称</param>
        /// <param name="name">字段名称</param>
        /// <param name="fieldName">数据库字段</param>
        /// <returns></returns>
        public static string GetFieldValueOfVoucherTable(string voucherName, string name, string fieldName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            VoucherInfo voucherInfo = GetVoucherInfoByName(voucherName);
            UFTable table = new UFTable();
            // Finds the first eap_vouchertable row of the named voucher whose ParentFieldName
            // equals name; fieldName must be a column of eap_vouchertable, otherwise the row
            // indexer throws.
            table = dbs.findTable("select top 1 * from eap_vouchertable where VoucherID =(select id from eap_voucher where name = '" + SqlEscape(voucherName) + "') and ParentFieldName = '" + SqlEscape(name) + "'");
            if (table.DataTable.Rows.Count > 0)
            {
                // A DBNull cell converts to an empty string, which the caller cannot tell apart
                // from the no-row result below.
                return table.DataTable.Rows[0][fieldName].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取默认下的子表ParentFieldName
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static string GetVoucherTableParentFieldName(string voucherName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            // First step: read the detail-collection name configured for this voucher in
            // IR_Reconciliation_DefaultDetail; isnull turns a stored NULL into '' so the length
            // check below treats it as not configured.
            UFTable table = dbs.findTable("SELECT TOP 1 isnull(DetailsName,'') as DetailsName FROM dbo.IR_Reconciliation_DefaultDetail WHERE VoucherName = '" + SqlEscape(voucherName) + "'");
            string DetailsName = string.Empty;
            if (table.DataTable.Rows.Count > 0)
            {
                DetailsName = table.DataTable.Rows[0]["DetailsName"].ToString();
                // An empty configured name ends the method with an empty string, and the second
                // query is not run.
                if (DetailsName.Length > 0)
                {
                    // Second step: find the voucher's detail table whose name equals the
                    // configured name and return its ParentFieldName, the key that
                    // GetFieldValueOfVoucherTable and the detail branch of
                    // GetFieldNameOfVoucherInfoByName match against.
                    table = dbs.findTable("select top 1 * \r\n                                            from eap_VoucherTable\r\n                                            where VoucherID =(select top 1 id from eap_voucher where name = '" + SqlEscape(voucherName) + "') \r\n                                                and name = '" + SqlEscape(DetailsName) + "'");
                    if (table.DataTable.Rows.Count > 0)
                    {
                        return table.DataTable.Rows[0]["ParentFieldName"].ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 查找单据的字段值
        /// </summary>
        /// <param name="voucherName">单据名称</param>
        /// <param name="name">字段名称</param>
        /// <param name="detailTableName">表体名称</param>
        /// <returns></returns>
        public static string GetFieldNameOfVoucherInfoByName(string voucherName, string name, string detailTableName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            VoucherInfo voucherInfo = GetVoucherInfoByName(voucherName);
            UFTable table = new UFTable();
            // Only whether detailTableName is empty picks the branch: empty means a header control
            // in eap_VoucherControls, anything else a detail column. A null detailTableName throws
            // NullReferenceException here.
            if (detailTableName.Length == 0)
            {
                // Header branch: returns the FieldName of the voucher's first control whose name
                // equals name.
                table = dbs.findTable("select top 1 * from eap_VoucherControls where VoucherID =(select id from eap_voucher where name = '" + SqlEscape(voucherName) + "') and name = '" + SqlEscape(name) + "'");
                if (table.DataTable.Rows.Count > 0)
                {
                    return table.DataTable.Rows[0]["FieldName"].ToString();
                }
            }
            else
            {
                // Detail branch: name is matched both against the detail table's ParentFieldName
                // and against the column's name, and that column's FieldName is returned.
                table = dbs.findTable("select top 1 * \r\n                                            from eap_VoucherTableColumn \r\n                                            where VoucherID =(select top 1 id from eap_voucher where name = '" + SqlEscape(voucherName) + "') \r\n                                                and tableid  = (select top 1 id from eap_vouchertable where VoucherID =(select top 1 id from eap_voucher where name = '" + SqlEscape(voucherName) + "') and ParentFieldName = '" + SqlEscape(name) + "') \r\n                                                and name = '" + SqlEscape(name) + "'");
                if (table.DataTable.Rows.Count > 0)
                {
                    return table.DataTable.Rows[0]["FieldName"].ToString();
                }
            }
            // Either branch falls back to an empty string when no row matches.
            return string.Empty;
        }

        /// <summary>
        /// 查找耗时DTO
        /// </summary>
        /// <param name="dtoName"></param>
        /// <returns></returns>
        public static DTOInfo GetDTOInfoByName(string dtoName)
        {
            // Passes true as the second ORM argument; GetTableNameByDtoName calls the one-argument
            // overload instead.
            return ORM.getDTOInfoByName(dtoName, true);
        }

        /// <summary>
        /// 获取DTO元数据(含属性)
        /// </summary>
        /// <param name="id">DTO ID</param>
        /// <returns>返回DTO元数据</returns>
        public static DTOInfo GetDTOInfoByID(string id)
        {
            return ORM.getDTOInfo(id);
        }

        /// <summary>
        /// 获取dto字段属性
        /// </summary>
        /// <param name="dtoName">dto名称</param>
        /// <param name="fieldName">字段名称</param>
        /// <returns></returns>
        public static string GetDtoPropertyTypeByFieldName(string dtoName, string fieldName)
        {
            DTOInfo dtoInfo = GetDTOInfoByName(dtoName);
            // ORM resolves the property here only to obtain its Id, which is then used to read the
            // raw eap_DTOProperty row.
            DTOPropertyInfo dtoPropertyInfo = ORM.getDTOPropertyInfo(dtoInfo, fieldName);
            DBSession dbs = DBSessionFactory.getDBSession();
            // The Id is appended to the SQL without quotes; the stored type column of that row is
            // returned, or an empty string when no row exists.
            UFTable table = dbs.findTable("select top 1 * from eap_DTOProperty where id =" + dtoPropertyInfo.Id);
            if (table.DataTable.Rows.Count > 0)
            {
                return table.DataTable.Rows[0]["type"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取dto字段属性
        /// </summary>
        /// <param name="dtoName">dto名称</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="columnName">列名</param>
        /// <returns></returns>
        public static string GetDtoPropertyInfoByFieldName(string dtoName, string fieldName, string columnName)
        {
            DTOInfo dtoInfo = GetDTOInfoByName(dtoName);
            DTOPropertyInfo dtoPropertyInfo = ORM.getDTOPropertyInfo(dtoInfo, fieldName);
            DBSession dbs = DBSessionFactory.getDBSession();
            // Same lookup as GetDtoPropertyTypeByFieldName, but the caller names the
            // eap_DTOProperty column to return; a name that is not a column of that table makes
            // the row indexer throw.
            UFTable table = dbs.findTable("select top 1 * from eap_DTOProperty where id =" + dtoPropertyInfo.Id);
            if (table.DataTable.Rows.Count > 0)
            {
                return table.DataTable.Rows[0][columnName].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取dto属性子dto名称
        /// </summary>
        /// <param name="dtoName"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string GetChildDtoName(string dtoName, string fieldName)
        {
            DTOInfo dtoInfo = GetDTOInfoByName(dtoName);
            DTOPropertyInfo dtoPropertyInfo = ORM.getDTOPropertyInfo(dtoInfo, fieldName);
            DBSession dbs = DBSessionFactory.getDBSession();
            // The property row's idToDTO points at the DTO the property refers to; the nested
            // query follows that link and returns that DTO's Name, or an empty string when no such
            // DTO row exists.
            UFTable table = dbs.findTable("select top 1 * from eap_DTO where id = (select top 1 idToDTO from eap_DTOProperty where id =" + dtoPropertyInfo.Id + ")");
            if (table.DataTable.Rows.Count > 0)
            {
                return table.DataTable.Rows[0]["Name"].ToString();
            }
            return string.Empty;
        }
        /// <summary>
        /// 获取dto字段属性
        /// </summary>
        /// <param name="dtoName">dto名称</param>
        /// <param name="fieldName">字段名称</param>
        /// <param name="fromProperty">FromProperty</param>
        /// <param name="toProperty">ToProperty</param>
        public static void GetDtoPropertyInfoByFieldName(string dtoName, string fieldName, out string fromProperty, out string toProperty)
        {
            DTOInfo dtoInfo = GetDTOInfoByName(dtoName);
            DTOPropertyInfo dtoPropertyInfo = ORM.getDTOPropertyInfo(dtoInfo, fieldName);
            DBSession dbs = DBSessionFactory.getDBSession();
            // FromProperty and ToProperty come from the same property row in one query.
            UFTable table = dbs.findTable("select top 1 * from eap_DTOProperty where id =" + dtoPropertyInfo.Id);
            if (table.DataTable.Rows.Count > 0)
            {
                fromProperty = table.DataTable.Rows[0]["FromProperty"].ToString();
                toProperty = table.DataTable.Rows[0]["ToProperty"].ToString();
            }
            else
            {
                // Both out values are set to empty strings when the row is missing, so callers
                // always receive assigned values.
                fromProperty = string.Empty;
                toProperty = string.Empty;
            }
        }

        /// <summary>
        /// 根据凭证名称得到凭证
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static VoucherTypeDTO GetVoucherTypeDTOByVoucherName(string voucherName)
        {
            int recordCount;
            // Builds a filter expression on VoucherTypeDTO.VoucherName and asks the voucher type
            // service for the first match; the record count it reports is discarded and the result
            // is cast to VoucherTypeDTO.
            return (VoucherTypeDTO)ServiceFactory.getService<IVoucherTypeService>().FindFirst(out recordCount, new VoucherTypeDTO(), "VoucherTypeDTO.VoucherName = '" + SqlEscape(voucherName) + "'", 0);
        }

        /// <summary>
        /// 获取基础凭证信息
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public Dictionary<string, Object> getVoucherInfo(string voucherName)
        {
            // This is an instance method, unlike the rest of the class. The result holds the
            // entries keyValuesControls and keyValuesColumns only when the voucher exists;
            // otherwise an empty dictionary is returned rather than null.
            Dictionary<string, Object> vouKeyInfo = new Dictionary<string, Object>();
            var vou = ServiceFactory.getService<IVoucherService>().getVoucherInfo(voucherName);
            if (vou != null)
            {
                Dictionary<string, LabelControlInfo> keyValuesControls = new Dictionary<string, LabelControlInfo>();
                Dictionary<string, TableColumnInfo> keyValuesColumns = new Dictionary<string, TableColumnInfo>();
                foreach (LabelControlInfo conItem in vou.LabelControls)
                {
                    // Header controls are keyed by Name; two controls with the same name make
                    // Dictionary.Add throw ArgumentException.
                    keyValuesControls.Add(conItem.Name, conItem);
                }
                foreach (TableInfo tabItem in vou.Tables)
                {
                    foreach (TableColumnInfo footItem in tabItem.Columns)
                    {
                        // Columns are keyed by the table's Name, a dot and the column's Name, so a
                        // table T with column Amount gives T.Amount; getVoucherInfoToKeys uses the
                        // table's ParentFieldName as the prefix instead.
                        keyValuesColumns.Add(tabItem.Name + "." + footItem.Name, footItem);
                    }
                }
                vouKeyInfo.Add("keyValuesControls", keyValuesControls);
                vouKeyInfo.Add("keyValuesColumns", keyValuesColumns);
            }
            return vouKeyInfo;
        }

        public static Dictionary<string, VoucherDetailsInfo> getVoucherInfoToKeys(string voucherName)
        {
            // Stays null when the voucher is not found, unlike getVoucherInfo, which returns an
            // empty dictionary; callers must check for null.
            Dictionary<string, VoucherDetailsInfo> dicVouKeyInfo = null;
            var vou = ServiceFactory.getService<IVoucherService>().getVoucherInfo(voucherName);
            if (vou != null)
            {
                dicVouKeyInfo = new Dictionary<string, VoucherDetailsInfo>();
                // Each header control becomes a VoucherDetailsInfo carrying its title, field type,
                // database field name, default value, enum name and reference DTO name, keyed by
                // the bare control name.
                foreach (LabelControlInfo conItem in vou.LabelControls)
                {
                    VoucherDetailsInfo vouInfo = new VoucherDetailsInfo();
                    vouInfo.IsHead = true;
                    vouInfo.Name = conItem.Name;
                    vouInfo.Title = conItem.Title;
                    vouInfo.FieldType = conItem.FieldType;
                    vouInfo.FieldName = conItem.FieldName;
                    vouInfo.FieldValue = conItem.DefaultValue;
                    // Header entries get an empty TableInfoName, while detail entries below carry
                    // their table's ParentFieldName.
                    vouInfo.TableInfoName = string.Empty;
                    vouInfo.Source = conItem.Name;
                    vouInfo.EnumName = conItem.EnumName;
                    vouInfo.RefDTOName = conItem.RefDTOName;
                    dicVouKeyInfo.Add(conItem.Name, vouInfo);
                }
                foreach (TableInfo tabItem in vou.Tables)
                {
                    foreach (TableColumnInfo footItem in tabItem.Columns)
                    {
                        VoucherDetailsInfo vouInfo = new VoucherDetailsInfo();
                        vouInfo.IsHead = true;
                        vouInfo.Name = footItem.Name;
                        vouInfo.Title = footItem.Title;
                        vouInfo.FieldType = footItem.FieldType;
                        vouInfo.FieldName = footItem.FieldName;
                        vouInfo.FieldValue = footItem.DefaultValue;
                        // TableInfoName holds the same ParentFieldName that prefixes the key.
                        vouInfo.TableInfoName = tabItem.ParentFieldName;
                        vouInfo.Source = footItem.Name;
                        vouInfo.EnumName = footItem.EnumName;
                        vouInfo.RefDTOName = footItem.RefDtoName;
                        // Detail keys are ParentFieldName, a dot and the column name, such as
                        // Details.Amount; a repeated column, or a header control with exactly that
                        // name, makes Add throw ArgumentException.
                        dicVouKeyInfo.Add(tabItem.ParentFieldName + "." + footItem.Name, vouInfo);
                    }
                }
            }
            return dicVouKeyInfo;
        }

        public static string GetResourceValue(BusinessException ex)
        {
            try
            {

                var code = ex.ErrorCode;
                // Codes without an underscore are returned unchanged, with no resource lookup.
                if (code.IndexOf('_') < 0) return ex.ErrorCode;
                // The part before the first underscore names the resource group and the whole code
                // is the key: for AB_001 the group is AB and the key AB_001.
                var result = BapResourceHelper.GetGlobalResourceText(code.Substring(0, code.IndexOf('_')), code);
                // Empty or whitespace resource text makes the code itself the format string; in
                // both cases OperatingValue fills placeholders such as {0}.
                return string.Format(string.IsNullOrWhiteSpace(result) ? code : result, ex.OperatingValue);
            }
            catch
            {
                // Any failure, such as a malformed format string or a null ErrorCode (which then
                // returns null), yields the raw ErrorCode instead of an exception.
                return ex.ErrorCode;
            }
        }

        /// <summary>
        /// 根据业务单据凭证及财务单据凭证 获取无缝处理生成凭证配置
        /// </summary>
        /// <param name="oppVoucher"></param>
        /// <param name="tcVoucher"></param>
        /// <returns></returns>
        public static string GetFieldValueOfOppTcVoucherContrastViewSetCode(string oppVoucher, string tcVoucher, string Field)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            // Selects the configuration row for this business and financial voucher pair; Field is
            // only used to index the result, so it must be a column of
            // IR_OppTcVoucherContrastViewSetCode or the indexer throws.
            UFTable table = dbs.findTable("select * from IR_OppTcVoucherContrastViewSetCode where OppVoucher = '" + SqlEscape(oppVoucher) + "' and TcVoucher = '" + SqlEscape(tcVoucher) + "'");
            if (table.DataTable.Rows.Count > 0)
            {
                // When several rows match, which one is first is not fixed, since the query has no
                // ORDER BY.
                return table.DataTable.Rows[0][Field].ToString();
            }
            return string.Empty;
        }



        #region 物流稽查单凭证控件代码

        /// <summary>
        /// 根据物流稽查单凭证名称获取Dto名称
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static string GetDtoNameByVoucherName(string voucherName)
        {

            // Reads DtoName from the voucher definition; a null definition makes this throw
            // NullReferenceException.
            return GetVoucherInfoByName(voucherName).DtoName;
        }

        /// <summary>
        /// 根据物流凭证名称获取数据库名称
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static string GetTableNameByVoucherName(string voucherName)
        {
            // Chains voucher name to DTO name to DTO metadata and returns the mapped table, so the
            // voucher definition and the ORM metadata must both be present.
            DTOInfo info = GetDTOInfoByName(GetDtoNameByVoucherName(voucherName));
            return info.TableName;
        }

        /// <summary>
        /// 根据物流Dto名称获取数据库名称
        /// </summary>
        /// <param name="dtoName"></param>
        /// <returns></returns>
        public static string GetTableNameByDtoName(string dtoName)
        {
            // Calls ORM directly with the one-argument overload rather than going through
            // GetDTOInfoByName.
            DTOInfo info = ORM.getDTOInfoByName(dtoName);
            return info.TableName;
        }

        /// <summary>
        /// 根据物流凭证 获取物流稽查单凭证表体对应的Dto属性中的字段名称
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="dtoName"></param>
        /// <param name="detailName"></param>
        /// <returns></returns>
        public static string GetDtoDetailsColsName(string voucherName, string dtoName, string detailName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            VoucherInfo voucherInfo = GetVoucherInfoByName(voucherName);
            string childDto = string.Empty;
            // Scans the voucher's detail tables for the first whose Name equals detailName and
            // keeps its DtoName; with no match childDto stays empty.
            foreach (TableInfo table in voucherInfo.Tables)
            {
                if (table.Name == detailName)
                {
                    childDto = table.DtoName;
                    break;
                }
            }
            // Finds the property of the parent DTO whose idToDTO points at the detail DTO, that is
            // the property linking the two, and returns its Name; if either DTO name has no
            // eap_dto row the comparison matches nothing and an empty string is returned.
            UFTable propertyTable = dbs.findTable(@"SELECT TOP 1 * FROM dbo.eap_DTOProperty 
                                                  WHERE idDTO = (SELECT id FROM eap_dto WHERE name = '" + SqlEscape(dtoName) + @"') 
                                                    AND idToDTO = (SELECT id FROM dbo.eap_DTO WHERE name = '" + SqlEscape(childDto) + @"')");
            if (propertyTable.DataTable.Rows.Count > 0)
            {
                return propertyTable.DataTable.Rows[0]["Name"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据物流凭证名称 获取物流稽查单凭证表体对应的数据库名称
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="detailName"></param>
        /// <returns></returns>
        public static string GetDtoDetailsTableName(string voucherName, string detailName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            VoucherInfo voucherInfo = GetVoucherInfoByName(voucherName);
            string dtoName = string.Empty;
            // Same detail-table scan as GetDtoDetailsColsName; the DTO name found is then looked
            // up in eap_Dto.
            foreach (TableInfo table in voucherInfo.Tables)
            {
                if (table.Name == detailName)
                {
                    dtoName = table.DtoName;
                    break;
                }
            }
            UFTable dtoTable = dbs.findTable(@"SELECT TOP 1 * FROM dbo.eap_Dto WHERE Name = '" + SqlEscape(dtoName) + "'");
            if (dtoTable.DataTable.Rows.Count > 0)
            {
                // Returns the database table that eap_Dto records for the detail DTO.
                return dtoTable.DataTable.Rows[0]["TableName"].ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据凭证 获取物流稽查单匹配的Key的来源的Dto名称
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="detailName"></param>
        /// <returns></returns>
        public static string GetDtoDetailsDtoName(string voucherName, string detailName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            VoucherInfo voucherInfo = GetVoucherInfoByName(voucherName);
            string dtoName = string.Empty;
            // Only the in-memory voucher definition is consulted here.
            foreach (TableInfo table in voucherInfo.Tables)
            {
                if (table.Name == detailName)
                {
                    dtoName = table.DtoName;
                    break;
                }
            }
            // Returns the matching detail table's DtoName, or an empty string when no table's Name
            // equals detailName.
            return dtoName;
        }

        /// <summary>
        /// 切割字符串 用于匹配value调用源
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static Dictionary<string, string> SplitField(string fieldName)
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            string value = string.Empty;
            string key = string.Empty;
            // Keeps splitting while an operator appears after the first character; an operator at
            // index 0 is never taken as one, because the test needs IndexOf greater than 0 and
            // IndexOfAny starts at index 1, so in -a+b the leading minus stays part of the first
            // operand. A null fieldName throws NullReferenceException.
            while (fieldName.IndexOf("+") > 0 || fieldName.IndexOf("-") > 0 || fieldName.IndexOf("*") > 0 || fieldName.IndexOf("/") > 0)
            {
                // Each pass cuts off the text before the next operator as an operand, records that
                // operator, and continues with the rest.
                int pos = fieldName.IndexOfAny(new char[] { '+', '-', '*', '/' }, 1);
                key = fieldName.Substring(pos, 1);
                value = fieldName.Substring(0, pos);
                fieldName = fieldName.Substring(pos + 1);
                // The operand text is the key and the operator that follows it is the value. Trace
                // for a+b*c: the first pass adds a with +, leaving b*c; the second adds b with *,
                // leaving c. A repeated operand, as in a+a, makes Add throw ArgumentException.
                dictionary.Add(value, key);
            }
            if (dictionary.Count > 0)
            {
                // The last operand has no following operator, so it is stored with an empty value;
                // a+b*c ends as a with +, b with *, and c with empty.
                dictionary.Add(fieldName, string.Empty);
            }
            else
            {
                // With no operator found, the whole text maps to key, which still holds its
                // initial empty string, so -5 or a plain field name becomes one entry with an
                // empty value.
                dictionary.Add(fieldName, key);
            }
            return dictionary;
        }

        /// <summary>
        /// 是否包含的运算符
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static bool HaveOperatorChar(string fieldName)
        {
            // Uses the same test as the SplitField loop, so the two agree: a+b gives true, while
            // -a and a plain name give false because an operator at index 0 is ignored.
            if (fieldName.IndexOf("+") > 0 || fieldName.IndexOf("-") > 0 || fieldName.IndexOf("*") > 0 || fieldName.IndexOf("/") > 0)
            {
                return true;
            }
            return false;
        }

        #endregion 物流稽查单凭证控件代码


        #region 财务单据 费用单/应收/应付/银行流水

        /// <summary>
        /// 获取费用单表体表名
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static string GetDetailTableNameByVoucherName(string voucherName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            // Same first step as GetVoucherTableParentFieldName: read the configured detail name,
            // with NULL turned into '' so that an unconfigured voucher returns an empty string.
            UFTable table = dbs.findTable("SELECT TOP 1 isnull(DetailsName,'') as DetailsName FROM dbo.IR_Reconciliation_DefaultDetail WHERE VoucherName = '" + SqlEscape(voucherName) + "'");
            string DetailsName = string.Empty;
            if (table.DataTable.Rows.Count > 0)
            {
                DetailsName = table.DataTable.Rows[0]["DetailsName"].ToString();
                if (DetailsName.Length > 0)
                {
                    // Takes the DtoName of the voucher's detail table whose name equals the
                    // configured name, then returns that DTO's TableName from eap_dto.
                    table = dbs.findTable(@"select * from eap_dto where name in(
                                                select top 1 DtoName
                                                from eap_VoucherTable
                                                where VoucherID =(select top 1 id from eap_voucher where name = '" + SqlEscape(voucherName) + @"') 
                                                    and name = '" + SqlEscape(DetailsName) + @"')");
                    if (table.DataTable.Rows.Count > 0)
                    {
                        return table.DataTable.Rows[0]["TableName"].ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 获取费用单表体DTO
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static string GetDetailDtoNameByVoucherName(string voucherName)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            UFTable table = dbs.findTable("SELECT TOP 1 isnull(DetailsName,'') as DetailsName FROM dbo.IR_Reconciliation_DefaultDetail WHERE VoucherName = '" + SqlEscape(voucherName) + "'");
            string DetailsName = string.Empty;
            if (table.DataTable.Rows.Count > 0)
            {
                DetailsName = table.DataTable.Rows[0]["DetailsName"].ToString();
                if (DetailsName.Length > 0)
                {
                    // Unlike GetDetailTableNameByVoucherName, the configured name is matched
                    // against ParentFieldName here, not the table's name, and the DtoName is
                    // returned directly.
                    table = dbs.findTable(@"select top 1 DtoName
                                                from eap_VoucherTable
                                                where VoucherID =(select top 1 id from eap_voucher where name = '" + SqlEscape(voucherName) + @"') 
                                                    and ParentFieldName = '" + SqlEscape(DetailsName) + @"'");
                    if (table.DataTable.Rows.Count > 0)
                    {
                        return table.DataTable.Rows[0]["DtoName"].ToString();
                    }
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据业务单据ID查询 业务单据是否已经生成了财务单据
        /// </summary>
        /// <param name="voucherID"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public static EnumItem GetOppAndTcVoucherTickStateByID(string SchemeID, string voucherID, string DetailID, string OppOrTc)
        {
            IEnumService ies = ServiceFactory.getService<IEnumService>();
            DBSession dbs = DBSessionFactory.getDBSession();
            UFTable table = new UFTable();
            // Both enum items are fetched before any branching, so each call makes two enum
            // lookups even when no query runs.
            EnumItem eiTicketStateYes = ies.GetEnumItembyCode("TickState", "00");//已勾稽
            EnumItem eiTicketStateNo = ies.GetEnumItembyCode("TickState", "01"); //未勾稽

            // With both IDs, only a link row for that exact detail counts, and a miss returns the
            // unticked item without a header-level retry. An empty voucherID skips every query and
            // returns unticked; a null ID throws NullReferenceException on Length.
            if (voucherID.Length > 0 && DetailID.Length > 0)
            {
                //如果是测试方案生成数据,就要以勾稽结果表的ID来判断，不然无法清楚的知道到底是那条测试数据
                if (OppOrTc == "Opp")
                {
                    // Business side: the OppVoucherID link table is joined to the contrast header
                    // and filtered by scheme; the else branch, taken for any OppOrTc other than
                    // exactly Opp, including null or another casing, uses the TCVoucherID link
                    // table.
                    table = dbs.findTable(@"SELECT * 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_OppVoucherID OTVCO ON OTVC.id = OTVCO.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCO.OppVoucherID = '" + SqlEscape(voucherID) + "' AND OTVCO.OppVoucherDetailID = '" + SqlEscape(DetailID) + "'");
                }
                else
                {
                    table = dbs.findTable(@"SELECT * 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_TCVoucherID OTVCT ON OTVC.id = OTVCT.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCT.TCVoucherID = '" + SqlEscape(voucherID) + "' AND OTVCT.TCVoucherDetailID = '" + SqlEscape(DetailID) + "'");
                }
                // Any joined row is reported as ticked; the row's contents are not inspected.
                if (table.DataTable.Rows.Count > 0)
                {
                    return eiTicketStateYes;
                }
            }
            else if (voucherID.Length > 0)
            {
                if (OppOrTc == "Opp")
                {
                    // Header-level check: a link row for any detail of the voucher under this
                    // scheme counts as ticked.
                    table = dbs.findTable(@"SELECT * 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_OppVoucherID OTVCO ON OTVC.id = OTVCO.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCO.OppVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                else
                {
                    table = dbs.findTable(@"SELECT * 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_TCVoucherID OTVCT ON OTVC.id = OTVCT.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCT.TCVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                if (table.DataTable.Rows.Count > 0)
                {
                    return eiTicketStateYes;
                }
            }
            return eiTicketStateNo;
        }

        /// <summary>
        /// 根据业务单据ID查询 业务单据是否生成财务凭证状态
        /// </summary>
        /// <param name="voucherID"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public static EnumItem GetOppAndTcVoucherProduceStateByID(string SchemeID, string voucherID, string DetailID, string OppOrTc)
        {
            IEnumService ies = ServiceFactory.getService<IEnumService>();
            DBSession dbs = DBSessionFactory.getDBSession();
            UFTable table = new UFTable();
            // Default returned when no callback row exists or its produceState is empty.
            EnumItem eiTicketStateNo = ies.GetEnumItembyCode("VoucherProduceResult", "01"); //未生成

            //如果是测试方案生成数据,就要以勾稽结果表的ID来判断，不然无法清楚的知道到底是那条测试数据
            if (OppOrTc == "Opp")
            {
                // The detail filter is added only when DetailID is non-empty; with an empty
                // DetailID this query and the fallback below are identical.
                table = dbs.findTable(@"select top 1 produceState from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and FromVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " and FromVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            else
            {
                table = dbs.findTable(@"select top 1 produceState from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and TCVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " and TCVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            if (table.DataTable.Rows.Count > 0)
            {
                string CheckResultID = table.DataTable.Rows[0]["produceState"].ToString();
                // A row with an empty produceState goes straight to the default; the header-level
                // query runs only when the first query returned no row at all.
                if (CheckResultID.Length > 0)
                {
                    // produceState is passed to getEnumItem as an enum item identifier, so the
                    // item returned is whatever the callback row recorded.
                    return ies.getEnumItem(CheckResultID);
                }
            }
            else
            {
                if (OppOrTc == "Opp")
                {
                    // Fallback without the detail filter takes the first callback row for the
                    // whole voucher, so a detail with no row of its own gets the state recorded
                    // for another detail of the same voucher.
                    table = dbs.findTable(@"select top 1 produceState from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and FromVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                else
                {
                    table = dbs.findTable(@"select top 1 produceState from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and TCVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                if (table.DataTable.Rows.Count > 0)
                {
                    string CheckResultID = table.DataTable.Rows[0]["produceState"].ToString();
                    if (CheckResultID.Length > 0)
                    {
                        return ies.getEnumItem(CheckResultID);
                    }
                }
            }
            return eiTicketStateNo;
        }

        /// <summary>
        /// 获取业务单据与财务单据生成的 确认状态
        /// </summary>
        /// <param name="SchemeID"></param>
        /// <param name="voucherID"></param>
        /// <param name="DetailID"></param>
        /// <param name="OppOrTc"></param>
        /// <returns></returns>
        public static EnumItem GetOppAndTcVoucherConfirmStateByID(string SchemeID, string voucherID, string DetailID, string OppOrTc)
        {
            IEnumService ies = ServiceFactory.getService<IEnumService>();
            DBSession dbs = DBSessionFactory.getDBSession();
            UFTable table = new UFTable();
            // Default confirm status; unlike the produce-state reader there is no header-level
            // retry, so a detail ID with no callback row of its own yields this default.
            EnumItem eiTicketStateNo = ies.GetEnumItembyCode("ConfirmStatus", "02"); //未生成

            //如果是测试方案生成数据,就要以勾稽结果表的ID来判断，不然无法清楚的知道到底是那条测试数据
            if (OppOrTc == "Opp")
            {
                table = dbs.findTable(@"select top 1 confirmStatus from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and FromVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " and FromVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            else
            {
                table = dbs.findTable(@"select top 1 confirmStatus from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and TCVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " and TCVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            if (table.DataTable.Rows.Count > 0)
            {
                string CheckResultID = table.DataTable.Rows[0]["confirmStatus"].ToString();
                if (CheckResultID.Length > 0)
                {
                    // confirmStatus is likewise passed to getEnumItem as an enum item identifier.
                    return ies.getEnumItem(CheckResultID);
                }
            }
            return eiTicketStateNo;
        }

        /// <summary>
        /// 根据ID拿去想要的字段信息 先默认测试信息，测试信息无数据，则默认当前数据
        /// </summary>
        /// <param name="voucherID"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public static string GetOppAndTcVoucherCheckResultFieldByID(string SchemeID, string voucherID, string DetailID, string OppOrTc, string FieldName)
        {
            IEnumService ies = ServiceFactory.getService<IEnumService>();
            DBSession dbs = DBSessionFactory.getDBSession();
            UFTable table = new UFTable();

            //如果是测试方案生成数据,就要以勾稽结果表的ID来判断，不然无法清楚的知道到底是那条测试数据
            if (OppOrTc == "Opp")
            {
                // FieldName is bracket-quoted in the select list but the row is read by the raw
                // name, which works because brackets do not become part of the result column name;
                // a name that is not a column of the joined tables makes the query fail.
                table = dbs.findTable(@"SELECT " + SqlQuoteIdentifier(FieldName) + @" 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_OppVoucherID OTVCO ON OTVC.id = OTVCO.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCO.OppVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " AND OTVCO.OppVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            else
            {
                table = dbs.findTable(@"SELECT " + SqlQuoteIdentifier(FieldName) + @" 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_TCVoucherID OTVCT ON OTVC.id = OTVCT.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCT.TCVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " AND OTVCT.TCVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            if (table.DataTable.Rows.Count > 0)
            {
                // Returns the first joined row's value; without ORDER BY, which row comes first is
                // not fixed when several match.
                return table.DataTable.Rows[0][FieldName].ToString();
            }
            else
            {
                if (OppOrTc == "Opp")
                {
                    // Header-level fallback that drops the detail filter; when DetailID was empty
                    // this repeats the first query exactly.
                    table = dbs.findTable(@"SELECT " + SqlQuoteIdentifier(FieldName) + @" 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_OppVoucherID OTVCO ON OTVC.id = OTVCO.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCO.OppVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                else
                {
                    table = dbs.findTable(@"SELECT " + SqlQuoteIdentifier(FieldName) + @" 
                                            FROM IR_OppTcVoucherContrast OTVC INNER JOIN IR_OppTcVoucherContrast_TCVoucherID OTVCT ON OTVC.id = OTVCT.idOppTcVoucherContrast 
                                            WHERE OTVC.SchemeID = '" + SqlEscape(SchemeID) + "' AND OTVCT.TCVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                if (table.DataTable.Rows.Count > 0)
                {
                    return table.DataTable.Rows[0][FieldName].ToString();
                }
            }
            // An empty string also results when the value itself is NULL, since DBNull converts to
            // empty text.
            return string.Empty;
        }

        /// <summary>
        /// 根据ID拿去想要的字段信息 从勾稽数据里根据ID 以及 OppOrTc 判断 去对应的信息 先拿测试数据，无信息，则拿当前数据
        /// </summary>
        /// <param name="voucherID"></param>
        /// <param name="DetailID"></param>
        /// <returns></returns>
        public static string GetOppAndTcVoucherCreateResultFieldByID(string SchemeID, string voucherID, string DetailID, string OppOrTc, string FieldName)
        {
            IEnumService ies = ServiceFactory.getService<IEnumService>();
            DBSession dbs = DBSessionFactory.getDBSession();
            UFTable table = new UFTable();
            //如果是测试方案生成数据,就要以勾稽结果表的ID来判断，不然无法清楚的知道到底是那条测试数据
            if (OppOrTc == "Opp")
            {
                // Reads one caller-chosen column from IR_Reconciliation_Callback, filtered by
                // FromVoucherID on the business side or TCVoucherID otherwise, with the detail
                // filter only for a non-empty DetailID.
                table = dbs.findTable(@"select top 1 " + SqlQuoteIdentifier(FieldName) + " from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) +
                    "' and FromVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " and FromVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            else
            {
                table = dbs.findTable(@"select top 1 " + SqlQuoteIdentifier(FieldName) + " from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) +
                    "' and TCVoucherID = '" + SqlEscape(voucherID) + "'" + ((DetailID.Length > 0) ? " and TCVoucherDetailID = '" + SqlEscape(DetailID) + "'" : string.Empty));
            }
            if (table.DataTable.Rows.Count > 0)
            {
                return table.DataTable.Rows[0][FieldName].ToString();
            }
            else
            {
                if (OppOrTc == "Opp")
                {
                    // Header-level fallback, built the same way as in
                    // GetOppAndTcVoucherCheckResultFieldByID.
                    table = dbs.findTable(@"select top 1 " + SqlQuoteIdentifier(FieldName) + " from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and FromVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                else
                {
                    table = dbs.findTable(@"select top 1 " + SqlQuoteIdentifier(FieldName) + " from IR_Reconciliation_Callback where SchemeID = '" + SqlEscape(SchemeID) + "' and TCVoucherID = '" + SqlEscape(voucherID) + "'");
                }
                if (table.DataTable.Rows.Count > 0)
                {
                    return table.DataTable.Rows[0][FieldName].ToString();
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据方案编码获取ID 如果方案表名改变了，这个方案需要再细分 
        /// </summary>
        /// <param name="schemeCode"></param>
        /// <returns></returns>
        public static string GetSchemeIDByCode(string schemeCode)
        {
            DBSession dbs = DBSessionFactory.getDBSession();
            // An empty code returns an empty string without querying; a null code throws
            // NullReferenceException.
            if (schemeCode.Length > 0)
            {
                UFTable table = dbs.findTable("select id from IR_Reconciliation_Scheme where code = '" + SqlEscape(schemeCode) + "'");
                if (table.DataTable.Rows.Count > 0)
                {
                    // When several schemes share the code, the id of the first returned row is
                    // used.
                    return table.DataTable.Rows[0]["id"].ToString();
                }
            }
            return string.Empty;
        }
        #endregion 财务单据 费用单/应收/应付/银行流水
    }
}
