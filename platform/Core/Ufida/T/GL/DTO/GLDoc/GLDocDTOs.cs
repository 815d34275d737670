/*
 * Declares the voucher DTOs for GL_Doc, GL_Entry, GL_AuxiliaryInfo and GL_CashFlowInfo. A DocDTO
 * holds EntryDTOs and CashFlowInfoDTOs, each EntryDTO holds AuxiliaryInfoDTOs, and children point
 * back to their parent both as an object and as an Id-prefixed value. Related records such as
 * account, currency, period, voucher type and partner also appear twice: as a DTO and as a raw
 * object ID. Each class is Serializable and names its table with the Table attribute.
 */
using System;

// 凭证、分录、辅助项、现金流量 (GL_Doc, GL_Entry, GL_AuxiliaryInfo, GL_CashFlowInfo)；新凭证、新分录的明细列表为空表
namespace Ufida.T.GL.DTO.GLDoc
{
    /// <summary>
    /// The voucher header. Its ID and Code come from the DTO base class, since DocService reads
    /// dto.Code and ToNew clears dto.ID.
    /// </summary>
    [Serializable, Ufida.T.EAP.Domains.Table("GL_Doc")]
    public class DocDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// DocService.Create walks Entrys and CashFlowInfos with no null check, so neither may be
        /// set to null before a save.
        /// </summary>
        public DocDTO()
        {
            Entrys = new System.Collections.Generic.List<EntryDTO>();
            CashFlowInfos = new System.Collections.Generic.List<CashFlowInfoDTO>();
        }

        /// <summary>
        /// AccountingYear and AccountingPeriod, with IddocType and Code, form the key that
        /// DocService.Create checks before inserting.
        /// </summary>
        public int AccountingPeriod { get; set; }
        public int AccountingYear { get; set; }
        public System.DateTime? AuditedDate { get; set; }
        public string Auditor { get; set; }
        public object AuditorId { get; set; }
        public object BookKeeperID { get; set; }
        public string BookKeeperName { get; set; }
        public System.Collections.Generic.List<Ufida.T.GL.DTO.GLDoc.CashFlowInfoDTO> CashFlowInfos { get; set; }
        public System.DateTime? CashierAuditDate { get; set; }
        public object CashierID { get; set; }
        public string CashierName { get; set; }
        /// <summary>
        /// DocSourceType, InvalidateState and MakeErrorState are EnumItem values (Id, Code, Name),
        /// kept next to bool flags such as IsInvalidate and IsError.
        /// </summary>
        public Ufida.T.EAP.Domains.EnumItem DocSourceType { get; set; }
        public Ufida.T.AA.FI.DTO.DocTypeDTO DocType { get; set; }
        public System.Collections.Generic.List<Ufida.T.GL.DTO.GLDoc.EntryDTO> Entrys { get; set; }
        /// <summary>
        /// IddocType and Idperiod are raw IDs. GLCommonHelper.GetNewCode numbers by the ID of a
        /// voucher type and a period, while Create checks type, year and period.
        /// </summary>
        public object IddocType { get; set; }
        public object Idperiod { get; set; }
        public Ufida.T.EAP.Domains.EnumItem InvalidateState { get; set; }
        public bool IsCashflowByHand { get; set; }
        public bool IsCashierAudit { get; set; }
        public bool? IsDefrence { get; set; }
        public bool IsError { get; set; }
        public bool IsInvalidate { get; set; }
        public bool IsModifiedCode { get; set; }
        public bool IsPost { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MakeErrorState { get; set; }
        public Ufida.T.SM.PeriodSetting.DTO.PeriodDTO Period { get; set; }
        /// <summary>
        /// VoucherDate is not nullable, so an unset date is DateTime.MinValue.
        /// </summary>
        public System.DateTime VoucherDate { get; set; }
    }

    /// <summary>
    /// One entry line of a voucher, with its account, currency, amounts, quantity and price, and
    /// its own auxiliary items.
    /// </summary>
    [Serializable, Ufida.T.EAP.Domains.Table("GL_Entry")]
    public class EntryDTO : Ufida.T.EAP.Domains.DTO
    {
        public EntryDTO()
        {
            AuxInfos = new System.Collections.Generic.List<AuxiliaryInfoDTO>();
        }

