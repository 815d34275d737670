using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    /// <summary>人员（AA_Person）</summary>
    [Serializable, Table("AA_Person")]
    public class PersonDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.DepartmentDTO Department { get; set; }
        public bool Disabled { get; set; }
        public object IdMarketingOrgan { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public EnumItem Position { get; set; }
        public object Iddepartment { get; set; }
        public string MobilePhoneNo { get; set; }
        public string EmailAddr { get; set; }
        public EnumItem EnableSalaryPassword { get; set; }
        public string SalaryPassword { get; set; }
    }
}

namespace Ufida.T.AA.Interface
{
    public interface IPersonService
    {
        Ufida.T.AA.DTO.PersonDTO FindById(object id);
        Ufida.T.AA.DTO.PersonDTO FindByIdNoAuth(object id);
        System.Collections.IList FindList(string whereOql);
        Ufida.T.EAP.Data.UFTable FindTable(string where);
        System.Collections.IList FindList(string selectedFields, string whereOql);
        void Create(Ufida.T.AA.DTO.PersonDTO dto);
        void UpdateForCallback(Ufida.T.AA.DTO.PersonDTO dto);
    }
}
