using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 批量销售出库单实体项
    /// </summary>
    public class BatchSaleOut : BusinessEntityTemplate<BatchSaleOutDTO>
    {
    }
}
