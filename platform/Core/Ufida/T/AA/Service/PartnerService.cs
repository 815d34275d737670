/*
 * Reads and creates trading-partner records in AA_Partner, and passes GetUserDefineActiveState on
 * to the standIn object from ServiceStandIn.Create. The one-argument FindList builds raw SQL that
 * left-joins the bank-account rows. FindById adds the partner's addresses in a second,
 * parameterized query. IsEnumItemUsedByPartnerInvoiceType is a single count.
 */
using System.Collections;
using System.Linq;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.Stubs;

namespace Ufida.T.AA.Service
{
    /// <summary>往来单位：FindList 按条件读 AA_Partner，条件可及其银行账号行（PartnerBankInfoDTOs：AA_PartnerBankInfo），也可按所选列；FindTable 按条件读 AA_Partner；按ID取（带其地址：AA_PartnerAddress）；新增（目标账套自己的ID）；其余的问题由服务替身回答。</summary>
    public class PartnerService : IPartnerService
    {
        private readonly IPartnerService standIn = (IPartnerService)ServiceStandIn.Create(typeof(IPartnerService));

        public IList FindList(string whereOql)
        {
            // The condition text is appended after where as it is, so it must be SQL that uses the
            // aliases PartnerDTO and PartnerBankInfoDTOs. Distinct returns a partner once even
            // when several of its bank rows match.
            return new UFTable(DBSessionFactory.getDBSession().findDataTable("select distinct PartnerDTO.* from AA_Partner as PartnerDTO left join AA_PartnerBankInfo as PartnerBankInfoDTOs on PartnerBankInfoDTOs.idPartner=PartnerDTO.id where " + whereOql)).getDTOs(new PartnerDTO());
        }

        public UFTable FindTable(string where) { return new DTOPersister().SearchTable(new PartnerDTO(), new OqlCommand(null, where)); }
        public PartnerDTO FindById(object id)
        {
            PartnerDTO dto = (PartnerDTO)new DTOPersister().SearchByID(new PartnerDTO(), id);
            // When SearchByID gives null, null is returned and the address query is not run.
            if (dto != null)
                dto.PartnerAddresDTOs = new DTOPersister().ToDTOs(DBSessionFactory.getDBSession().findDataTable("select * from AA_PartnerAddress where idpartner=@id", new System.Data.SqlClient.SqlParameter("@id", dto.ID)), new PartnerAddressDTO(), 0, new OqlCommand()).Cast<PartnerAddressDTO>().ToList();
            return dto;
        }
        public IList FindList(string selectFields, string where) { return new DTOPersister().Search(new PartnerDTO(), new OqlCommand(selectFields, where)); }
        public string GetUserDefineActiveState() { return standIn.GetUserDefineActiveState(); }
        public void Create(PartnerDTO dto) { dto.ID = null; new DTOPersister().Create(dto); }
        /// <summary>有往来单位的发票类型（AA_Partner.idinvoiceType）是该枚举项</summary>
        public bool IsEnumItemUsedByPartnerInvoiceType(string itemId) { return DBSessionFactory.getDBSession().getCount("AA_Partner", "idinvoiceType=@p0", new System.Data.SqlClient.SqlParameter("@p0", itemId)) > 0; }
    }
}
