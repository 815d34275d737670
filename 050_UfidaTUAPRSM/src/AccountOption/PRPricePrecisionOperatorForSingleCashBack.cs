/*
 * Its constructor registers RetailPrice and DiscountAmount of SingleCashBack for decimal
 * precision, in the Details section and in the voucher-list columns.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRPricePrecisionOperatorForSingleCashBack : AbstractOperator
    {
         public PRPricePrecisionOperatorForSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SingleCashBack:Details:RetailPrice;DiscountAmount");//现返零售价;优惠
            o.ColumnDecimalPropertyByPrecision.Add("PR_SingleCashBack_VoucherList:RetailPrice;DiscountAmount");
        }
    }
}
