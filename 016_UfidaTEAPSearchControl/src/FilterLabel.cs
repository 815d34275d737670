/*
 * Builds a search-filter label that shows the field title, paired with a hidden field that holds
 * the filter's value. A dictionary links each label to its hidden field. Value get and set go
 * through the hidden field only, and the label's text plays no part. Before rendering, each label
 * is given the client id of its hidden field in a ValueId attribute.
 */
using System;
using System.Collections.Generic;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterLabel : FilterControl
    {
        protected override WebControl BuildControl()
        {
            //生成一个Label和一个隐藏域，用于存放最终值
            var label = new Label() { EnableViewState = false, Text = this.planItem.SearchItem.FieldTitle, ToolTip = this.planItem.SearchItem.FieldTitle, CssClass = "vch-label" };
            // The built label already shows the field title, and any separate LabelControl is set
            // to empty.
            if (LabelControl != null)
            {
                LabelControl.Text = string.Empty;
            }
            var hiddenField = new HiddenField();
            // The hidden field is added to Controls so that it is rendered with this control.
            this.Controls.Add(hiddenField);
            this.labelValues.Add(label, hiddenField);
            return label;
        }

        private Dictionary<Label, HiddenField> labelValues = new Dictionary<Label, HiddenField>();

        /// <summary>
        /// The text argument is ignored. A label missing from the dictionary is left unchanged.
        /// </summary>
        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (!CheckControlType<Label>(searchCtrl)) return;
            var labelVal = searchCtrl as Label;
            if (labelValues.ContainsKey(labelVal))
            {
                var hidden = labelValues[labelVal];
                if (hidden != null) hidden.Value = value;
            }
        }

        /// <summary>
        /// The text output always stays empty. The value is empty unless the label maps to a hidden
        /// field.
        /// </summary>
        protected override void GetControlValue(WebControl searchCtrl, out string text, out string value)
        {
            text = string.Empty;
            value = string.Empty;
            if (!CheckControlType<Label>(searchCtrl)) return;
            var labelVal = searchCtrl as Label;
            if (labelValues.ContainsKey(labelVal))
            {
                var hidden = labelValues[labelVal];
                if (hidden != null) value = hidden.Value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
 	        base.OnPreRender(e);
            // This runs at PreRender, when the hidden fields are already in the control tree and
            // their ClientID can be written onto the labels.
            foreach (var key in labelValues.Keys)
            {
                if (key == null) continue;
                key.Attributes["ValueId"] = labelValues[key].ClientID;
            }
        }


 
    }
}
