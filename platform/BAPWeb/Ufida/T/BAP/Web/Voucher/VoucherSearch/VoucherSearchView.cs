using System;
using System.Web.UI.HtmlControls;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.BAP.Web.Voucher.VoucherSearch
{
    /// <summary>A search page: the controller ?controller= (type, assembly) over the current plan of ?SearchName=, its panel in the form.</summary>
    public class VoucherSearchView : Lanmeria.EAP.TSystem.Web.UI.Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (!Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.IsLogin) throw new Ufida.T.EAP.ErrorInfo.SessionException();   // not signed in: the session alert, before the controller runs
            VoucherSearchController controller = (VoucherSearchController)Activator.CreateInstance(Type.GetType(Request["controller"], true));
            controller.SearchManager.SearchControl.SearchPlan = ServiceFactory.getService<ISearchService>().GetCurrentSearchPlan(Request["SearchName"], SearchStyle.Condition);
            controller.Process(null, new AjaxActionContext());
            HtmlForm form = new HtmlForm();
            Controls.Add(new HtmlHead());
            Controls.Add(form);
            form.Controls.Add(controller.SearchManager.SearchControl);
        }
    }
}
