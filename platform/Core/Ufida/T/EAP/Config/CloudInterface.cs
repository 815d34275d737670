// Stand-in (037): platform types of Ufida.T.EAP.Config that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Config
{
    public class CloudInterface
    {
        public static dynamic domains { get; set; }
        public static dynamic mspsite { get; set; }
    }
}
