/*
 * Base controller for template-driven pages. The page's View hands itself to Run, and the template
 * then fills in controls and content through protected helpers that all go through that stored
 * view. InternalProcess fixes the order: store the view, initialize controls, raise
 * Pre_MainProcess, run MainProcess, set the title from PageTitle, then raise Post_MainProcess.
 * Exceptions from the steps after control initialization go to a handler chosen by exception type.
 * Exceptions from InitPageControl are not caught here.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.UIP.Util;
using Ufida.T.EAP.DataStruct.PIM;
using Ufida.T.BAP.PIM.Persistent;
using Ufida.T.UIP.Interface;
using Ufida.T.UIP.ViewManager;
using View = Ufida.T.UIP.ViewManager.View;
using AjaxPro;
using System.Xml;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Aop;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.UIP.Base.ExceptionHandler;
using Ufida.T.EAP.Session;

namespace Ufida.T.UIP.Base
{
    public abstract class TemplateBase : ITemplateController
    {
        /// <summary>
        /// 视图管理对象，取Html代码等
        /// </summary>
        private View viewer;

        protected abstract void InitPageControl(View v);
        protected abstract void MainProcess();

        protected abstract object PageTitle
        {
            get;
        }

        #region 单据模板文档相关属性

        protected XmlNode Root
        {
            get { return ConfigManager.Root; }
        }

        #endregion

        /// <summary>
        /// 获取服务实例
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        protected T Service<T>() where T : class
        {
            return ServiceFactory.getService<T>();
        }

        /// <summary>
        /// Looks up a service by class name. When the returned object is not a T, the as cast
        /// yields null instead of throwing.
        /// </summary>
        protected T Service<T>(string classFullName) where T : class
        {
            return ServiceFactory.getService(classFullName) as T;
        }

        protected object GetMultiLanguageText(string module, string name)
        {
            // Reads a global resource of the web application, with module as the resource class
            // key and name as the resource key.
            return HttpContext.GetGlobalResourceObject(module, name);
        }

        //根据AJaxPro规定，每个页面中使用的对外的对象都要注册
        //用这种方式注册能固定他属于某个aspx，而不是在程序域中注册某一个类型，这样后面的对外函数调用页面中的Session属性会不能自动加载
        protected void RegisterAjaxProType(Type type)
        {
            Utility.RegisterTypeForAjax(type,viewer);
        }
        /// <summary>
        /// Request, IsPostBack, ClientScript, ViewState, Header use and script registration all
        /// read the stored view. They can only be used after Run has set it; before that they throw
        /// NullReferenceException.
        /// </summary>
        protected HttpRequest Request
        {
            get { return viewer.Request; }
        }
        protected bool IsPostBack
        {
            get { return viewer.IsPostBack; }
        }
        protected ClientScriptManager ClientScript
        {
            get { return viewer.ClientScript; }
        }
        protected NameValueCollection QueryString
        {
            get { return Request.QueryString; }
        }
        protected StateBag ViewState
        {
            get { return viewer.CurrentViewState; }
        }
        /// <summary>
        /// 当前皮肤对象（字符串）
        /// 内部使用，用于为webcontrols引用css文件提供依据
        /// </summary>
        protected string Skin
        {
            // Read from session on every access. ImportCssFile builds the theme folder path from
            // it.
            get { return SessionStateManager.GetSession<string>("Skin"); }
        }
        /// <summary>
        /// 引入js文件
        /// </summary>
        /// <param name="key"></param>
        /// <param name="path"></param>
        protected void RegisterIncludeScript(string key, string path)
        {
            // The key prevents registering the same include twice. A second call with a registered
            // key does nothing, even if its path differs. The path is prefixed with the relative
            // path from UrlInfo.
            if (!viewer.ClientScript.IsClientScriptIncludeRegistered(key))
            {
                viewer.ClientScript.RegisterClientScriptInclude(key, UrlInfo.GetRelationPath() + path);
            }
        }

        /// <summary>
        /// 引入css文件
        /// </summary>
        /// <param name="filePath"></param>
        protected void ImportCssFile(string filePath)
        {
            HtmlLink link = new HtmlLink();
            link.Attributes.Add("type", "text/css");
            link.Attributes.Add("rel", "stylesheet");
            // Example: with Skin "Blue" and filePath "grid.css", href becomes
            // ~/App_Themes/Blue/grid.css.
            link.Attributes.Add("href", "~/App_Themes/" + Skin + "/" + filePath);
            viewer.Header.Controls.Add(link);
        }

        /// <summary>
        /// 通过菜单编码取得菜单名称
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        protected string GetMenuNameByCode(string code)
        {
            // The menu service result is cast to DTO, so a result of another type throws
            // InvalidCastException.
            string name = ((DTO)Service<IMenuService>().GetMenuNameByCode(code)).Name;
            return name;
        }

        #region ITemplateController成员
        public void Run(View v)
        {
            InternalProcess(v);
        }
        #endregion

        #region 模板管理相关内容区
        /// <summary>
        /// 主处理过程之前的动作
        /// </summary>
        protected event EventHandler Pre_MainProcess;
        /// <summary>
        /// 主处理过程之后的动作
        /// </summary>
        protected event EventHandler Post_MainProcess;
        /// <summary>
        /// 唯一的入口，获取视图改变量，获取视图控件初始数据，执行模板的主体部分，选过视图内容
        /// </summary>
        /// <param name="v"></param>
        private void InternalProcess(View v)
        {
            this.viewer = v;
            InitPageControl(v);
            
            try
            {
                // Both events are optional; handlers run in the order they were added.
                if (Pre_MainProcess != null)
                    Pre_MainProcess(this, new EventArgs());
                MainProcess();
                SetPageTitle();
                if (Post_MainProcess != null)
                    Post_MainProcess(this, new EventArgs());
            }
            catch (Exception e)
            {
                HandleException(e);
            }         
        }
        /// <summary>
        /// 设置页面标题
        /// </summary>
        protected void SetPageTitle()
        {
            // ToString is called on PageTitle, so a null title throws. Because this runs inside
            // the try in InternalProcess, that error goes to HandleException like any other.
            this.viewer.Title = this.PageTitle.ToString();
        }
        /// <summary>
        /// 统一异常处理
        /// </summary>
        protected virtual void HandleException(Exception e)
        {
            // Derived pages can override this to handle errors themselves. The default lets the
            // factory pick a handler for the exception and gives it the view.
            ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this.viewer);
        }
        #endregion
    }
}
