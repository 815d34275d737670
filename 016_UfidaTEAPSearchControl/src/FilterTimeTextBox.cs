/*
 * Adapts a TimeTextBox as a search-filter control. Disabling maps to ReadOnly, and clearing sets
 * both text and value to empty. Set stores the value, or falls back to the text when the value is
 * empty. Get reports the stored Value as both text and value. At render time each present searcher
 * control is narrowed and has a client init call queued.
 */
using System;
using System.Linq;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    class FilterTimeTextBox : FilterControl
    {
        #region 构造控件模型
        protected override WebControl BuildControl()
        {
            var timeTextBoxCtrl = new TimeTextBox();
            // An unset CtrlInfo.MaxLength leaves the maxLength attribute out.
            if (this.PlanItem.SearchItem.CtrlInfo.MaxLength.HasValue)
                timeTextBoxCtrl.Attributes.Add("maxLength", this.PlanItem.SearchItem.CtrlInfo.MaxLength.Value.ToString());
            // Every box gets the vch-TextBox class, a height of 20 pixels and a fieldType of
            // "String".
            timeTextBoxCtrl.Attributes.Add("class", "vch-TextBox");
            timeTextBoxCtrl.Height = Unit.Pixel(20);
            timeTextBoxCtrl.Attributes.Add("fieldType", "String");
            return timeTextBoxCtrl;
        }


        protected override void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            if (CheckControlType<TimeTextBox>(searchCtrl))
            {
                (searchCtrl as TimeTextBox).ReadOnly = !value;
            }
        }

        protected override void ClearControlValue(WebControl searchCtrl)
        {
            if (CheckControlType<TimeTextBox>(searchCtrl))
            {
                SetControlValue(searchCtrl, string.Empty, string.Empty);
            }
        }

        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (CheckControlType<TimeTextBox>(searchCtrl))
            {
                var datatimeCtrl = searchCtrl as TimeTextBox;
                (searchCtrl as TimeTextBox).Value = value != string.Empty ? value : text;
                datatimeCtrl.Text = text;
            }
        }

        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (CheckControlType<TimeTextBox>(searchCtrl))
            {
                var timeCtrl = searchCtrl as TimeTextBox;
                // A null Value gives empty strings for both text and value.
                if (timeCtrl.Value != null)
                {
                    value = timeCtrl.Value;
                    text = timeCtrl.Value;
                }
                else
                {
                    value = string.Empty;
                    text = string.Empty;
                }
            }
        }
        #endregion

        protected override void Render(HtmlTextWriter writer)
        {
            if (this.SearcherControl1 != null)
            {
                // The width shrinks by 4 on each Render call, for example from 120 to 116. Both
                // the width change and the InitJS line are added before base.Render runs.
                this.SearcherControl1.Width = new Unit(this.SearcherControl1.Width.Value - 4);
                this.InitJS.Append("clsTimeTextBox.call(document.getElementById('" + this.SearcherControl1.ClientID + "'));");
            }
            if (this.SearcherControl2 != null)
            {
                this.SearcherControl2.Width = new Unit(this.SearcherControl2.Width.Value - 4);
                this.InitJS.Append("clsTimeTextBox.call(document.getElementById('" + this.SearcherControl2.ClientID + "'));");
            }
            base.Render(writer);
        }
    }
}
