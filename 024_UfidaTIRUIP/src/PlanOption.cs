/*
 * Tree-card target for plans: it supplies the display name and resolves the plan service that the
 * tree-card actions call.
 */
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.UIP
{
    public class Plan
    {
        public Plan()
        {

        }
    }
    public class PlanOption : TreeCardTargetBase
    {
        #region abstract method
        public override string getName()
        {
            return "费用分摊方案";
        }

        public override ITreeCard getService()
        {
            return ServiceFactory.getService<IPlanService>();
        }
        #endregion

    }
}
