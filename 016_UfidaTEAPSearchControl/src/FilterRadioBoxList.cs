/*
 * Binds a single-choice filter to a horizontal RadioButtonList whose options come from the search
 * item's SelectButtonItems. BuildControl creates one list item per configured button.
 * SetControlValue selects the stored value, and GetControlValue stores the selected value as both
 * text and value.
 */
using Ufida.T.EAP.QueryExt.DTO;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 单选按钮
    /// </summary>
    public class FilterRadioBoxList : FilterControl
    {
        #region 增加自定义控件
        /// <summary>
        /// 设置控件值
        /// </summary>
        /// <param name="searchCtrl"></param>
        /// <param name="text"></param>
        /// <param name="value"></param>
        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (!CheckControlType<RadioButtonList>(searchCtrl))
                return;
            if (string.IsNullOrEmpty(value))
                return;
            RadioButtonList filterCtrl = searchCtrl as RadioButtonList;
            List<SelectButtonItem> items = PlanItem.SearchItem.CtrlInfo.SelectButtonItems;
            // Without configured options there is nothing to select, so the current selection is
            // kept.
            if (items == null || items.Count == 0)
            {
                return;
            }
            // Clearing first keeps at most one item selected once the stored value is applied.
            filterCtrl.ClearSelection();
            // FindByValue returns null for an unknown value, which leaves nothing selected.
            ListItem match = filterCtrl.Items.FindByValue(value);
            if (match != null)
                match.Selected = true;
        }
        #endregion

        #region 增加自定义控件
        /// <summary>
        /// 获取控件的值
        /// </summary>
        /// <returns></returns>
        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (!CheckControlType<RadioButtonList>(searchCtrl))
                return;

            RadioButtonList radioButton = searchCtrl as RadioButtonList;
            value = radioButton.SelectedValue;
            // The text is the value, not the display text of the chosen button.
            text = value;
        }
        #endregion

        /// <summary>
        /// 创建滤条控件
        /// </summary>
        /// <returns></returns>
        protected override WebControl BuildControl()
        {
            RadioButtonList filterCtrl = new RadioButtonList();
            filterCtrl.EnableViewState = false;
            filterCtrl.RepeatDirection = RepeatDirection.Horizontal;
            filterCtrl.RepeatLayout = RepeatLayout.Flow;

            IList<SelectButtonItem> selectButtonItems = PlanItem.SearchItem.CtrlInfo.SelectButtonItems;
            // A null option list returns a list with no items.
            if (selectButtonItems == null)
                return filterCtrl;
            foreach (SelectButtonItem selectButtonItem in selectButtonItems)
            {
                ListItem item = new ListItem();
                item.Text = selectButtonItem.DisplayText;
                item.Value = selectButtonItem.Value;
                // The IsSelected flags give the initial choice before any stored value is applied.
                item.Selected = selectButtonItem.IsSelected;
                // Each option gets the label class, inline display and a tooltip showing its text.
                item.Attributes["class"] = "vch-label";
                item.Attributes["style"] = "display:inline-block;";
                item.Attributes["title"] = selectButtonItem.DisplayText;
                filterCtrl.Items.Add(item);
            }
            return filterCtrl;
        }
    }
}
