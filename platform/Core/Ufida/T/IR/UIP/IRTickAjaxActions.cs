using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.IR.Interface;

// The double-list page's tick actions (the IR UIP's action classes are not in the repo): each hands the page's
// selected ids to the reconciliation service.
namespace Ufida.T.IR.UIP
{
    public class IRAutoTickAjaxAction : IAjaxAction
    {
        public void Execute(AjaxActionContext ctx) { ServiceFactory.getService<IIRInteReconciliationService>().AutoTick(); }
    }

    public class IRHandTickAjaxAction : IAjaxAction
    {
        public void Execute(AjaxActionContext ctx) { ServiceFactory.getService<IIRInteReconciliationService>().HandTick(ctx.RequestData["oppVoucherIDs"] + "", ctx.RequestData["tcVoucherIDs"] + ""); }
    }

    public class IRAutoUnTickAjaxAction : IAjaxAction
    {
        public void Execute(AjaxActionContext ctx) { ServiceFactory.getService<IIRInteReconciliationService>().UnTick(ctx.RequestData["schemeCode"] + "", ctx.RequestData["oppVoucherIDs"] + "", ctx.RequestData["tcVoucherIDs"] + ""); }
    }

    public class IRHandUnTickAjaxAction : IRAutoUnTickAjaxAction
    {
    }
}
