/*
 * Holds sync configuration. SyncTableInfo describes one table to sync: its name, fields, filter,
 * SQL and sync type. DataType lists the output forms, and SyncConst holds the sync-type codes and
 * the two paths the sync reads from.
 */
namespace Ufida.T.EAP.Sync.DTO
{
    /// <summary>一张同步表的配置：表名、字段、条件、视图 SQL、同步类型</summary>
    public class SyncTableInfo
    {
        public string Name { get; set; }
        public string Fields { get; set; }
        public string Where { get; set; }
        public string SQL { get; set; }
        /// <summary>
        /// Synctype is a string, matching the two-digit string codes in SyncConst, so it is
        /// compared as text, not as a number.
        /// </summary>
        public string Synctype { get; set; }
    }

    /// <summary>同步数据的输出形式</summary>
    public enum DataType { SQLite, JSON, UFTable }

    public static class SyncConst
    {
        /// <summary>同步类型：01时间轴同步 02基础数据 07期间开同步 ...</summary>
        public const string SYNCTYPE_INIT = "01";
        /// <summary>
        /// The codes are fixed two-character strings, and 05 and 06 have no constant here.
        /// </summary>
        public const string SYNCTYPE_PERIOD = "02";
        public const string SYNCTYPE_TEMPLATE = "03";
        public const string SYNCTYPE_STOCK = "04";
        public const string SYNCTYPE_OPEN = "07";
        public const string SYNCTYPE_OPENONLY = "08";
        /// <summary>按客户端类型列出配置文件的总配置（Appserver 下）</summary>
        public const string CONFIGPATH = "/config/SyncConfig.xml";
        /// <summary>JSON 数据包的文件夹（安装目录下）</summary>
        public const string DATAPATH = "DBServer\\Data\\POSData\\";
    }
}
