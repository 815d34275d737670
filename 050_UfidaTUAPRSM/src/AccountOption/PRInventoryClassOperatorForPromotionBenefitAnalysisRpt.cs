/*
 * Registers the inventory class on the PR_PromotionBenefitAnalysisRpt report in three lists of the
 * given operator: ReportGroupVisibility, ReportPropertyVisibility and
 * FilterConditionVisibilityByFieldName, each entry written as report name, colon, field.
 */
using Ufida.T.EAP.Core;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.BAP.BusinessApplication.AccountOption;

namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRInventoryClassOperatorForPromotionBenefitAnalysisRpt : AbstractOperator
    {
        public PRInventoryClassOperatorForPromotionBenefitAnalysisRpt(AbstractOperator o)
            : base(o)
        {  //表格分组列可见
            o.ReportGroupVisibility.Add("PR_PromotionBenefitAnalysisRpt:IDInventoryClass");
            //表格可见列
            o.ReportPropertyVisibility.Add("PR_PromotionBenefitAnalysisRpt:InventoryClass");
            //表格过滤条件
            o.FilterConditionVisibilityByFieldName.Add("PR_PromotionBenefitAnalysisRpt:Inventory.IDInventoryClass");
        }
    }
}
