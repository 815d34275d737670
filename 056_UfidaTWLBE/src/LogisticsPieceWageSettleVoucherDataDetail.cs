/*
 * Entity for piece-wage settlement data-detail rows; all behavior is inherited from
 * BusinessEntityTemplate.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.WL.DTO;
using Ufida.T.EAP.Data;

namespace Ufida.T.WL.BE
{
    public class LogisticsPieceWageSettleVoucherDataDetail : BusinessEntityTemplate<Ufida.T.WL.DTO.LogisticsPieceWageSettleVoucherDataDetailDTO>
    {

    }
}
