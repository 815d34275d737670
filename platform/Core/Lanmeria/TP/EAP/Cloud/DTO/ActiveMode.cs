// Stand-in (037): platform types of Lanmeria.TP.EAP.Cloud.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.EAP.Cloud.DTO
{
    /// <summary>
    /// Only one member, RowMode, which as the sole member has the value 0; SmartGrid.ActiveMode is
    /// typed dynamic, so it takes this enum as well as any other value.
    /// </summary>
    public enum ActiveMode
    {
        RowMode
    }
    public class AppAuthDisplayInfo
    {
        /// <summary>
        /// Starts as an empty list rather than null, so a new AppAuthDisplayInfo can be iterated or
        /// appended to at once.
        /// </summary>
        public List<AuthItemDisplayInfo> authItems { get; set; } = new List<AuthItemDisplayInfo>();
    }

    public class AuthItemDisplayInfo
    {
        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string value { get; set; }
        public string displayInfo { get; set; }
    }

    /// <summary>
    /// Every property is dynamic: any value can be stored, and code reading one compiles against
    /// any member or conversion, with a mismatch showing only at run time as a binder exception.
    /// </summary>
    public class CarryForwardDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic accnum { get; set; }
        public dynamic accid { get; set; }
        public dynamic datasource { get; set; }
        public dynamic versiontype { get; set; }
        public dynamic cstate { get; set; }
        public dynamic orgid { get; set; }
        public dynamic iddbinstance { get; set; }
        public dynamic backupaddress { get; set; }
        public dynamic carryforwardtype { get; set; }
        public dynamic orderStartTime { get; set; }
        public dynamic applytime { get; set; }
        public dynamic starttime { get; set; }
        public dynamic endtime { get; set; }
        public dynamic status { get; set; }
        public dynamic progress { get; set; }
        public dynamic message { get; set; }
        public dynamic cardno { get; set; }
        public dynamic cdkey { get; set; }
        public dynamic username { get; set; }
        public dynamic password { get; set; }
        public dynamic clouduserid { get; set; }
        public dynamic newaccnum { get; set; }
        public dynamic sourcePeriod { get; set; }
        public dynamic orderEndTime { get; set; }
        public dynamic id { get; set; }
        public dynamic accname { get; set; }
        public dynamic newaccname { get; set; }
    }

    public enum CloudAppStateEnum
    {
        CloseRestoreStop
    }
    public class CloudBackUpInfo
    {
        public dynamic databaseName { get; set; }
        public dynamic AccNum { get; set; }
        public dynamic AccName { get; set; }
        public dynamic backDate { get; set; }
        public dynamic backPath { get; set; }
        public dynamic backFileName { get; set; }
        public dynamic backType { get; set; }
        public dynamic dataId { get; set; }
    }

    /// <summary>
    /// Members are numbered from 0 in declaration order (Success 0, PasswordIsError 6, Failed 10,
    /// NoActivated 13), so inserting or reordering members changes which member a stored or cast
    /// number maps to.
    /// </summary>
    public enum CloudUserCheckResultEnum
    {
        Success, AccountNotExisted, UsernameEmpty, InvalidUser, PasswordEmpty, Sucess, PasswordIsError, UserStatusNotActiveAndHasDisableEmail, UserNameIsNotExist, UserStatusDeleted, Failed, Locked, NotExist, NoActivated
    }
    public class CloudUserDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic UserId { get; set; }
        public dynamic UserName { get; set; }
        public dynamic JoinedOrgIdDic { get; set; }
    }

    public class CloudUserTokenDTO
    {
        public string AccessToken { get; set; }
        public dynamic CloudUserId { get; set; }
    }

    public class DBInstanceDTO
    {
        public dynamic Name { get; set; }
        public dynamic LoginName { get; set; }
    }

    public class DefaultBackUpPathInfo
    {
        public dynamic BackUpPath { get; set; }
    }

    public class EntSubApp
    {
        public string appId { get; set; }
        public string license { get; set; }
        public string endDate { get; set; }
        /// <summary>
        /// An empty dictionary from construction, so lookups and additions need no null check.
        /// </summary>
        public Dictionary<string, object> authItems { get; set; } = new Dictionary<string, object>();
    }

    /// <summary>
    /// The constructor accepts any arguments and keeps none of them; OrderId, set as a named
    /// argument, is the only value the attribute holds. With no AttributeUsage declared it can be
    /// placed on any target, once per target.
    /// </summary>
    public class FeatureMethodAttribute : Attribute
    {
        public FeatureMethodAttribute(params object[] args) { }
        public int OrderId { get; set; }
    }

    public class LinkCommonParam
    {
        public dynamic OrgId { get; set; }
        public dynamic CloudUserId { get; set; }
        public dynamic DataSource { get; set; }
        public dynamic AccNum { get; set; }
    }

    public class LogDTO
    {
        public dynamic Exception { get; set; }
        public dynamic Function { get; set; }
        public dynamic Module { get; set; }
        public dynamic Priority { get; set; }
        /// <summary>
        /// A nested enum, referred to as LogDTO.LogPriority.High; Priority itself is dynamic and
        /// does not require this type.
        /// </summary>
        public enum LogPriority { High }
        public dynamic Product { get; set; }
    }

    public static class LoginEnum
    {
        /// <summary>
        /// A const string, so its value is copied into callers when they compile; changing it needs
        /// those callers rebuilt.
        /// </summary>
        public const string SSOSessionKeyPrefix = "SSO_";
    }

    public class OrgSubscribeInfo
    {
        /// <summary>
        /// Starts empty, so callers can walk the subscribed apps of an OrgSubscribeInfo without a
        /// null check.
        /// </summary>
        public List<EntSubApp> entSubApps { get; set; } = new List<EntSubApp>();
        public dynamic orgId { get; set; }
    }

    public class QueryParameters
    {
        public dynamic caccnum { get; set; }
        public dynamic newnum { get; set; }
        public dynamic startdate { get; set; }
        public dynamic enddate { get; set; }
        public dynamic pageIndex { get; set; }
        public dynamic pageSize { get; set; }
    }

    /// <summary>
    /// CheckCommonData rejects null and empty outright, then needs the whole value to match: \w in
    /// .NET also covers letters and digits beyond ASCII, so "user.01@x-y" and a name in another
    /// script pass, while "a b" fails on the space and "a/b" on the slash.
    /// </summary>
    public static class RequestInterceptor
    {
        /// <summary>Whether a request value holds only name characters (letters, digits, _ - @ .).</summary>
        public static bool CheckCommonData(string value) { return !string.IsNullOrEmpty(value) && System.Text.RegularExpressions.Regex.IsMatch(value, @"^[\w\-@.]+$"); }
    }

    public static class ResponseUtils
    {
        /// <summary>The answer of a page call: success with its data, or the error message.</summary>
        public static object Success<T>(T data) { return new { success = true, data = data }; }
        /// <summary>
        /// T appears in no parameter, so it cannot be inferred and each call must name it, as in
        /// Error&lt;string&gt;(message), while Success&lt;T&gt; infers T from its data. Both return
        /// anonymous objects with the properties success and data or success and message.
        /// </summary>
        public static object Error<T>(string message) { return new { success = false, message = message }; }
    }

    /// <summary>The grid the platform's grid (TongGrid) is made on: its row and column behaviour.</summary>
    public class SmartGrid : Lanmeria.EAP.TSystem.Web.UI.WebControls.WebControl
    {
        /// <summary>
        /// The tag is passed unchanged to the base WebControl constructor.
        /// </summary>
        public SmartGrid(System.Web.UI.HtmlTextWriterTag tag) : base(tag) { }

        /// <summary>
        /// Typed dynamic, so RowMode from the ActiveMode enum or any other value can be assigned;
        /// AllowSorting and ColumnSizeable are untyped in the same way.
        /// </summary>
        public dynamic ActiveMode { get; set; }
        public string OnRowClicked { get; set; }
        public bool ReadOnly { get; set; }
        public bool RowHeaderVisible { get; set; }
        public dynamic AllowSorting { get; set; }
        public dynamic ColumnSizeable { get; set; }
    }

    /// <summary>The column the platform's grid columns (TongColumn) are made on.</summary>
    public class SmartGridColumn
    {
        public string ColumnName { get; set; }
        public bool Visible { get; set; }
        public bool ReadOnly { get; set; }
        public Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit Width { get; set; }
        public dynamic AllowSorting { get; set; }
        public dynamic IDColumn { get; set; }
        public dynamic HorizontalAlign { get; set; }
        public dynamic VerticalAlign { get; set; }
    }
}
