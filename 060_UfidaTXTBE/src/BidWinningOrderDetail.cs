/*
 * Business entity for one bid winning order detail row. It adds nothing of its own to
 * BusinessEntityTemplate, so that template alone sets how the row behaves.
 */
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.BusinessApplication.Entity.Layer;
using Ufida.T.BAP.BusinessApplication.Entity.Ref;
using Ufida.T.BAP.BusinessApplication.Entity.Security;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MDD.Common.Procedure.Step;
using Ufida.T.PU.DTO.BD;
using Ufida.T.SCM.DTO;
using Ufida.T.XT.DTO;

namespace Ufida.T.XT.BE
{
	/// <summary>
	/// It has no members, so BidWinningOrderDetailDTO is handled only by the generic template
	/// logic.
	/// </summary>
	public class BidWinningOrderDetail : BusinessEntityTemplate<Ufida.T.XT.DTO.BidWinningOrderDetailDTO>
	{	
 
	}

}
