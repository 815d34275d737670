// Stand-in (037): platform types of Ufida.T.EAP.Linker.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Linker.DTO
{
    public class LinkerUserDTO
    {
        public dynamic IdUser { get; set; }
        public dynamic Code { get; set; }
        public dynamic LinkerCode { get; set; }
        public dynamic HasReadAuth { get; set; }
        public dynamic HasEditAuth { get; set; }
        public dynamic GroupName { get; set; }
    }
}
