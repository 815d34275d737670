/*
 * Binds ShiftVoucherDTO to the business voucher template, reporting voucher type code RE3501 in
 * module RE, with no behaviour of its own.
 */
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    public class ShiftVoucher : BusinessVoucherTemplate<ShiftVoucherDTO>
    {
        public override string VoucherTypeCode
        {
            get { return "RE3501"; }
        }

        public override string Module
        {
            get { return "RE"; }
        }
    }
}
