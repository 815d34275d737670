/*
 * Presents a search-plan field as a single check box whose checked state travels as the string "1"
 * or "0". BuildControl creates the box from the plan item's field title. The set, get and clear
 * overrides each first confirm through CheckControlType that they were given a CheckBox, and do
 * nothing otherwise.
 */
using System;
using System.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.UFModel;
using Ufida.T.EAP.UFModel.Sql;
using Ufida.T.EAP.WebComponent.Tools;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Exceptions;
using Ufida.T.SM.UIP.Interface;
using Ufida.T.EAP.BusinessAdpter.Interface;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterCheckBox : FilterControl
    {
        protected override WebControl BuildControl()
        {
            CheckBox cb = new CheckBox();
            cb.Text = planItem.SearchItem.FieldTitle;
            cb.ToolTip = this.planItem.SearchItem.FieldTitle;
            cb.LabelAttributes.Add("class", "vch-label");
            cb.Attributes.Add("class", "EllipsisText");
            if (this.LabelControl != null)
            {
                // The check box already shows the field title as its own text, so the separate
                // label is blanked and the title appears only once.
                this.LabelControl.Text = string.Empty;
            }
            return cb;
        }

        protected override void ClearControlValue(WebControl searchCtrl)
        {
            if (CheckControlType<CheckBox>(searchCtrl))
            {
                (searchCtrl as CheckBox).Checked = false;
            }
        }

        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (CheckControlType<CheckBox>(searchCtrl))
            {
                CheckBox cb = searchCtrl as CheckBox;
                string v = value;
                // Only "1", or "true" in any letter case, checks the box; null, empty or any other
                // value, such as "0" or "yes", falls through to unchecked.
                if (!string.IsNullOrEmpty(value))
                {
                    if (v == "1" || (v.ToLower() == "true"))
                    {
                        cb.Checked = true;
                        return;
                    }
                }
                cb.Checked = false;
            }
        }



        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (CheckControlType<CheckBox>(searchCtrl))
            {
                if ((searchCtrl as CheckBox).Checked)
                {
                    value = "1";
                }
                else
                {
                    value = "0";
                }
                // Text mirrors the value, so an unchecked box reports "0" rather than an empty
                // string.
                text = value;
            }
        }
    }
}
