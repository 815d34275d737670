/*
 * Runs a plan manually through the plan service and reports the outcome as a message.
 */
using Ufida.T.IR.DTO;
using Ufida.T.IR.Interface;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IR.UIP
{
    public class ManualAction : TreeCardActionBase
    {
        protected override void MyExcute(TreeCardRequestContext paras, TreeCardResponseContext rpsctx)
        {
            List<string> strList = ServiceFactory.getService<IPlanService>().ManualExec(paras);
            // The first entry is the status. Unless it equals the success literal, the second
            // entry is appended after a comma, so the list then needs two entries.
            SetMessage("执行" + strList[0] + (strList[0] == "成功" ? "" : "," + strList[1]));
        }
    }
}
