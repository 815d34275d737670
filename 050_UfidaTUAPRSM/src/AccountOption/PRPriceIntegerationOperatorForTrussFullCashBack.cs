/*
 * Adds TrussFullCashBack's Details RetailPrice to VoucherDetailsDecimalByIntegerLength and the
 * VoucherList RetailPrice to FilterConditionIntegerLengthByFieldName; the class has no base type
 * or state.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForTrussFullCashBack
    {
        public PRPriceIntegerationOperatorForTrussFullCashBack(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("TrussFullCashBack:Details:RetailPrice");
            o.FilterConditionIntegerLengthByFieldName.Add("PR_TrussFullCashBack_VoucherList:RetailPrice");
            
        }
    }
}
