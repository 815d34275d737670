/*
 * Adds WholeFullSingleDiscount's MultDetails RetailPrice to VoucherDetailsDecimalByIntegerLength
 * and the VoucherList RetailPrice to FilterConditionIntegerLengthByFieldName. The class has no
 * base type and keeps no state, acting only on o.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForWholeFullSingleDiscount
    {
        public PRPriceIntegerationOperatorForWholeFullSingleDiscount(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("WholeFullSingleDiscount:MultDetails:RetailPrice");
            o.FilterConditionIntegerLengthByFieldName.Add("PR_WholeFullSingleDiscount_VoucherList:RetailPrice");
            
        }
    }

}
