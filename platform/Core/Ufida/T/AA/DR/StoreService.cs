/*
 * Answers store questions from the database. Lookups go through a new DTOPersister on each call.
 * Creation writes the store first and then one AA_DR_Store_SettleStyle row per detail. The retail
 * partner is read from AA_Partner, and POS-code use is a count of rows flagged isused.
 */
using System;
using System.Collections;
using System.Data.SqlClient;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.AA.DR
{
    /// <summary>门店档案(AA_DR_Store)：按ID取（没有这一门店为 null；带其结算方式明细 AA_DR_Store_SettleStyle）、按条件查询、新增（表头与结算方式明细）；营销机构的零售客户；收银机(AA_DR_Store_Pos)是否有在用的；其余的问题（云POS、自定义项）由服务替身回答。</summary>
    public class StoreService : IStore, IEntityFindService<StoreDTO>
    {
        /// <summary>
        /// UnregisterCloudPos and GetUserDefineActiveState are forwarded to this object, which is
        /// built once per service instance.
        /// </summary>
        private readonly IStore standIn = (IStore)ServiceStandIn.Create(typeof(IStore));

        public StoreDTO FindById(object id) { return (StoreDTO)new DTOPersister().SearchByID(new StoreDTO(), id); }

        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new StoreDTO(), new OqlCommand(selectFields, where)); }

        public void Create(StoreDTO dto)
        {
            new DTOPersister().Create(dto);
            // Each row gets its id in the same insert as max(id)+1 over the whole table, or 1 if
            // the table is empty. With a max of 7, two details get 8, then 9.
            foreach (StoreSettleStyleDTO detail in dto.SettleStyleDetails)
                DBSessionFactory.getDBSession().executeNonQuery("insert into AA_DR_Store_SettleStyle(id,idstoredto,idsettlestyle,idbankaccount) select isnull(max(id),0)+1,@store,@settleStyle,@bankAccount from AA_DR_Store_SettleStyle",
                    new SqlParameter("@store", dto.ID), new SqlParameter("@settleStyle", detail.IdsettleStyle), new SqlParameter("@bankAccount", detail.IdbankAccount));
        }

        /// <summary>营销机构的零售客户：该机构的往来单位中零售客户(SellCustomer)、类型为客户或供应商/客户的第一个，没有为 null（同 030 SalesPromotionBp.GetPartnerDTO 的条件）</summary>
        public PartnerDTO GetPartnerDTO(object idMarketingOrgan)
        {
            // The enum values are concatenated by name, so the filter reads idpartnerType =
            // 'Customer' or 'SupplierAndCustomer'. Ordering by id makes the first match the one
            // with the lowest id.
            IList list = new UFTable(DBSessionFactory.getDBSession().findDataTable("select * from AA_Partner where SellCustomer = 1 and (idpartnerType = '" + PartnerTypeEnum.Customer + "' or idpartnerType = '" + PartnerTypeEnum.SupplierAndCustomer + "') and idMarketingOrgan = @organ order by id",
                new SqlParameter("@organ", idMarketingOrgan))).getDTOs(new PartnerDTO());
            // Returns null when the organ has no matching partner.
            return list.Count > 0 ? (PartnerDTO)list[0] : null;
        }
        public bool IsUsedPOSCode() { return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from AA_DR_Store_Pos where isused=1")) > 0; }
        public void UnregisterCloudPos(string dsName) { standIn.UnregisterCloudPos(dsName); }
        public string GetUserDefineActiveState() { return standIn.GetUserDefineActiveState(); }
    }
}
