/*
 * Turns loosely typed values such as database cells into decimals, ints, bools, strings and dates,
 * giving back a default instead of throwing. The numeric and date converters parse the value's
 * ToString text. A DBNull cell has empty text, so it yields the default, as does unparsable text;
 * the one-argument numeric forms default to zero.
 */
using System;

namespace Ufida.T.DR.Base
{
    /// <summary>Converts a database or text value, giving the default where it is null, empty or not of the type.</summary>
    public static class SafeConvert
    {
        public static decimal SafeDecimal(this object value)
        {
            return SafeDecimal(value, 0M);
        }

        public static decimal SafeDecimal(object value, decimal defaultValue)
        {
            decimal d;
            // Example: a cell holding 12.50 parses to 12.50, while the text "abc" or a null gives
            // defaultValue without an exception.
            return value != null && decimal.TryParse(value.ToString(), out d) ? d : defaultValue;
        }

        public static decimal? SafeDecimal(object value, decimal? defaultValue)
        {
            decimal d;
            return value != null && decimal.TryParse(value.ToString(), out d) ? d : defaultValue;
        }

        public static int SafeInt(this object value)
        {
            return SafeInt(value, 0);
        }

        public static int SafeInt(this object value, int defaultValue)
        {
            int i;
            return value != null && int.TryParse(value.ToString(), out i) ? i : defaultValue;
        }

        public static int? SafeInt(object value, int? defaultValue)
        {
            int i;
            return value != null && int.TryParse(value.ToString(), out i) ? i : defaultValue;
        }

        public static bool SafeBool(object value, bool defaultValue = false)
        {
            string s = value == null ? "" : value.ToString().Trim();
            bool b;
            if (bool.TryParse(s, out b)) return b;
            // bool.TryParse accepts "true" and "false" in any case; after that, the trimmed "1"
            // and "0" are also accepted, and "2", "yes" or null give defaultValue.
            return s == "1" ? true : s == "0" ? false : defaultValue;
        }

        public static string SafeString(this object value, string defaultValue = "")
        {
            // DBNull is checked directly here, because its empty text would otherwise come back in
            // place of defaultValue.
            return value == null || value is DBNull ? defaultValue : value.ToString();
        }

        public static DateTime SafeDateTime(object value, DateTime defaultValue)
        {
            DateTime d;
            return value != null && DateTime.TryParse(value.ToString(), out d) ? d : defaultValue;
        }

        public static DateTime? SafeDateTime(object value, DateTime? defaultValue)
        {
            DateTime d;
            return value != null && DateTime.TryParse(value.ToString(), out d) ? d : defaultValue;
        }
    }
}
