using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 单据查询设计
    /// </summary>
    public class POSSearchDesign : BusinessEntityTemplate<POSSearchDesignDTO>
    {
       
    }
}
