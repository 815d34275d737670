// Compiled into 037: the members of IVoucherMessageRule that 037 calls and the platform interface does not declare (the class behind the service answers them, else the empty answer, as the registry's stand-in gives).
using Ufida.T.SM.MessageCenter.Interface;
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Aop;
/// <summary>
/// Every member passes its own method name and arguments to ServiceCall.Invoke. Because the
/// arguments travel as a params object array, the compiler checks neither their count nor their
/// types. All members except FindFieldPage return the dynamic result without converting it.
/// </summary>
internal static class IVoucherMessageRuleExtension
{
    public static dynamic Update(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, params object[] args) { return ServiceCall.Invoke(service, "Update", args); }
    public static dynamic CreateBeforeDelete(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, params object[] args) { return ServiceCall.Invoke(service, "CreateBeforeDelete", args); }
    public static dynamic CheckMessageCodeOnly(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, params object[] args) { return ServiceCall.Invoke(service, "CheckMessageCodeOnly", args); }
    public static dynamic GetDataTable(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, params object[] args) { return ServiceCall.Invoke(service, "GetDataTable", args); }
    public static dynamic GetAccReceiversByMsgObjId(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, params object[] args) { return ServiceCall.Invoke(service, "GetAccReceiversByMsgObjId", args); }
    public static dynamic GetSumPrintTptIdList(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, params object[] args) { return ServiceCall.Invoke(service, "GetSumPrintTptIdList", args); }
    /// <summary>
    /// The two out values go in as null slots 0 and 1 of the argument array and are read back after
    /// the call. A slot that comes back null gives 0, and a null result gives a null table. The
    /// remaining slots hold the fields, filter and page in the order the parameters are declared.
    /// </summary>
    public static Ufida.T.EAP.Data.UFTable FindFieldPage(this Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule service, out int totalCount, out int totalPage, string selectedFields, string whereOql, int pageIndex, int pageSize) { object[] a = { null, null, selectedFields, whereOql, pageIndex, pageSize }; object r = ServiceCall.Invoke(service, "FindFieldPage", a); totalCount = a[0] == null ? default(int) : (int)a[0]; totalPage = a[1] == null ? default(int) : (int)a[1]; return r == null ? default(Ufida.T.EAP.Data.UFTable) : (Ufida.T.EAP.Data.UFTable)r; }
}
