using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>The group-by choices of a report query.</summary>
    public class GroupItemInfoCollection : List<GroupItemInfo>
    {
    }

    public class GroupItemInfo
    {
        public string FieldName { get; set; }
        public bool IsGroup { get; set; }
    }
}
