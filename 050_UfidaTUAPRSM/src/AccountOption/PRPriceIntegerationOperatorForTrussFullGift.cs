/*
 * Adds TrussFullGift price fields to the given operator: Details RetailPrice and SubsDetails
 * RetailPrice and AdditionalPrice go to VoucherDetailsDecimalByIntegerLength. Both VoucherList
 * fields go to FilterConditionIntegerLengthByFieldName. No state is kept.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
   public class PRPriceIntegerationOperatorForTrussFullGift
    {
        public PRPriceIntegerationOperatorForTrussFullGift(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("TrussFullGift:Details:RetailPrice");
            o.VoucherDetailsDecimalByIntegerLength.Add("TrussFullGift:SubsDetails:RetailPrice;AdditionalPrice");
            o.FilterConditionIntegerLengthByFieldName.Add("PR_TrussFullGift_VoucherList:RetailPrice;AdditionalPrice");
            
        }
    }

}
