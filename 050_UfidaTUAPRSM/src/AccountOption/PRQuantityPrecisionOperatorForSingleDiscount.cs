/*
 * Its constructor registers three SingleDiscount quantity-limit fields for decimal precision:
 * RestrictionQuantity, LimitedSaleQuantity and DayLimitedSaleQuantity. They apply both to the
 * Details section and to the voucher-list columns.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForSingleDiscount : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForSingleDiscount(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SingleDiscount:Details:RestrictionQuantity;LimitedSaleQuantity;DayLimitedSaleQuantity");//单品折扣明细：优惠限购数量;单品限购数量;单天限购总量
            o.ColumnDecimalPropertyByPrecision.Add("PR_SingleDiscount_VoucherList:RestrictionQuantity;LimitedSaleQuantity;DayLimitedSaleQuantity");
        }
    }
}
