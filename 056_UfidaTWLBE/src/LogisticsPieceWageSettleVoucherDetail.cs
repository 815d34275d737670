using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.WL.DTO;

namespace Ufida.T.WL.BE
{
    /// <summary>
    /// 物流计件结算单详情的业务实体
    /// </summary>
    public class LogisticsPieceWageSettleVoucherDetail : BusinessEntityTemplate<Ufida.T.WL.DTO.LogisticsPieceWageSettleVoucherDetailDTO>
    {

    }
}
