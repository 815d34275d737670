/*
 * After base(o) runs, adds TrussFullGift price fields to the given operator: Details RetailPrice
 * and SubsDetails RetailPrice and AdditionalPrice go to VoucherDetailsDecimalByPrecision. The two
 * VoucherList columns go to ColumnDecimalPropertyByPrecision.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForTrussFullGift : AbstractOperator
    {
        public PRPricePrecisionOperatorForTrussFullGift(AbstractOperator o)
            : base(o)
        {

            o.VoucherDetailsDecimalByPrecision.Add("TrussFullGift:Details:RetailPrice");
            o.VoucherDetailsDecimalByPrecision.Add("TrussFullGift:SubsDetails:RetailPrice;AdditionalPrice");
            o.ColumnDecimalPropertyByPrecision.Add("PR_TrussFullGift_VoucherList:RetailPrice;AdditionalPrice");
        }
    }
}
