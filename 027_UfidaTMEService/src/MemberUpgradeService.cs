/*
 * Service for member upgrade, built on the entity service base. Most methods forward straight to
 * Bp. They cover upgrade queries, paging, manual and scheduled upgrade, the pre-upgrade check and
 * the forecast warning query. GetMemberCanUpgradeWhereOqlString is the only method with logic of
 * its own. It reads the ME/UMember account option and returns an OQL fragment for the can-upgrade
 * where clause.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.ME.Interface;
using Ufida.T.ME.BP;
using Ufida.T.ME.DTO;
using Ufida.T.EAP.Domains;
using System.Data;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Dal;
using Ufida.T.PRT.Interface;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.ME.Service
{
    public class MemberUpgradeService : BusinessEntityServiceBase<MemberUpgradeBP, MemberUpgradeDTO>, IMemberUpgrade
    {
        //会员主表数据查询
        public void FindMemberUpgrade(System.Collections.IList idList, bool isStandard)
        {
            Bp.FindMemberUpgrade(idList, isStandard);
        }
        //会员主表数据查询
        public int FindMemberUpgrade(string whereOql, bool isStandard)
        {
            // This overload takes a where OQL string instead of an id list, and it returns the int
            // from Bp where the other overload returns nothing.
            return Bp.FindMemberUpgrade(whereOql, isStandard);
        }
        //会员主表数据查询
        public System.Collections.IList FindPage(int begin, int end)
        {
            return Bp.FindPage(begin, end);
        }
        //会员可升级列表数据查询
        public System.Collections.IList FindMemberCanUpgrade(string whereOql, bool isStand)
        {
            return Bp.FindMemberCanUpgrade(whereOql, isStand);
        }
        //获取查询方案
        public string GetSelectFields(string templateName)
        {
            return Bp.GetSelectFields(templateName);
        }
        //会员自动升级
        public void MemberUpgrade()
        {
            Bp.MemberUpgrade();
        }
        /// <summary>
        /// 会员自动升级
        /// </summary>
        public void UpdateMemberUpgradeList(List<MemberUpgradeDTO> updatedData)
        {
            Bp.UpdateMemberUpgradeList(updatedData);
        }
        /// <summary>
        /// 亮灯预警-->未进行会员升级，执行主动查询方法
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public ForcastWarningResult Execute(ForcastWarningQuery c)
        {
            return Bp.Execute(c);
        }
        /// <summary>
        /// 调度是否存在会员可清除积分
        /// </summary>
        public DataTable CheckIsIntegralClear()
        {
            return Bp.CheckIsIntegralClear();
        }
        /// <summary>
        /// 功能：会员自动升级前检测程序(启用组织会员反审核时不做控制)
        /// </summary>
        public string MemberCheck()
        {
            return Bp.MemberCheck();
        }
        /// <summary>
        /// 会员自动升级
        /// </summary>
        /// <param name="cAcc_num"></param>
        public void MemberAtuoUpgrade(string cAcc_num)
        {
            // The scheduled upgrade job calls this through IMemberUpgrade, passing each account
            // number.
            Bp.MemberAtuoUpgrade(cAcc_num);
        }

        /// <summary>
        /// 功能：获取会员可升级（会员升级界面、调度）的查询语句
        /// 备注：组织会员的判断
        /// </summary>
        /// <returns></returns>
        public string GetMemberCanUpgradeWhereOqlString()
        {
            string UMemberSql = string.Empty;
            // Only the option value "1" turns the filter on; any other value, including empty,
            // leaves the fragment empty. For example, with the option at "1" the result is " AND
            // MemberDTO.Uid=0 ", which restricts matches to members whose Uid is 0. The leading
            // and trailing spaces let the fragment be appended directly to existing OQL.
            if (ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("ME", "UMember").Value == "1")
            {
                UMemberSql = " AND MemberDTO.Uid=0 ";
            }
            return UMemberSql;
        }
    }
}
