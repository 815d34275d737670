/*
 * Base class for page templates: a view hands itself to Run, and the template drives a fixed
 * sequence against it. InternalProcess stores the view in a field and calls the subclass's
 * InitPageControl. Inside a try block it then raises Pre_MainProcess, calls MainProcess, sets the
 * page title from PageTitle and raises Post_MainProcess. Any exception in that block goes to
 * HandleException, which picks a handler for the exception and lets it act on the view. The
 * protected helpers (Request, ViewState, ClientScript, script and CSS registration) all read
 * through the stored view, so they depend on Run having set it first.
 */
using System;
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.AopBase;
using Ufida.T.UIP.Interface;
using Ufida.T.UIP.ViewManager;
using Ufida.T.UIP.Util;
using System.Collections.Specialized;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.UIP.Base.ExceptionHandler;
using System.Xml;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.BAP.Util;

namespace Ufida.T.UIP.Base
{
    /// <summary>
    /// 模版的基类
    /// </summary>
    public abstract class TemplateBase:ITemplateController
    {
        /// <summary>
        /// Assigned at the start of InternalProcess; every page-facing helper below reads through
        /// it.
        /// </summary>
        private ViewManager.View viewer;

        #region　属性定义及相关方法

        protected XmlNode Root
        {
            // Shared configuration root from ConfigManager, the same XML document the
            // data-exchange factory queries.
            get { return ConfigManager.Root; }
        }

        /// <summary>
        /// 获得服务的统一连接点
        /// </summary>
        /// <typeparam name="T">服务的类型</typeparam>
        /// <returns>获得的服务的实例</returns>
        protected T Service<T>() where T : class
        {
            return ServiceFactory.getService<T>();
        }

        protected T Service<T>(string classFullName) where T : class
        {
            // Resolves the service by class name; the as-cast yields null, rather than throwing,
            // when the resolved object is not a T.
            return ServiceFactory.getService(classFullName) as T;
        }

        /// <summary>
        /// 获得多语种文本
        /// </summary>
        /// <param name="module">多语种文本资源文件名</param>
        /// <param name="name">需要提取的多语种文本名</param>
        /// <returns>提取的多语种文本</returns>
        protected object GetMultiLanguageText(string module, string name)
        {
            return HttpContext.GetGlobalResourceObject(module, name);
        }

        /// <summary>
        /// 注册ajax代理类型的方法
        /// </summary>
        /// <param name="type">被注册的类型</param>
        protected void RegisterAjaxProType(System.Type type)
        {
            // Needs the stored view, so call it from InitPageControl or later; the cast requires
            // the view to be a Page.
            AjaxPro.Utility_RWS.RegisterTypeForAjax(type,(Page)viewer);
        }

        /// <summary>
        /// 请求参数抽象
        /// </summary>
        protected HttpRequest Request
        {
            get { return viewer.Request; }
        }

        /// <summary>
        ///  判断页面提交并返回
        /// </summary>
        protected bool IsPostBack
        {
            // Read from the stored view, so it reflects the current request only after Run has
            // started.
            get { return viewer.IsPostBack; }
        }

        /// <summary>
        /// 页面的ClientScript对象
        /// </summary>
        protected ClientScriptManager ClientScript
        {
            get { return viewer.ClientScript; }
        }

        /// <summary>
        /// 请求参数映射
        /// </summary>
        protected NameValueCollection QueryString
        {
            get { return Request.QueryString; }
        }

        /// <summary>
        /// 页面级别的状态存储对象
        /// </summary>
        protected StateBag ViewState
        {
            get { return viewer.CurrentViewState; }
        }

        /// <summary>
        /// 当前主题
        /// </summary>
        protected string Skin
        {
            get
            {
                // Read from session on every access; ImportCssFile builds theme paths from it.
                return SessionStateManager.GetSession<string>("Skin");
            }
        }

        /// <summary>
        /// 注册js文件
        /// </summary>
        /// <param name="key">该文件的key</param>
        /// <param name="path">该文件的路径相对根目录</param>
        protected void RegisterIncludeScript(string key, string path)
        {
            // A key that is already registered is left untouched, so the first path registered
            // under a key wins.
            if (!viewer.ClientScript.IsClientScriptIncludeRegistered(key))
            {
                viewer.ClientScript.RegisterClientScriptInclude(key, UrlInfo.GetRelationPath() + path);
            }
        }

        /// <summary>
        /// 导入一个css样式
        /// </summary>
        /// <param name="filePath">该css样式的相对当前主题的路径</param>
        protected void ImportCssFile(string filePath)
        {
            HtmlLink link = new HtmlLink();
            link.Attributes.Add("type", "text/css");
            link.Attributes.Add("rel", "stylesheet");
            // Example: Skin "Blue" and filePath "css/grid.css" give
            // ~/App_Themes/Blue/css/grid.css. Each call adds another link element to the page
            // header.
            link.Attributes.Add("href", "~/App_Themes/" + Skin + "/" + filePath);

            viewer.Header.Controls.Add(link);
        }

        /// <summary>
        /// 根据菜单编码获取菜单名
        /// </summary>
        /// <param name="code">菜单编码</param>
        /// <returns>菜单名</returns>
        protected string GetMenuNameByCode(string code)
        {
            // The service result is cast to the DTO type, and only its Name is returned.
            Ufida.T.EAP.Domains.DTO menu = (Ufida.T.EAP.Domains.DTO)Service<IMenuService>().GetMenuNameByCode(code);
            return menu.Name;
        }

        #endregion

        #region ITemplateController 成员

        /// <summary>
        /// 模版运行接口方法
        /// </summary>
        /// <param name="v">视图载体</param>
        public void Run(ViewManager.View v)
        {
            InternalProcess(v);  
        }

        #endregion

        protected event EventHandler Pre_MainProcess;
        protected event EventHandler Post_MainProcess;

        private void InternalProcess(ViewManager.View v)
        {
            // Must be assigned before InitPageControl, because the subclass and the helpers reach
            // the page through this field.
            viewer = v;
            // InitPageControl runs outside the try, so its exceptions are not routed to
            // HandleException and reach the caller of Run.
            InitPageControl(v);
            try
            {
                if (Pre_MainProcess != null)
                {
                    Pre_MainProcess(this, new EventArgs());
                }
                // The title is set after MainProcess so that PageTitle can use state built there;
                // if MainProcess throws, SetPageTitle and Post_MainProcess are skipped.
                MainProcess();
                SetPageTitle();
                if (Post_MainProcess != null)
                {
                    Post_MainProcess(this, new EventArgs());
                }
            }
            catch (Exception e)
            {
                HandleException(e);
            }
        }


        protected void SetPageTitle()
        {
            // PageTitle.ToString() throws if a subclass returns null; when called from
            // InternalProcess, that exception then goes to HandleException.
            viewer.Title = PageTitle.ToString();
        }

        protected abstract void InitPageControl(ViewManager.View v);

        protected abstract void MainProcess();
     
        protected abstract object PageTitle
        {
            get;
        }

        /// <summary>
        /// 处理错误
        /// </summary>
        /// <param name="e">要处理的异常对象</param>
        protected virtual void HandleException(Exception e)
        {
            // Subclasses may override this to handle errors themselves; the default picks a
            // handler for the exception and applies it to the current view.
            ExceptionHandlerFactory.GetExceptionHandler(e).Handle(viewer);
        }
    }
}
