/*
 * Declares the single-value query that a database session answers, given parameterised SQL.
 */
using System.Data;

namespace Ufida.T.EAP.Dal
{
    /// <summary>数据库会话（DBSession 实现）</summary>
    public interface IDBSession
    {
        object findValue(string sql, params IDataParameter[] parameters);
    }
}
