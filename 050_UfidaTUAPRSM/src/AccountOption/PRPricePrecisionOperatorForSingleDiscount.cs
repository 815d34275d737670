/*
 * Its constructor registers six SingleDiscount price and cost fields for decimal precision. They
 * apply both to the Details section and to the voucher-list columns.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForSingleDiscount : AbstractOperator
    {
        public PRPricePrecisionOperatorForSingleDiscount(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SingleDiscount:Details:RetailPrice;MemberPrice;DiscountPrice;InvSCost;LatestCost;AvagCost");//单品折扣明细：零售价;会员价;优惠价格;出库成本;最新成本;移动平均
            o.ColumnDecimalPropertyByPrecision.Add("PR_SingleDiscount_VoucherList:RetailPrice;MemberPrice;DiscountPrice;InvSCost;LatestCost;AvagCost");
        }
    }
}
