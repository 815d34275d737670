/*
 * Loads ~/TUIP.xml once in the static constructor and keeps two views of it: the raw XmlDocument
 * root and the TongNode tree parsed from the same file, which is read twice. The static
 * constructor reads HttpContext.Current, so it fails if ConfigManager is first touched outside a
 * web request.
 */
using System.Xml;
using System.Web;

namespace Ufida.T.UIP.Util
{
    internal class ConfigManager
    {
        #region 成员变量

        //配置文件XmlDocument
        private static XmlDocument uipConfig;

        private static TongNode tongRoot;

        #endregion 成员变量

        #region 私有方法

        private ConfigManager() { }

        #endregion 私有方法

        #region 属性
        static ConfigManager()
        {
            uipConfig = new XmlDocument();
            uipConfig.Load(HttpContext.Current.Server.MapPath("~/TUIP.xml"));
            tongRoot = new TongNode(
                HttpContext.Current.Server.MapPath("~/TUIP.xml"));

        }
        internal static XmlElement Root
        {
            get
            {
                return uipConfig.DocumentElement;
            }
        }

        internal static TongNode TongRoot
        {
            get
            {
                return tongRoot;
            }
        }

        #endregion 属性
    }
}
