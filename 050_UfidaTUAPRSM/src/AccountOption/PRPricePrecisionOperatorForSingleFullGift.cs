/*
 * After base(o) runs, adds SingleFullGift price fields to the given operator: MultDetails
 * RetailPrice and AdditionalPrice, and Details RetailPrice, go to
 * VoucherDetailsDecimalByPrecision. The two VoucherList columns go to
 * ColumnDecimalPropertyByPrecision.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForSingleFullGift : AbstractOperator
    {
        public PRPricePrecisionOperatorForSingleFullGift(AbstractOperator o)
            : base(o)
        {

            o.VoucherDetailsDecimalByPrecision.Add("SingleFullGift:MultDetails:RetailPrice;AdditionalPrice");
            o.VoucherDetailsDecimalByPrecision.Add("SingleFullGift:Details:RetailPrice");
            o.ColumnDecimalPropertyByPrecision.Add("PR_SingleFullGift_VoucherList:RetailPrice;AdditionalPrice");
        }
    }
}
