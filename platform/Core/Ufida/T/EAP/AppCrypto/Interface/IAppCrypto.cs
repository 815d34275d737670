// Stand-in (037): platform types of Ufida.T.EAP.AppCrypto.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.AppCrypto.Interface
{
    public interface IAppCrypto
    {
        dynamic Fetch(params object[] args);
        dynamic Save(params object[] args);
    }
}
