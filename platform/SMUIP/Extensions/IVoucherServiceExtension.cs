// Compiled into 037: the members of IVoucherService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.EAP.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.EAP.SystemObject;

using Ufida.T.EAP.Aop;
internal static class IVoucherServiceExtension
{
    public static dynamic SyncRefreshVoucherGridButton(this Ufida.T.EAP.Interface.IVoucherService service, params object[] args) { return ServiceCall.Invoke(service, "SyncRefreshVoucherGridButton", args); }
}
