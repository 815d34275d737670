/*
 * Carry-forward processors for promotion vouchers, one subclass per promotion type code. The base
 * class sets the promotion header and detail DTO types, queries the source account for promotions
 * that must stay behind, and passes their ids to UpdateSelfState. The period and source database
 * come from the session under CarryForward_ keys, so these keys must be set before
 * GetNonCarryForwardIdsBySelf runs.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.UA.PR.SM.CarryForward
{
    /// <summary>
    /// 按促销类型（DR_PromotionType 的编码）结转促销单，同 PRForwardProcessorForSingleDiscount 等：
    /// 未结转出、期末之后开始或跨过期末而未审核的促销单留下不结转。
    /// </summary>
    public abstract class PRForwardProcessorByPromotionType : VoucherCarryForwardTemplate, IRegulateAfterCarryForward
    {
        /// <summary>
        /// Code of the DR_PromotionType enumeration item this subclass handles; each query resolves
        /// it to the item's id, because the table column stores the id.
        /// </summary>
        private readonly string promotionTypeCode;

        protected PRForwardProcessorByPromotionType(string promotionTypeCode)
        {
            this.promotionTypeCode = promotionTypeCode;
            // The header and detail DTO types are resolved by module "PR" and full type name, not
            // by a compile-time reference.
            voucherDTOType = GetType("PR", "Ufida.T.PR.DTO.SalesPromotionDTO");
            voucherDetailDTOType = GetType("PR", "Ufida.T.PR.DTO.SalesPromotionDetailDTO");
        }

        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            UserSession session = SessionManager.getSession();
            // Both session values are cast with as, so a missing key leaves null and the member
            // access below throws NullReferenceException.
            PeriodDTO carryingPeriodDTO = session["CarryForward_CarryingPeriodDTO"] as PeriodDTO;
            DBInfo srcAccountDBInfo = session["CarryForward_SrcAccountDBInfo"] as DBInfo;
            IEnumService enumService = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>();
            // Enumeration items are looked up in the source account's data source, so their ids
            // match the PR_SalesPromotion rows queried there.
            EnumItem voucherStateAduitItem = enumService.getEnumValue(srcAccountDBInfo.DataSource, "VoucherState", "02");
            EnumItem promotionType = enumService.getEnumValue(srcAccountDBInfo.DataSource, "DR_PromotionType", promotionTypeCode);
            // A row stays behind when it has not been carried out, has this type, and either its
            // voucher date is after the period end or it starts by the end, ends after it and is
            // not in the looked-up state. Example: a promotion dated before the period end that
            // ends after it and is not in that state is kept back; one ending before the period
            // end is carried.
            DataTable dataTable = OldDBSession.findDataTable("SELECT ID FROM PR_SalesPromotion WHERE IsCarriedForwardOut=0 AND PromotionType = @type"
                + " AND (VoucherDate > @end OR (VoucherDate <= @end AND endDate > @end AND voucherstate<>@state))",
                new SqlParameter("@type", promotionType.Id), new SqlParameter("@end", carryingPeriodDTO.EndDate), new SqlParameter("@state", voucherStateAduitItem.Id));
            // IDs are read as strings and blank ones are dropped; a NULL ID becomes "" through
            // DBNull.ToString and is dropped too.
            return dataTable.Rows.Cast<DataRow>().Select(r => r["ID"].ToString()).Where(id => id.Trim().Length > 0).ToList();
        }

        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
            // A null or empty list returns early, so UpdateSelfState only receives at least one
            // id.
            if (nonCarryForwardIds == null || nonCarryForwardIds.Count == 0)
            {
                return;
            }
            UpdateSelfState(nonCarryForwardIds);
        }

        /// <summary>
        /// The empty body means implementing IRegulateAfterCarryForward adds no work after
        /// carry-forward for these processors.
        /// </summary>
        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
        }
    }

    /// <summary>
    /// Each of these seven subclasses only fixes the type code passed to the base: 02 through 07,
    /// and 11.
    /// </summary>
    public class PRForwardProcessorForWholeCashBack : PRForwardProcessorByPromotionType { public PRForwardProcessorForWholeCashBack() : base("02") { } }

    public class PRForwardProcessorForTrussFullCashBack : PRForwardProcessorByPromotionType { public PRForwardProcessorForTrussFullCashBack() : base("03") { } }

    public class PRForwardProcessorForWholeFullSingleDiscount : PRForwardProcessorByPromotionType { public PRForwardProcessorForWholeFullSingleDiscount() : base("04") { } }

    public class PRForwardProcessorForSingleFullGift : PRForwardProcessorByPromotionType { public PRForwardProcessorForSingleFullGift() : base("05") { } }

    public class PRForwardProcessorForWholeFullGift : PRForwardProcessorByPromotionType { public PRForwardProcessorForWholeFullGift() : base("06") { } }

    public class PRForwardProcessorForTrussFullGift : PRForwardProcessorByPromotionType { public PRForwardProcessorForTrussFullGift() : base("07") { } }

    public class PRForwardProcessorForSaleSingleFullGift : PRForwardProcessorByPromotionType { public PRForwardProcessorForSaleSingleFullGift() : base("11") { } }
}
