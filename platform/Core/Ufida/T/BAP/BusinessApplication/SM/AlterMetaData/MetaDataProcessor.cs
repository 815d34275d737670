/*
 * Records the metadata changes that option, function-enable and audit code ask for. Each public
 * Set/Control/Add method hands its name and arguments to Apply, which formats one line, appends it
 * to the shared Applied list and logs it. Only SetOptionOperatorSql also acts, by running its SQL
 * on the current DB session. Option values are read through the account option service.
 * MetaDataPara<T> is a chained argument holder: its setters return the concrete subclass, and its
 * ToString is the text Apply records when such an object is passed.
 */
using System.Collections;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.BAP.BusinessApplication.SM.AlterMetaData
{
    /// <summary>
    /// Stand-in: changes the metadata (menus, voucher/list/filter/report fields, toolbar buttons, rights, print settings) that
    /// an option, function-enable or audit operator asks for. Applying it is the platform's work: each call is written to the log.
    /// Options are read from eap_accInformation (GetProperty/GetAccVisible); SetOptionOperatorSql logs its SQL and runs it on the account (in the option's transaction).
    /// </summary>
    public static class MetaDataProcessor
    {
        /// <summary>
        /// One logger, named "MetaDataProcessor", is shared by every recorded call.
        /// </summary>
        static readonly ILog log = LogManager.GetLogger("MetaDataProcessor");
        /// <summary>
        /// This class only ever appends to this static list, one string per Apply call, in call
        /// order; it never clears it.
        /// </summary>
        public static readonly ArrayList Applied = new ArrayList();

        /// <summary>
        /// Example: SetMenuVisibility(new[] { "x", "y" }, false) records "SetMenuVisibility([x|y],
        /// False)". A lone string[] argument becomes the params array itself through array
        /// covariance, so SetMenuVisibility(new[] { "x", "y" }) records "SetMenuVisibility(x, y)".
        /// </summary>
        internal static void Apply(string what, params object[] args)
        {
            // Strings are excluded from the IEnumerable branch so they are not split into
            // characters. A nested collection's elements are written with ToString, and a null
            // argument is written as empty text. A null args array makes Select throw
            // ArgumentNullException.
            string line = what + "(" + string.Join(", ", args.Select(a => a is IEnumerable && !(a is string) ? "[" + string.Join("|", ((IEnumerable)a).Cast<object>()) + "]" : a)) + ")";
            // The line goes into Applied before it is logged. A caller that only reads Applied
            // still sees it.
            Applied.Add(line);
            log.Info(line);
        }

        /// <summary>
        /// Resolves IAccountOptionService on every call and returns the Value of option name for
        /// account sysId.
        /// </summary>
        public static string GetProperty(string sysId, string name) { return ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(sysId, name).Value; }
        /// <summary>
        /// True only for the exact text "1" (OptionConst.YES). "0", " 1" and null all give false.
        /// </summary>
        public static bool GetAccVisible(string sysId, string name) { return GetProperty(sysId, name) == "1"; }
        /// <summary>
        /// The SQL is recorded before it runs, so it is in Applied and the log even if
        /// executeNonQuery throws.
        /// </summary>
        public static void SetOptionOperatorSql(string sql) { Apply("SetOptionOperatorSql", sql); DBSessionFactory.getDBSession().executeNonQuery(sql); }

        /// <summary>
        /// From here on, each method only records its name and arguments through Apply; none of
        /// them touches metadata itself.
        /// </summary>
        public static void AddMarketingOrganCodeToCodeRule(params object[] a) { Apply("AddMarketingOrganCodeToCodeRule", a); }
        public static void ControlMenuTreeVisibilityByID(params object[] a) { Apply("ControlMenuTreeVisibilityByID", a); }
        public static void ControlPrivilegeVisibilityByCode(params object[] a) { Apply("ControlPrivilegeVisibilityByCode", a); }
        public static void SetAccoutOptionVisibility(params object[] a) { Apply("SetAccoutOptionVisibility", a); }
        public static void SetEditableTableColumnVisibilityByID(params object[] a) { Apply("SetEditableTableColumnVisibilityByID", a); }
        public static void SetFindConditionEnumRefWhereByFieldName(params object[] a) { Apply("SetFindConditionEnumRefWhereByFieldName", a); }
        public static void SetFindConditionVisibility(params object[] a) { Apply("SetFindConditionVisibility", a); }
        public static void SetFindConditionVisibilityByFieldName(params object[] a) { Apply("SetFindConditionVisibilityByFieldName", a); }
        public static void SetFunPopedomVisibilityByName(params object[] a) { Apply("SetFunPopedomVisibilityByName", a); }
        public static void SetListFieldVisibility(params object[] a) { Apply("SetListFieldVisibility", a); }
        public static void SetMenuVisibility(params object[] a) { Apply("SetMenuVisibility", a); }
        public static void SetPortalMessageTypeVisibility(params object[] a) { Apply("SetPortalMessageTypeVisibility", a); }
        public static void SetPrintSettingVisibilityByName(params object[] a) { Apply("SetPrintSettingVisibilityByName", a); }
        public static void SetReportCenterIsSystemByCode(params object[] a) { Apply("SetReportCenterIsSystemByCode", a); }
        public static void SetReportGroupVisibility(params object[] a) { Apply("SetReportGroupVisibility", a); }
        public static void SetReportPropertyVisibility(params object[] a) { Apply("SetReportPropertyVisibility", a); }
        public static void SetToolBarButtonVisibility(params object[] a) { Apply("SetToolBarButtonVisibility", a); }
        public static void SetToolBarButtonVisibilityByID(params object[] a) { Apply("SetToolBarButtonVisibilityByID", a); }
        public static void SetVoucherAudingVisibleByCode(params object[] a) { Apply("SetVoucherAudingVisibleByCode", a); }
        public static void SetVoucherCodingVisibleByCode(params object[] a) { Apply("SetVoucherCodingVisibleByCode", a); }
        public static void SetVoucherDetailsPropertyVisibility(params object[] a) { Apply("SetVoucherDetailsPropertyVisibility", a); }
        public static void SetVoucherPropertyVisibility(params object[] a) { Apply("SetVoucherPropertyVisibility", a); }
        public static void SetVoucherTabVisibilityByName(params object[] a) { Apply("SetVoucherTabVisibilityByName", a); }
        public static void SetVoucherTypeEnableByCode(params object[] a) { Apply("SetVoucherTypeEnableByCode", a); }
        public static void SetVoucherVisibilityInVoucherDesignPage(params object[] a) { Apply("SetVoucherVisibilityInVoucherDesignPage", a); }
    }

    /// <summary>元数据改动的参数：名称/编码/枚举项/字段与表名</summary>
    public abstract class MetaDataPara<T> where T : MetaDataPara<T>
    {
        /// <summary>
        /// Starts as an empty array so that ToString has something to join. Passing a null array to
        /// a setter makes ToString throw ArgumentNullException.
        /// </summary>
        public string[] Items = new string[0];
        /// <summary>
        /// Both start as null. ToString writes them back to back with no separator, and a null is
        /// written as empty text.
        /// </summary>
        public string TableName, MenuCode;

        /// <summary>
        /// Every Items setter replaces Items and keeps the array it was given, so the last setter
        /// called wins. The (T)this cast works because each subclass names itself as T; a class
        /// that named another type would get InvalidCastException here.
        /// </summary>
        public T setNames(params string[] names) { Items = names; return (T)this; }
        public T setCodes(params string[] codes) { Items = codes; return (T)this; }
        public T SetCodes(params string[] codes) { Items = codes; return (T)this; }
        public T SetEnumItems(params string[] items) { Items = items; return (T)this; }
        public T SetFieldNames(params string[] names) { Items = names; return (T)this; }
        public T setTableName(string name) { TableName = name; return (T)this; }
        public T setMenuCode(string code) { MenuCode = code; return (T)this; }

        /// <summary>
        /// Example: new SetVoucherTypeEnableByCodePara().setTableName("T").setCodes("a", "b") gives
        /// "SetVoucherTypeEnableByCodePara{T:a;b}".
        /// </summary>
        public override string ToString() { return GetType().Name + "{" + TableName + MenuCode + ":" + string.Join(";", Items) + "}"; }
    }

    /// <summary>
    /// Each of these classes only binds T to itself and adds no members; its type name is what
    /// tells them apart in ToString.
    /// </summary>
    public class PrintSettingVisibilityByNamePara : MetaDataPara<PrintSettingVisibilityByNamePara> { }
    public class ReportCenterIsSystemByCodePara : MetaDataPara<ReportCenterIsSystemByCodePara> { }
    public class SetDefinedCarriedItemIsSystemByNamePara : MetaDataPara<SetDefinedCarriedItemIsSystemByNamePara> { }
    public class SetEnumItemVisibleByIDPara : MetaDataPara<SetEnumItemVisibleByIDPara> { }
    public class SetGridColumnFieldPrecisionByNamePara : MetaDataPara<SetGridColumnFieldPrecisionByNamePara> { }
    public class SetVoucherAudingVisibleByCodePara : MetaDataPara<SetVoucherAudingVisibleByCodePara> { }
    public class SetVoucherTypeEnableByCodePara : MetaDataPara<SetVoucherTypeEnableByCodePara> { }
    public class SetFunPopedomVisibilityByNamePara : MetaDataPara<SetFunPopedomVisibilityByNamePara> { }
}
