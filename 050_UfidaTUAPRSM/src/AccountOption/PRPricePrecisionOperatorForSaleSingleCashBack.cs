/*
 * Not an AbstractOperator itself: its constructor registers six SaleSingleCashBack price and cost
 * fields for decimal precision. They apply both to the Details section and to the voucher-list
 * columns.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRPricePrecisionOperatorForSaleSingleCashBack
    {
        public PRPricePrecisionOperatorForSaleSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SaleSingleCashBack:Details:RetailPrice;DiscountAmount;DiscountPrice;InvSCost;LatestCost;AvagCost");//赠品明细：零售价;优惠;优惠价格;出库成本;最新成本;移动平均
            o.ColumnDecimalPropertyByPrecision.Add("PR_SaleSingleCashBack_VoucherList:RetailPrice;DiscountAmount;DiscountPrice;InvSCost;LatestCost;AvagCost");
        }
    }
}
