/*
 * Resolves "$" date tokens into concrete values for the date filters. It also creates the filter
 * control that matches a search plan item's configured control type. GetActivityPeriod reads the
 * current user's login date from TPContext and asks the period service for period tokens.
 * FilterDateDropDown and FilterDateSelect call it whenever a stored value starts with "$".
 * CreateFilterControl picks a FilterControl subclass from SearchItem.CtrlInfo.ControlType and
 * hands it the plan item, which the subclasses then read when building and binding their web
 * controls.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Service.Query;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public static class FilterControlUtility
    {
        /// <summary>
        /// The result can be a DateTime, a period object or the input string itself, so callers
        /// must accept any of these. Tokens are matched exactly and with case, and a plain date
        /// string comes back unchanged.
        /// </summary>
        public static object GetActivityPeriod(string strPeriod)
        {
            UserInfo userInfo = TPContext.Current.User as UserInfo;
            // The login check runs before the token is inspected, so even a string that is not a
            // token throws when no user is logged in.
            if (string.IsNullOrWhiteSpace(TPContext.Current.User?.UserID))
            {
                throw new Exception("没有登录，无法得到：当前用户信息！");
            }

            IPeriodService periodService = ServiceFactory.getService<IPeriodService>();
            switch (strPeriod)
            {
                case "$LoginDate":
                    return userInfo.LoginDate;
                case "$CurrentMonthFirstDay":
                    // Moves back to the first of the month: for a login on the 15th, it adds 1 -
                    // 15 = -14 days.
                    return userInfo.LoginDate.AddDays(1 - userInfo.LoginDate.Day);
                case "$CurrentMonthLastDay":
                    // Goes one month ahead and subtracts that day number. From the 15th, a month
                    // later is the 15th of the next month, and 15 days back is the last day of the
                    // login month. AddMonths clamps to short months, so a login on the 31st
                    // reaches the next month's last day, and subtracting that day count again
                    // lands on the last day of the login month.
                    return userInfo.LoginDate.AddMonths(1).AddDays(0 - userInfo.LoginDate.AddMonths(1).Day);
                case "$CurrentPeriodFirstDay":
                    // When no period covers the login date, the login date itself is returned.
                    var periodDto1 = periodService.GetPeriodInfo(userInfo.LoginDate);
                    if (periodDto1 == null)
                        return userInfo.LoginDate;
                    return periodDto1.DBegin;
                case "$CurrentPeriodLastDay":
                    var periodDto2 = periodService.GetPeriodInfo(userInfo.LoginDate);
                    if (periodDto2 == null)
                        return userInfo.LoginDate;
                    return periodDto2.DEnd;
                case "$CurrentPeriod":
                    var periodDto3 = new PeriodDTO();
                    // A fresh DTO is passed by ref, and whatever the service leaves in that
                    // variable is returned.
                    periodService.GetPeriodInfo(userInfo.LoginDate, ref periodDto3);
                    return periodDto3;
                case "$FirstUnClosedPeriod":
                    return periodService.GetFirstNoTerminalProcessedPeriod();
                case "$LastClosedPeriod":
                    return periodService.GetLatestTerminalProcessedPeriod();
                case "$LastBussinessPeriod":
                    // Uses the same service call as "$FirstUnClosedPeriod".
                    return periodService.GetFirstNoTerminalProcessedPeriod();
            }

            // Unrecognised strings pass through so callers can use them as literal values.
            return strPeriod;
        }

        /// <summary>
        /// Any control type not listed below yields null, so callers must check the result. The
        /// plan item is attached before return so that the control can read its configuration when
        /// it builds.
        /// </summary>
        public static FilterControl CreateFilterControl(SearchPlanItem planitem)
        {
            #region CreateFilterControl
            FilterControl filterControl = null;
            switch (planitem.SearchItem.CtrlInfo.ControlType)
            {
                case ControlType.CheckBox:
                    filterControl = new FilterCheckBox();
                    break;
                case ControlType.ComboBox:
                    filterControl = new FilterComboBox();
                    break;
                case ControlType.DateTextBox:
                    filterControl = new FilterDateDropDown();
                    break;
                case ControlType.DateSelectTextBox:
                    filterControl = new FilterDateSelect();
                    break;
                case ControlType.MultiRefTextBox:
                    filterControl = new FilterMultiRefTextBox();
                    break;
                case ControlType.NumTextBox:
                    filterControl = new FilterNumTextBox();
                    break;
                case ControlType.RefComboBox:
                    filterControl = new FilterRefComboBox();
                    break;
                case ControlType.RefTextBox:
                    filterControl = new FilterRefTextBox();
                    break;
                case ControlType.TextBox:
                    filterControl = new FilterTextBox();
                    break;
                case ControlType.TextComboBox:
                    filterControl = new FilterTextComboBox();
                    break;
                case ControlType.CheckBoxList:
                    filterControl = new FilterCheckBoxList();
                    break;
                case ControlType.RadioBoxList:
                    filterControl = new FilterRadioBoxList();
                    break;
                case ControlType.FilterLabel:
                    filterControl = new FilterLabel();
                    break;
                case ControlType.TimeTextBox:
                    filterControl = new FilterTimeTextBox();
                    break;
            }
            if (filterControl != null)
            {
                filterControl.PlanItem = planitem;
                return filterControl;
            }
            else
                return null;
            #endregion       
        }

    }
}
