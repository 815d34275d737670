using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// userRoleList is a public field and binds like a property. It is null when the response omits
    /// it.
    /// </summary>
    public class HoldAuthObj
    {
        /// <summary>
        /// 租户信息列表
        /// </summary>
        public IList<UserRoleObj> userRoleList;

        public string tenantName { get; set; }

        /// <summary>
        /// 租户ID
        /// </summary>
        public string tenantId { get; set; }
    }

    /// <summary>
    /// Ids and the role type are strings, so numeric ids bind as their text and role types compare
    /// as text.
    /// </summary>
    public class UserRoleObj
    {
        /// <summary>
        /// 角色类型： builtIn:内置角色 customized:自定义角色
        /// </summary>
        public string roleTypeEnum { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        public string roleId { get; set; }
        public string mobile { get; set; }

        /// <summary>
        /// 角色名
        /// </summary>
        public string roleName { get; set; }

        /// <summary>
        /// 用户名
        /// </summary>
        public string userName { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string userId { get; set; }
        public string email { get; set; }
    }
}
