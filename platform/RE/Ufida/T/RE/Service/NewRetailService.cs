/*
 * Saves project-consumption retail documents through the Retail entity. The four remaining
 * INewRetail members pass their arguments unchanged to the object held in standIn.
 */
using Ufida.T.PR.DTO;
using Ufida.T.RE.BE;
using Ufida.T.RE.DTO;
using Ufida.T.RE.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.RE.Service
{
    /// <summary>
    /// 零售单服务：项目储值扣次的零售单经 034 的零售单实体（Retail，RE_Retail 及明细 RE_Retail_b）保存，回答带 ID 的零售单；
    /// 其余成员（促销回写、终端期间通知）由服务替身回答。
    /// </summary>
    public class NewRetailService : INewRetail
    {
        /// <summary>
        /// Created once per service instance from the INewRetail type and shared by all four
        /// forwarding members.
        /// </summary>
        private readonly INewRetail standIn = (INewRetail)ServiceStandIn.Create(typeof(INewRetail));

        public RetailDTO CreateRetailForProjectConsume(RetailDTO retail)
        {
            // The using block disposes the entity after Create returns or throws, so nothing from
            // it outlives the call.
            using (Retail be = new Retail())
            {
                return be.Create(retail);
            }
        }

        public void MergeRetailDTO(RetailDTO retail) { standIn.MergeRetailDTO(retail); }
        public void RunCashBackPromotion(RetailPromotionReturnDTO promotion, RetailDTO retail) { standIn.RunCashBackPromotion(promotion, retail); }
        public void UpdateRetailDetailPromotion(RetailDetailDTO detail, RetailPromotionReturnDTO promotion) { standIn.UpdateRetailDetailPromotion(detail, promotion); }
        public dynamic NotifyRetailTerminaPeriodChanged(params object[] args) { return standIn.NotifyRetailTerminaPeriodChanged(args); }
    }
}
