/*
 * Lists one member's integral adjustment details from MemberIntegralDetailsDTO, using the base
 * member filter plus a test on integral state.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UA.AA.DR
{
    public class FindMemberIntegral : AbstractFindMemberByRelation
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
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand cmd = new OqlCommand();

            string cond = this.GetFindCondition(relationVoucherId, sourceCode);

            cmd.SelectOql = selectedFields;
            // Keeps only rows whose integralstate is null or 189, then sorts by member code,
            // creation date and integral type name; an override of GetFindCondition must return
            // text that this suffix can follow directly.
            cmd.WhereOql = cond + "and (integralstate IS NULL OR integralstate=189) order by [Member].code,[MemberIntegralDetailsDTO].createdate,[IntegralType].Name ";

            return persister.SearchTable(new MemberIntegralDetailsDTO(), cmd);

        }
    }//end class
}//end namespace
