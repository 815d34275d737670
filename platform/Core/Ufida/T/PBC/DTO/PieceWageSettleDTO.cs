/*
 * Defines the piece-wage settlement header and detail DTOs plus a copy path for each. A copying
 * constructor writes a source's base DTO fields through CopyBase, then writes every public
 * property declared on the class itself onto a separate target object. It keeps that target so
 * Clone hands it back. An instance made with the default constructor has no target, so its Clone
 * falls back to the base DTO clone.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PBC.DTO
{
    /// <summary>计件工资结算单（表头）：计件工资各单据的基类。</summary>
    [Serializable]
    [Table("PBC_PieceWageSettle")]
    public class PieceWageSettleDTO : Ufida.T.EAP.Domains.DTO
    {
        public string VoucherTypeCode { get; set; }
        public DateTime VoucherDate { get; set; }
        public EnumItem DataSource { get; set; }
        public EnumItem VoucherState { get; set; }
        public EnumItem IsGiveOut { get; set; }
        public EnumItem PieceType { get; set; }
        public EnumItem WagesPeriodNew { get; set; }
        public int WagesYear { get; set; }
        public int WagesMonth { get; set; }
        public bool IsReCaculate { get; set; }
        public string Maker { get; set; }
        public object MakerId { get; set; }
        public string Reviser { get; set; }
        public object ReviserId { get; set; }
        public string Auditor { get; set; }
        public object AuditorId { get; set; }
        public DateTime GiveOutDate { get; set; }
        public string GiveOuter { get; set; }
        public object GiveOuterId { get; set; }
        public bool IsModifiedCode { get; set; }
        public bool IsCarriedForwardIn { get; set; }
        public bool IsCarriedForwardOut { get; set; }
        public int PrintCount { get; set; }
        public decimal? WageTotal { get; set; }
        public object IdMarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }

        /// <summary>
        /// Set only by the copying constructor; because it is NonSerialized, it is null after a
        /// round trip through serialization and Clone uses base.Clone again.
        /// </summary>
        [NonSerialized] private Ufida.T.EAP.Domains.DTO target;
        public PieceWageSettleDTO() { }
        /// <summary>把表头基类字段抄到 target 上；Clone() 交回 target。</summary>
        public PieceWageSettleDTO(PieceWageSettleDTO source, PieceWageSettleDTO target)
        {
            // A null target makes CopyBase throw on its first write; the copied values land on
            // target, and the new instance itself keeps only the reference to it.
            this.target = CopyBase(source, target);
            // DeclaredOnly limits the loop to properties declared on PieceWageSettleDTO: inherited
            // base fields come from CopyBase, and properties added by a subclass are not copied.
            // Values are assigned as they are, so the EnumItem and MarketingOrgan references are
            // shared with source.
            foreach (System.Reflection.PropertyInfo p in typeof(PieceWageSettleDTO).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
                p.SetValue(target, p.GetValue(source, null), null);
        }
        public override object Clone() { return target ?? base.Clone(); }

        internal static Ufida.T.EAP.Domains.DTO CopyBase(Ufida.T.EAP.Domains.DTO source, Ufida.T.EAP.Domains.DTO target)
        {
            // RecordChange is turned off before the seven base fields are written and only then
            // set to the source's value, so the target ends with the source's flag whatever it
            // held before.
            target.RecordChange = false;
            target.ID = source.ID; target.Name = source.Name; target.Code = source.Code; target.Ts = source.Ts;
            target.Updated = source.Updated; target.UpdatedBy = source.UpdatedBy; target.DTOStatus = source.DTOStatus;
            target.RecordChange = source.RecordChange;
            return target;
        }
    }

    /// <summary>计件工资结算单明细。</summary>
    [Serializable]
    public class PieceWageSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.PersonDTO Person { get; set; }
        public object IdPieceWageSettleDTO { get; set; }
        public EnumItem PriceWageType { get; set; }
        public EnumItem PieceWorkRoleType { get; set; }
        public object IdPerson { get; set; }
        public Ufida.T.AA.DTO.DepartmentDTO Department { get; set; }
        public object IdDepartment { get; set; }
        public DateTime PieceWageDate { get; set; }
        public decimal? PieceQuantity { get; set; }
        public decimal? Amount { get; set; }
        public string WagesSettleVoucherCode { get; set; }
        public object WagesSettleVoucherId { get; set; }
        [NonSerialized] private Ufida.T.EAP.Domains.DTO target;
        public PieceWageSettleDetailDTO() { }
        /// <summary>把明细基类字段抄到 target 上；Clone() 交回 target。</summary>
        public PieceWageSettleDetailDTO(PieceWageSettleDetailDTO source, PieceWageSettleDetailDTO target)
        {
            this.target = PieceWageSettleDTO.CopyBase(source, target);
            // Only properties declared on PieceWageSettleDetailDTO are copied here, and the Person
            // and Department references end up shared with source.
            foreach (System.Reflection.PropertyInfo p in typeof(PieceWageSettleDetailDTO).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
                p.SetValue(target, p.GetValue(source, null), null);
        }
        public override object Clone() { return target ?? base.Clone(); }
    }
}
