/*
 * Adds WholeFullGift's MultDetails RetailPrice and AdditionalPrice to
 * VoucherDetailsDecimalByIntegerLength and the same two VoucherList fields to
 * FilterConditionIntegerLengthByFieldName; the class has no base type or state.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForWholeFullGift
    {
        public PRPriceIntegerationOperatorForWholeFullGift(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("WholeFullGift:MultDetails:RetailPrice;AdditionalPrice");
            o.FilterConditionIntegerLengthByFieldName.Add("PR_WholeFullGift_VoucherList:RetailPrice;AdditionalPrice");
            
        }
    }

}
