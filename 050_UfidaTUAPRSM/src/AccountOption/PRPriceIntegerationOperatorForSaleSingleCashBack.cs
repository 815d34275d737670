/*
 * Not an AbstractOperator itself: its constructor only registers the same six SaleSingleCashBack
 * price fields on the operator passed in. They go into the integer-length list of the Details
 * section and into the integer-length list of the voucher-list filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForSaleSingleCashBack
    {
        public PRPriceIntegerationOperatorForSaleSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("SaleSingleCashBack:Details:RetailPrice;DiscountAmount;DiscountPrice;InvSCost;LatestCost;AvagCost");//赠品明细：零售价;优惠;优惠价格;出库成本;最新成本;移动平均
            o.FilterConditionIntegerLengthByFieldName.Add("PR_SaleSingleCashBack_VoucherList:RetailPrice;DiscountAmount;DiscountPrice;InvSCost;LatestCost;AvagCost");
        }
    }
}
