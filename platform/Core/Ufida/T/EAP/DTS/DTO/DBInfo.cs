using System;

namespace Ufida.T.EAP.DTS.DTO
{
    /// <summary>An account's database: its data source name.</summary>
    [Serializable]
    public class DBInfo
    {
        public string DataSource { get; set; }
    }
}
