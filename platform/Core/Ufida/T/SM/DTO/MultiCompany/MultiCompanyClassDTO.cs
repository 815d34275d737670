// Stand-in (037): platform types of Ufida.T.SM.DTO.MultiCompany that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO.MultiCompany
{
    public class MultiCompanyClassDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic CardNo { get; set; }
        public dynamic IdParent { get; set; }
        public dynamic ShowIndex { get; set; }
        public dynamic IsStoped { get; set; }
    }

    public class MultiCompanyClassMapDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic AccId { get; set; }
        public dynamic ClassId { get; set; }
    }
}
