/*
 * Finds the sales promotions of promotion type code 01 that pass a date and state test against the
 * carrying period, and hands their IDs to the inherited UpdateSelfState. The query inputs come
 * from the user session and from enum values in the source account.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.CarryForward.DataAccess;
using System.Data;
using Ufida.T.EAP.DTOBase;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop.Session;

namespace Ufida.T.UA.PR.SM.CarryForward
{
    public class PRForwardProcessorForSingleCashBack : VoucherCarryForwardTemplate, IRegulateAfterCarryForward
    {
        public PRForwardProcessorForSingleCashBack()
        {
            voucherDTOType = GetType("PR", "Ufida.T.PR.DTO.SalesPromotionDTO");
            voucherDetailDTOType = GetType("PR", "Ufida.T.PR.DTO.SalesPromotionDetailDTO");
        }
        /// <summary>
        /// Needs the CarryForward_CarryingPeriodDTO and CarryForward_SrcAccountDBInfo session
        /// entries. If the account entry is absent, the as cast gives null and reading DataSource
        /// throws NullReferenceException.
        /// </summary>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            UserSession session = SessionManager.getSession();
            PeriodDTO carryingPeriodDTO = session["CarryForward_CarryingPeriodDTO"] as PeriodDTO;
            IEnumService enumService = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>();
            DBInfo srcAccountDBInfo = session["CarryForward_SrcAccountDBInfo"] as DBInfo;;
            EnumItem voucherStateAduitItem = enumService.getEnumValue(srcAccountDBInfo.DataSource, "VoucherState", "02");
            EnumItem itemSingleCashBack = enumService.getEnumValue(srcAccountDBInfo.DataSource, "DR_PromotionType", "01");
            string sql = "SELECT ID FROM PR_SalesPromotion";
			// Picks records that are not yet carried out and are of this type. A record qualifies
			// if it is dated after the period end E, or if it is dated on or before E, ends after
			// E and is not in the state with enum code 02. For example, one dated E-10 and ending
			// E+5 in another state is picked; one ending exactly on E is not.
			string condition = " IsCarriedForwardOut=0 AND PromotionType = '{0}' AND (VoucherDate > {1} OR (VoucherDate <= {1} AND endDate > {1} AND voucherstate<>'{2}'))";
			condition = string.Format(condition, itemSingleCashBack.Id, TPDateTime.ToSQL(carryingPeriodDTO.EndDate), voucherStateAduitItem.Id);
            sql += " WHERE " + condition;
            DataTable dataTable = OldDBSession.findDataTable(sql);
            IList<string> result = new List<string>();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                // Empty or whitespace IDs are dropped. No matching rows gives an empty list, never
                // null.
                string id = dataRow["ID"].ToString();
                if (id.Trim().Length > 0)
                {
                    result.Add(id);
                }
            }
            return result;
        }
        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
            // Null or empty input returns at once, so UpdateSelfState only ever receives a
            // non-empty list.
            if (nonCarryForwardIds == null || nonCarryForwardIds.Count == 0)
            {
                return;
            }
            UpdateSelfState(nonCarryForwardIds);
        }
        #region IRegulateAfterCarryForward 成员

        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO, DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {

        }

        #endregion
    }
}
