using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 零售明细实体项
    /// </summary>
    public class PreRetailDetail : BusinessEntityTemplate<PreRetailDetailDTO>
    {
    }
}
