/*
 * Asks the plan service for a query URL built from the request context and hands it to the client
 * as the "openUrl" dynamic parameter.
 */
using System;
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.UIP
{
    public class AssociateAction : TreeCardActionBase
    {
        protected override void MyExcute(TreeCardRequestContext paras, TreeCardResponseContext rpsctx)
        {
            String url = ServiceFactory.getService<IPlanService>().GetQueryUrl(paras);
            rpsctx.DynamicParameters.Add("openUrl", url);
        }
    }
}
