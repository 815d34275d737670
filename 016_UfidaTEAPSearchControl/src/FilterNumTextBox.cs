/*
 * Binds a numeric filter to NumTextBox. BuildControl sets the decimal type, red negatives, maximum
 * length, precision and optional percent format from the search item's control info.
 * SetControlValue parses the stored string into a double. GetControlValue formats the control's
 * value back into the text and value strings.
 */
using System;
using Ufida.T.EAP.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterNumTextBox : FilterControl
    {
        private NumTextBox txtbox2;

        protected override WebControl BuildControl()
        {
            NumTextBox filterCtrl = new NumTextBox();
            filterCtrl.Attributes.Add("fieldType", "Decimal");
            filterCtrl.Attributes.Add("NegativeFormatColor", "red");
            if (PlanItem.SearchItem.CtrlInfo.MaxLength.HasValue)
                filterCtrl.Attributes.Add("maxLength", PlanItem.SearchItem.CtrlInfo.MaxLength.Value.ToString());
            // A precision of zero or less is written as "0"; a precision of 2 is written as "2".
            filterCtrl.Attributes.Add("precision", PlanItem.SearchItem.CtrlInfo.Precision.Value > 0
                ? PlanItem.SearchItem.CtrlInfo.Precision.ToString()
                : "0");

            if (PlanItem.SearchItem.CtrlInfo.Percent)
            {
                filterCtrl.Attributes.Add("Format", "Percent");
            }
            // Gives a class such as "vch-NumTextBox".
            filterCtrl.Attributes.Add("class", "vch-" + PlanItem.SearchItem.CtrlInfo.ControlType.ToString());
            return filterCtrl;
        }

        /// <summary>
        /// 设置控件是否可用
        /// </summary>
        /// <returns></returns>
        protected override void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            if (CheckControlType<NumTextBox>(searchCtrl))
            {
                ((NumTextBox)searchCtrl).ReadOnly = !value;
            }
        }
        /// <summary>
        /// 内容清除
        /// </summary>
        protected override void ClearControlValue(WebControl searchCtrl)
        {
            if (CheckControlType<NumTextBox>(searchCtrl))
            {
                (searchCtrl as NumTextBox).Value = null;
            }
        }
        #region  增加自定义控件
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <returns></returns>
        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            if (CheckControlType<NumTextBox>(searchCtrl))
            {
                NumTextBox decimalTextBox = searchCtrl as NumTextBox;
                double d = 0.0;
                // The value is preferred, and the text is used only when the value is exactly
                // empty. A null value or an unparsable string leaves the control unchanged.
                if (double.TryParse(value != string.Empty ? value : text, out d))
                {
                    decimalTextBox.Value = d;
                }
            }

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
            if (CheckControlType<NumTextBox>(searchCtrl))
            {
                NumTextBox decimalTextBox = searchCtrl as NumTextBox;
                if (decimalTextBox.Value != null)
                {
                    // Zero is handled separately, so it is stored as "0" rather than through the
                    // custom format below.
                    if (decimalTextBox.Value == 0)
                    {
                        text = "0";
                        value = "0";
                        return;
                    }
                    // The format has no required digits, so 0.5 becomes ".5" and 12.25 stays
                    // "12.25". Up to sixteen decimals are kept, without group separators.
                    value = Convert.ToDouble(decimalTextBox.Value).ToString(".################");
                    text = Convert.ToDouble(decimalTextBox.Value).ToString(".################");
                }
                else
                {
                    value = string.Empty;
                    text = string.Empty;
                }
            }
        }
        #endregion
    }
}
