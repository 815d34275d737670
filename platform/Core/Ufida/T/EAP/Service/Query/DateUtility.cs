/*
 * Turns a relative period id into begin and end dates counted from the user's login date.
 */
using System;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Service.Query
{
    public static class DateUtility
    {
        /// <summary>The dates of a relative period (today, yesterday, thisweek, thismonth, premonth, thisquarter, thisyear) from the login date; none for another id.</summary>
        public static void GetRelativeDate(string id, out DateTime? begin, out DateTime? end)
        {
            UserInfo user = TPContext.Current.User;
            // Falls back to today when there is no user or the login date is unset
            // (DateTime.MinValue), and drops the time part.
            DateTime d = user != null && user.LoginDate != DateTime.MinValue ? user.LoginDate.Date : DateTime.Today;
            DateTime month = new DateTime(d.Year, d.Month, 1);
            // Gives the quarter's first month: August (8) gives (8-1)/3*3+1 = 7, so the quarter
            // starts July 1.
            DateTime quarter = new DateTime(d.Year, (d.Month - 1) / 3 * 3 + 1, 1);
            begin = end = null;
            // The match ignores case; a null or unknown id leaves both dates null.
            switch ((id ?? string.Empty).ToLowerInvariant())
            {
                case "today": begin = end = d; break;
                case "yesterday": begin = end = d.AddDays(-1); break;
                // Weeks start on Monday: a Wednesday (3) steps back (3+6)%7 = 2 days, and a Sunday
                // (0) steps back 6.
                case "thisweek": begin = d.AddDays(-(((int)d.DayOfWeek + 6) % 7)); end = begin.Value.AddDays(6); break;
                case "thismonth": begin = month; end = month.AddMonths(1).AddDays(-1); break;
                case "premonth": begin = month.AddMonths(-1); end = month.AddDays(-1); break;
                case "thisquarter": begin = quarter; end = quarter.AddMonths(3).AddDays(-1); break;
                case "thisyear": begin = new DateTime(d.Year, 1, 1); end = new DateTime(d.Year, 12, 31); break;
            }
        }
    }
}
