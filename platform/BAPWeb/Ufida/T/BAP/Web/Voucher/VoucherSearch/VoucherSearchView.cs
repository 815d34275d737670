using System;
using System.Web.UI.HtmlControls;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.BAP.Web.Voucher.VoucherSearch
{
    /// <summary>
    /// A search page: the controller ?controller= (type, assembly) over the current plan of ?SearchName=, its panel in the form under the
    /// id spc (as 016's pages name theirs: its page object and the WHERE handler find it by that id), and the controller's scripts.
    /// </summary>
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
            controller.SearchManager.SearchControl.ID = "spc";
            form.Controls.Add(controller.SearchManager.SearchControl);
            foreach (string file in controller.JsFiles)
            {
                HtmlGenericControl script = new HtmlGenericControl("script");
                script.Attributes["src"] = ResolveUrl("~/" + file);
                form.Controls.Add(script);
            }
        }
    }
}
