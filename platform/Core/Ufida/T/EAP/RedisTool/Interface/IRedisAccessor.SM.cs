// Stand-in (037): the members of IRedisAccessor that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Ufida.T.EAP.RedisTool.Interface
{
    public partial interface IRedisAccessor
    {
        dynamic HashSet(params object[] args);
    }
}
