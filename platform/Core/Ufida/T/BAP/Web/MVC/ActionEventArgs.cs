// Stand-in (037): platform types of Ufida.T.BAP.Web.MVC that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Web.MVC
{
    public class ActionEventArgs
    {
    }

    public interface ITController
    {
        void Execute(RequestContext requestContext);
    }

    /// <summary>
    /// MVC 前端控制器（最简形式）：页面的 Controller（@Page 属性，或查询串 Controller）指名 ITController 类，
    /// 页面加载时（含回发）把请求交给它，由它选出视图并在本页上运行。
    /// </summary>
    public class TPage : Lanmeria.EAP.TSystem.Web.UI.Page
    {
        public string Controller { get; set; }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            Type type = Ufida.T.EAP.Aop.ServiceFactory.FindType(Controller ?? Request.QueryString["Controller"]);
            ((ITController)Activator.CreateInstance(type)).Execute(new RequestContext { Page = this, HttpContext = Context, QueryString = Request.QueryString });
        }
    }

    public interface ITView
    {
    }

    public class RequestContext
    {
        public dynamic Page { get; set; }
        public dynamic HttpContext { get; set; }
        public dynamic QueryString { get; set; }
    }
}
