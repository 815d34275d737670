// Stand-in (037): platform types of Ufida.T.Tool.InjectAttribute that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.Tool.InjectAttribute
{
    public class AliTraceAttribute : Attribute
    {
        public AliTraceAttribute(params object[] args) { }
    }
}
