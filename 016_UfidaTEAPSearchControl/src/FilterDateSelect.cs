/*
 * Drives a date-range filter built on DateSelectDropDown, which combines a relative-period
 * selector (sel) with begin and end dates. The plan item holds RealValue, the selected relative
 * key, plus the begin and end values and texts. SetDefaultValue and SetValue load these and pass
 * them to BindValue; SetDefaultValue first fills any gaps from the search item's defaults.
 * BindValue resolves a relative key through DateUtility.GetRelativeDate, falls back to "$" tokens
 * or raw strings, and then selects the matching selector entry. GetValue reads the control back
 * into the same plan item fields.
 */
using System;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Service.Query;
using Ufida.T.EAP.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterDateSelect : FilterControl
    {
        /// <summary>
        /// 创建控件
        /// </summary>
        /// <returns></returns>
        protected override WebControl BuildControl()
        {
            // A logged-in user is required, because the login date seeds the control.
            UserInfo userInfo = TPContext.Current.User as
                Ufida.T.EAP.DataStruct.Context.UserInfo;
            if (string.IsNullOrWhiteSpace(TPContext.Current.User?.UserID))
            {
                throw new ServiceException("没有登录，无法得到当前用户信息！");
            }

            DateSelectDropDown filterCtrl = new DateSelectDropDown(userInfo.LoginDate);
            filterCtrl.Attributes.Add("class", "vch-" + PlanItem.SearchItem.CtrlInfo.ControlType.ToString());
            return filterCtrl;
        }

        /// <summary>
        /// 设置控件是否可用
        /// </summary>
        /// <returns></returns>
        protected override void SetControlEnabled(WebControl searchCtrl, bool value)
        {
            if (CheckControlType<DateSelectDropDown>(searchCtrl))
            {
                ((DateSelectDropDown)searchCtrl).ReadOnly = !value;
            }
        }
        /// <summary>
        /// 内容清除
        /// </summary>
        public override void ClearValue()
        {
            // Assumes the searcher control is a DateSelectDropDown; the direct cast throws for any
            // other type. Both the selector and the two bounds are cleared, so neither a relative
            // key nor a fixed date remains.
            DateSelectDropDown dateSelectTextBox = (DateSelectDropDown)SearcherControl1;

            dateSelectTextBox.sel.Text = string.Empty;
            dateSelectTextBox.sel.Value = string.Empty;
            dateSelectTextBox.Value = string.Empty;
            dateSelectTextBox.Value2 = string.Empty;
        }

        /// <summary>
        /// 初始化默认值
        /// </summary>
        public override void SetDefaultValue()
        {

            // Child controls must exist before BindValue reads SearcherControl1 and
            // prefixCheckCtrl.
            this.EnsureChildControls();
            //加载显式值
            string realvalue = planItem.RealValue;
            string begintxt = planItem.BeginText;
            string beginvalue = planItem.BeginValue;
            string endtxt = planItem.EndText;
            string endvalue = planItem.EndValue;
            bool isselected = planItem.Selected;

            //加载默认值
            realvalue = string.IsNullOrEmpty(realvalue) ? planItem.SearchItem.BeginDefault : realvalue;
            begintxt = string.IsNullOrEmpty(begintxt) ? planItem.SearchItem.BeginDefaultText : begintxt;
            // Saved values win, and search-item defaults fill only empty fields. realvalue and
            // beginvalue both fall back to BeginDefault, so one default can act as the relative
            // key resolved by BindValue and as the begin value.
            beginvalue = string.IsNullOrEmpty(beginvalue) ? planItem.SearchItem.BeginDefault : beginvalue;
            endtxt = string.IsNullOrEmpty(endtxt) ? planItem.SearchItem.EndDefaultText : endtxt;
            endvalue = string.IsNullOrEmpty(endvalue) ? planItem.SearchItem.EndDefault : endvalue;

            BindValue(realvalue, beginvalue, endvalue, isselected);

        }

        /// <summary>
        /// 获取V&C值
        /// </summary>
        public override void GetValue()
        {
            if (SearcherControl1 == null)
            {
                return;
            }

            DateSelectDropDown sDate = SearcherControl1 as DateSelectDropDown;
            // A non-empty selector value means a relative period is chosen; otherwise the dates
            // themselves are stored.
            planItem.RealValue = sDate.sel.Value;
            if (string.IsNullOrEmpty(planItem.RealValue))
            {
                if (sDate.Date.HasValue)
                {
                    var dt = sDate.Date.Value;
                    // Absolute dates are stored as short-date strings. A missing date clears both
                    // the value and the text of that bound.
                    planItem.BeginValue = TPDateTime.ToString(dt, TPDateTime.ToStringStyle.ShortDate);
                    planItem.BeginText = sDate.Text1;
                }
                else
                {
                    planItem.BeginValue = string.Empty;
                    planItem.BeginText = string.Empty;
                }

                if (sDate.Date2.HasValue)
                {
                    var dt = sDate.Date2.Value;
                    planItem.EndValue = TPDateTime.ToString(dt, TPDateTime.ToStringStyle.ShortDate);
                    planItem.EndText = sDate.Text2;
                }
                else
                {
                    planItem.EndValue = string.Empty;
                    planItem.EndText = string.Empty;
                }
            }
            else
            {
                // For a relative period, both bounds store the selector key itself, which
                // BindValue passes to GetRelativeDate to get the dates again. The texts come from
                // Text1 and Text2.
                planItem.BeginValue = sDate.sel.Value;
                planItem.BeginText = sDate.Text1;
                planItem.EndValue = sDate.sel.Value;
                planItem.EndText = sDate.Text2;
            }
            // The optional prefix checkbox, when present, has its checked state stored in
            // Selected.
            if (prefixCheckCtrl != null)
            {
                planItem.Selected = prefixCheckCtrl.Checked;
            }
        }

        /// <summary>
        /// 设置V&C值
        /// </summary>
        public override void SetValue()
        {
            // Unlike SetDefaultValue, this binds the stored values as they are, with no defaults.
            this.EnsureChildControls();
            //加载显式值
            string realvalue = planItem.RealValue;
            string begintxt = planItem.BeginText;
            string beginvalue = planItem.BeginValue;
            string endtxt = planItem.EndText;
            string endvalue = planItem.EndValue;
            bool isselected = planItem.Selected;
            BindValue(realvalue, beginvalue, endvalue, isselected);
        }
        private void BindValue(string realValue, string beginValue, string endValue, bool selected)
        {
            // Without a searcher control there is nothing to bind, so the checkbox state is also
            // left unchanged.
            if (SearcherControl1 == null)
            {
                return;
            }
            DateSelectDropDown sDate = SearcherControl1 as DateSelectDropDown;

            /*设置截止日期和起始日期*/
            if (string.IsNullOrEmpty(realValue))
            {
                // With no relative key, the begin value is shown exactly as stored.
                sDate.Value = beginValue;
            }
            else//相对日期
            {
                DateTime? begin;
                DateTime? end;
                // The relative key is resolved into both bounds. If the begin bound stays empty,
                // the "$" token or raw-string branch below supplies it instead.
                DateUtility.GetRelativeDate(realValue, out begin, out end);
                if (begin.HasValue)
                {
                    sDate.Value = TPDateTime.ToString(begin.Value, TPDateTime.ToStringStyle.ShortDate);
                }
                else
                {
                    // A begin value starting with "$" is resolved through GetActivityPeriod, which
                    // may return a DateTime or a period object.
                    if (beginValue.IndexOf("$") == 0)
                    {
                        sDate.Value = FilterControlUtility.GetActivityPeriod(beginValue);
                    }
                    else
                    {
                        sDate.Value = beginValue;
                    }
                }
            }

            if (string.IsNullOrEmpty(realValue))
            {
                sDate.Value2 = endValue;
            }
            else
            {
                DateTime? begin;
                DateTime? end;
                // The end bound repeats the same resolution for the same key, using the end value
                // as its fallback.
                DateUtility.GetRelativeDate(realValue, out begin, out end);
                if (end.HasValue)
                {
                    sDate.Value2 = TPDateTime.ToString(end.Value, TPDateTime.ToStringStyle.ShortDate);
                }
                else
                {
                    if (endValue.IndexOf("$") == 0)
                    {
                        sDate.Value2 = FilterControlUtility.GetActivityPeriod(endValue);
                    }
                    else
                    {
                        sDate.Value2 = endValue;
                    }
                }
            }
            // Holds the selector entry whose id equals the relative key.
            EnumItem curitem = null;
            // Selector ids are matched without regard to case. A null realValue matches nothing.
            foreach (EnumItem item in sDate.sel.EnumItems)
            {
                if (realValue != null && item.Id.ToLower().Equals(realValue.ToLower()))
                {
                    curitem = item;
                    break;
                }
            }

            // When no entry matches, or the match has an empty id, the last selector entry is
            // chosen and its name is shown. This needs at least one entry. An empty or null key
            // therefore always leaves the selector on its last item.
            if (curitem == null || String.IsNullOrEmpty(curitem.Id))
            {
                EnumItem item = sDate.sel.EnumItems[sDate.sel.EnumItems.Count - 1];
                sDate.sel.Value = item.Id;
                sDate.sel.Text = item.Name;
            }
            else
            {
                // A match sets only the selector value; its text is left as it was.
                sDate.sel.Value = curitem.Id;
            }
            if (prefixCheckCtrl != null)
            {
                prefixCheckCtrl.Checked = selected;
            }
        }
    }
}
