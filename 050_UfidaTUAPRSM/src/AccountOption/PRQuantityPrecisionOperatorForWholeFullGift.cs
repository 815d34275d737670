/*
 * After base(o) runs, adds WholeFullGift quantity fields to the given operator: Details
 * QuantityMeet, and MultDetails LimitedGiftQuantity and DayLimitedGiftQuantity, go to
 * VoucherDetailsDecimalByPrecision. All three VoucherList columns form one
 * ColumnDecimalPropertyByPrecision entry.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForWholeFullGift : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForWholeFullGift(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("WholeFullGift:Details:QuantityMeet");
            o.VoucherDetailsDecimalByPrecision.Add("WholeFullGift:MultDetails:LimitedGiftQuantity;DayLimitedGiftQuantity");
            o.ColumnDecimalPropertyByPrecision.Add("PR_WholeFullGift_VoucherList:QuantityMeet;LimitedGiftQuantity;DayLimitedGiftQuantity");
        }
    }
}
