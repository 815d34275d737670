// Stand-in (037): platform types of Lanmeria.EAP.TSystem.Enum that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.EAP.TSystem.Enum
{
    public interface IMessageProxy
    {
    }
}
