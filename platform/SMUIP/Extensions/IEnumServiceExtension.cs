// Compiled into 037: the members of IEnumService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.EAP.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Aop;
/// <summary>
/// Routes these IEnumService member names through ServiceCall.Invoke. Apart from UpdateEnumItem,
/// each member takes any arguments as params object[] and passes the array as is, so calling with
/// none sends an empty array.
/// </summary>
internal static class IEnumServiceExtension
{
    /// <summary>
    /// Passing a lone null literal binds to the params array itself, so Invoke receives a null
    /// array rather than an array holding one null. Cast it, e.g. (object)null, to send one null
    /// argument.
    /// </summary>
    public static dynamic DelSpaceItem(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "DelSpaceItem", args); }
    public static dynamic UpdateEnumItemPosition(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "UpdateEnumItemPosition", args); }
    /// <summary>
    /// Wrapping items in a new object array sends them as one argument. Handing the EnumItem[] over
    /// directly would, by array covariance, make each item a separate argument, so two items would
    /// arrive as two arguments instead of one array of two.
    /// </summary>
    public static dynamic UpdateEnumItem(this Ufida.T.EAP.Interface.IEnumService service, EnumItem[] items) { return ServiceCall.Invoke(service, "UpdateEnumItem", new object[] { items }); }
    public static dynamic EnumOperators(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "EnumOperators", args); }
    public static dynamic GetYinZiEnumIds(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "GetYinZiEnumIds", args); }
    /// <summary>
    /// The Is... and Check... members return dynamic, so using the result in a condition converts
    /// it at runtime. A null result there raises a runtime binder error rather than counting as
    /// false.
    /// </summary>
    public static dynamic IsExistedFreeEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsExistedFreeEnum", args); }
    public static dynamic IsExistedUserCreateEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsExistedUserCreateEnum", args); }
    public static dynamic getShowEnums(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "getShowEnums", args); }
    public static dynamic GetEnumByTitle(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnumByTitle", args); }
    public static dynamic updateEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "updateEnum", args); }
    /// <summary>
    /// Names such as updatUserCreateEnum and IsExitedRecord are passed spelled exactly so;
    /// correcting the method name here does not change the string.
    /// </summary>
    public static dynamic updatUserCreateEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "updatUserCreateEnum", args); }
    public static dynamic addEnumWithEmptyName(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "addEnumWithEmptyName", args); }
    public static dynamic IsCanDeleteEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsCanDeleteEnum", args); }
    /// <summary>
    /// delEnum and delEnumValue forward without any check of their own. Running IsCanDeleteEnum or
    /// IsCanDeleteEnumValue first is left to the caller.
    /// </summary>
    public static dynamic delEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "delEnum", args); }
    public static dynamic ValidateEnumItemCode(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "ValidateEnumItemCode", args); }
    /// <summary>
    /// Lowercase and uppercase names such as getEnum and GetEnumItems are sent exactly as written,
    /// so the casing here is part of what Invoke receives.
    /// </summary>
    public static dynamic getEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "getEnum", args); }
    public static dynamic GetRepeatItemCodeByEnumId(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "GetRepeatItemCodeByEnumId", args); }
    public static dynamic GetAllEnumItemCodeByEnumId(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "GetAllEnumItemCodeByEnumId", args); }
    public static dynamic IsExitedRecord(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsExitedRecord", args); }
    public static dynamic IsFreeValuebyEnumId(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsFreeValuebyEnumId", args); }
    public static dynamic IsCanDeleteEnumValue(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsCanDeleteEnumValue", args); }
    public static dynamic IsPresetEnumValue(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "IsPresetEnumValue", args); }
    public static dynamic CheckEnumItemDelete(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "CheckEnumItemDelete", args); }
    public static dynamic CheckEnumItemDeleteByID(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "CheckEnumItemDeleteByID", args); }
    public static dynamic updateEnumValue(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "updateEnumValue", args); }
    public static dynamic delEnumValue(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "delEnumValue", args); }
    /// <summary>
    /// The count comes back as dynamic. Assigning it to an int needs the runtime value to convert
    /// implicitly, so a long or null result fails at the assignment rather than inside this call.
    /// </summary>
    public static dynamic GetEnumValueCount(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnumValueCount", args); }
    public static dynamic getEnumItembyEnumNameItemName(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "getEnumItembyEnumNameItemName", args); }
    public static dynamic updateTaxRateEnum(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "updateTaxRateEnum", args); }
    public static dynamic getEnumValues(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "getEnumValues", args); }
    /// <summary>
    /// No member here adds a fallback: whatever Invoke returns, including null, goes straight to
    /// the caller.
    /// </summary>
    public static dynamic GetEnumItems(this Ufida.T.EAP.Interface.IEnumService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnumItems", args); }
}
