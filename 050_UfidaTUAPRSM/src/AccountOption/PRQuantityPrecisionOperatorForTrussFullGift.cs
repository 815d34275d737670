/*
 * After base(o) runs, adds TrussFullGift quantity fields to the given operator: Details
 * TrussQuantity, and SubsDetails LimitedGiftQuantity and DayLimitedGiftQuantity, go to
 * VoucherDetailsDecimalByPrecision. All three VoucherList columns form one
 * ColumnDecimalPropertyByPrecision entry.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForTrussFullGift : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForTrussFullGift(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("TrussFullGift:Details:TrussQuantity");
            o.VoucherDetailsDecimalByPrecision.Add("TrussFullGift:SubsDetails:LimitedGiftQuantity;DayLimitedGiftQuantity");
            o.ColumnDecimalPropertyByPrecision.Add("PR_TrussFullGift_VoucherList:TrussQuantity;LimitedGiftQuantity;DayLimitedGiftQuantity");
        }
    }
}
