/*
 * Groups string codes into four nested classes: role types, app types, shortcut types and app
 * sources. They are const strings, so each use is compiled into the calling code, and any assembly
 * that uses them must be rebuilt after a value changes here.
 */
namespace Ufida.T.EAP.IDesktop.IDesktopDTO
{
    public static class iPubDefine
    {
        /*角色类型*/
        public static class RoleType
        {
            /// <summary>
            /// The codes are strings, not ints, so a check against them must compare text, for
            /// example against "1242".
            /// </summary>
            public const string UserGroup = "1242"; //用户组
            public const string User = "1243";//帐户
        }

        /*应用类型*/
        public static class AppType
        {
            public const string Business = "1232"; //业务
            public const string Finance = "1233";//财务
            public const string HelpTool = "1234";//辅助工具
            public const string ServiceTool = "1235";//服务工具
            public const string Shortcut = "1236";//快捷应用
            public const string Indicator = "56891";//指标
        }

        /*快捷方式类型*/
        public static class ShortcutType
        {
            public const string Business = "1237"; //业务
            public const string Finance = "1238";//财务
            public const string BaseArchives = "1239";//基础档案
            public const string SelfDefine = "1241";//自定义
        }
     


        /*应用来源*/
        public static class AppSourceType
        {

            public const string Report = "1247"; //报表
            public const string TUFO = "1248";//自定义页面
            public const string Other = "1249";//其它
        }

        
    }
}
