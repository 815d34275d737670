/*
 * Converts dates to display text and to quoted SQL literals, and reads them back from text, with
 * the invariant culture throughout so results do not depend on the machine's regional settings.
 * Each conversion takes a style whose many names collapse onto a few fixed patterns, and the
 * shorter overloads pick a default style. DBToDateTime builds on ToDateTime to read values from
 * data rows.
 */
using System;
using System.Globalization;

namespace Ufida.T.EAP.DataStruct
{
    /// <summary>Dates as the program shows them, writes them into SQL and reads them back.</summary>
    public static class TPDateTime
    {
        public enum ToStringStyle
        {
            Day, DateStyle, Standard, BeginTimeOfDay, EndTimeOfDay, S0, S5, ShortDate, Short, DateTime, DateTimeMin, DateMin,
            D_NoSlashAndSpaces, DateFormat, DateLongTime, FullDateTime, FullTime, ISO, LongDate, Lunar, OnlyDate, ToDay,
            YMDHMSFF, YYYYMMDD, Default
        }

        public enum ToSQLStyle
        {
            DateTime, Date, DateMin, DateTimeMin, DateTimeMax, DateTimeHour24, DateTimeNoTime, DateTimeWithMillisecond,
            Date_Time, Day, DayEnd, EndDateEx, ISO8601, Oledb, OnlyDateEx, OnlyYMD, OnlyYMDAndLeZero, S3, TypeYMD_HMS,
            yyyyMMdd, yyyyMMddhhmmss, yyyy_MM_dd_WithLine, 有毫秒
        }

        public enum ToDateTimeStyle { Normal, All, Auto, Date, DateMin, Standard }

        public static string ToString(DateTime date)
        {
            return ToString(date, ToStringStyle.Day);
        }

        public static string ToString(DateTime date, ToStringStyle style)
        {
            // Styles not listed, such as Standard, DateTime or Default, fall to the default
            // branch: the date and the 24-hour time to the second.
            switch (style)
            {
                // All of these, LongDate and Lunar included, print only the date as yyyy-MM-dd.
                case ToStringStyle.Day:
                case ToStringStyle.DateStyle:
                case ToStringStyle.ShortDate:
                case ToStringStyle.Short:
                case ToStringStyle.OnlyDate:
                case ToStringStyle.ToDay:
                case ToStringStyle.DateFormat:
                case ToStringStyle.LongDate:
                case ToStringStyle.Lunar:
                    return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                // The zeros are literal text in the pattern, so any time of day prints as
                // midnight.
                case ToStringStyle.BeginTimeOfDay:
                case ToStringStyle.DateMin:
                case ToStringStyle.DateTimeMin:
                    return date.ToString("yyyy-MM-dd 00:00:00", CultureInfo.InvariantCulture);
                // The time is literal text, so the result marks the day's last second whatever the
                // input time.
                case ToStringStyle.EndTimeOfDay:
                    return date.ToString("yyyy-MM-dd 23:59:59", CultureInfo.InvariantCulture);
                case ToStringStyle.D_NoSlashAndSpaces:
                case ToStringStyle.YYYYMMDD:
                    return date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
                case ToStringStyle.FullTime:
                case ToStringStyle.YMDHMSFF:
                    return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                // The standard "s" pattern gives the sortable form, with a T between the date and
                // the time.
                case ToStringStyle.ISO:
                    return date.ToString("s", CultureInfo.InvariantCulture);
                default:
                    return date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The date as a quoted SQL literal.</summary>
        public static string ToSQL(this DateTime date)
        {
            // The DateTime style reaches the default branch: the date and the time to the second.
            return ToSQL(date, ToSQLStyle.DateTime);
        }

        public static string ToSQL(DateTime date, ToSQLStyle style)
        {
            // Each branch wraps the text in single quotes; the text holds only digits and
            // separators, so no quote inside needs doubling.
            switch (style)
            {
                case ToSQLStyle.Date:
                case ToSQLStyle.Day:
                case ToSQLStyle.OnlyYMD:
                case ToSQLStyle.OnlyDateEx:
                case ToSQLStyle.DateTimeNoTime:
                case ToSQLStyle.yyyy_MM_dd_WithLine:
                    return "'" + date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "'";
                case ToSQLStyle.DateMin:
                case ToSQLStyle.DateTimeMin:
                    return "'" + date.ToString("yyyy-MM-dd 00:00:00", CultureInfo.InvariantCulture) + "'";
                case ToSQLStyle.DateTimeMax:
                case ToSQLStyle.DayEnd:
                case ToSQLStyle.EndDateEx:
                    return "'" + date.ToString("yyyy-MM-dd 23:59:59", CultureInfo.InvariantCulture) + "'";
                case ToSQLStyle.yyyyMMdd:
                    return "'" + date.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "'";
                case ToSQLStyle.DateTimeWithMillisecond:
                case ToSQLStyle.有毫秒:
                    return "'" + date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
                default:
                    return "'" + date.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            }
        }

        public static DateTime ToDateTime(string text)
        {
            return ToDateTime(text, ToDateTimeStyle.Normal);
        }

        public static DateTime ToDateTime(string text, ToDateTimeStyle style)
        {
            // Parse throws on null and on text it cannot read.
            DateTime date = DateTime.Parse(text, CultureInfo.InvariantCulture);
            // Only Date and DateMin cut the time to midnight; Normal, All, Auto and Standard keep
            // it.
            return style == ToDateTimeStyle.Date || style == ToDateTimeStyle.DateMin ? date.Date : date;
        }

        /// <summary>A database value as a date (DBNull as DateTime.MinValue).</summary>
        public static DateTime DBToDateTime(object value)
        {
            // An empty column yields MinValue instead of throwing.
            if (value == null || value is DBNull) return DateTime.MinValue;
            // A boxed DateTime is returned as it is; any other value is parsed from its text in
            // Normal style, so a value whose text is not a date throws.
            return value is DateTime ? (DateTime)value : ToDateTime(value.ToString());
        }
    }
}
