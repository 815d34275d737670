/*
 * Static helpers that toggle toolbar buttons. The popup helpers take a comma-separated list of
 * button IDs and set Visible on matching input buttons, either in one grid or in every grid of a
 * voucher. The operation helpers set Enabled, or the hover styling, on each button of an array.
 */
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebControls.Grid;
using System;
using Ufida.T.EAP.Voucher.WebController;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 工具栏辅助类
    /// </summary>
    public sealed class ToolbarControlHelper
    {
        #region 将浮动窗口中的工具按钮隐藏
        /// <summary>
        /// 将浮动窗口中的工具按钮隐藏
        /// </summary>
        /// <param name="voucher">单据信息体类型单据对象</param>
        /// <param name="btnId">按钮标识</param>
        public static void HidePopupToolbarItems(WebVoucher voucher, string btnId)
        {
            // Empty entries are dropped, so "btnAdd,,btnDel" yields two IDs. Spaces are not
            // trimmed, so "btnAdd, btnDel" looks for " btnDel".
            string[] ids = btnId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var btn in ids)
            {
                foreach (TongGrid grid in voucher.Grids)
                {
                    foreach (HtmlInputButton button in grid.Buttons)
                    {
                        // IDs are compared exactly and case-sensitively. An ID with no matching
                        // button is ignored, and an ID found in several grids hides the button in
                        // each of them.
                        if (button.ID == btn)
                        {
                            button.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将浮动窗口中的工具按钮隐藏
        /// </summary>
        /// <param name="grid">自定义使用表格</param>
        /// <param name="btnId">按钮标识</param>
        public static void HidePopupToolbarItems(TongGrid grid, string btnId)
        {
            // Same parsing as the voucher overload, but the search is limited to the one grid
            // given.
            string[] ids = btnId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var btn in ids)
            {
                foreach (HtmlInputButton button in grid.Buttons)
                {
                    if (button.ID == btn)
                    {
                        button.Visible = false;
                    }
                }
            }
        }
        #endregion

        #region 将浮动窗口中的工具按钮显示
        /// <summary>
        /// 将浮动窗口中的工具按钮显示
        /// </summary>
        /// <param name="voucher">单据信息体类型单据对象</param>
        /// <param name="btnId">按钮标识</param>
        public static void ShowPopupToolbarItems(WebVoucher voucher, string btnId)
        {
            string[] ids = btnId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var btn in ids)
            {
                foreach (TongGrid grid in voucher.Grids)
                {
                    foreach (HtmlInputButton button in grid.Buttons)
                    {
                        if (button.ID == btn)
                        {
                            // Mirror of the voucher hide overload: matching buttons in every grid
                            // are set back to visible.
                            button.Visible = true;
                        }
                    }
                }
            }
        }
        #endregion

        #region 将操作按钮禁用
        /// <summary>
        /// 将操作按钮禁用
        /// </summary>
        /// <param name="buttons">要处理的操作按钮</param>
        public static void DisableOperationButtons(Button[] buttons)
        {
            // Array.ForEach throws ArgumentNullException for a null array; a null element throws
            // when its Enabled is set.
            Array.ForEach<Button>(buttons, t => t.Enabled = false);
        }
        #endregion

        #region 将操作按钮启用
        /// <summary>
        /// 将操作按钮启用
        /// </summary>
        /// <param name="buttons">要处理的操作按钮</param>
        public static void EnableOperationButtons(Button[] buttons)
        {
            Array.ForEach<Button>(buttons, btn => btn.Enabled = true);
        }
        #endregion

        #region 设置按钮样式
        /// <summary>
        /// 设置按钮样式
        /// </summary>
        /// <param name="buttons">要处理的按钮</param>
        public static void SetButtonStyle(Button[] buttons)
        {
            // Sets the base class "btn" and swaps between "btn_mouseover" and "btn_mouseout" on
            // hover, so once hovered a button keeps one of the two hover classes.
            Array.ForEach<Button>(buttons, btn => {
                btn.CssClass = "btn";
                btn.Attributes["onmouseover"] = "javascript:this.className='btn_mouseover'";
                btn.Attributes["onmouseout"] = "javascript:this.className='btn_mouseout'";
            });
        }
        #endregion
    }
}
