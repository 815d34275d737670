// Stand-in (037): the members of IndustryTypeDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.IndustryType.DTO
{
    public partial class IndustryTypeDTO
    {
        public List<Ufida.T.SM.IndustryType.Interface.SubjectClassDTO> SubjectClass { get; set; }
    }
}
