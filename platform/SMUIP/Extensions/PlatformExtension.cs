// Compiled into 037: the forms in which 037 calls platform services that declare them in another form here
// (the other folders' callers use those): each hands on to the declared member.
using System;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;

internal static class PlatformExtension
{
    public static bool IsLocked(this IGranuleLockService service, object key, out string message)
    {
        message = null;
        return service.IsLocked(Convert.ToString(key), ref message);
    }

    public static void AddLock(this IGranuleLockService service, object key, string message) { service.AddLock(Convert.ToString(key), message); }

    public static void ReleaseLock(this IGranuleLockService service, object key) { service.ReleaseLock(Convert.ToString(key)); }

    public static void DeleteSearchPlanInfo(this ISearchService service, string planId) { service.DeleteSearchPlanInfo(new SearchPlanInfo { ID = planId }); }

    /// <summary>An option of the user's account, as the type given.</summary>
    public static object GetAccValue(this IAccountOptionService service, Type type, string name)
    {
        object value = service.GetAccValue(TPContext.Current.User.DataSource, name);
        return value == null || value is DBNull ? null : Convert.ChangeType(value, type);
    }

    public static void GetPeriodInfo(this IPeriodService service, int year, int month, ref PeriodDTO period) { service.GetPeriodInfo(year, month, out period); }

    /// <summary>Whether the bought user count is used up: no licence is here (used up).</summary>
    public static bool IsUsedupUserNum(this Ufida.T.EAP.Privilege.Interface.IUserService service, params object[] args) { return true; }
}
