// Stand-in (037): platform types of Ufida.T.SM.DTO.MultiCompany that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.DTO.MultiCompany
{
    public class MultiCompanyClassDTO : Ufida.T.EAP.Domains.DTO
    {
        public string CardNo { get; set; }
        public string IdParent { get; set; }
        public int ShowIndex { get; set; }
        public bool IsStoped { get; set; }
    }

    /// <summary>An account of a class: Code and Name are the account's number and name.</summary>
    public class MultiCompanyClassMapDTO : Ufida.T.EAP.Domains.DTO
    {
        public string AccId { get; set; }
        public string ClassId { get; set; }
    }
}
