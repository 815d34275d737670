/*
 * Its constructor exposes the CustomerClass_Code and CustomerClass fields of the SaleTrussFullGift
 * Customers section, plus the customer-class ID filter of its voucher list.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRCustomerClassOperatorForSaleTrussFullGift : AbstractOperator
    {
         public PRCustomerClassOperatorForSaleTrussFullGift(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SaleTrussFullGift:Customers:CustomerClass_Code;CustomerClass;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SaleTrussFullGift_VoucherList:SalesPromotion.Customers.CustomerClass.ID");
        }
    }
}
