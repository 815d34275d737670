using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    /// <summary>一个账套库：数据源名与库名</summary>
    [Serializable]
    public class DBInfo
    {
        public string DataSource { get; set; }
        public string DbInstance { get; set; }
    }
}
