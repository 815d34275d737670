// Stand-in (037): the members of BusinessContext that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.BAP.Base
{
    public partial class BusinessContext
    {
        public static dynamic ClearBusinessContext(params object[] args) { return null; }
    }
}
