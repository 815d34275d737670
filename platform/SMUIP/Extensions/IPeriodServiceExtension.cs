// Compiled into 037: the members of IPeriodService that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.SM.PeriodSetting.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Data;
using Ufida.T.SM.PeriodSetting.DTO;

using Ufida.T.EAP.Aop;
/// <summary>
/// Forwards IPeriodService member names through ServiceCall.Invoke. Most members take params
/// object[] and return dynamic, while the PeriodDTO lookups and GetPeriodOnlyList fix their
/// arguments and cast the result.
/// </summary>
internal static class IPeriodServiceExtension
{
    /// <summary>
    /// Results of the dynamic members bind at runtime, so property access on a returned period is
    /// checked only when it runs.
    /// </summary>
    public static dynamic GetTerminalProcessedPeriods(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetTerminalProcessedPeriods", args); }
    public static dynamic GetEnableYear(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnableYear", args); }
    public static dynamic GetPeriodNum(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetPeriodNum", args); }
    public static dynamic IsExistAccountingYear(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "IsExistAccountingYear", args); }
    /// <summary>
    /// GenerateNextYearPeriod, GeneratePeriodsWhenEndDateChange and GenerateAccPeriods add no logic
    /// of their own here; their work is whatever the invoked member does.
    /// </summary>
    public static dynamic GenerateNextYearPeriod(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GenerateNextYearPeriod", args); }
    public static dynamic GeneratePeriodsWhenEndDateChange(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GeneratePeriodsWhenEndDateChange", args); }
    public static dynamic GenerateAccPeriods(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GenerateAccPeriods", args); }
    /// <summary>
    /// Creates, Updates and Delete pass whatever they receive untouched, and the element types of
    /// the batches are not checked here.
    /// </summary>
    public static dynamic Creates(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "Creates", args); }
    public static dynamic Updates(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "Updates", args); }
    /// <summary>
    /// Delete, like every params member, sends an empty array when called without arguments.
    /// </summary>
    public static dynamic Delete(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "Delete", args); }
    /// <summary>
    /// Both FindDTOByID overloads send the same name and differ only in argument count.
    /// FindDTOByID("ds", 5) picks this one and sends two arguments, while FindDTOByID(5) picks the
    /// one-argument form below.
    /// </summary>
    public static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO FindDTOByID(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, string dsName, object id) { object[] a = { dsName, id }; object r = ServiceCall.Invoke(service, "FindDTOByID", a); return r == null ? default(Ufida.T.SM.PeriodSetting.DTO.PeriodDTO) : (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)r; }
    public static dynamic GetAllFunctionPeriod(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetAllFunctionPeriod", args); }
    /// <summary>
    /// GetPrevPeriodInfo sends only the period, while GetNextPeriodInfo also sends dsName first. In
    /// both, a null result becomes a null PeriodDTO.
    /// </summary>
    public static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO GetPrevPeriodInfo(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period) { object[] a = { period }; object r = ServiceCall.Invoke(service, "GetPrevPeriodInfo", a); return r == null ? default(Ufida.T.SM.PeriodSetting.DTO.PeriodDTO) : (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)r; }
    public static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO GetNextPeriodInfo(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, string dsName, Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period) { object[] a = { dsName, period }; object r = ServiceCall.Invoke(service, "GetNextPeriodInfo", a); return r == null ? default(Ufida.T.SM.PeriodSetting.DTO.PeriodDTO) : (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)r; }
    public static dynamic GetLatestTerminalProcessedPeriod(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetLatestTerminalProcessedPeriod", args); }
    public static dynamic GetFirstNoTerminalProcessedPeriod(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetFirstNoTerminalProcessedPeriod", args); }
    public static dynamic GetEnablePeriod(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, params object[] args) { return ServiceCall.Invoke(service, "GetEnablePeriod", args); }
    /// <summary>
    /// The int year is boxed into the argument array. A null result gives a null list, and a
    /// non-null result that is not an IList&lt;PeriodDTO&gt; makes the cast throw.
    /// </summary>
    public static IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> GetPeriodOnlyList(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, int year) { object[] a = { year }; object r = ServiceCall.Invoke(service, "GetPeriodOnlyList", a); return r == null ? default(IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO>) : (IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO>)r; }
    /// <summary>
    /// Because id is typed object, a call with one string, e.g. FindDTOByID("7"), binds here, but a
    /// call with two strings binds to the dsName overload above.
    /// </summary>
    public static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO FindDTOByID(this Ufida.T.SM.PeriodSetting.Interface.IPeriodService service, object id) { object[] a = { id }; object r = ServiceCall.Invoke(service, "FindDTOByID", a); return r == null ? default(Ufida.T.SM.PeriodSetting.DTO.PeriodDTO) : (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)r; }
}
