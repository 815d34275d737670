/*
 * Wrapper whose resultObj holds the detailed account-set information from the query.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 查询详细账套的结果
    /// </summary>
    public class QueryBookObj
    {
        public DetailBookInfoObj resultObj { get; set; }
    }
}
