/*
 * Selects the stock sales report vouchers that stay open at period close and marks only those
 * vouchers as not carried forward. GetNonCarryForwardIdsBySelf reads the closing period and the
 * source account's DBInfo from the session. It looks up a VoucherState enum value in the source
 * account and queries report ids dated after the period end, or dated on or before it and in that
 * state. SetNonCarryForwardState skips an empty list and otherwise calls UpdateSelfState.
 * RegulateAfterCarryForward has an empty body.
 */
using System;
using System.Collections.Generic;
using System.Data;

using Ufida.T.BAP.BusinessApplication.CarryForward;

using Ufida.T.BAP.Base.CarryForward;

using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Entity;
using Ufida.T.SM.PeriodSetting.DTO;

using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UA.DI
{
    public class StockSalesReportCarryForward : VoucherCarryForwardTemplate
    {
        /// <summary>
        /// Header and detail types used by the template's generic carry-forward SQL.
        /// </summary>
        public StockSalesReportCarryForward()
        {
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.StockSalesReportDTO");
            voucherDetailDTOType = GetType("DI", "Ufida.T.DI.DTO.StockSalesReportDetailDTO");
        }

        #region -- 期间结转处理内部方法 --

        /// <summary>
        /// 获取本环节的未完成结转的单据Id
        /// </summary>
        /// <returns></returns>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            UserSession userSession = SessionManager.getSession();
            PeriodDTO carryingPeriodDTO = userSession["CarryForward_CarryingPeriodDTO"] as PeriodDTO;
            IEnumService service = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>();
            // The enum value is read from the source account's data source, so its Id matches the
            // values stored in the table being queried.
            DBInfo v_srcAccountDBInfo = userSession["CarryForward_SrcAccountDBInfo"] as DBInfo;
            EnumItem voucherEnumState = service.getEnumValue(v_srcAccountDBInfo.DataSource, "VoucherState", "00");
          

            string sqlWhere = @"SELECT ID FROM DI_StockSalesReport";

            // IsCarriedForwardOut is compared with =0 and no NULL handling, so rows where it is
            // NULL do not satisfy this condition and are not returned.
            string sqlStatus =
            	" IsCarriedForwardOut=0 AND (VoucherDate > {accountDate} OR (VoucherDate <= {accountDate} AND voucherstate='{voucherState}')) ";

            // Both {accountDate} occurrences are replaced. A report dated after the cut-off
            // qualifies whatever its state; one dated on or before it qualifies only in the
            // looked-up state.
            sqlStatus = sqlStatus.Replace("{accountDate}", TPDateTime.ToSQL(
                carryingPeriodDTO.EndDate,
                TPDateTime.ToSQLStyle.Date));
            sqlStatus = sqlStatus.Replace("{voucherState}", voucherEnumState.Id);

            sqlWhere = sqlWhere+" WHERE "+sqlStatus ;

            DataTable dt = DataAccess.OldDBSession.findDataTable(sqlWhere);
            IList<string> list = new List<string>();
            foreach (var row in dt.Rows)
            {
                string id = ((DataRow)row)["ID"].ToString();

                // Blank ids are dropped; no match yields an empty list.
                if (id.Trim().Length > 0)
                {
                    list.Add(id);
                }
            }

            return list;
        }

        /// <summary>
        /// 设置本环节的未结转状态
        /// </summary>
        /// <param name="nonCarryForwardIds"></param>
        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
            // Null or empty input returns without touching the database.
            if (nonCarryForwardIds == null || nonCarryForwardIds.Count == 0)
            {
                return;
            }
            // Only the reports themselves are updated; no source or downstream vouchers are
            // touched.
            UpdateSelfState(nonCarryForwardIds);

        }

        /// <summary>
        /// 期结后处理
        /// </summary>
        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO,
            DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
        }
        #endregion
    }
}
