/*
 * Declares the finance archive DTOs that the FI services read and create: income items, accounts,
 * cash-flow item classes and items, document usages and document types. Each is mapped by its
 * Table attribute to an AA table. Income items and cash-flow item classes form trees through
 * Idparent and Parent. A cash-flow item points to its class by IdcashFlowItemClass and
 * CashFlowItemClass. The account DTO is a set of flags plus its accounting year.
 */
using System;

// 财务档案：收入类别、科目、现金流量项目及分类、单据用途、凭证类别
namespace Ufida.T.AA.FI.DTO
{
    [Serializable, Ufida.T.EAP.Domains.Table("AA_Income")]
    public class IncomeDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Disabled { get; set; }
        public object Idparent { get; set; }
        public IncomeDTO Parent { get; set; }
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_Account")]
    public class AccountDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// A non-nullable int, so a new AccountDTO holds 0 here until it is set.
        /// </summary>
        public int AccountingYear { get; set; }
        public bool IsAux { get; set; }
        public bool IsAuxAccCustomer { get; set; }
        public bool IsAuxAccDepartment { get; set; }
        public bool IsAuxAccInventory { get; set; }
        public bool IsAuxAccPartner { get; set; }
        public bool IsAuxAccPerson { get; set; }
        public bool IsAuxAccProject { get; set; }
        public bool IsBank { get; set; }
        public bool IsCash { get; set; }
        public bool IsCashEquivalents { get; set; }
        public bool IsEndNode { get; set; }
        /// <summary>
        /// The ten extended auxiliary flags are numbered 1 to 10 but declared out of numeric order,
        /// with 10 right after 1.
        /// </summary>
        public bool IsExAuxAcc1 { get; set; }
        public bool IsExAuxAcc10 { get; set; }
        public bool IsExAuxAcc2 { get; set; }
        public bool IsExAuxAcc3 { get; set; }
        public bool IsExAuxAcc4 { get; set; }
        public bool IsExAuxAcc5 { get; set; }
        public bool IsExAuxAcc6 { get; set; }
        public bool IsExAuxAcc7 { get; set; }
        public bool IsExAuxAcc8 { get; set; }
        public bool IsExAuxAcc9 { get; set; }
        public bool IsExchange { get; set; }
        public bool IsQuantity { get; set; }
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_CashFlowItemClass")]
    public class CashFlowItemClassDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idparent { get; set; }
        public bool IsEndNode { get; set; }
        public CashFlowItemClassDTO Parent { get; set; }
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_CashFlowItem")]
    public class CashFlowItemDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.FI.DTO.CashFlowItemClassDTO CashFlowItemClass { get; set; }
        /// <summary>
        /// Starts as an empty list of base DTOs, so details can be added without creating the list
        /// first; the element type is not narrowed here.
        /// </summary>
        public System.Collections.Generic.List<Ufida.T.EAP.Domains.DTO> CashItemAccountDetails { get; set; } = new System.Collections.Generic.List<Ufida.T.EAP.Domains.DTO>();
        public object IdcashFlowItemClass { get; set; }
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_DocumentsUsage")]
    public class DocumentsUsageDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    [Serializable, Ufida.T.EAP.Domains.Table("AA_DocType")]
    public class DocTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public string DocWord { get; set; }
    }
}
