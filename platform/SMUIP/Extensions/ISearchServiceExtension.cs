// Compiled into 037: the members of ISearchService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.EAP.QueryExt.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.EAP.QueryExt.DTO;

using Ufida.T.EAP.Aop;
internal static class ISearchServiceExtension
{
    public static dynamic GetCurrentSearchPlan(this Ufida.T.EAP.QueryExt.Interface.ISearchService service, params object[] args) { return ServiceCall.Invoke(service, "GetCurrentSearchPlan", args); }
}
