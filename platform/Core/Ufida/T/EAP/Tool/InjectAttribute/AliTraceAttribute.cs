// Stand-in (037): platform types of Ufida.T.EAP.Tool.InjectAttribute that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Tool.InjectAttribute
{
    public class AliTraceAttribute : Ufida.T.Tool.InjectAttribute.AliTraceAttribute
    {
        public AliTraceAttribute(params object[] args) { }
    }
}
