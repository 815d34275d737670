/*
 * Service for member points, built on the voucher service base with MemberDTO as its DTO. Nearly
 * all methods forward to Bp and return its result. They cover relation lookups for drill-down,
 * freeze checks, points calculation and the points multiple for a date. GetIntegralPrecision is
 * the exception, because it reads account settings directly through the session from
 * getUserCtrlTranSession.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.AA.DR.DTO;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;


namespace Ufida.T.ME.Service
{
    public class MemberIntegralService : BusinessVoucherServiceBase<MemberIntegralBP, MemberDTO>, IMemberIntegral
    {
        /// <summary>
        /// 亮灯预警-->钻取进入时调，当催款报表发生方法改变时，该方法应做相应调整
        /// </summary>
        /// <param name="sourceVoucherID">源单的ID</param>
        /// <param name="sourceVoucherCode">源单的CODE</param>
        /// <param name="selectFields"></param>
        /// <param name="orderField"></param>
        /// <param name="relationPosition"></param>
        /// <param name="beginValue"></param>
        /// <param name="endValue"></param>
        /// <returns></returns>
        public UFTable FindByRelation(string sourceVoucherID, string sourceVoucherCode, string selectFields, string orderField, int relationPosition, string beginValue, string endValue)
        {
            return Bp.FindByRelation(sourceVoucherID, sourceVoucherCode, selectFields, orderField, relationPosition, beginValue, endValue);
        }

        /// <summary>
        /// 冻结操作时检测过滤窗内是否冻结了未冻结的会员 
        /// </summary>
        /// <returns></returns>
        public bool MemberStateAllDataCheck(Ufida.T.EAP.QueryExt.DTO.SearchStyle searchStyle)
        {
            return Bp.MemberStateAllDataCheck(searchStyle);
        }

        /// <summary>
        ///冻结操作时检测所选中数据是否存在已审核的会员冻结单 
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public bool MemberStateSelectDataCheck(string[] ids, Ufida.T.EAP.QueryExt.DTO.SearchStyle searchStyle)
        {
            // This takes both the selected ids and the search style, while the all-data check
            // above takes only the search style.
            return Bp.MemberStateSelectDataCheck(ids, searchStyle);
        }

        /// <summary>
        /// 计算会员积分
        /// </summary>
        /// <returns></returns>
        public decimal CalculateMemberIntergral(SADTO dto)
        {
            return Bp.CalculateMemberIntergral(dto);
        }

        /// <summary>
        /// 是否是组织会员
        /// </summary>
        /// <returns></returns>
        public bool IsUMember(string[] ids)
        {
            return Bp.IsUMember(ids);
        }
        public int GetIntegralPrecision()
        {
            // The query yields 0 when no MEIntegralKeepDecimalPrecision row exists, or when that
            // row exists but no MEIntegralKeepDecimal row has Value '1'. Otherwise it yields the
            // Value of the precision row. For example, KeepDecimal '1' with precision '2' gives 2,
            // while KeepDecimal '0' with precision '2' gives 0. Convert.ToInt32 turns the scalar
            // into an int, so a non-numeric stored Value throws.
            return Convert.ToInt32(DBSessionFactory.getUserCtrlTranSession().findValue("SELECT CASE WHEN NOT EXISTS (SELECT 1 FROM dbo.EAP_AccInformation WHERE name='MEIntegralKeepDecimalPrecision') THEN 0 ELSE (SELECT CASE WHEN EXISTS(SELECT 1 FROM EAP_AccInformation WHERE Name='MEIntegralKeepDecimal' AND Value='1') THEN Value ELSE 0 END FROM dbo.EAP_AccInformation WHERE name='MEIntegralKeepDecimalPrecision') END"));
        }
        /// <summary>
        /// 单据明细行的积分 
        /// </summary>
        /// <returns></returns>
        public decimal CalculatePerDetailIntegral(AA.DR.DTO.MemberTypeDTO memberType, AA.DTO.InventoryDTO inventory, decimal taxAmount)
        {            
            return Bp.CalculatePerDetailIntegral(memberType, inventory, taxAmount);
        }

        /// <summary>
        /// 积分倍数有效期
        /// </summary>
        /// <param name="voucherDate"></param>
        /// <returns></returns>
        public decimal CalculateMemberIntegralMultiples(DateTime voucherDate, MemberDTO member)
        {
            // The multiple is returned as a decimal for voucherDate and member, and applying it to
            // points is left to the caller.
            return Bp.CalculateMemberIntegralMultiples(voucherDate, member);
        }
    }
}
