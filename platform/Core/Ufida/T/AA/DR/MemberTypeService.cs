using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.ME.DTO;

namespace Ufida.T.AA.DR
{
    /// <summary>
    /// The member-type archive as the member jobs (and the test account's promotions) read it: types of AA_DR_MemberType by id, name or OQL; on a voucher
    /// date, with the points-to-stored-value rules valid that day (AA_DR_MemberType_IntegralForStorageRule), largest first.
    /// </summary>
    public class MemberTypeService : IMemberType, IEntityFindService<MemberTypeDTO>
    {
        private static readonly NewDTOPersister Persister = new NewDTOPersister();

        public MemberTypeDTO FindById(object id) { return (MemberTypeDTO)Persister.SearchByID(new MemberTypeDTO(), id, new OqlCommand()); }

        public MemberTypeDTO FindByIdNoAuth(object id) { return FindById(id); }

        /// <summary>Saves a new type with its lines (its points rules and double-points periods, as 047's generator gives them).</summary>
        public void Create(MemberTypeDTO dto) { dto.DTOStatus = DTOStatus.New; Persister.SaveMultilayer(dto); }

        public IList FindList(string selectedFields, string whereOql) { return Persister.Search(new MemberTypeDTO(), new OqlCommand(null, whereOql) { OPathStr = selectedFields }); }

        public object GetMemberTypeIdByMemberTypeName(string name)
        {
            return DBSessionFactory.getDBSession().findValue("select id from AA_DR_MemberType where name=@name", new SqlParameter("@name", name));
        }

        public IList<MemberTypeDTO> FindListByVoucherDate(IList<object> idList, DateTime voucherDate)
        {
            IList<MemberTypeDTO> types = new List<MemberTypeDTO>();
            foreach (object id in idList)
            {
                MemberTypeDTO type = id == null ? null : FindById(id);
                if (type == null) continue;
                type.IntegralForStorageRuleDetails = DBSessionFactory.getDBSession().findTable("select * from AA_DR_MemberType_IntegralForStorageRule where idMemberTypeDTO=@id" +
                    " and isnull(effectivedate,'')<=@date and @date<=isnull(expirationdate,'9999-12-31') order by fullintegral desc",
                    new SqlParameter("@id", id), new SqlParameter("@date", voucherDate.ToString("yyyy-MM-dd"))).getDTOs(new IntegralForStorageRuleDTO()).Cast<IntegralForStorageRuleDTO>().ToList();
                types.Add(type);
            }
            return types;
        }
    }
}
