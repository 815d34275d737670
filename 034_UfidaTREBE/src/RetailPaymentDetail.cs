using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 支付信息分录
    /// </summary>
    public class RetailPaymentDetail : BusinessEntityTemplate<RetailPaymentDetailDTO>
    {
    }
}
