using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 价格查询实体项
    /// </summary>
    public class QueryInventoryPrice : BusinessVoucherTemplate<QueryInventoryPriceDTO>
    {
        
    }
}
