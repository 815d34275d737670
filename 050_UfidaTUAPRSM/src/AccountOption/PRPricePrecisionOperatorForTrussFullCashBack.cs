/*
 * After base(o) runs, adds TrussFullCashBack's Details RetailPrice to the given operator's
 * VoucherDetailsDecimalByPrecision, and the VoucherList RetailPrice column to its
 * ColumnDecimalPropertyByPrecision list.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForTrussFullCashBack : AbstractOperator
    {
        public PRPricePrecisionOperatorForTrussFullCashBack(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("TrussFullCashBack:Details:RetailPrice");
            o.ColumnDecimalPropertyByPrecision.Add("PR_TrussFullCashBack_VoucherList:RetailPrice");
        }
    }
}
