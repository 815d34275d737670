using System;
using System.Web.UI.HtmlControls;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;

namespace Ufida.T.BAP.Web.Voucher.DoubleList
{
    /// <summary>
    /// A double-list page: the controller ?controller= (type, assembly) with the search ?SearchName= builds its view (and so takes
    /// its page lock); the form shows the controller's toolbar and its two grids with their titles and rows (GetView), and loads the
    /// controller's scripts, which leave the page through its Ajax methods.
    /// </summary>
    public class DoubleListView : Lanmeria.EAP.TSystem.Web.UI.Page
    {
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
            if (!Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.IsLogin) throw new Ufida.T.EAP.ErrorInfo.SessionException();   // not signed in: the session alert, before the controller runs
            ControllerBase controller = (ControllerBase)Activator.CreateInstance(Type.GetType(Request["controller"], true));
            controller.GetType().GetProperty("SearchName").SetValue(controller, Request["SearchName"], null);
            controller.Process(null, new AjaxActionContext());
            HtmlForm form = new HtmlForm();
            Controls.Add(new HtmlHead());
            Controls.Add(form);
            form.Controls.Add((System.Web.UI.Control)controller.GetType().GetMethod("GetView").Invoke(controller, null));
            foreach (string file in controller.JsFiles)
            {
                HtmlGenericControl script = new HtmlGenericControl("script");
                script.Attributes["src"] = ResolveUrl("~/" + file);
                form.Controls.Add(script);
            }
        }
    }
}
