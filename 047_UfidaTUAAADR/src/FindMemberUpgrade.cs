/*
 * Lists one member's upgrade records from MemberUpgradeRecordDTO using the base member filter.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UA.AA.DR
{
    public class FindMemberUpgrade : AbstractFindMemberByRelation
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
            // Sorts ascending by member code and then upgrade date, so each member's upgrades run
            // oldest first.
            cmd.WhereOql = cond + " order by [Member].code,[MemberUpgradeRecordDTO].upgradedate ";

            return persister.SearchTable(new MemberUpgradeRecordDTO(), cmd);

        }
    }//end class
}//end namespace
