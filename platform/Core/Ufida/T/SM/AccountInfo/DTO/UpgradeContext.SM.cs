// Stand-in (037): the members of UpgradeContext that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    public partial class UpgradeContext
    {
        public dynamic BusiInfo { get; set; }
    }
}
