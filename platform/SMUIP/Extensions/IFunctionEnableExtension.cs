// Compiled into 037: the members of IFunctionEnable that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.SM.FunctionEnableSetting.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.SM.AccountInfo.DTO;

using Ufida.T.EAP.Aop;
/// <summary>
/// Forwards these IFunctionEnable members by name through ServiceCall.Invoke. All are
/// dynamic-returning params wrappers except FindList, which has a fixed empty argument list and a
/// typed result.
/// </summary>
internal static class IFunctionEnableExtension
{
    public static dynamic GetDataStatus(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "GetDataStatus", args); }
    /// <summary>
    /// IsEnable and CanAllFunctionEnableChange return dynamic, so a caller's if on the result
    /// converts it at runtime and fails on null instead of reading it as false.
    /// </summary>
    public static dynamic IsEnable(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "IsEnable", args); }
    public static dynamic GetStdIERPPreFunction(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "GetStdIERPPreFunction", args); }
    public static dynamic UpdateFunctions(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "UpdateFunctions", args); }
    /// <summary>
    /// Both Excute... names are passed spelled as here; the two wrappers differ only in the string
    /// they send.
    /// </summary>
    public static dynamic ExcuteOptionsOperatorByFunction(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "ExcuteOptionsOperatorByFunction", args); }
    public static dynamic ExcuteOptionsSqlOperationByFunction(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "ExcuteOptionsSqlOperationByFunction", args); }
    public static dynamic CanAllFunctionEnableChange(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "CanAllFunctionEnableChange", args); }
    public static dynamic HasFunctionRef(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "HasFunctionRef", args); }
    public static dynamic FindFunctionSetList(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "FindFunctionSetList", args); }
    /// <summary>
    /// With params object[] the compiler accepts any argument count, so a wrong argument list shows
    /// up only when Invoke runs.
    /// </summary>
    public static dynamic FindListForCreateAccount(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "FindListForCreateAccount", args); }
    public static dynamic FunctionValidator(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service, params object[] args) { return ServiceCall.Invoke(service, "FunctionValidator", args); }
    /// <summary>
    /// The empty argument array is built here, so FindList takes no arguments. A null result is
    /// returned as a null list, and a result that is not an IList&lt;AccInformationDTO&gt; makes
    /// the cast throw.
    /// </summary>
    public static IList<AccInformationDTO> FindList(this Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service) { object[] a = {  }; object r = ServiceCall.Invoke(service, "FindList", a); return r == null ? default(IList<AccInformationDTO>) : (IList<AccInformationDTO>)r; }
}
