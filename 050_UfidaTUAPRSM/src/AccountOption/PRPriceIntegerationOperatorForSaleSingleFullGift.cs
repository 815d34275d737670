/*
 * Adds SaleSingleFullGift's MultDetails RetailPrice to VoucherDetailsDecimalByIntegerLength and
 * the VoucherList RetailPrice to FilterConditionIntegerLengthByFieldName. The class has no base
 * type and keeps no state, so its only effect is on o.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForSaleSingleFullGift
    {
        public PRPriceIntegerationOperatorForSaleSingleFullGift(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("SaleSingleFullGift:MultDetails:RetailPrice;");
            o.FilterConditionIntegerLengthByFieldName.Add("PR_SaleSingleFullGift_VoucherList:RetailPrice");
            
        }
    }

}
