// Stand-in (037): platform types of Ufida.T.EAP.Privilege.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Privilege.DTO
{
    public class MenuDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic Name { get; set; }
    }
}
