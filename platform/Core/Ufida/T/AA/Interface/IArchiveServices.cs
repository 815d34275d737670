using System.Collections;

namespace Ufida.T.AA.Interface
{
    // 基础档案的服务：只有调用方用到的成员（列表：所选列 + 条件）
    public interface IDepartmentService { IList FindList(string selectFields, string where); }

    public interface IDistrictService { IList FindList(string selectFields, string where); }

    public interface IWarehouseService { IList FindList(string selectFields, string where); }
}
