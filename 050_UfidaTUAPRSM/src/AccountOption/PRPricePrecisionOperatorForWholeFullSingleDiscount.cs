/*
 * After base(o) runs, adds WholeFullSingleDiscount's MultDetails RetailPrice to
 * VoucherDetailsDecimalByPrecision, and the VoucherList RetailPrice column to the given operator's
 * ColumnDecimalPropertyByPrecision list.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForWholeFullSingleDiscount : AbstractOperator
    {
        public PRPricePrecisionOperatorForWholeFullSingleDiscount(AbstractOperator o)
            : base(o)
        {

            o.VoucherDetailsDecimalByPrecision.Add("WholeFullSingleDiscount:MultDetails:RetailPrice");
            o.ColumnDecimalPropertyByPrecision.Add("PR_WholeFullSingleDiscount_VoucherList:RetailPrice");
        }
    }
}
