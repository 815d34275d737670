/*
 * Member points contract built on IBusinessVoucherService<MemberDTO>. It covers relation lookups
 * returned as a UFTable, member state checks for all rows or selected rows, and points
 * calculations: for a whole sale DTO, for a single detail line, and as a multiple for a date and
 * member.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.ME.Interface
{
    public interface IMemberIntegral : IBusinessVoucherService<MemberDTO>
    {
        UFTable FindByRelation(string sourceVoucherID, string sourceVoucherCode, string selectFields, string orderField, int relationPosition, string beginValue, string endValue);
        bool MemberStateAllDataCheck(Ufida.T.EAP.QueryExt.DTO.SearchStyle searchStyle);
        bool MemberStateSelectDataCheck(string[] ids, Ufida.T.EAP.QueryExt.DTO.SearchStyle searchStyle);
        decimal CalculateMemberIntergral(SADTO dto);
        bool IsUMember(string[] ids);
        int GetIntegralPrecision();
        /// <summary>
        /// Takes the member type, the inventory and a tax amount, and returns the points for that
        /// one line as a decimal.
        /// </summary>
        decimal CalculatePerDetailIntegral(Ufida.T.AA.DR.DTO.MemberTypeDTO memberType, Ufida.T.AA.DTO.InventoryDTO inventory, decimal taxAmount);
        decimal CalculateMemberIntegralMultiples(DateTime voucherDate, MemberDTO member);
    }
}
