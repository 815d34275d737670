/*
 * Lists one member's times-card details with hand-written SQL that runs directly on a database
 * session instead of going through the DTO persister. The statement joins the detail table to the
 * member, service project, project package, store and enum item tables, and uses the base member
 * condition as its where clause.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;

namespace Ufida.T.UA.AA.DR
{
    /// <summary>
    /// 会员计次卡明细
    /// </summary>
    public class FindMemberTimesCardDetail : AbstractFindMemberByRelation
    {
        /// <summary>
        /// 按关联ID查询，需子类实现
        /// </summary>
        /// <param name="relationVoucherId"></param>
        /// <param name="selectedFields"></param>
        /// <param name="orderFields"></param>
        /// <returns></returns>
        public override UFTable FindByRelation(object relationVoucherId, string sourceCode, string selectedFields, string orderFields)
        {
            DBSession dbSession = DBSessionFactory.getDBSession();
            NewDTOPersister persister = new NewDTOPersister();
            string cond = this.GetFindCondition(relationVoucherId, sourceCode);
            // Both selectedFields and orderFields are ignored, and the fixed aliases such as
            // Store_name and VoucherType are the column names the caller gets back. Every join is
            // a left outer join, so a detail row with no matching project, package, store or
            // voucher type still appears, with nulls in those columns. The member table is joined
            // under the alias Member because the base condition refers to [Member].id. The sort
            // uses the output aliases VoucherDate and Store_name.
            string sql = @"  select   [TimesCardDetailDTO].id  AS ID, [ServiceProjectPackage].Name as ServiceProjectPackage_Name, [ServiceProject].Name AS ServiceProject_Name ,[TimesCardDetailDTO].VoucherDate AS VoucherDate,[Store].Name AS Store_name,[TimesCardDetailDTO].VoucherCode AS VoucherCode,[VoucherTypeEnum].Name AS VoucherType, [TimesCardDetailDTO].Times AS Times, [TimesCardDetailDTO].UsedTimes AS UsedTimes, [TimesCardDetailDTO].BalancedTimes AS BalancedTimes,  [TimesCardDetailDTO].Amount AS Amount,  [TimesCardDetailDTO].UsedAmount AS UsedAmount, [TimesCardDetailDTO].BalancedAmount AS BalancedAmount
   from [ME_MemberProjectStorage_TimesCardDetail] [TimesCardDetailDTO] 
     LEFT OUTER JOIN [AA_DR_Member] [Member] on [TimesCardDetailDTO].idmember=[Member].id
	 LEFT OUTER JOIN [AA_ServiceProject] [ServiceProject] on [TimesCardDetailDTO].IdServiceProject = [ServiceProject].id
      LEFT OUTER JOIN [AA_ServiceProjectPackage] [ServiceProjectPackage] on [TimesCardDetailDTO].IdProjectPackage = [ServiceProjectPackage].id
	  LEFT OUTER JOIN [AA_DR_Store] [Store] on [TimesCardDetailDTO].idStore =  [Store].id
        LEFT OUTER JOIN [eap_enumitem] [VoucherTypeEnum] on [TimesCardDetailDTO].VoucherType =[VoucherTypeEnum].id
	  where
            " + cond + @"  order by [ServiceProjectPackage].Code,[ServiceProject].Code,VoucherDate,Store_name";

            return dbSession.findTable(sql);

        }
    }//emd class

}//end namespace
