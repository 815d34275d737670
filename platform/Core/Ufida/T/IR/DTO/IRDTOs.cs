/*
 * Defines the serializable DTOs the IR module exchanges: the reconciliation scheme with its child
 * lists of voucher-creation rules, reconciliation rules and default values, the settlement-info
 * setting, the row shapes of the two reconciliation lists, and the expense apportion plan records.
 * Most carry a Table attribute naming their table; the two list-row DTOs and VoucherDetailsInfo
 * have none. Several DTOs hold a nested DTO beside its raw id field, and nothing here keeps such
 * pairs in step.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

// The IR module's DTOs (the IR DTO assembly is not in the repo): the members 022-024 use, tables as their SQL names them.
namespace Ufida.T.IR.DTO
{
    [Serializable, Table("IR_Reconciliation_Scheme")]
    public class IRReconciliationSchemeDTO : EAP.Domains.DTO
    {
        /// <summary>
        /// Only AuditDate and AuditorId have backing fields and setters that report changes; every
        /// other property is a plain auto-property and reports nothing.
        /// </summary>
        private DateTime? auditDate;
        private object auditorId;
        /// <summary>
        /// ToChanged receives the old field value before the assignment; swapping the two
        /// statements would pass the new value as the old one.
        /// </summary>
        public DateTime? AuditDate { get { return auditDate; } set { ToChanged("AuditDate", auditDate, value); auditDate = value; } }
        public string Auditor { get; set; }
        public object AuditorId { get { return auditorId; } set { ToChanged("AuditorId", auditorId, value); auditorId = value; } }
        public DateTime CreatedTime { get; set; }
        public int IsDefault { get; set; }
        public string IsStop { get; set; }
        public string Maker { get; set; }
        public object MakerId { get; set; }
        public string Memo { get; set; }
        public int ReconciliatioinType { get; set; }
        public EnumItem ReconciliationDimension { get; set; }
        public EnumItem VoucherState { get; set; }
        /// <summary>
        /// The three child lists start empty rather than null, so a new scheme can be filled with
        /// Add and iterated at once; a setter can still replace them with null.
        /// </summary>
        public List<IRCreateVoucherRuleDTO> CreateVoucherRuleDetails { get; set; } = new List<IRCreateVoucherRuleDTO>();
        public List<IRDefaultValueDTO> DefaultValueDetails { get; set; } = new List<IRDefaultValueDTO>();
        public string FromVoucher { get; set; }
        public List<IRReconciliationRuleDTO> ReconciliationRuleDetails { get; set; } = new List<IRReconciliationRuleDTO>();
        public EnumItem SuccessCreateFlag { get; set; }
        public string TCVoucher { get; set; }
        public string ToVoucher { get; set; }
        public string TranslateCode { get; set; }
        public object TranslateID { get; set; }
    }

    [Serializable, Table("IR_Reconciliation_CreateVoucherRule")]
    public class IRCreateVoucherRuleDTO : EAP.Domains.DTO
    {
        /// <summary>
        /// Each row pairs a From side (FromField, FromName, FromNewName) with a TC side (TCField,
        /// TCName, TCNewName), and keeps Formula and FormulaEditing beside the IsFormula switch.
        /// </summary>
        public string Formula { get; set; }
        public string FormulaEditing { get; set; }
        public string FromNewName { get; set; }
        public bool IsAmount { get; set; }
        public bool IsChecked { get; set; }
        public object SchemeID { get; set; }
        public string TCNewName { get; set; }
        public string FromField { get; set; }
        public string FromName { get; set; }
        public bool IsFormula { get; set; }
        public string TCField { get; set; }
        public string TCName { get; set; }
    }

    [Serializable, Table("IR_Reconciliation_Rule")]
    public class IRReconciliationRuleDTO : EAP.Domains.DTO
    {
        /// <summary>
        /// Unlike the voucher-creation rule, this row has formula fields for each side: Formula,
        /// FormulaEditing and IsFormula for the From side, TCFormula, TCFormulaEditing and
        /// TCIsFormula for the TC side.
        /// </summary>
        public bool Direction { get; set; }
        public string Formula { get; set; }
        public string FormulaEditing { get; set; }
        public string FromName { get; set; }
        public string FromNewName { get; set; }
        public bool IsAmount { get; set; }
        public bool IsFormula { get; set; }
        public object SchemeID { get; set; }
        public string TCFormula { get; set; }
        public string TCFormulaEditing { get; set; }
        public bool TCIsFormula { get; set; }
        public string TCName { get; set; }
        public string TCNewName { get; set; }
        public bool IsChecked { get; set; }
        public string FromField { get; set; }
        public string TCField { get; set; }
    }

    [Serializable, Table("IR_Reconciliation_DefaultValue")]
    public class IRDefaultValueDTO : EAP.Domains.DTO
    {
        public bool IsAmount { get; set; }
        public object SchemeID { get; set; }
        public string TCField { get; set; }
        /// <summary>
        /// TCValue is a string for every field, so a value flagged by IsAmount must be parsed by
        /// whoever reads it.
        /// </summary>
        public string TCValue { get; set; }
    }

    [Serializable, Table("IR_SettlementInfoSetting")]
    public class IRInteReconciliationSettlementInfoSettingDTO : EAP.Domains.DTO
    {
        public BankAccountDTO BankAccount { get; set; }
        public DateTime CreatedTime { get; set; }
        public object IdBankAccount { get; set; }
        public object IdSettleStyle { get; set; }
        public bool IsFirst { get; set; }
        /// <summary>
        /// SchemeID and UserId are int here, while the settlement service looks settings up with
        /// string ids, so values are converted at that boundary.
        /// </summary>
        public int SchemeID { get; set; }
        public SettleStyleDTO SettleStyle { get; set; }
        public DateTime Updated { get; set; }
        public string UpdatedBy { get; set; }
        public int UserId { get; set; }
    }

    /// <summary>对账双列表的外部单据（银行流水）一行：对账查询所选的列</summary>
    [Serializable]
    public class IRBankFlowOppVoucherDTO : EAP.Domains.DTO
    {
        public string AccountSerialNumber { get; set; }
        public EnumItem BankName { get; set; }
        public BankAccountDTO BankAccount { get; set; }
        public string CpAccountNo { get; set; }
        public string CpAccountName { get; set; }
        public string CpBankName { get; set; }
        public string Comments { get; set; }
        public CurrencyDTO Currenty { get; set; }
        public BankAccountDTO TCBankAccount { get; set; }
        public EnumItem DealDirection { get; set; }
        /// <summary>
        /// Amounts, balance and times are nullable, so an empty cell stays null instead of becoming
        /// zero or DateTime.MinValue.
        /// </summary>
        public decimal? Amount { get; set; }
        public decimal? ServiceChargeAmount { get; set; }
        public DateTime? DealTime { get; set; }
        public decimal? Balance { get; set; }
        public string DealSerialNumber { get; set; }
        /// <summary>
        /// CheckState, Checker and CheckAccountBatchNum have the same names and types in
        /// IRRecPayAccountVoucherDTO, the other list's row.
        /// </summary>
        public EnumItem CheckState { get; set; }
        public string Checker { get; set; }
        public EnumItem ProduceState { get; set; }
        public DateTime? ProduceTime { get; set; }
        public string Producer { get; set; }
        public string CheckAccountBatchNum { get; set; }
    }

    /// <summary>对账双列表的内部单据（收付款单）一行：对账查询所选的列</summary>
    [Serializable]
    public class IRRecPayAccountVoucherDTO : EAP.Domains.DTO
    {
        public DateTime? VoucherDate { get; set; }
        public PartnerDTO Partner { get; set; }
        public string VoucherCode { get; set; }
        public SM.VoucherSetting.DTO.VoucherTypeDTO VoucherType { get; set; }
        public decimal? HeadTotalAmount { get; set; }
        public EnumItem CheckState { get; set; }
        public string Checker { get; set; }
        public DateTime? CheckTime { get; set; }
        public string CheckAccountBatchNum { get; set; }
    }

    [Serializable, Table("CPM_ExpenseApportionePlan")]
    public class CPMExpenseApportionePlanDTO : EAP.Domains.DTO
    {
        /// <summary>
        /// CycleDay and CycleTime are typed object, so their values arrive untyped and need
        /// converting before use; CycleTypeId and IsAutoRun are enum items, not ids or bools.
        /// </summary>
        public object CycleDay { get; set; }
        public object CycleTime { get; set; }
        public EnumItem CycleTypeId { get; set; }
        public EnumItem IsAutoRun { get; set; }
    }

    /// <summary>
    /// Declares no members: everything it exposes comes from the base DTO, and only the Table
    /// attribute ties it to its table.
    /// </summary>
    [Serializable, Table("CPM_ExpenseApportionePlanRunResult")]
    public class CPMExpenseApportionePlanResultDTO : EAP.Domains.DTO
    {
    }

    /// <summary>A field of a voucher (head control or table column) as the translation rule sees it.</summary>
    public class VoucherDetailsInfo
    {
        /// <summary>
        /// Every member is a string except IsHead, and unlike the DTOs above the class is not
        /// marked Serializable.
        /// </summary>
        public string EnumName { get; set; }
        public string FieldName { get; set; }
        public string FieldType { get; set; }
        public string FieldValue { get; set; }
        public bool IsHead { get; set; }
        public string Name { get; set; }
        public string RefDTOName { get; set; }
        public string Source { get; set; }
        public string TableInfoName { get; set; }
        public string Title { get; set; }
    }
}
