/*
 * Binds a date filter to a DateDropDown, with the time of day as an option. BuildControl switches
 * to a 24-hour date-time format when the search item's format string asks for seconds.
 * SetControlValue turns stored strings into the control's value, resolving "$" tokens through
 * FilterControlUtility.GetActivityPeriod. GetControlValue writes the value back as a short date or
 * a full date-time string.
 */
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.WebControls;
using System;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterDateDropDown : FilterControl
    {
        protected override WebControl BuildControl()
        {
            DateDropDown filterCtrl = new DateDropDown();
            // The CSS class is built from the control type, e.g. "vch-DateTextBox".
            filterCtrl.Attributes.Add("class", "vch-" + PlanItem.SearchItem.CtrlInfo.ControlType.ToString());
          
            // The format check ignores case, so "YYYY-MM-DD HH:MM:SS" also enables the time
            // display. The attribute uses HH for a 24-hour clock.
            if (!string.IsNullOrEmpty(PlanItem.SearchItem.FormatString) 
                && PlanItem.SearchItem.FormatString.ToLower() == "yyyy-mm-dd hh:mm:ss")
            {
                filterCtrl.Attributes.Add("Format", "yyyy-MM-dd HH:mm:ss");
                filterCtrl.Attributes.Add("ShowTime", "True");
            }
            return filterCtrl;
        }

        protected override void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            if (CheckControlType<DateDropDown>(searchCtrl))
            {
                (searchCtrl as DateDropDown).ReadOnly = !value;
            }
        }

        protected override void ClearControlValue(WebControl searchCtrl)
        {
            if (CheckControlType<DateDropDown>(searchCtrl))
            {
                (searchCtrl as DateDropDown).Value = null;

            }
        }

        #region  增加自定义控件
        /// <summary>
        /// 设置控件的值
        /// </summary>
        /// <returns></returns>
        protected override void SetControlValue(WebControl searchCtrl, string text, string value)
        {
            // An empty value leaves the control as it is, even when text is set.
            if (string.IsNullOrEmpty(value))
                return;
            if (CheckControlType<DateDropDown>(searchCtrl))
            {
                DateDropDown dateDropDown = searchCtrl as DateDropDown;
                string t = value != string.Empty ? value : text;
                // A leading "$" marks a token such as "$LoginDate". The resolved object is
                // assigned directly and skips the format check below.
                if (t.IndexOf("$")==0)
                {
                    dateDropDown.Value = FilterControlUtility.GetActivityPeriod(t);
                    return;
                }
                // A colon means the stored string carries a time, so the editor switches to the
                // date-time format before the value is set.
                if (t.Contains(":"))
                {
                    dateDropDown.Editor.Attributes.Add("Format", "yyyy-MM-dd HH:mm:ss");
                }
                dateDropDown.Value = t;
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

            if (CheckControlType<DateDropDown>(searchCtrl))
            {
                DateDropDown dateDropDown = searchCtrl as DateDropDown;

                object dt = dateDropDown.Value;

                // Only a DateTime value is written back; any other object gives empty text and
                // value.
                if (dt != null && !string.IsNullOrEmpty(dt.ToString()) && dt is DateTime)
                {

                    // The displayed text decides the precision: a colon in it keeps hours, minutes
                    // and seconds, otherwise only the date is stored.
                    if (dateDropDown.Text.Contains(":"))
                    {
                        value = TPDateTime.ToString((DateTime)dateDropDown.Value, TPDateTime.ToStringStyle.FullDateTime);
                    }
                    else
                    {
                        value = TPDateTime.ToString((DateTime)dateDropDown.Value, TPDateTime.ToStringStyle.ShortDate);
                    }
                }
                // The text mirrors the formatted value, not the displayed text.
                text = value;
            }
        }
        #endregion
    }
}
