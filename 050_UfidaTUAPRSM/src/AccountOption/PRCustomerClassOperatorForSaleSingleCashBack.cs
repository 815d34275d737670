/*
 * Sets up customer-class handling for SaleSingleCashBack on the operator passed in. It exposes the
 * CustomerClass_Code and CustomerClass detail fields and the customer-class filter of its voucher
 * list. It also registers enum item "2106", then chooses the CustomUse value of that item from the
 * account's partner-classified flag.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.Base;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRCustomerClassOperatorForSaleSingleCashBack : AbstractOperator
    {
        public PRCustomerClassOperatorForSaleSingleCashBack(AbstractOperator o)
        {
            o.VoucherDetailsPropertyByVisibility.Add("SaleSingleCashBack:Customers:CustomerClass_Code;CustomerClass;");
            o.FilterConditionVisibilityByFieldName.Add("PR_SaleSingleCashBack_VoucherList:SalesPromotion.Customers.CustomerClass.ID");
            var paraEnum = new SetEnumItemVisibleByIDPara();
            paraEnum.SetEnumItems(new string[] { "2106" });
            o.EnumItemVisibleByIDParaList.Add(paraEnum);

            //如果启用经销商分级
            string classifiedSql
                = @"update Eap_EnumItem set CustomUse=0 where id='2106'";

            //否则
            string unclassifiedSql =
                @"update Eap_EnumItem set CustomUse=1 where id='2106'";
            // Classified accounts get CustomUse=0 for enum item 2106, others get CustomUse=1; only
            // one UPDATE is handed to the operator.
            if (BusinessContext.Current.AccountInfo.HasPartnerClassified)
            {
                o.SetOptionOperatorSql(classifiedSql);
            }
            else
            {
                o.SetOptionOperatorSql(unclassifiedSql);
            }
        }
    }
}
