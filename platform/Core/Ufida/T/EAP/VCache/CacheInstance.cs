// Stand-in (037): platform types of Ufida.T.EAP.VCache that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.VCache
{
    public class CacheInstance
    {
        /// <summary>The enumerations cached in memory.</summary>
        public static System.Collections.Hashtable EnumCache { get; set; } = new System.Collections.Hashtable();
    }
}
