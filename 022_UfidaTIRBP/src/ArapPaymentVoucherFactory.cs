/*
 * Factory that the reflective lookup finds when a scheme's ToVoucher is ArapPaymentVoucher. It
 * keeps the scheme it is built with and returns a new ArapPaymentVoucherOperate on each call.
 */
using Ufida.T.ARAP.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.IR.DTO;

namespace Ufida.T.IR.BP
{
    public class ArapPaymentVoucherFactory : ICreateVoucherFactory
    {
        public IRReconciliationSchemeDTO _schemeDTO;
        public ArapPaymentVoucherFactory(IRReconciliationSchemeDTO schemeDTO)
        {
            this._schemeDTO = schemeDTO;
        }
        public CreateVoucherOperate CreateVoucher()
        {
            return new ArapPaymentVoucherOperate();
        }
    }
}
