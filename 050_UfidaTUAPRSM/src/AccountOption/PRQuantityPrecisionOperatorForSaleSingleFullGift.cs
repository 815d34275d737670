/*
 * After base(o) runs, adds SaleSingleFullGift's Details QuantityMeet to the given operator's
 * VoucherDetailsDecimalByPrecision, and the VoucherList QuantityMeet column to its
 * ColumnDecimalPropertyByPrecision list.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForSaleSingleFullGift : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForSaleSingleFullGift(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SaleSingleFullGift:Details:QuantityMeet");
            o.ColumnDecimalPropertyByPrecision.Add("PR_SaleSingleFullGift_VoucherList:QuantityMeet");
        }
    }

}
