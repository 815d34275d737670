// Stand-in (037): the members of UserInfo that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    public partial class UserInfo
    {
        public dynamic UserType { get; set; }
        public dynamic SetFieldValue(params object[] args) { return null; }
        public dynamic OpenCloudAppState { get; set; }
        public dynamic SetDynamicFieldValue(params object[] args) { return null; }
        public dynamic VersionNo { get; set; }
        /// <summary>账套的云组织(EAP_Account.CloudOrganizationID)，登录时设置</summary>
        public string OrgId { get; set; }
        public dynamic Domain { get; set; }
        /// <summary>A field of the user: its property of that name (any case), else null.</summary>
        public dynamic GetDynamicFieldValue(params object[] args) { System.Reflection.PropertyInfo p = GetType().GetProperty(Convert.ToString(args[0]), System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance); return p == null ? null : p.GetValue(this); }
        public dynamic GetFieldValue(params object[] args) { return null; }
    }
}
