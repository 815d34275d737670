/*
 * After base(o) runs, adds WholeFullGift's MultDetails RetailPrice and AdditionalPrice to
 * VoucherDetailsDecimalByPrecision. The same two VoucherList columns go to the given operator's
 * ColumnDecimalPropertyByPrecision list.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForWholeFullGift : AbstractOperator
    {
        public PRPricePrecisionOperatorForWholeFullGift(AbstractOperator o)
            : base(o)
        {

            o.VoucherDetailsDecimalByPrecision.Add("WholeFullGift:MultDetails:RetailPrice;AdditionalPrice");
            o.ColumnDecimalPropertyByPrecision.Add("PR_WholeFullGift_VoucherList:RetailPrice;AdditionalPrice");
        }
    }
}
