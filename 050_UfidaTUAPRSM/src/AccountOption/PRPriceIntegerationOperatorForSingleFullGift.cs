/*
 * Adds SingleFullGift price fields to two lists of the given operator: RetailPrice and
 * AdditionalPrice of MultDetails plus RetailPrice of Details go to
 * VoucherDetailsDecimalByIntegerLength. Both VoucherList fields go to
 * FilterConditionIntegerLengthByFieldName. The class keeps no state of its own.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForSingleFullGift
    {
        public PRPriceIntegerationOperatorForSingleFullGift(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("SingleFullGift:MultDetails:RetailPrice;AdditionalPrice");
            o.VoucherDetailsDecimalByIntegerLength.Add("SingleFullGift:Details:RetailPrice");
            o.FilterConditionIntegerLengthByFieldName.Add("PR_SingleFullGift_VoucherList:RetailPrice;AdditionalPrice");
            
        }
    }
}
