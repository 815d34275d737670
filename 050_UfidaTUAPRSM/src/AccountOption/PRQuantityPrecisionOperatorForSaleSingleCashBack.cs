/*
 * Not an AbstractOperator itself: its constructor registers QuantityMeet of SaleSingleCashBack for
 * decimal precision, in the Details section and in the voucher-list column.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRQuantityPrecisionOperatorForSaleSingleCashBack
    {
        public PRQuantityPrecisionOperatorForSaleSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SaleSingleCashBack:Details:QuantityMeet");
            o.ColumnDecimalPropertyByPrecision.Add("PR_SaleSingleCashBack_VoucherList:QuantityMeet");
        }
    }
}
