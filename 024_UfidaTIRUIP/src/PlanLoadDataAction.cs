/*
 * Tree-card action whose execute step is empty, so running it calls no service and sets nothing.
 */
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IR.UIP
{
    public class PlanLoadDataAction : TreeCardActionBase
    {
        protected override void MyExcute(TreeCardRequestContext paras, TreeCardResponseContext rpsctx)
        {
        }
    }
}
