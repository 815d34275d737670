/*
 * Customizes the base voucher search page. After the base setup runs, it adds the tick-search
 * scripts, hides the filter-setting button and lays the search titles out left-aligned in a
 * 40-pixel column.
 */
using Ufida.T.IR.Interface;
using System.Web.UI;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Web.Voucher.VoucherSearch;
using System.Web.UI.WebControls;

namespace Ufida.T.IR.UIP
{
    public class IRTickSearchController : VoucherSearchController
    {
        #region 初始化

        /// <summary>
        ///     添加JavaScript文件引用
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("FI/IR/IRInteReconciliation/JS/TickSearch.js");
            this.AddJsFile("FI/IR/JS/IR-resx.JS");
        }

        /// <summary>
        /// 初始化bap提供的控件的显示特性
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();
            // Set after base.InitControl, so the base setup does not overwrite the hidden state.
            this.SetFilterButton.Visible = false;
        }

        #endregion

        #region 注册事件

        /// <summary>
        ///   事件处理
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
        }

        #endregion

        #region 查询组件个性化

        protected override void SetSearchState()
        {
            base.SetSearchState();
            // Applied after base.SetSearchState, so these layout values are the ones that remain.
            this.SearchManager.SearchControl.TitleWidth = Unit.Pixel(40);
            this.SearchManager.SearchControl.Align = HorizontalAlign.Left;
        }
        #endregion
    }
}
