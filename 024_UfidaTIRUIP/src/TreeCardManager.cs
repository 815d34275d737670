/*
 * Chooses the tree-card target for a request by menu code. Only "ARAP0601" yields a PlanOption;
 * any other code throws a BusinessException.
 */
using Ufida.T.IR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IR.UIP
{
    public class TreeCardManager
    {
        public static TreeCardTargetBase getTreeCard(TreeCardRequestContext ctx)
        {
            TreeCardTargetBase treeCard = null;
            if (ctx.menuCode == "ARAP0601")
            {
                treeCard = new PlanOption();
            }
            else
            {
                throw new BusinessException("TreeList_NoImplementation");
            }
            if (treeCard != null)
            {
                // Init runs before the return, so callers receive a target already bound to this
                // request context.
                treeCard.Init(ctx);
            }
            return treeCard;
        }
    }
}
