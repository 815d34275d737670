using System.Collections;

namespace Ufida.T.EAP.Interface
{
    /// <summary>档案服务的列表查询：所选列 + 条件</summary>
    public interface IEntityFindService<T>
    {
        IList FindList(string selectFields, string where);
    }
}
