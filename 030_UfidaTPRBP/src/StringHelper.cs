/*
 * Small string utilities: hex encoding of a byte array and reordering of a comma-separated list.
 */
using System;
using System.Linq;
using System.Text;

namespace Ufida.T.PR.BP
{
    /// <summary>
    /// 描述 : 字符串处理。
    /// </summary>
    public static class StringHelper
    {
        /// <summary>
        /// byte[]转化为string
        /// </summary>
        /// <param name="arrByte"></param>
        /// <returns></returns>
        public static String Byte2String(byte[] arrByte)
        {
            // Each byte becomes two lowercase hex digits, with values up to 15 padded by a leading
            // zero. For example, {10, 255} gives "0aff".
            var strbld = new StringBuilder();
            foreach (byte b in arrByte)
            {
                strbld.Append(b > 15 ? Convert.ToString(b, 16) : ("0" + Convert.ToString(b, 16)));
            }
            return strbld.ToString();
        }
        /// <summary>
        /// 按字符串大小从小到大排序
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static String SortString(String str)
        {
            // The input must end in one extra character, normally a comma, which is cut off before
            // splitting; an empty string makes Substring throw. Items are ordered by the Customer
            // comparer and rejoined with commas, without a trailing comma.
            str = str.Substring(0, str.Length - 1);

            var result = str.Split(',');
            Array.Sort(result, new Customer());

            var strResult = result.Aggregate(string.Empty, (current, c) => current + (c + ","));
            strResult = strResult.Substring(0, strResult.Length - 1);
            return strResult;
        }
    }
}
