// Compiled into 037: the members of ISystemRunTime that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.SM.Interface;
using System.Collections.Generic;
using System;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;

using Ufida.T.EAP.Aop;
internal static class ISystemRunTimeExtension
{
    public static dynamic GetOnLineTasks(this Ufida.T.SM.Interface.ISystemRunTime service, params object[] args) { return ServiceCall.Invoke(service, "GetOnLineTasks", args); }
    public static dynamic GetOnlinUsers(this Ufida.T.SM.Interface.ISystemRunTime service, params object[] args) { return ServiceCall.Invoke(service, "GetOnlinUsers", args); }
    public static dynamic ClearAllExceptionTasks(this Ufida.T.SM.Interface.ISystemRunTime service, params object[] args) { return ServiceCall.Invoke(service, "ClearAllExceptionTasks", args); }
    public static dynamic GetLatestPatchInfo(this Ufida.T.SM.Interface.ISystemRunTime service, params object[] args) { return ServiceCall.Invoke(service, "GetLatestPatchInfo", args); }
    public static bool IsExprised(this Ufida.T.SM.Interface.ISystemRunTime service, string client) { object[] a = { client }; object r = ServiceCall.Invoke(service, "IsExprised", a); return r == null ? default(bool) : (bool)r; }
}
