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
    }

    /// <summary>计件工资结算单明细。</summary>
    [Serializable]
    public class PieceWageSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
