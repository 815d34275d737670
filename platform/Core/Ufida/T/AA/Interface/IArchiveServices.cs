/*
 * Declares department, district and warehouse contracts, each with FindList by selected fields and
 * condition and with Create. The department contract also lists by condition alone, fetches by ID
 * in a plain and a NoAuth variant, and deletes.
 */
using System.Collections;

namespace Ufida.T.AA.Interface
{
    // 基础档案的服务：只有调用方用到的成员（列表：所选列 + 条件）
    public interface IDepartmentService { IList FindList(string selectFields, string where); IList FindList(string where); Ufida.T.AA.DTO.DepartmentDTO FindById(object id); Ufida.T.AA.DTO.DepartmentDTO FindByIdNoAuth(object id); void Create(Ufida.T.AA.DTO.DepartmentDTO dto); void Delete(Ufida.T.AA.DTO.DepartmentDTO dto); }

    public interface IDistrictService { IList FindList(string selectFields, string where); void Create(Ufida.T.AA.DTO.DistrictDTO dto); }

    public interface IWarehouseService { IList FindList(string selectFields, string where); void Create(Ufida.T.AA.DTO.WarehouseDTO dto); }
}
