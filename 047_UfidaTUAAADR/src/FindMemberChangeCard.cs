/*
 * Lists one member's change-card records by querying MemberChangeCardDTO through the persister
 * with the base class member filter.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UA.AA.DR
{
    public class FindMemberChangeCard:AbstractFindMemberByRelation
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
            // The order clause follows the base condition directly, so rows are sorted by member
            // code and then creation date; orderFields is never read.
            cmd.WhereOql = cond + " order by [Member].code,[MemberChangeCardDTO].createdate ";

            return persister.SearchTable(new MemberChangeCardDTO(), cmd);

        }
    }//end class
}//end namespace
