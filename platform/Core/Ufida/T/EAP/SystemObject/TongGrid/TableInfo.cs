using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SystemObject.TongGrid
{
    /// <summary>The grid's table: its columns.</summary>
    [Serializable]
    public class TableInfo
    {
    }

    [Serializable]
    public class TableColumnInfo
    {
    }
}
