// Stand-in (037): the members of BackupFileAdditionalInfo that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.AccountUpdate
{
    public partial class BackupFileAdditionalInfo
    {
        public dynamic OpenCloudAppState { get; set; }
    }
}
