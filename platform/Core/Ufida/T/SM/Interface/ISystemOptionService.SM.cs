// Stand-in (037): the members of ISystemOptionService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Interface
{
    public partial interface ISystemOptionService
    {
        void Update(string name, string value);
    }
}
