// Stand-in (037): the members of ClientConstants that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Aop.Server;

namespace Ufida.T.EAP.Aop.Client
{
    public static partial class ClientConstants
    {
        public static dynamic nowUseHost { get; set; }
        public static dynamic UpgradePort { get; set; }
        public static dynamic FENRERENPort { get; set; }
        public static dynamic AppPort { get; set; }
    }
}
