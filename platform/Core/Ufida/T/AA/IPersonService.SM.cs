// Stand-in (037): the members of IPersonService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    public partial interface IPersonService
    {
        dynamic FindList(params object[] args);
    }
}
