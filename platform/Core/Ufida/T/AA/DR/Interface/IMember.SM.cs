// Stand-in (037): the members of IMember that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Collections;
using System;
using Ufida.T.AA.DR.DTO;
using Ufida.T.ME.DTO;

namespace Ufida.T.AA.DR.Interface
{
    public partial interface IMember
    {
        dynamic ClearTokenWhenRestoreAccount(params object[] args);
    }
}
