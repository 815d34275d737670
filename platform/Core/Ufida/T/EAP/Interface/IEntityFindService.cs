/*
 * Generic lookup of one T by id, or of an untyped list of selected fields under a condition.
 */
using System.Collections;

namespace Ufida.T.EAP.Interface
{
    /// <summary>档案服务的查找：按 ID，列表（所选列 + 条件）</summary>
    public interface IEntityFindService<T>
    {
        T FindById(object id);
        IList FindList(string selectFields, string where);
    }
}
