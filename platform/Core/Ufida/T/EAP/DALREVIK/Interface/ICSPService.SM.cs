// Stand-in (037): the members of ICSPService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.DALREVIK.Interface
{
    public partial interface ICSPService
    {
        dynamic GetOrgId(params object[] args);
    }
}
