using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.UIP;
using Ufida.T.UIP.Util;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 视图基类
    /// </summary>
    public abstract class ViewBase : System.Web.UI.Page
    {
        /// <summary>
        /// The default list page size is 100 rows; subclasses may change it before paging.
        /// </summary>
        protected int pageSize = 100;
        protected int totalCount;
        protected int totalPage;

        /// <summary>
        /// 初始化
        /// </summary>
        protected abstract void InitPage();
    
        /// <summary>
        /// 初始化页面控件
        /// </summary>
        protected abstract void InitControls();
    
        /// <summary>
        /// 初始化按钮
        /// </summary>
        protected abstract void InitToolbar();
 
        /// <summary>
        /// 异常处理接口
        /// </summary>
        /// <param name="e">异常类</param>
        protected abstract void HandleException(Exception e);

        #region toolbar
        /// <summary>
        /// 打印
        /// </summary>
        protected abstract void Print();

        /// <summary>
        /// 打印预览
        /// </summary>
        protected abstract void Printview();

        /// <summary>
        /// 新增
        /// </summary>
        protected abstract void Create();

        /// <summary>
        /// 修改
        /// </summary>
        protected abstract void Update();

        /// <summary>
        /// 删除
        /// </summary>
        protected abstract void Delete();

        /// <summary>
        /// 关闭
        /// </summary>
        protected abstract void Close();
        
        /// <summary>
        /// 帮助
        /// </summary>
        protected abstract void Help();
        /// <summary>
        /// 首页
        /// </summary>
        protected abstract void FirstPage();
        /// <summary>
        /// 尾页
        /// </summary>
        protected abstract void LastPage ();
        /// <summary>
        /// 下一页
        /// </summary>
        protected abstract void NextPage ();
        /// <summary>
        /// 上一页
        /// </summary>
        protected abstract void PrevPage ();


        #endregion

        /// <summary>
        /// toolbar单击事件
        /// </summary>
        /// <param name="operatingName">操作类型</param>
        protected abstract void ToolbarServerClick(string operatingName);

   
        /// <summary>
        /// 页面加载
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The base OnLoad runs first. The page must have a runat="server" head, or Header is
            // null and adding the script fails.
            base.OnLoad(e);
            HtmlGenericControl script=new HtmlGenericControl("script");
            script.Attributes.Add("type", "text/javascript");
            // The resource script path is built from UrlInfo.GetRelationPath, so it resolves
            // relative to the current page.
            script.Attributes.Add("src", UrlInfo.GetRelationPath() + "BAPView/js/Bap-resx.js");
            Header.Controls.Add(script);
        }

        /// <summary>
        /// 打印设置
        /// </summary>
        protected virtual void PrintSetting()
        {
        }     

        /// <summary>
        ///选择打印模板
        /// </summary>
        protected virtual void SelectPrintTemplate()
        {
        }

        /// <summary>
        /// The registered function code is kept in ViewState, so it lasts across postbacks of the
        /// same page.
        /// </summary>
        protected string MutexState
        {
            get { return (string)ViewState["MutexState"]; }
            set { ViewState["MutexState"] = value; }
        }

        protected bool IsRegisterMutex
        {
            get
            {
                // Null or empty both mean that nothing is registered.
                return !String.IsNullOrEmpty(MutexState);
            }
        }

        /// <summary>
        /// 注册功能
        /// </summary>
        /// <param name="functionCode">功能号</param>
        protected virtual void RegisterMutex(string functionCode)
        {
            // The state is recorded before the service call, so if registration throws,
            // IsRegisterMutex still reports true.
            MutexState = functionCode;
            MutextManager.RegisterMutex(Request.RawUrl, functionCode);
        }

        /// <summary>
        /// 解除互斥
        /// </summary>
        /// <param name="functionCode">功能号</param>
        protected virtual void CancelMutex(string functionCode)
        {
            // The lock is released before the state is cleared. If the release throws, MutexState
            // keeps the code.
            MutextManager.CancelMutex(Request.RawUrl, functionCode);
            MutexState = null;
        }

        /// <summary>
        /// 判断功能是否已经被使用
        /// </summary>
        /// <param name="functionCode">功能号</param>
        /// <returns>是否已经被使用</returns>
        protected virtual bool IsMutexed(string functionCode)
        {
            // All three mutex helpers take the taskId from Request.RawUrl, so the page's query
            // string must include "?".
            return MutextManager.IsMutexed(Request.RawUrl, functionCode);
        }

    }


}
