// Stand-in (037): platform types of Lanmeria.TP.EAP.Cloud.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.EAP.Cloud.Interface
{
    /// <summary>
    /// Each member takes params object[] and returns dynamic, so any argument list compiles and the
    /// result's shape is only checked when it is used at run time.
    /// </summary>
    public interface ICloudAppService
    {
        dynamic StartCloudAppByDataSource(params object[] args);
        dynamic GetCloudAppState(params object[] args);
        dynamic AfterRestoreAccount(params object[] args);
    }

    public interface ICloudLog
    {
        dynamic SaveLogToCloud(params object[] args);
    }

    /// <summary>
    /// Mixes untyped members (params object[] in, dynamic out) with typed ones; only calls to the
    /// typed signatures have their argument lists checked when compiling.
    /// </summary>
    public interface ICloudService
    {
        /// <summary>The cloud's SMS service (answered by the service stand-in: the call is logged, nothing is sent).</summary>
        void SendCustomMobileVerifyCode(string code, string[] mobiles, string templateId, DateTime time);
        dynamic Logined(params object[] args);
        dynamic GetCloudUserInfoByPassword(params object[] args);
        dynamic GetOrgCDKeyInfoList(params object[] args);
        dynamic GetContainsTKOrgCDKeyInfoList(params object[] args);
        /// <summary>
        /// Typed counterpart to GetCloudUserToken: the token comes back as the return value rather
        /// than through a ref parameter.
        /// </summary>
        Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO GetTokenByPassword(string userName, string password, bool refresh);
        string GetOrgExternal(string orgId);
        Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO GetCloudAdminUserToken();
        void SetOrgExternal(string orgId, string accessToken, string accountTrueID);
        dynamic GetRestFunctions(params object[] args);
        dynamic SaveISVAuth(params object[] args);
        dynamic GetISVAuthedInfos(params object[] args);
        dynamic DeleteISVAuth(params object[] args);
        dynamic GetISVInfos(params object[] args);
        dynamic GetCloudUserInfoByToken(params object[] args);
        dynamic CheckLinkInitStatus(params object[] args);
        dynamic SyncOrgToYKJ(params object[] args);
        dynamic SetOrgExternals(params object[] args);
        dynamic GetYKJTenantId(params object[] args);
        dynamic SendMobileRegistCode(params object[] args);
        dynamic GetTPlusCloudOrgList(params object[] args);
        dynamic GetCloudOrgIdyFullName(params object[] args);
        dynamic ValidateMobileRegistCode(params object[] args);
        dynamic RegCloudUserByEmail(params object[] args);
        /// <summary>
        /// The ref parameter lets the implementation replace the caller's token object; refresh is
        /// passed through as given.
        /// </summary>
        dynamic GetCloudUserToken(string userName, string password, ref Lanmeria.TP.EAP.Cloud.DTO.CloudUserTokenDTO token, bool refresh);
        /// <summary>
        /// One of two HasCloudUser overloads: this one can also hand back the user through its ref
        /// parameter and takes refresh, while the overload with identity alone answers only yes or
        /// no.
        /// </summary>
        bool HasCloudUser(string identity, ref Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO user, bool refresh);
        dynamic ValidCloudUser(string userName, string password, ref Lanmeria.TP.EAP.Cloud.DTO.CloudUserDTO user, bool refresh);
        /// <summary>
        /// isJoined is an out parameter, so every implementation must assign it before returning,
        /// whatever the dynamic result holds.
        /// </summary>
        dynamic IsJoinedLinker(string cloudUserId, string orgId, out bool isJoined);
        Lanmeria.TP.EAP.Cloud.DTO.OrgSubscribeInfo GetOrgSubscribesByCardNo(string cardNo);
        /// <summary>
        /// Takes the auth items as a string-to-string dictionary, while EntSubApp.authItems holds
        /// string-to-object values, so those must be converted before they can be passed here.
        /// </summary>
        Lanmeria.TP.EAP.Cloud.DTO.AppAuthDisplayInfo GetAppAuthDisplayInfos(Dictionary<string, string> authItems);
        bool HasCloudUser(string identity);
    }

    public interface ICollaborationAppService
    {
        dynamic GetIdentifysByCloudUserIds(params object[] args);
    }

    public interface IDBInstanceService
    {
        dynamic GetFirstDBInstance(params object[] args);
    }

    public interface IDeCloudHost
    {
        dynamic GetOrderOrgInfo(params object[] args);
        dynamic ClearOrderOrgInfo(params object[] args);
        dynamic SaveOrderOrgInfo(params object[] args);
        dynamic RegisterTcToolIfRds(params object[] args);
    }

    /// <summary>用户组：组的成员（EAP_UserGroupRelation）</summary>
    public interface IGroupService
    {
        Ufida.T.EAP.Data.UFTable FindUser(string dsName, string groupId);
    }

    public class ISVAuthedInfo
    {
        public string OrgId { get; set; }
        public string User { get; set; }
        public string UserName { get; set; }
        public string Mobile { get; set; }
        public string Email { get; set; }
        public string CloudUserId { get; set; }
    }

    public interface IServerRefresh
    {
        dynamic RefreshDBConnection(params object[] args);
        dynamic ClearCache(params object[] args);
    }

    /// <summary>
    /// A session seen through its key collection and a string indexer that both reads and writes
    /// values by name.
    /// </summary>
    public interface ISession
    {
        System.Collections.ICollection Keys { get; }
        object this[string name] { get; set; }
    }
}
