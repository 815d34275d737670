// Stand-in (037): the members of IStatistic that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Interface
{
    public partial interface IStatistic
    {
        dynamic RecordStatus(params object[] args);
        dynamic RecordAction(params object[] args);
    }
}
