/*
 * Builds the error text shown to the user, either from a list of error codes or from a list of
 * plain messages. For codes, each one is split into a resource class ("type") and a grouping key
 * ("category"). Codes are collected per category in a dictionary, and each category starts with a
 * heading line from the "UA" resource class. The per-code texts are then appended and all groups
 * are concatenated. Some texts are format strings filled with a version-specific notice read once
 * at the start.
 */
using Lanmeria.EAP.RWS.Base.Abstractions;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.UIP.Base;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Ufida.T.SM.UIP.TerminalProcess
{
    public class TerminalProcessController : BasePage
    {
      


        protected string GetExceptionMessgeByCodes(IList<string> errorCodes)
        {
            // Only the two enterprise versions get a notice text; every other version leaves it
            // empty, so "{0}" placeholders in AM texts are formatted with an empty string.
            string strNoDecorateFunc = string.Empty;
            VersionTypeEnum version = GetUserInfo().VersionType;
            if (version == VersionTypeEnum.VersionTypeEntGroupReal)
            {
                strNoDecorateFunc = GetGlobalResourceObject("SysManage", "SysManage_FunctionEnable_EG").ToString();
            }
            else if (version == VersionTypeEnum.VersionTypeEntReal)
            {
                strNoDecorateFunc = GetGlobalResourceObject("SysManage", "SysManage_FunctionEnable_EZ").ToString();
            }
            IDictionary<string, string> typeCategory = new Dictionary<string, string>();

            //切换数据源错误码返回为空，则返回错误码描述为空
            if (errorCodes == null || errorCodes.Count == 0)
            {
                return string.Empty;
            }

            foreach (string code in errorCodes)
            {
                string type = string.Empty;

                string category = string.Empty;
                // Example: "AM_Acc_001" gives s_index 2 and s_index2 6, so type is "AM" and
                // category is "Acc". "XY_12" has no second underscore, so category equals type
                // "XY".
                int s_index = code.IndexOf("_");
                int s_index2 = code.IndexOf("_", s_index + 1);
                // A code with no underscore, or one starting with an underscore (index 0), is
                // handled by the branches below.
                if (s_index > 0)
                {
                    type = code.Substring(0, s_index);
                    if (s_index2 > 0)
                    {
                        category = code.Substring(s_index + 1, s_index2 - s_index - 1);
                    }
                    else
                    {
                        category = type;
                    }
                }
                else if (GetGlobalResourceObject("UA", code) != null)
                {
                    type = category = "UA";
                }
                else
                {
                    // Takes the leading run of non-digits, so "ER105" gives "ER". A code starting
                    // with a digit yields an empty category and is skipped below.
                    type = new Regex(@"\D*").Match(code).Value;
                    category = type;
                }

                #region 记录类型信息
                if (!string.IsNullOrEmpty(category))
                {
                    // Only the first code of a category adds the heading, so each heading appears
                    // once however many codes share it.
                    if (!typeCategory.Keys.Contains(category))
                    {
                        if (category == "UA")
                        {
                            typeCategory.Add(category, GetGlobalResourceObject("UA", code).ToString() + "\n");
                        }
                        else if (category == "AM")
                        {
                            typeCategory.Add(category, string.Format(GetGlobalResourceObject("UA", category + "Description").ToString(), strNoDecorateFunc) + "\n");
                        }
                        else
                        {
                            typeCategory.Add(category, GetGlobalResourceObject("UA", category + "Description").ToString() + "\n");
                        }
                    }
                    // Each code's own text is looked up in the resource class named by its type,
                    // with one line per code.
                    if (category == "AM")
                    {
                        typeCategory[category] += string.Format(GetGlobalResourceObject(type, code).ToString(), strNoDecorateFunc) + "\n";
                    }
                    else
                    {
                        typeCategory[category] += GetGlobalResourceObject(type, code).ToString() + "\n";
                    }
                }
                #endregion
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            foreach (string key in typeCategory.Keys)
            {
                sb.Append(typeCategory[key]);
            }

            return sb.ToString();
        }

        protected string GetExceptionMessgeByMessages(IList<string> errorMessages)
        {
            //切换数据源异常信息为空，则不返回错误信息
            if (errorMessages == null || errorMessages.Count == 0)
            {
                return string.Empty;
            }
            // Messages are joined with ";" and no line breaks, unlike the code-based text.
            return string.Join(";", errorMessages.ToArray());
        }
    }
}
