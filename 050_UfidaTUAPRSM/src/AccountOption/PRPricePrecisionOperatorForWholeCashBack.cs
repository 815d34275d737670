/*
 * After base(o) runs, adds WholeCashBack's Details DiscountAmount to the given operator's
 * VoucherDetailsDecimalByPrecision, and the VoucherList DiscountAmount column to
 * ColumnDecimalPropertyByPrecision.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForWholeCashBack : AbstractOperator
    {
        public PRPricePrecisionOperatorForWholeCashBack(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("WholeCashBack:Details:DiscountAmount");
            o.ColumnDecimalPropertyByPrecision.Add("PR_WholeCashBack_VoucherList:DiscountAmount");
        }
    }
}
