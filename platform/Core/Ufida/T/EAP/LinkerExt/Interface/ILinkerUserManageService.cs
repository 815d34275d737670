// Stand-in (037): platform types of Ufida.T.EAP.LinkerExt.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.LinkerExt.Interface
{
    public interface ILinkerUserManageService
    {
        dynamic ClearData(params object[] args);
        dynamic CreateRow(params object[] args);
    }
}
