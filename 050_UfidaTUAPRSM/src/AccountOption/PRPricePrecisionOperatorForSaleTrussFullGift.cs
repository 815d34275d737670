/*
 * Its constructor registers RetailPrice for decimal precision in three places: the
 * SaleTrussFullGift Details section, the SubsDetails section, and the voucher-list column.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPricePrecisionOperatorForSaleTrussFullGift : AbstractOperator
    {
         public PRPricePrecisionOperatorForSaleTrussFullGift(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByPrecision.Add("SaleTrussFullGift:Details:RetailPrice");//促成金额
            o.VoucherDetailsDecimalByPrecision.Add("SaleTrussFullGift:SubsDetails:RetailPrice");//前购物门槛
            o.ColumnDecimalPropertyByPrecision.Add("PR_SaleTrussFullGift_VoucherList:RetailPrice");//促成金额
        }
    }
}
