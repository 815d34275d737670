/*
 * After base(o) runs, adds SingleFullGift quantity fields to the given operator: Details
 * QuantityMeet, and MultDetails LimitedGiftQuantity and DayLimitedGiftQuantity, go to
 * VoucherDetailsDecimalByPrecision. All three VoucherList columns go into one
 * ColumnDecimalPropertyByPrecision entry.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForSingleFullGift : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForSingleFullGift(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SingleFullGift:Details:QuantityMeet");
            o.VoucherDetailsDecimalByPrecision.Add("SingleFullGift:MultDetails:LimitedGiftQuantity;DayLimitedGiftQuantity");
            o.ColumnDecimalPropertyByPrecision.Add("PR_SingleFullGift_VoucherList:QuantityMeet;LimitedGiftQuantity;DayLimitedGiftQuantity");
        }
    }
}
