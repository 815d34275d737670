/*
 * Print center detail page built on PrintCenterDetailBase. Its overrides for collecting controls,
 * importing scripts and initializing controls only call the base versions. The one member of its
 * own is an AjaxPro method named for search initialization that takes a print solution id.
 */
using System.Collections.Generic;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using AjaxPro;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Smart.Web.UI.WebControls;
using Ufida.T.SM.UIP.Base;
using Ufida.T.EAP.WebController;

namespace Ufida.T.SM.UIP.PrintCenter
{
    public class PrintCenterDetail : PrintCenterDetailBase
    {
        #region 页面事件
        /// <summary>
        /// 给控件赋初始值
        /// </summary>
        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);
        }
        #endregion

        #region 初始化

        /// <summary>
        /// 加载js文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();
        }
        #endregion

        #region 初始化
        /// <summary>
        /// AjaxMethod exposes this to client script through AjaxPro, so its name and parameter form
        /// the client-facing call signature.
        /// </summary>
        [AjaxMethod]
        public void InitSearcheControl(string printSolutionId)
        {

        }
        #endregion
    }
}
