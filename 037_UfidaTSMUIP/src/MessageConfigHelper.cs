/*
 * Reads MessageCenter.config from the application root and returns the Js attribute of the option
 * whose name matches searchName, or an empty string when no such option exists.
 */
using System.Web;
using System.Xml;

namespace Ufida.T.SM.UIP
{
    public class MessageConfigHelper
    {
        /// <summary>
        /// 获取消息中心查询方案
        /// </summary>
        public static string GetMessageSearchJs(string searchName)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The file is loaded and parsed again on every call.
            xmlDoc.Load(HttpContext.Current.Server.MapPath("~/MessageCenter.config"));
            XmlNode node = xmlDoc.SelectSingleNode("configuration/messageCenter/option[@name='" + searchName + "']");
            if (node != null)
            {
                if (node.Attributes.Count > 0)
                {
                    return node.Attributes["Js"].Value;
                }
            }
            return string.Empty;
        }
    }
}
