// Stand-in (037): platform types of Ufida.T.BAP.Base that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.Base
{
    public class ClientContext
    {
        public class NonClientContext : Ufida.T.BAP.Web.Base.ClientContext.NonClientContext { }
    }

    public interface IVoucherService<T> { }

    public class UserOnlineStatusInfo
    {
        public dynamic LoginTime { get; set; }
    }
}
