using System.Collections.Generic;

namespace Ufida.T.EAP.DataStruct.DataCache
{
    /// <summary>The drop-down grids' column sets, read once from the column set service.</summary>
    public static partial class DropDownColumnSetCache
    {
        public static Dictionary<string, string> RefSortFields { get; set; }

        public static Dictionary<string, string> RefDropDownColumns { get; set; }

        public static Dictionary<string, string> RefDropDownMatchModes { get; set; }
    }
}
