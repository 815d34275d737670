// Stand-in (037): platform types of Ufida.T.EAP.Aop.BackService that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Aop.BackService
{
    public class CustomerInfo
    {
    }

    public class TAPPInfo
    {
        public dynamic description { get; set; }
        public dynamic publishdate { get; set; }
    }
}
