/*
 * Lists one member's stored-value details from MemberStorageDetailsDTO using the base member
 * filter.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.UA.AA.DR
{
    /// <summary>
    /// 会员储值
    /// </summary>
    public class FindMemberStorage : AbstractFindMemberByRelation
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
            // Newest records come first, because creation date and voucher code both sort
            // descending, with storage type name ascending as the last key; member code plays no
            // part in this ordering.
            cmd.WhereOql = cond + @" order by [MemberStorageDetailsDTO].CreateDate DESC,[MemberStorageDetailsDTO].VoucherCode DESC,[StorageType].Name ASC";

            return persister.SearchTable(new MemberStorageDetailsDTO(), cmd);

        }
    }//emd class

}//end namespace
