// Stand-in (037): the members of ServiceFactory that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System;
using Ufida.T.EAP.Logging;
using Ufida.T.Stubs;

namespace Ufida.T.EAP.Aop
{
    public static partial class ServiceFactory
    {
        /// <summary>(listener, name): the service of that name, its calls run at once here; without a name, null.</summary>
        public static dynamic getAyncService(params object[] args) { return args.Length > 1 ? getService(Convert.ToString(args[1])) : null; }

        /// <summary>The service T told the listener: its calls run at once here.</summary>
        public static T getAyncService<T>(Ufida.T.EAP.AppBase.AyncListener listener) { return getService<T>(); }
    }
}
