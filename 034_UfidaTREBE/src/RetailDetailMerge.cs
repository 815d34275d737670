using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 分组查询Grid实体项
    /// </summary>
    public class RetailDetailMerge : BusinessEntityTemplate<RetailDetailMergeDTO>
    {
       
    }
}
