/*
 * Its constructor registers the IDCustomerClass group, the CustomerClass property and the
 * PromotionCustomer.idCustomerClass filter for PR_PromotionUseRankRpt on the operator passed in.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    class PRCustomerClassOperatorForPromotionUseRankRpt : AbstractOperator
    {
         public PRCustomerClassOperatorForPromotionUseRankRpt(AbstractOperator o)
        {
			o.ReportGroupVisibility.Add("PR_PromotionUseRankRpt:IDCustomerClass");
            o.ReportPropertyVisibility.Add("PR_PromotionUseRankRpt:CustomerClass");
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionUseRankRpt:PromotionCustomer.idCustomerClass");
        }
    }
}
