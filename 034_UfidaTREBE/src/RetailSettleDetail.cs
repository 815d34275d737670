/*
 * Binds RetailSettleDetailDTO to the generic business entity template, adding no behavior of its
 * own.
 */
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.RE.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DTO;
using Ufida.T.AA.DR.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.RE.BE
{
    public class RetailSettleDetail : BusinessEntityTemplate<RetailSettleDetailDTO>
    {
    }
}
