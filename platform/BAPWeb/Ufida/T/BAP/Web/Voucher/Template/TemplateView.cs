using System;
using System.Linq;
using System.Reflection;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.BAP.Web.Voucher.Template
{
    /// <summary>
    /// A template page (list, card or settings page; markup web/BAPView/Template.aspx, or a page's own with the controls its controller
    /// takes): the controller the markup names (Controller) or ?controller= (type, assembly) builds its view on this page (Process): it
    /// takes the markup's controls by their ids, and shows its toolbar, grid and scripts in the form. A list of ?SearchName= gets its
    /// search panel over the current plan of that search. A controller with [AjaxMethod]s gets its AjaxPro proxy on the page.
    /// </summary>
    public class TemplateView : TongPage
    {
        public string Controller { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (!Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.IsLogin) throw new Ufida.T.EAP.ErrorInfo.SessionException();   // not signed in: the session alert, before the controller runs
            ControllerBase controller;
            try
            {
                controller = (ControllerBase)Activator.CreateInstance(Type.GetType(Controller ?? Request["controller"], true));
            }
            catch (TargetInvocationException ended) when (ended.InnerException is System.Threading.ThreadAbortException)
            {
                Response.End(); // the controller ends the response (an administrator's page for another user)
                return;
            }
            controller.View = this;
            if (controller.GetType().GetMethods().Any(m => m.IsDefined(typeof(AjaxPro.AjaxMethodAttribute), true))) AjaxPro.Utility.RegisterTypeForAjax(controller.GetType(), this);
            PropertyInfo searchControl = controller.GetType().GetProperty("SearchControl");
            if (!string.IsNullOrEmpty(Request["SearchName"]) && searchControl != null)
            {
                SearchPlanControl control = new SearchPlanControl { ID = "SearchControl" };
                control.SearchPlan = ServiceFactory.getService<ISearchService>().GetCurrentSearchPlan(Request["SearchName"], SearchStyle.Condition);
                Show(control);
                searchControl.SetValue(controller, control, null);
                controller.GetType().GetProperty("SearchName").SetValue(controller, Request["SearchName"], null);
                controller.GetType().GetProperty("SearchManager").SetValue(controller, new SearchControlManager(control, Request["SearchName"], SearchStyle.Condition), null);
            }
            System.Collections.Generic.HashSet<System.Web.UI.Control> before = IsPostBack ? new System.Collections.Generic.HashSet<System.Web.UI.Control>(Tree(this)) : null;
            controller.Process(null, new AjaxActionContext());
            // a postback's values also reach the controls the controller built (or built anew) while loading, as ASP.NET hands the values
            // left over to the controls made in Load (e.g. the boxes of a search panel whose plan the controller sets on every request)
            if (before != null)
                foreach (System.Web.UI.Control c in Tree(this))
                    if (!before.Contains(c) && c is System.Web.UI.IPostBackDataHandler && Request.Form[c.UniqueID] != null) ((System.Web.UI.IPostBackDataHandler)c).LoadPostData(c.UniqueID, Request.Form);
        }

        private static System.Collections.Generic.IEnumerable<System.Web.UI.Control> Tree(System.Web.UI.Control parent)
        {
            foreach (System.Web.UI.Control c in parent.Controls)
            {
                yield return c;
                foreach (System.Web.UI.Control d in Tree(c)) yield return d;
            }
        }
    }
}
