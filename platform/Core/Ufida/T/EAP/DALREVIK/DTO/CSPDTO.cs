/*
 * Holds the states and transfer objects for linking users and accounts to cloud applications. A
 * user link wraps a CSPUserDTO, which in turn wraps its token in a CSPUserTokenDTO. An account's
 * organisation link wraps a CSPOrgDTO. Every class is marked Serializable, so the objects nested
 * inside it can be serialized together with it.
 */
using System;

namespace Ufida.T.EAP.DALREVIK.DTO
{
    /// <summary>云应用（TYDH 统一高数, SKDZ）</summary>
    public enum CSPAppEnum { TYDH, SKDZ }

    /// <summary>
    /// The values count from 0 in the order declared, so UnBind is 0, ToBind is 1 and Bind is 2.
    /// </summary>
    public enum CSPUserBindSate { UnBind, ToBind, Bind }

    /// <summary>
    /// Numbered the same way as the user states: UnBind 0, ToBind 1, Aready 2.
    /// </summary>
    public enum CSPOrgBindState { UnBind, ToBind, Aready }

    /// <summary>T+ 用户与云应用用户的绑定关系（EAP_AppUserAssociation 一行）</summary>
    [Serializable]
    public class CSPUserRelationDTO
    {
        public string ID { get; set; }
        public string TUserId { get; set; }
        public CSPAppEnum AppEnum { get; set; }
        public CSPUserBindSate BindState { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public CSPUserDTO CSPUserObj { get; set; }
    }

    [Serializable]
    public class CSPUserDTO
    {
        public string CSPUserId { get; set; }
        public string CSPUserName { get; set; }
        public bool IsAdmin { get; set; }
        public CSPUserTokenDTO CSPUserTokenObj { get; set; }
    }

    [Serializable]
    public class CSPUserTokenDTO
    {
        /// <summary>
        /// Holds a user id inside the token object as well, so a token still carries its user when
        /// read on its own.
        /// </summary>
        public string CSPUserId { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime ExpiredTime { get; set; }
    }

    /// <summary>账套与云应用组织的绑定（eap_accinformation 中 CSP* 各项）</summary>
    [Serializable]
    public class CSPOrgRelationDTO
    {
        public CSPOrgBindState BindState { get; set; }
        public DateTime LastUpdateTime { get; set; }
        public CSPOrgDTO CSPOrgObj { get; set; }
    }

    [Serializable]
    public class CSPOrgDTO
    {
        public string OrgId { get; set; }
        public string OrgName { get; set; }
        public string OrgKey { get; set; }
        public string OrgAccountId { get; set; }
    }
}
