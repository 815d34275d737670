using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.DALREVIK.Interface
{
    /// <summary>云应用服务</summary>
    public partial interface ICSPService
    {
        /// <summary>已开通账套的组织：(组织ID, token, 组织唯一信息)，appKey 为共用的应用 key</summary>
        List<Tuple<string, string, string>> GetAccountOrgInfo(string version, ref string appKey);
    }
}
