/*
 * Factory that the reflective lookup finds when a scheme's ToVoucher is ArapReceiveVoucher. It
 * keeps the scheme it is built with and returns a new ArapReceiveVoucherOperate on each call.
 */
using Ufida.T.IR.DTO;
using Ufida.T.ARAP.Interface;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.BP
{
    public class ArapReceiveVoucherFactory : ICreateVoucherFactory
    {
        public IRReconciliationSchemeDTO _schemeDTO;
        public ArapReceiveVoucherFactory(IRReconciliationSchemeDTO schemeDTO)
        {
            this._schemeDTO = schemeDTO;
        }
        public CreateVoucherOperate CreateVoucher()
        {
            return new ArapReceiveVoucherOperate();
        }

    }
}
