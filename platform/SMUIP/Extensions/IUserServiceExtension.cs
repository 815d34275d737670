// Compiled into 037: the members of IUserService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.EAP.Privilege.Interface;
using System.Collections.Generic;
using System;

using Ufida.T.EAP.Aop;
/// <summary>
/// Forwards IUserService member names through ServiceCall.Invoke. Every member takes params
/// object[] and returns dynamic, so neither arguments nor results are type-checked at compile time.
/// </summary>
internal static class IUserServiceExtension
{
    public static dynamic FindByNameMobileEmail(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "FindByNameMobileEmail", args); }
    /// <summary>
    /// SaveEnterpriseAdmin and CancelEnterpriseAdmin forward without checks of their own, so any
    /// precondition check belongs before the call.
    /// </summary>
    public static dynamic SaveEnterpriseAdmin(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "SaveEnterpriseAdmin", args); }
    /// <summary>
    /// Update, Create, FindAll and FindById are common names. If IUserService itself declares an
    /// applicable member of the same name, the compiler binds to it and never reaches these
    /// extensions.
    /// </summary>
    public static dynamic Update(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "Update", args); }
    /// <summary>
    /// A call passing a dynamic argument cannot bind to these extension methods through extension
    /// syntax and fails to compile. Cast the argument to object, or call
    /// IUserServiceExtension.Create(service, ...) directly.
    /// </summary>
    public static dynamic Create(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "Create", args); }
    public static dynamic ApplyBuyingUserRule(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "ApplyBuyingUserRule", args); }
    public static dynamic IsHaveAdminCloudUser(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "IsHaveAdminCloudUser", args); }
    public static dynamic IsAccountManager(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "IsAccountManager", args); }
    /// <summary>
    /// GetUserByName and FindByNameMobileEmail return dynamic, so reading a property of a null
    /// result raises a runtime binder error at the caller.
    /// </summary>
    public static dynamic GetUserByName(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetUserByName", args); }
    public static dynamic GetBuyInfo(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetBuyInfo", args); }
    public static dynamic GetUsedUserTableWithSameCardNo(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetUsedUserTableWithSameCardNo", args); }
    /// <summary>
    /// GetAccountsByCDKey and GetUsersByCDKey differ only in the name string; both send their
    /// arguments unchanged.
    /// </summary>
    public static dynamic GetAccountsByCDKey(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetAccountsByCDKey", args); }
    public static dynamic GetUsedUsersWithSystem(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetUsedUsersWithSystem", args); }
    public static dynamic GetUsersByCDKey(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetUsersByCDKey", args); }
    public static dynamic GetDecUsers(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetDecUsers", args); }
    /// <summary>
    /// FindByIdNoCache and FindById are separate names sent separately; any difference between them
    /// lies in the invoked member, not here.
    /// </summary>
    public static dynamic FindByIdNoCache(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "FindByIdNoCache", args); }
    public static dynamic CancelEnterpriseAdmin(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "CancelEnterpriseAdmin", args); }
    public static dynamic FindAll(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "FindAll", args); }
    public static dynamic GetPerson(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "GetPerson", args); }
    public static dynamic FindByCloudUserId(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "FindByCloudUserId", args); }
    public static dynamic FindPersonList(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "FindPersonList", args); }
    /// <summary>
    /// A lone null argument binds to the params array itself, so Invoke gets a null array. Write
    /// FindById((object)null) to send one null value.
    /// </summary>
    public static dynamic FindById(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return ServiceCall.Invoke(service, "FindById", args); }
}
