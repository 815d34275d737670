/*
 * Each call throws a BusinessException, including for menu code "ARAP0601", whose branch is empty;
 * no tree-list target is returned.
 */
using Ufida.T.IR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.IR.UIP
{
    public class TreeListManager
    {
        public static TreeListTargetBase getTreeList(CpmGoalRequestContext ctx)
        {
            TreeListTargetBase treeList = null;
            if (ctx.menuCode == "ARAP0601")
            {
            }
            throw new BusinessException("TreeList_NoImplementation");
        }
    }
}
