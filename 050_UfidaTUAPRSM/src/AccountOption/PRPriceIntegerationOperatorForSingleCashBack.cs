/*
 * Not an AbstractOperator itself: its constructor registers RetailPrice, DiscountAmount and
 * AmountMeet of SingleCashBack Details, and the same fields of the voucher-list filter, for
 * integer length.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForSingleCashBack
    {
        public PRPriceIntegerationOperatorForSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("SingleCashBack:Details:RetailPrice;DiscountAmount;AmountMeet");//现返零售价;优惠;应售
            o.FilterConditionIntegerLengthByFieldName.Add("PR_SingleCashBack_VoucherList:RetailPrice;DiscountAmount;AmountMeet");
        }
    }
}
