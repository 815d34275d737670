using System;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 缓存使用的枚举
    /// </summary>
    public class SessionPrefixEnum
    {
        /// <summary>
        /// 表示是否从分页过来
        /// </summary>
        public static String StateFlag = "StateFlag";

        /// <summary>
        /// 表示当前在哪一页
        /// </summary>
        public static String PageIndex = "PageIndex";

        /// <summary>
        /// 表示where条件
        /// </summary>
        public static String CurrentWhereSql = "CurrentWhereSql";

        /// <summary>
        /// 表示order条件
        /// </summary>
        public static String OrderSql = "OrderSql";
    }}
