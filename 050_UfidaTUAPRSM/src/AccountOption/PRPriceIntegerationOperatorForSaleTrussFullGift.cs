/*
 * Not an AbstractOperator itself: its constructor registers RetailPrice of both the Details and
 * SubsDetails sections of SaleTrussFullGift for integer length, and RetailPrice of the
 * voucher-list filter.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRPriceIntegerationOperatorForSaleTrussFullGift
    {
        public PRPriceIntegerationOperatorForSaleTrussFullGift(AbstractOperator o)
        {
            o.VoucherDetailsDecimalByIntegerLength.Add("SaleTrussFullGift:Details:RetailPrice;");//促成金额
            o.VoucherDetailsDecimalByIntegerLength.Add("SaleTrussFullGift:SubsDetails:RetailPrice;");//前购物门槛
            o.FilterConditionIntegerLengthByFieldName.Add("PR_SaleTrussFullGift_VoucherList:RetailPrice");//促成金额
        }
    }
}
