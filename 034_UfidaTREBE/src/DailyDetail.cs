/*
 * Voucher entity for DailyDetailDTO that overrides the template's voucher type code and module
 * with the fixed values RE3505 and RE.
 */
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 营业日统计实体项
    /// </summary>
    public class DailyDetail : BusinessVoucherTemplate<DailyDetailDTO>
    {
        public override string VoucherTypeCode
        {
            get
            {
                return "RE3505";
            }
        }

        public override string Module
        {
            get { return "RE"; }
        }
    }
}
