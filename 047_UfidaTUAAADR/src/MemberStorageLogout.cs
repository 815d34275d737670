/*
 * Lists one member's stored-value details limited to storage type 2125, reading the same
 * MemberStorageDetailsDTO as the plain stored-value query.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.AA.DR.DTO;

namespace Ufida.T.UA.AA.DR
{
    /// <summary>
    /// 会员储值注销
    /// </summary>
    public class MemberStorageLogout : AbstractFindMemberByRelation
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
            // Keeps the where text well formed: a non-empty base condition gets the type test
            // joined with And, while an empty condition from an override gets the test alone; with
            // the default condition for id 7 the result is Member.id='7' And
            // [MemberStorageDetailsDTO].storagetype='2125'.
            if (cond != string.Empty)
            {
                cond += @" And [MemberStorageDetailsDTO].storagetype='2125' ";
            }
            else
            {
                cond += @" [MemberStorageDetailsDTO].storagetype='2125' ";
            }
            // Sorts ascending by member code, storage type name, creation date and voucher code.
            cmd.WhereOql = cond + @" order by [Member].code,[StorageType].Name,[MemberStorageDetailsDTO].CreateDate,[MemberStorageDetailsDTO].VoucherCode ";

            return persister.SearchTable(new MemberStorageDetailsDTO(), cmd);

        }
    }//emd class

}//end namespace
