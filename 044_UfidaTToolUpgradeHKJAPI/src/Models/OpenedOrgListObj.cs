/*
 * Reply that holds the list of opened organisations, one OrgListObj per organisation.
 */
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 已开通的组织列表
    /// </summary>
    public class OpenedOrgListObj
    {
        public IList<OrgListObj> orgList { get; set; }
    }
}
