// Compiled into 037: the members of IVoucherTypeService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.SM.VoucherSetting.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Aop;
internal static class IVoucherTypeServiceExtension
{
    public static dynamic FindTable(this Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService service, params object[] args) { return ServiceCall.Invoke(service, "FindTable", args); }
}
