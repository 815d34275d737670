// Stand-in (037): the members of INewRetail that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.RE.Interface
{
    public partial interface INewRetail
    {
        dynamic NotifyRetailTerminaPeriodChanged(params object[] args);
    }
}
