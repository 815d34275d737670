// Compiled into 030 (Ufida.T.PR.BP): the promotion service the platform's registry answers ISalesPromotion with.
using Ufida.T.PR.DTO;
using Ufida.T.PR.Interface;

namespace Ufida.T.PR.Service
{
    /// <summary>促销方案服务：新增与按 ID 取交给促销单的 BP（SalesPromotionBP）</summary>
    public class SalesPromotionService : ISalesPromotion
    {
        /// <summary>
        /// Each call creates a new SalesPromotionBP.
        /// </summary>
        public Ufida.T.EAP.Domains.DTO FindByIdNoAuth(object id) { return new Ufida.T.PR.BP.SalesPromotionBP().FindByIdNoAuth(id); }

        /// <summary>新增：调用方没给的属性（null，如适用门店、适用客户）取该促销类型新建单据的默认值（SalesPromotionBP.GetInstance）</summary>
        public void Create(SalesPromotionDTO dto)
        {
            Ufida.T.PR.BP.SalesPromotionBP bp = new Ufida.T.PR.BP.SalesPromotionBP();
            // The defaults come from a new voucher of the same type code as dto.
            SalesPromotionDTO defDto = bp.GetInstance(Ufida.T.PR.BE.VoucherHelper.GetVoucherTypeCode(dto));
            // Covers only public instance properties declared on SalesPromotionDTO itself, so
            // inherited ones are never filled. Only nulls are replaced; value-type properties are
            // never null and keep what the caller set.
            foreach (System.Reflection.PropertyInfo p in typeof(SalesPromotionDTO).GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly))
                if (p.CanWrite && p.GetValue(dto, null) == null) p.SetValue(dto, p.GetValue(defDto, null), null);
            // Saves after the defaults are filled in.
            bp.Create(dto);
        }
    }
}
