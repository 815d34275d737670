// Compiled into 030 (Ufida.T.PR.BP): the promotion service the platform's registry answers ISalesPromotion with.
using Ufida.T.PR.DTO;
using Ufida.T.PR.Interface;

namespace Ufida.T.PR.Service
{
    /// <summary>促销方案服务：新增与按 ID 取交给促销单的 BP（SalesPromotionBP）</summary>
    public class SalesPromotionService : ISalesPromotion
    {
        public Ufida.T.EAP.Domains.DTO FindByIdNoAuth(object id) { return new Ufida.T.PR.BP.SalesPromotionBP().FindByIdNoAuth(id); }

        public void Create(SalesPromotionDTO dto) { new Ufida.T.PR.BP.SalesPromotionBP().Create(dto); }
    }
}
