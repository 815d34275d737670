/*
 * Not an AbstractOperator itself: its constructor registers the same seven SingleDiscount price
 * and cost fields for integer length. They go both into the Details section and into the
 * voucher-list filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForSingleDiscount
    {
        public PRPriceIntegerationOperatorForSingleDiscount(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("SingleDiscount:Details:RetailPrice;MemberPrice;DiscountPrice;DiscountAmount;InvSCost;LatestCost;AvagCost");//单品折扣明细：零售价;会员价;优惠价格;优惠;出库成本;最新成本;移动平均
            o.FilterConditionIntegerLengthByFieldName.Add("PR_SingleDiscount_VoucherList:RetailPrice;MemberPrice;DiscountPrice;DiscountAmount;InvSCost;LatestCost;AvagCost");
        }
    }
}