        public Ufida.T.AA.FI.DTO.AccountDTO Account { get; set; }
        public decimal? AmountCr { get; set; }
        public decimal? AmountDr { get; set; }
        public System.Collections.Generic.List<Ufida.T.GL.DTO.GLDoc.AuxiliaryInfoDTO> AuxInfos { get; set; }
        public Ufida.T.AA.DTO.CurrencyDTO Currency { get; set; }
        public Ufida.T.EAP.Domains.EnumItem DataFrom { get; set; }
        /// <summary>
        /// Doc and IddocDTO tie the entry to its voucher. Create resets only the entry's own ID and
        /// status, so these links stay as set.
        /// </summary>
        public Ufida.T.GL.DTO.GLDoc.DocDTO Doc { get; set; }
        public decimal? ExchangeRate { get; set; }
        public object Idaccount { get; set; }
        public object Idcurrency { get; set; }
        public object IddocDTO { get; set; }
        /// <summary>
        /// FIUtils.FromOriginalityToNative converts an amount at a rate and rounds to two places.
        /// For example, 10.10 at 6.789 is 68.5689, kept as 68.57, and a null rate returns the
        /// amount unchanged.
        /// </summary>
        public decimal? OrigAmount { get; set; }
        public decimal? Price { get; set; }
        public decimal? Quantity { get; set; }
        public string Summary { get; set; }
    }

    /// <summary>
    /// The auxiliary accounting of one entry. Each dimension (customer as a partner, department,
    /// inventory, person, project, bank account, clerk, settle style and ten extra items) is held
    /// as a DTO and as its Id-prefixed value.
    /// </summary>
    [Serializable, Ufida.T.EAP.Domains.Table("GL_AuxiliaryInfo")]
    public class AuxiliaryInfoDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.PartnerDTO AuxAccCustomer { get; set; }
        public Ufida.T.AA.DTO.DepartmentDTO AuxAccDepartment { get; set; }
        public Ufida.T.AA.DTO.InventoryDTO AuxAccInventory { get; set; }
        public Ufida.T.AA.DTO.PersonDTO AuxAccPerson { get; set; }
        public Ufida.T.AA.DTO.ProjectDTO AuxAccProject { get; set; }
        public Ufida.T.AA.DTO.BankAccountDTO BankAccount { get; set; }
        public Ufida.T.AA.DTO.PersonDTO Clerk { get; set; }
        /// <summary>
        /// DocId links the item straight to its voucher, besides the path through Entry and
        /// IdentryDTO.
        /// </summary>
        public object DocId { get; set; }
        public Ufida.T.GL.DTO.GLDoc.EntryDTO Entry { get; set; }
        /// <summary>
        /// ExAuxAcc1 to ExAuxAcc10 are typed only as the base DTO, so a record of any kind can fill
        /// them. They are listed in alphabetical order, so 10 follows 1.
        /// </summary>
        public Ufida.T.EAP.Domains.DTO ExAuxAcc1 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc10 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc2 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc3 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc4 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc5 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc6 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc7 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc8 { get; set; }
        public Ufida.T.EAP.Domains.DTO ExAuxAcc9 { get; set; }
        public object IdauxAccCustomer { get; set; }
        public object IdauxAccDepartment { get; set; }
        public object IdauxAccInventory { get; set; }
        public object IdauxAccPerson { get; set; }
        public object IdauxAccProject { get; set; }
        public object IdbankAccount { get; set; }
        public object Idclerk { get; set; }
        public object IdentryDTO { get; set; }
        public object IdexAuxAcc1 { get; set; }
        public object IdexAuxAcc10 { get; set; }
        public object IdexAuxAcc2 { get; set; }
        public object IdexAuxAcc3 { get; set; }
        public object IdexAuxAcc4 { get; set; }
        public object IdexAuxAcc5 { get; set; }
        public object IdexAuxAcc6 { get; set; }
        public object IdexAuxAcc7 { get; set; }
        public object IdexAuxAcc8 { get; set; }
        public object IdexAuxAcc9 { get; set; }
        public object IdsettleStyle { get; set; }
        public Ufida.T.AA.DTO.SettleStyleDTO SettleStyle { get; set; }
    }

    /// <summary>
    /// A cash-flow line with account, cash-flow item and currency. It hangs off
    /// DocDTO.CashFlowInfos, not off an entry.
    /// </summary>
    [Serializable, Ufida.T.EAP.Domains.Table("GL_CashFlowInfo")]
    public class CashFlowInfoDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.FI.DTO.AccountDTO Account { get; set; }
        public Ufida.T.AA.FI.DTO.CashFlowItemDTO Cashflowitem { get; set; }
        public Ufida.T.AA.DTO.CurrencyDTO Currency { get; set; }
        public Ufida.T.GL.DTO.GLDoc.DocDTO Doc { get; set; }
        public object Idaccount { get; set; }
        public object Idcashflowitem { get; set; }
        public object Idcurrency { get; set; }
        public object IddocDTO { get; set; }
    }
}
