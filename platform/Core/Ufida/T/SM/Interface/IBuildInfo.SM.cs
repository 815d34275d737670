// Stand-in (037): the members of IBuildInfo that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.Interface
{
    public partial interface IBuildInfo
    {
        dynamic SetProductVersion(params object[] args);
        dynamic GetCurrentServiceName(params object[] args);
        dynamic InitProductBuildInfo(params object[] args);
    }
}
