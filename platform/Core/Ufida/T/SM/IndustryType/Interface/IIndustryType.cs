// Stand-in (037): platform types of Ufida.T.SM.IndustryType.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.IndustryType.Interface
{
    public interface IIndustryType
    {
        Ufida.T.SM.IndustryType.DTO.IndustryTypeDTO GetIndustryTypeByCode(string code);
        IList<Ufida.T.SM.IndustryType.DTO.IndustryTypeDTO> GetIndustryTypeList();
        Ufida.T.SM.IndustryType.DTO.IndustryTypeDTO GetIndustryTypeWithSubject(string code);
    }

    public class SubjectClassDTO
    {
        public dynamic ID { get; set; }
        public List<SubjectDTO> Subject { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class SubjectDTO
    {
        public dynamic ID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
