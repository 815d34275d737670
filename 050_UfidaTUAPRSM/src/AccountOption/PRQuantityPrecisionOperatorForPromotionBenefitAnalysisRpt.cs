/*
 * Its constructor registers only the subquantity property of the PR_PromotionBenefitAnalysisRpt
 * report on the operator passed in, for report precision.
 */
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRQuantityPrecisionOperatorForPromotionBenefitAnalysisRpt : AbstractOperator
    {
        public PRQuantityPrecisionOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
        {
            o.ReportPropertyPrecision.Add("PR_PromotionBenefitAnalysisRpt:subquantity");//主台账：促成数量(基本单位)
        }
    }
}
