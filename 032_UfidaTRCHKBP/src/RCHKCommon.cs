/*
 * Holds the module's table-name prefix and two static helpers. GetDateValue turns a period type
 * into begin and end date strings measured from the logged-in user's login date.
 * UpdateLastViewTime refreshes a stored last-view timestamp in the account options.
 */
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.IService;
using Ufida.T.SM.AccountOption.Interface;
using System;
using Ufida.T.SM.AccountOption.DTO;

namespace Ufida.T.RCHK.BP
{
    //公用类对象
    //公用参数获取对象
    public class RCHKCommon
    {
        #region 属性
        /// <summary>
        /// Prefix of this module's table names, e.g. RCHK_Info.
        /// </summary>
        public const string tableNamePre = "RCHK_";
        #endregion

        //时间判断 和 组装
        public static void GetDateValue(DateType dateType, ref string beginDate, ref string endDate)
        {
            // Every period is measured from the login date, not the system clock. Only None reuses
            // the strings passed in, and unlisted types leave both strings untouched.
            DateTime nowDate = TPContext.Current.User.LoginDate;
            TimeSpan ts = new TimeSpan();
            int newDay;

            switch (dateType)
            {
                case DateType.Today:
                    beginDate = TPDateTime.ToString(nowDate, TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(nowDate, TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.ThisWeek:
                    // Weeks start on Monday. Sunday (DayOfWeek 0) maps to 6 days back and Monday
                    // to 0, e.g. Wednesday (3) goes back 2 days.
                    newDay = (Int32)nowDate.DayOfWeek - 1;
                    if (newDay == -1) { newDay = 6; }
                    ts = new TimeSpan(newDay, 0, 0, 0);
                    beginDate = TPDateTime.ToString(nowDate.Subtract(ts), TPDateTime.ToStringStyle.BeginTimeOfDay);

                    //星期天算作本周最后一天
                    newDay = (Int32)nowDate.DayOfWeek - 0;
                    if (newDay != 0)
                    {
                        newDay = 7 - newDay;
                    }
                    ts = new TimeSpan(newDay, 0, 0, 0);
                    endDate = TPDateTime.ToString(nowDate.Add(ts), TPDateTime.ToStringStyle.EndTimeOfDay);

                    break;
                case DateType.ThisMonth:
                    // AddDays(1 - Day) gives the first of the month. The end takes the same day
                    // next month and subtracts that day's number; AddMonths clamps, so from day 31
                    // of a 31-day month it still lands on this month's last day.
                    beginDate = TPDateTime.ToString(nowDate.AddDays(1 - nowDate.Day), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(nowDate.AddMonths(1).AddDays(0 - nowDate.AddMonths(1).Day), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.ThisQuarter:
                    // (Month - 1) % 3 is the offset into the quarter, e.g. month 5 gives 1, so the
                    // begin is the first of month 4. The end is the first of month 7 minus one
                    // day, which is the last day of month 6.
                    beginDate = TPDateTime.ToString(nowDate.AddDays(1 - nowDate.Day).AddMonths(0 - ((nowDate.Month - 1) % 3)), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(DateTime.Parse(nowDate.AddMonths(3 - ((nowDate.Month - 1) % 3)).ToString("yyyy-MM-01")).AddDays(-1), TPDateTime.ToStringStyle.EndTimeOfDay);

                    break;
                case DateType.ThisYear:
                    beginDate = TPDateTime.ToString(new DateTime(nowDate.Year, 1, 1), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(new DateTime(nowDate.Year, 12, 31), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.Yestoday:
                    beginDate = TPDateTime.ToString(nowDate.AddDays(-1), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(nowDate.AddDays(-1), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.LastWeek:
                    newDay = (Int32)nowDate.DayOfWeek - 1;
                    if (newDay == -1) { newDay = 6; }
                    ts = new TimeSpan(newDay, 0, 0, 0);
                    // Same Monday-to-Sunday span as ThisWeek, shifted 7 days back.
                    beginDate = TPDateTime.ToString(nowDate.Subtract(ts).AddDays(-7), TPDateTime.ToStringStyle.BeginTimeOfDay);

                    //星期天算作本周最后一天
                    newDay = (Int32)nowDate.DayOfWeek - 0;
                    if (newDay != 0)
                    {
                        newDay = 7 - newDay;
                    }
                    ts = new TimeSpan(newDay, 0, 0, 0);
                    endDate = TPDateTime.ToString(nowDate.Add(ts).AddDays(-7), TPDateTime.ToStringStyle.EndTimeOfDay);

                    break;
                case DateType.LastMonth:
                    // Begin is the first of the previous month; subtracting the current day number
                    // gives that month's last day.
                    beginDate = TPDateTime.ToString(nowDate.AddDays(1 - nowDate.Day).AddMonths(-1), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(nowDate.AddDays(0 - nowDate.Day), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.LastQuarter:
                    // Begins three months before this quarter's start and ends the day before it.
                    beginDate = TPDateTime.ToString(nowDate.AddDays(1 - nowDate.Day).AddMonths(-3 - ((nowDate.Month - 1) % 3)), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(nowDate.AddDays(1 - nowDate.Day).AddMonths(0 - ((nowDate.Month - 1) % 3)).AddDays(-1), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.LastYear:
                    beginDate = TPDateTime.ToString(new DateTime(nowDate.Year - 1, 1, 1), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(new DateTime(nowDate.Year - 1, 12, 31), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.RealMonth:
                    // From the first day eleven months back to the end of this month, which is
                    // twelve whole months.
                    beginDate = TPDateTime.ToString(nowDate.AddDays(1 - nowDate.Day).AddMonths(-11), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    endDate = TPDateTime.ToString(nowDate.AddMonths(1).AddDays(0 - nowDate.AddMonths(1).Day), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.SplitYear:
                    beginDate = TPDateTime.ToString(new DateTime(nowDate.Year, 1, 1), TPDateTime.ToStringStyle.BeginTimeOfDay);
                    // From January 1 to the end of the current month.
                    endDate = TPDateTime.ToString(nowDate.AddMonths(1).AddDays(0 - nowDate.AddMonths(1).Day), TPDateTime.ToStringStyle.EndTimeOfDay);
                    break;
                case DateType.None:
                    // Empty strings stay empty. A given end date is pushed to 23:59:59 of its day.
                    if (!string.IsNullOrEmpty(beginDate)) { beginDate = TPDateTime.ToString(DateTime.Parse(beginDate), TPDateTime.ToStringStyle.BeginTimeOfDay); }
                    if (!string.IsNullOrEmpty(endDate)) { endDate = TPDateTime.ToString(DateTime.Parse(endDate).AddHours(23).AddMinutes(59).AddSeconds(59), TPDateTime.ToStringStyle.ISO); }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 刷新并记录最近一次取数时间
        /// </summary>
        public static void UpdateLastViewTime()
        {
            var service = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO lastViewTime = service.GetAccountInfo("RCHK", "RCHK_LastViewTime");
            DateTime time;
            // It writes only when the stored value parses as a date and is at least four hours
            // old; a missing or unparsable value is left as it is.
            if (!string.IsNullOrEmpty(lastViewTime?.Value)
                && DateTime.TryParse(lastViewTime.Value, out time))
            {
                //判断间隔时间 大于4小时
                if ((DateTime.Now - time).TotalHours >= 4)
                {
                    lastViewTime.Value = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                    service.Update(lastViewTime);
                }
            }
        }
    }
}
