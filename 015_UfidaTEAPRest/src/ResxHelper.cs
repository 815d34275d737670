/*
 * Looks up localized text through ResourceHelper, taking the resource file name from the caller or
 * from the key's prefix. Overloads that take parameters fill {n} placeholders with string.Format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.EAP.Rest
{
    /// <summary>
    /// 资源文本读取帮助类
    /// </summary>
    internal class ResxHelper
    {
        /// <summary>
        /// 根据资源键获取资源文本，资源文件名取自键的前缀
        /// </summary>
        public static string GetResxValue(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                return key;
            }
            string fileName = string.Empty;
            // An underscore found past the first character means the file name is the text before
            // it, e.g. SM_LoginFail gives SM. Otherwise the file name is the leading run of
            // non-digits, e.g. EXSV0001 gives EXSV.
            if (key.IndexOf("_") > 0)
            {
                int index = key.IndexOf("_");
                fileName = key.Substring(0, index);
            }
            else
            {
                Regex regex = new Regex("\\D*");
                fileName = regex.Match(key).Value;
            }
            return ResourceHelper.GetResourceValue(fileName, key);
        }

        /// <summary>
        /// 根据资源键获取资源文本并格式化参数
        /// </summary>
        public static string GetResxValue(string key, IList<string> paras)
        {
            string value = GetResxValue(key);
            // A missing resource falls back to the key itself. Example: text "{0} not found" with
            // [User] gives "User not found".
            if (value == null)
            {
                value = key;
            }
            if (paras != null && paras.Count > 0)
            {
                value = string.Format(value, paras.ToArray());
            }
            return value;
        }

        /// <summary>
        /// 从指定资源文件获取资源文本
        /// </summary>
        public static string GetResxValue(string fileName, string key)
        {
            return ResourceHelper.GetResourceValue(fileName, key);
        }

        /// <summary>
        /// 从指定资源文件获取资源文本并格式化参数
        /// </summary>
        public static string GetResxValue(string fileName, string key, IList<string> paras)
        {
            // There is no fallback to the key here, so if the lookup yields null and parameters
            // are given, string.Format throws ArgumentNullException.
            string value = ResourceHelper.GetResourceValue(fileName, key);
            if (paras != null && paras.Count > 0)
            {
                value = string.Format(value, paras.ToArray());
            }
            return value;
        }
    }
}
