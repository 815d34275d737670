/*
 * Looks up values stored in the ASP.NET session under a business code, and lists the key prefixes
 * that are combined with a business code to form those keys.
 */
using System.Web.UI.WebControls;
using Ufida.T.EAP.Domains;
using Ufida.T.UIP;
using Lanmeria.EAP.TSystem.Web.UI;

namespace Ufida.T.UIP.BaseInfo
{
    public class BaseInfoHelper:Lanmeria.EAP.TSystem.Web.UI.Page
    {
        /// <summary>
        /// 获取会话信息
        /// </summary>
        /// <returns></returns>
        public string GetSessionInfo(string sessionPrefix, string businessCode)
        {
            // A missing prefix or business code gives null. Otherwise the key is a plain
            // concatenation, so prefix "PageIndex" with code "X" reads Session["PageIndexX"]; a
            // stored value is returned through ToString and an absent one as null.
            if (string.IsNullOrEmpty(sessionPrefix) || string.IsNullOrEmpty(businessCode))
            {
                return null;
            }
            string key = sessionPrefix + businessCode;
            if (Session[key] != null)
            {
                return Session[key].ToString();
            }
            return null;
        }
    }

    /// <summary>
    /// Session前缀枚举值
    /// </summary>
    public class SessionPrefixEnum
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public SessionPrefixEnum()
        {
        }

        //var 控制页面状态标志 "StateFlag" + BusinessCode
        public static string StateFlag = "StateFlag";
        //int 当前页 
        public static string PageIndex = "PageIndex";
        //string 当前条件
        public static string CurrentWhereSql = "CurrentWhereSql";
        //string 当前排序
        public static string OrderSql = "OrderSql";
    }
}
