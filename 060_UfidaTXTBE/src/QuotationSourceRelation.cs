using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Policy;
using Ufida.T.SCM.Base;
using Ufida.T.SCM.DTO;
using Ufida.T.XT.DTO;

namespace Ufida.T.XT.BE
{
    /// <summary>
	/// 报价单
	/// </summary>
	public class QuotationSourceRelation : BusinessEntityTemplate<QuotationSourceRelationDTO>
	{
	}
}
