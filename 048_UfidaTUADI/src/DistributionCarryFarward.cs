/*
 * Selects the distribution vouchers that must stay open across a period close and marks them,
 * their source vouchers and linked stock vouchers as not carried forward.
 * GetNonCarryForwardIdsBySelf reads the closing period from the session and queries the qualifying
 * header ids. GetNonCarryForwardIdsByUp passes upstream ids to the base overload together with the
 * detail type. SetNonCarryForwardState updates the vouchers themselves, reaches their source
 * vouchers through the detail rows, and then flags linked stock vouchers. The header and detail
 * types set in the constructor drive the generic SQL built by the base class and by
 * CarryForwardSqlGenerator.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.BAP.BusinessApplication.CarryForward;
using Ufida.T.BAP.Base.CarryForward;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Entity;
using Ufida.T.EAP.VoucherTemplate.Interface;
using Ufida.T.DI.DTO;
using Ufida.T.DI.DrivenProcess;
using Ufida.T.DI.DTO.RRA;
using Ufida.T.DI.DataAccess.RRAMO;

namespace Ufida.T.UA.DI
{
    /// <summary>
    /// 配送单期间结转接口实现类
    /// </summary>
    public class DistributionCarryFarward : VoucherCarryForwardTemplate
    {
        /// <summary>
        /// 调拨单构造函数
        /// </summary>
        public DistributionCarryFarward()
        {
            // Both types are resolved once, here; the base overload of GetNonCarryForwardIdsByUp
            // and the detail lookup in SetNonCarryForwardState depend on them being set.
            voucherDTOType = GetType("DI", "Ufida.T.DI.DTO.DistributionDTO");
            voucherDetailDTOType = GetType("DI", "Ufida.T.DI.DTO.DistributionDetailDTO");
        }

        /// <summary>
        /// 获取本环节的未完成结转的单据Id
        /// </summary>
        /// <returns></returns>
        /// <remarks>已经审核,审核日期>截止日期的调拨单</remarks>
        protected override IList<string> GetNonCarryForwardIdsBySelf()
        {
            // The session entry must hold the period being closed. Its DEnd becomes the date
            // cut-off in both clauses below.
            PeriodDTO carryingPeriodDTO = SessionManager.getSession()["CarryForward_CarryingPeriodDTO"] as PeriodDTO;

            string whereClause1 = "VoucherDate > " + TPDateTime.ToSQL(carryingPeriodDTO.DEnd, TPDateTime.ToSQLStyle.Date) + " ";//未审核数据+已审核数据
            // A voucher dated on or before the cut-off still counts if it is in the
            // not-yet-effective state, or if it is effective and its CompleteStatus equals the
            // literal compared here.
            string whereClause2 = "VoucherDate <=" + TPDateTime.ToSQL(carryingPeriodDTO.DEnd, TPDateTime.ToSQLStyle.Date) + " AND (VoucherState='" + CarryForwardUtil.GetUnEffictiveVoucherState().Id + "' " +
                                        "OR (VoucherState='" + CarryForwardUtil.GetEffictiveVoucherState().Id + "' AND CompleteStatus='1672'))";

            string sql = "select distinct DI_Distribution.ID from DI_Distribution ";
            // Rows already flagged as carried out are excluded, with NULL read as 0. For example,
            // a voucher dated after the cut-off qualifies whatever its state, while an effective
            // voucher dated before it with any other CompleteStatus is left out.
            sql += " WHERE IsNull(isCarriedForwardOut,0)=0 AND ((" + whereClause1 + ") OR (" + whereClause2 + "))";

            DataTable dt = DataAccess.OldDBSession.findDataTable(sql);
            IList<string> list = new List<string>();
            foreach (var row in dt.Rows)
            {
                string id = ((DataRow)row)["ID"].ToString();
                // Blank ids are skipped. An empty result yields an empty list, never null.
                if (id.Trim().Length > 0)
                {
                    list.Add(id);
                }
            }

            return list;
        }

        /// <summary>
        /// 读取上环节产生的对本环节的影响
        /// </summary>
        /// <param name="upVoucherIds"></param>
        /// <returns></returns>
        /// <remarks>采购到货单未完成数量冲减，部分结转的调拨单补充未完成，有新增的未完成结转的单据Id</remarks>
        protected override IList<string> GetNonCarryForwardIdsByUp(IList<string> upVoucherIds, int idSourceVoucherType)
        {
            // DI_Distribution  
            //采购到货单未完成数量冲减，部分结转的调拨单补充未完成，有新增的未完成结转的单据Id
            return GetNonCarryForwardIdsByUp(upVoucherIds, voucherDetailDTOType, idSourceVoucherType);
        }

        /// <summary>
        /// 设置本环节的未结转状态
        /// </summary>
        /// <param name="nonCarryForwardIds"></param>
        protected override void SetNonCarryForwardState(IList<string> nonCarryForwardIds)
        {
            // Order of work: the vouchers themselves are marked first, then their source vouchers
            // found through the detail rows, then downstream stock vouchers of three listed types,
            // passed with the value 75.
            UpdateSelfState(nonCarryForwardIds);

            //查找调拨单对应的来源单据
            string[] outputFields = new string[]{
                //调拨单HeaderId
                "ID",
                //调拨单行来源单据Id
                "SourceVoucherId",
                //调拨单行来源单据类型
                "idsourcevouchertype"
            };
            // Builds the queries that return, for each given header id, its detail rows with
            // header ID, source voucher id and source voucher type.
            IList<string> sqlList = CarryForwardSqlGenerator.GenerateFindDetailByHearderIds(voucherDTOType, voucherDetailDTOType, nonCarryForwardIds, outputFields);

            DataTable dt = DataAccess.ExecuteTable(DataAccess.OldDBSession, sqlList);
            IList<string> srcVoucherIds = new List<string>();

            foreach (DataRow row in dt.Rows)
            {
                // The column is requested as SourceVoucherId. DataRow lookup by name falls back to
                // a case-insensitive match, so this spelling reads the same column.
                string sourceVoucherId = row["SourceVoucherID"].ToString();

                string sourceVoucherType = Convert.ToString(row["idsourcevouchertype"]);

                if (sourceVoucherId.Trim().Length > 0)
                {
                    // Each source is passed as "id|type" so SetStateByDown knows which kind of
                    // voucher each id belongs to. Rows without a source id are dropped, and
                    // entries are not de-duplicated when several detail rows share a source.
                    srcVoucherIds.Add(sourceVoucherId + "|" + sourceVoucherType);
                }
            }

            //设置来源单据为未结转的状态
            //行来源单据Id有以下情况：
            //1.来源单据Id为销售订单
            //2.来源单据Id为销售发货单
            //3.来源单据Id为遴选出来的形态转换单
            CarryForwardUtil.SetStateByDown(srcVoucherIds, new string[]{
    BusinessVoucherTypeEnum.SA.SaleOrder,
    BusinessVoucherTypeEnum.SA.SaleDelivery,"DI15"
                });


            //设置下游存货移库单等存货单据为未结转
            CarryForwardUtil.SetStateByUp(nonCarryForwardIds, Convert.ToInt32("75"), new string[]
                {
                    BusinessVoucherTypeEnum.ST.SaleDispatchVoucher,
                    BusinessVoucherTypeEnum.ST.TransVoucher,
                    BusinessVoucherTypeEnum.ST.OtherDispatchVoucher
                });


        }

        /// <summary>
        /// 期结后处理
        /// </summary>
        public void RegulateAfterCarryForward(DBInfo srcAccoutDBInfo, PeriodDTO carryingPeriodDTO,
            DBInfo targerAccountDBInfo, PeriodDTO comingPeriodDTO)
        {
        }
    }
}
