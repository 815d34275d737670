// Stand-in (037): the members of LoginManager that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System.Web;
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.SM.Login.UIP
{
    public partial class LoginManager
    {
        public static dynamic AddUserInfo(params object[] args) { return null; }
    }
}
