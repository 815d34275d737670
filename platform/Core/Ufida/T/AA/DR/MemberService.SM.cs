// Stand-in (037): the members of MemberService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Collections;
using System;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.ME.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.AA.DR
{
    public partial class MemberService
    {
        public dynamic ClearTokenWhenRestoreAccount(params object[] args) { return null; }
    }
}
