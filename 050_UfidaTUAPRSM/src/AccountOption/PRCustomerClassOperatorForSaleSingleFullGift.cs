/*
 * Its constructor exposes the CustomerClass_Code and CustomerClass fields of the
 * SaleSingleFullGift Customers section, plus the customer-class ID filter of its voucher list.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRCustomerClassOperatorForSaleSingleFullGift : AbstractOperator
    {
        public PRCustomerClassOperatorForSaleSingleFullGift(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SaleSingleFullGift:Customers:CustomerClass_Code;CustomerClass;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SaleSingleFullGift_VoucherList:SalesPromotion.Customers.CustomerClass.ID");
        }
    }
}
