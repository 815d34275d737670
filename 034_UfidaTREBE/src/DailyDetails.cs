using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 营业日统计实体项
    /// </summary>
    public class DailyDetails : BusinessEntityTemplate<DailyDetailsDTO>
    {
       
    }
}
