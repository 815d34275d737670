/*
 * After base(o) runs, adds SaleSingleFullGift's MultDetails RetailPrice to the given operator's
 * VoucherDetailsDecimalByPrecision, and the VoucherList RetailPrice column to its
 * ColumnDecimalPropertyByPrecision list.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;


namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForSaleSingleFullGift : AbstractOperator
    {
        public PRPricePrecisionOperatorForSaleSingleFullGift(AbstractOperator o)
            : base(o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SaleSingleFullGift:MultDetails:RetailPrice");
            o.ColumnDecimalPropertyByPrecision.Add("PR_SaleSingleFullGift_VoucherList:RetailPrice");
        }
    }
}
