/*
 * Wraps a reference text box as a search filter, set up from the plan item's control info. Where
 * clauses, the add page and the include-stopped flag reach the client as HTML attributes.
 * SetControlValue stores the value as both Value and Code. GetControlValue returns Value, an enum
 * item's Code, the Code, or the Text depending on ValueType, and clearing calls SetControlValue
 * with empty strings.
 */
using System;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 参照文本框
    /// </summary>
    public class FilterRefTextBox : FilterControl
    {
        protected override WebControl BuildControl()
        {
            RefTextBox rt = new RefTextBox();
            if (this.PlanItem.SearchItem.CtrlInfo.MaxLength.HasValue)
            {
                rt.TextBox.MaxLength = this.PlanItem.SearchItem.CtrlInfo.MaxLength.Value;
            }
            rt.Attributes.Add("class", "vch-" + this.PlanItem.SearchItem.CtrlInfo.ControlType.ToString());
            // These settings are sent as string attributes, not as typed properties as in the
            // combo box filter.
            rt.Attributes["refWhere"] = this.PlanItem.SearchItem.CtrlInfo.RefWhere;
            rt.Attributes["DropDownWhere"] = this.PlanItem.SearchItem.CtrlInfo.DropDownWhere;
            rt.Attributes["refAddPage"] = this.PlanItem.SearchItem.CtrlInfo.RefAddPage;
            // The attribute is the inverse of HideIncludeStop, written as "true" or "false".
            rt.Attributes["refPopDisplayIncludeStop"] = this.PlanItem.SearchItem.CtrlInfo.HideIncludeStop ? "false" : "true"; 
            rt.RefCategoryTreeVisible = this.PlanItem.SearchItem.CtrlInfo.RefCategoryTree;
            (rt as EditControl).AllowEdit = this.PlanItem.SearchItem.CtrlInfo.AllowEdit;
            rt.RefPage = this.PlanItem.SearchItem.CtrlInfo.RefPage;
            rt.RefObject = this.PlanItem.SearchItem.CtrlInfo.DtoName;
            rt.RefDataSource = this.PlanItem.SearchItem.CtrlInfo.RefDataSource;
            return rt;
        }

        protected override void SetControlEnabled(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, bool value)
        {
            // Enabling maps to the inverse of ReadOnly. Other control types are ignored.
            if (CheckControlType<RefTextBox>(searchCtrl))
            {
                (searchCtrl as RefTextBox).ReadOnly = !value;
            }
        }

        /// <summary>
        /// 设置控件的值
        /// </summary>
        protected override void SetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, string text, string value)
        {
            RefTextBox txt = null;
            if (CheckControlType<RefTextBox>(searchCtrl))
            {
                txt = (searchCtrl as RefTextBox);
                // Code mirrors the value, so a later read with ValueType "code" returns it.
                txt.Value = value;
                txt.Text = text;
                txt.Code = value;
            }
        }

        protected override void GetControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (CheckControlType<RefTextBox>(searchCtrl))
            {
                RefTextBox refTextBox = (searchCtrl as RefTextBox);
                value = refTextBox.Value.Replace("undefined", string.Empty);

                // For an enum with ValueType "code" and a non-empty BeginValue, the value read is
                // replaced by the Code of the matching enum item.
                if (this.PlanItem.SearchItem.CtrlInfo.EnumName != string.Empty && string.Equals(this.PlanItem.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase)
                    && !string.IsNullOrEmpty(this.PlanItem.BeginValue))
                {
                    value = Ufida.T.EAP.WebController.AjaxEnumService.getEnumItem(value).Code;
                }
                // For non-enum items with ValueType "code", the stored Code is returned with
                // "undefined" removed.
                if (this.PlanItem.SearchItem.CtrlInfo.EnumName == string.Empty && string.Equals(this.PlanItem.SearchItem.CtrlInfo.ValueType, "code", StringComparison.OrdinalIgnoreCase))
                {
                    value = refTextBox.Code.Replace("undefined", string.Empty);
                }
                // Checked last, so ValueType "text" always returns the displayed text.
                if (string.Equals(this.PlanItem.SearchItem.CtrlInfo.ValueType, "text", StringComparison.OrdinalIgnoreCase))
                {
                    value = refTextBox.Text.Replace("undefined", string.Empty);
                }
                // Unlike the value, the text output is returned without removing "undefined".
                text = refTextBox.Text;
            }
        }

        protected override void ClearControlValue(Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl searchCtrl)
        {
            // Clearing sets Value, Text and Code to empty in one call.
            SetControlValue(searchCtrl, string.Empty, string.Empty);
        }
    }
}
