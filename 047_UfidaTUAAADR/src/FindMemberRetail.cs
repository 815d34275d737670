/*
 * Lists one member's retail records from MemberRetailDTO using the base member filter.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UA.AA.DR
{
    public class FindMemberRetail : AbstractFindMemberByRelation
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
            // Sorts by member code, voucher date and consume type; selectedFields is used
            // unchanged as the select list, and orderFields is ignored.
            cmd.WhereOql = cond + " order by [Member].code,[MemberRetailDTO].voucherdate,[MemberRetailDTO].consumetype";
            return persister.SearchTable(new MemberRetailDTO(), cmd);

        }
    }//end class
}//end namespace
