/*
 * Records deletions, either of one DTO or of a table's rows matching a condition.
 */
namespace Ufida.T.EAP.Interface
{
    /// <summary>删除日志（供同步删除用）。</summary>
    public interface IClearDelLogTable
    {
        void AddObjectDeleteLog(Ufida.T.EAP.Domains.DTO dto);
        void AddObjectDeleteLog(string tableName, string where);
    }
}
