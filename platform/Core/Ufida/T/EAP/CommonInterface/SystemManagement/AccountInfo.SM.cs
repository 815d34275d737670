// Stand-in (037): the members of AccountInfo that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public partial interface AccountInfo
    {
        dynamic BaseInfoOperators(params object[] args);
        bool HasInventoryClassified { get; }
    }
}
