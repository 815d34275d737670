/*
 * Presents a search-plan field as a horizontal list of check boxes built from the field's
 * configured select-button items, and exchanges the selection as one comma-separated string of
 * item values. BuildControl fills the list, SetControlValue selects items from such a string, and
 * GetControlValue builds the string back from the selected items. Both value methods ignore a
 * control that is not a CheckBoxList.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.QueryExt.Core;
using Ufida.T.EAP.UFModel;
using Ufida.T.EAP.UFModel.Sql;
using Ufida.T.EAP.WebComponent.Tools;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Exceptions;
using Ufida.T.SM.UIP.Interface;
using Ufida.T.EAP.BusinessAdpter.Interface;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterCheckBoxList : FilterControl
    {

        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (!CheckControlType<CheckBoxList>(searchCtrl))
            {
                return;
            }
            CheckBoxList ls = searchCtrl as CheckBoxList;
            // An empty or null value returns before ClearSelection, so the existing selection,
            // including items preselected by BuildControl, is left unchanged.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            string[] items = value.Split(new char[] { ',' });
            ls.ClearSelection();
            // Values with no matching item are skipped; for "A,X" with only A in the list, just A
            // ends up selected.
            foreach (string item in items)
            {
                ListItem found = ls.Items.FindByValue(item);
                if (found != null)
                {
                    found.Selected = true;
                }
            }

        }



        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (!CheckControlType<CheckBoxList>(searchCtrl))
            {
                return;
            }
            CheckBoxList checkBoxList = searchCtrl as CheckBoxList;
            StringBuilder sb = new StringBuilder(200);
            foreach (ListItem li in checkBoxList.Items)
            {
                if (li.Selected)
                {
                    sb.AppendFormat("{0},", li.Value);
                }
            }
            // Each selected value is followed by a comma, so the trailing one is trimmed:
            // selecting A and C gives "A,C", and no selection gives an empty string.
            value = sb.ToString().TrimEnd(new char[] { ',' });
            text = value;
        }


        protected override WebControl BuildControl()
        {
            CheckBoxList checkBoxList = new CheckBoxList();
            checkBoxList.EnableViewState = false;

            checkBoxList.RepeatDirection = RepeatDirection.Horizontal;
            checkBoxList.RepeatLayout = RepeatLayout.Flow;
            //如果下拉表格或下拉表格 配置了下拉明细数据，那加载绑定
            IList<SelectButtonItem> buttonItems = this.PlanItem.SearchItem.CtrlInfo.SelectButtonItems;
            // A null item list yields an empty CheckBoxList rather than an error.
            if (buttonItems == null)
            {
                return checkBoxList;
            }
            //绑定下拉表格和下拉列表的明细数据
            foreach (SelectButtonItem buttonItem in buttonItems)
            {
                ListItem li = new ListItem();
                li.Text = buttonItem.DisplayText;
                li.Value = buttonItem.Value;
                li.Selected = buttonItem.IsSelected;
                li.Attributes["class"] = "vch-label";
                li.Attributes["style"] = "display:inline-block;";
                li.Attributes["title"] = buttonItem.DisplayText;
                checkBoxList.Items.Add(li);
            }
            return checkBoxList;
        }
    } 
}
