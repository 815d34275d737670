using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 零售多次结算信息
    /// </summary>
    public class RetailMutiSettleDetail : BusinessEntityTemplate<RetailMutiSettleDetailDTO>
    {
    }
}
