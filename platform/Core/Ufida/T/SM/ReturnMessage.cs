// Stand-in (037): platform types of Ufida.T.SM that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM
{
    public class ReturnMessage
    {
        public dynamic Type { get; set; }
        public dynamic Text { get; set; }
    }
}
