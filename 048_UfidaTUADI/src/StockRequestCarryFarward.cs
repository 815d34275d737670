/*
 * Chooses the stock request vouchers that stay open at period close and marks them and vouchers of
 * four listed type codes linked to them as not carried forward. GetNonCarryForwardIdsBySelf fills
 * a SQL template's {accountDate}, {completeStatus} and {voucherState} placeholders from the
 * session's closing period and two fixed values, then returns the matching ids.
 * SetNonCarryForwardState stops at once on an empty list. Otherwise it updates the vouchers
 * themselves and then calls SetStateByUp. RegulateAfterCarryForward, required by
 * IRegulateAfterCarryForward, has an empty body.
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
using Ufida.T.EAP.Aop.Session;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.UA.DI
{
    /// <summary>
    /// 备货单期间结转接口实现类
    /// 因为要处理部分备货单在结转后补货单作为结转还是非结转的处理，目前ocx中存在的问题是：尚未执行结转，部分备货单，下游补货单
    /// 已经部分结转的处理问题
    /// </summary>
    public class StockRequestCarryFarward : VoucherCarryForwardTemplate, IRegulateAfterCarryForward
    {
        /// <summary>
        /// 备货单构造函数
        /// </summary>
        public StockRequestCarryFarward()
        {
            // Header and detail types used by the template's generic SQL.
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.StockRequestDTO");
            voucherDetailDTOType = GetType("DI", "Ufida.T.DI.DTO.StockRequestDetailDTO");
        }

        #region -- 期间结转处理内部方法 --

        /// <summary>
        /// 获取本环节的未完成结转的单据Id
        /// </summary>
        /// <returns></returns>
        ///<remarks>已经审核,业务完工状态为未完工的备货单，备货日期>截止日期的备货单</remarks>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // The session must hold the period being closed; its EndDate becomes the cut-off.
            PeriodDTO carryingPeriodDTO = SessionManager
                    .getSession()["CarryForward_CarryingPeriodDTO"] as PeriodDTO;
            IEnumService service = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>();
            // These two literals are inserted into the query as quoted string values and compared
            // against CompleteStatus and VoucherState.
            string completeStatusValue = "1671";
            string voucherStateValue = "231";

            string sqlWhere = @"SELECT 
                                    ID 
                                FROM 
                                    DI_StockRequest
                                WHERE ";

            // Selects vouchers not yet carried out (NULL read as 0) whose state differs from
            // {voucherState}, and that are either dated after the cut-off or dated on or before it
            // with CompleteStatus other than {completeStatus}.
            string sqlStatus =
            	 " isnull(IsCarriedForwardOut,0)=0 AND VoucherState <>'{voucherState}' AND (VoucherDate > {accountDate} OR (VoucherDate <= {accountDate} AND (CompleteStatus<>'{completeStatus}')))";

            // string.Replace fills both occurrences of {accountDate}.
            sqlStatus = sqlStatus.Replace("{accountDate}", TPDateTime.ToSQL(
                carryingPeriodDTO.EndDate,
                TPDateTime.ToSQLStyle.Date));

            sqlWhere += sqlStatus;

            // These placeholders are filled after the join, on the whole query; this matches
            // filling them in sqlStatus because the SELECT head holds no placeholders.
            sqlWhere = sqlWhere.Replace("{completeStatus}", completeStatusValue);
            sqlWhere = sqlWhere.Replace("{voucherState}", voucherStateValue);
            
            DataTable dt = DataAccess.OldDBSession.findDataTable(sqlWhere);
            IList<string> list = new List<string>();
            foreach (var row in dt.Rows)
            {
                string id = ((DataRow)row)["ID"].ToString();

                // Blank ids are skipped; no matching rows gives an empty list.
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
            // For null or empty input neither UpdateSelfState nor SetStateByUp runs.
            if (nonCarryForwardIds == null || nonCarryForwardIds.Count == 0)
            {
                return;
            }
            //设置下游形态转换单、凭证的状态为未结转
            UpdateSelfState(nonCarryForwardIds);
            // Linked vouchers of the four listed type codes are flagged, with the ids passed
            // together with the value 32.
            CarryForwardUtil.SetStateByUp(nonCarryForwardIds, Convert.ToInt32("32"), new string[] { 
                      "DI20",
                      "PU02",
                      "ST1024",               
                      "ST1031"
            });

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
