using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 零售、收银单充值详细
    /// </summary>
    public class RetailStorageDetail : BusinessEntityTemplate<RetailStorageDetailDTO>
    {
    }
}
