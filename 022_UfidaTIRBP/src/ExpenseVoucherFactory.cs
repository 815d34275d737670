/*
 * Factory that the reflective lookup finds for ToVoucher ExpenseVoucher. It keeps its scheme and
 * returns a new ExpenseVoucherOperate on each call.
 */
using Ufida.T.IR.DTO;

namespace Ufida.T.IR.BP
{
    public class ExpenseVoucherFactory : ICreateVoucherFactory
    {
        public IRReconciliationSchemeDTO _schemeDTO;
        public ExpenseVoucherFactory(IRReconciliationSchemeDTO schemeDTO)
        {
            this._schemeDTO = schemeDTO;
        }
        public CreateVoucherOperate CreateVoucher()
        {
            return new ExpenseVoucherOperate();
        }
    }
}
