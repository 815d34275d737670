using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 零售单分录
    /// </summary>
    public class RetailDetail : BusinessEntityTemplate<RetailDetailDTO>
    {
    }
}
