// Compiled into 037: the members of IAccountOptionService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.SM.AccountOption.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.SM.AccountInfo.DTO;

using Ufida.T.EAP.Aop;
/// <summary>
/// Each member here is an extension method, so an instance member of IAccountOptionService with the
/// same name and an applicable signature is chosen over it. These bind only where the interface has
/// no such member.
/// </summary>
internal static class IAccountOptionServiceExtension
{
    /// <summary>
    /// The name string, not the C# method name, is what reaches ServiceCall.Invoke, so renaming a
    /// method here leaves the call unchanged. The dynamic result comes back exactly as Invoke
    /// returned it.
    /// </summary>
    public static dynamic IsShowSenderUseMobileReceive(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "IsShowSenderUseMobileReceive", args); }
    /// <summary>
    /// params object[] accepts any argument list, so count and types are checked only at runtime. A
    /// call whose arguments are dynamic does not compile, since extension methods cannot be
    /// dispatched dynamically.
    /// </summary>
    public static dynamic AccValidat(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "AccValidat", args); }
    public static dynamic GetSetName(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "GetSetName", args); }
    public static dynamic GetEnterpriseDbUniqueId(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnterpriseDbUniqueId", args); }
    public static dynamic GetEnterpriseUniqueId(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnterpriseUniqueId", args); }
    public static dynamic UpdateAccInformation(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "UpdateAccInformation", args); }
    /// <summary>
    /// With dynamic results, any member access or conversion on the return value is bound at
    /// runtime; for example, assigning it to a bool fails if Invoke gives back null.
    /// </summary>
    public static dynamic ClearAccountInfoCache(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "ClearAccountInfoCache", args); }
    public static dynamic SynCache(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "SynCache", args); }
    public static dynamic FindRowForAdmin(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "FindRowForAdmin", args); }
    /// <summary>
    /// The typed wrappers build the argument array themselves. A null result gives default(int),
    /// i.e. 0, and any other value must be a boxed int, because a boxed long or a string makes the
    /// unboxing cast throw.
    /// </summary>
    public static int GetMinEnablePeriod(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service) { object[] a = {  }; object r = ServiceCall.Invoke(service, "GetMinEnablePeriod", a); return r == null ? default(int) : (int)r; }
    public static int GetMaxEnablePeriod(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service) { object[] a = {  }; object r = ServiceCall.Invoke(service, "GetMaxEnablePeriod", a); return r == null ? default(int) : (int)r; }
    public static dynamic UpdateForCreateAccount(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "UpdateForCreateAccount", args); }
    public static dynamic UpdateOption(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "UpdateOption", args); }
    public static dynamic GetWarningInfoList(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "GetWarningInfoList", args); }
    public static dynamic GetAccInfoJsExpressions(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, params object[] args) { return ServiceCall.Invoke(service, "GetAccInfoJsExpressions", args); }
    /// <summary>
    /// where travels as the single argument. A null result comes back as a null list, not an empty
    /// one, so callers must check it before iterating.
    /// </summary>
    public static IList<AccInformationDTO> GetAccountInfoList(this Ufida.T.SM.AccountOption.Interface.IAccountOptionService service, string where) { object[] a = { where }; object r = ServiceCall.Invoke(service, "GetAccountInfoList", a); return r == null ? default(IList<AccInformationDTO>) : (IList<AccInformationDTO>)r; }
}
