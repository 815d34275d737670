/*
 * Tree-card action that passes the request context to the plan service's Start call and adds
 * nothing to the response.
 */
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.UIP
{
    public class StartAction : TreeCardActionBase
    {
        protected override void MyExcute(TreeCardRequestContext paras, TreeCardResponseContext rpsctx)
        {
            ServiceFactory.getService<IPlanService>().Start(paras);
        }
    }
}
