/*
 * Static helpers that change the visibility, enabled state and style of web buttons on vouchers
 * and grids. The visibility helpers take a comma-separated list of button IDs and split it,
 * dropping empty entries. They then set Visible on each button in a grid's Buttons whose ID
 * matches exactly, searching one grid or every grid of a voucher. The array helpers apply one
 * setting to each button in turn.
 */
using System;
using System.Collections.Generic;//字典
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebControls.Grid;

namespace Ufida.T.UIP.Util
{
    /// <summary>
    /// 用于对工具条按钮进行控制的帮助类
    /// </summary>
    public sealed class ToolbarControlHelper
    {
        /// <summary>
        /// 在网格弹出菜单中，隐藏掉部分菜单项
        /// </summary>
        /// <param name="voucher"></param>
        /// <param name="btnId"></param>
        public static void HidePopupToolbarItems(WebVoucher voucher, string btnId)
        {
            // Example: "btnAdd,,btnDel" yields btnAdd and btnDel. Spaces are not trimmed, so "
            // btnDel" would not match a button with ID btnDel.
            string[] buttonIds = btnId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string buttonId in buttonIds)
            {
                // Every grid of the voucher is searched, so a button ID found in several grids is
                // hidden in each of them.
                foreach (TongGrid grid in voucher.Grids)
                {

                    foreach (HtmlInputButton button in grid.Buttons)
                    {
                        if (button.ID == buttonId)
                        {
                            button.Visible = false;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// 在网格弹出菜单中，隐藏掉部分菜单项
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="btnId"></param>
        public static void HidePopupToolbarItems(TongGrid grid, string btnId)
        {
            string[] buttonIds = btnId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string buttonId in buttonIds)
            {
                foreach (HtmlInputButton button in grid.Buttons)
                {
                    if (button.ID == buttonId)
                    {
                        // Matching is exact and case-sensitive. IDs that match no button are
                        // ignored without error.
                        button.Visible = false;
                    }
                }
            }
        }



        /// <summary>
        /// 在网格弹出菜单中，显示部分菜单项
        /// </summary>
        /// <param name="voucher"></param>
        /// <param name="btnId"></param>
        public static void ShowPopupToolbarItems(WebVoucher voucher, string btnId)
        {
            // Works like the voucher overload of HidePopupToolbarItems, with the same splitting
            // and matching, but makes the buttons visible.
            string[] buttonIds = btnId.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string buttonId in buttonIds)
            {
                foreach (TongGrid grid in voucher.Grids)
                {

                    foreach (HtmlInputButton button in grid.Buttons)
                    {
                        if (button.ID == buttonId)
                        {
                            button.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 使一组按钮不可用
        /// </summary>
        /// <param name="buttons"></param>
        public static void DisableOperationButtons(Button[] buttons)
        {
            // Array.ForEach throws ArgumentNullException for a null array; an empty array changes
            // nothing.
            Array.ForEach(buttons, delegate(Button t) { t.Enabled = false; });
        }

        /// <summary>
        /// 使一组按钮可用
        /// </summary>
        /// <param name="buttons"></param>
        public static void EnableOperationButtons(Button[] buttons)
        {
            Array.ForEach(buttons, delegate(Button btn) { btn.Enabled = true; });
        }

        /// <summary>
        /// 设置按钮的样式
        /// </summary>
        /// <param name="buttons"></param>
        public static void SetButtonStyle(Button[] buttons)
        {
            Array.ForEach(buttons, delegate(Button btn)
            {
                // Sets the base class and client mouse handlers that swap className. After a hover
                // the class becomes btn_mouseout and does not return to btn.
                btn.CssClass = "btn";
                btn.Attributes["onmouseover"] = "javascript:this.className='btn_mouseover'";
                btn.Attributes["onmouseout"] = "javascript:this.className='btn_mouseout'";
            });
        }
    }
}
