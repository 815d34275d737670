/*
 * Configures the print center page on top of PrintCenterBase: it fixes the tree side panel at 250
 * pixels wide and adds the page's own script to the base set of scripts. Initialization runs
 * through InitAjax, which registers nothing.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.WebControls.Grid;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.WebControls;
using Smart.Web.UI.WebControls;
using Ufida.T.SM.UIP.Base;
using Ufida.T.EAP.WebController;
using AjaxPro;

namespace Ufida.T.SM.UIP.PrintCenter
{
    public class PrintCenterController : PrintCenterBase
    {
        #region reWritePrintOrg_A
        /// <summary>
        /// 调整树的宽度
        /// </summary>
        protected override int TreeSideWidth
        {
            get
            {
                return 250;
            }
        }
        #endregion
        #region 初始化

        /// <summary>
        /// 初始化界面
        /// </summary>
        protected override void InitControl()
        {
            InitAjax();
        }

        /// <summary>
        /// 初始化AJAX
        /// </summary>
        private void InitAjax()
        {
        }

        /// <summary>
        /// js文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // Added after the base imports, so the page script comes after the scripts the base
            // page registers.
            base.AddJsFile("SM/PrintCenter/js/PrintCenter.js");
        }
        #endregion

    }
}
