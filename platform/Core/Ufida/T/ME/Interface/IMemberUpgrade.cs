/*
 * Member upgrade contract on IBusinessEntityService<MemberUpgradeDTO>. It covers finding upgrade
 * candidates by id list or where text, paging them by begin and end, running and saving upgrades,
 * a forecast warning Execute that returns ForcastWarningResult, and automatic upgrade by account
 * number.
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
    public interface IMemberUpgrade : IBusinessEntityService<MemberUpgradeDTO>
    {
        /// <summary>
        /// FindMemberUpgrade is overloaded: the id-list form returns nothing, while the where-text
        /// form returns an int.
        /// </summary>
        void FindMemberUpgrade(System.Collections.IList idList, bool isStandard);
        int FindMemberUpgrade(string whereOql, bool isStandard);
        System.Collections.IList FindPage(int begin, int end);
        System.Collections.IList FindMemberCanUpgrade(string whereOql, bool isStand);
        string GetSelectFields(string templateName);
        void MemberUpgrade();
        void UpdateMemberUpgradeList(List<MemberUpgradeDTO> updatedData);
        ForcastWarningResult Execute(ForcastWarningQuery c);
        DataTable CheckIsIntegralClear();
        string MemberCheck();
        void MemberAtuoUpgrade(string cAcc_num);
        string GetMemberCanUpgradeWhereOqlString();
    }
}
