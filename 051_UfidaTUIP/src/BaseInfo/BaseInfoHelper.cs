/*
 * Reads a session value stored under a key formed from a prefix and a business code, and returns
 * it as a string. For example, prefix "PageIndex" with code "X" reads Session["PageIndexX"].
 * Either part empty, or no entry, returns null.
 */
using System;
using System.Web.UI;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 存取基础档案辅助方法的类
    /// </summary>
    public class BaseInfoHelper : Page
    {
        public String GetSessionInfo(String sessionPrefix, String businessCode)
        {
            if (String.IsNullOrEmpty(sessionPrefix) || String.IsNullOrEmpty(businessCode))
            {
                return null;
            }
            String sessionName = sessionPrefix + businessCode;
            if (Session[sessionName] == null)
            {
                return null;
            }
            else
            {
                return Session[sessionName].ToString();
            }
        }
    }
}
