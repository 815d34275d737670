// Stand-in (037): the members of IHoldRowAuthService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.Privilege.Interface
{
    public partial interface IHoldRowAuthService
    {
        dynamic Delete(params object[] args);
        dynamic IsFullAuth(params object[] args);
    }
}
