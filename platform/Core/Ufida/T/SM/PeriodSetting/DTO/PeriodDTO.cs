using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    [Serializable]
    public class PeriodDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsBizTerminalClosing { get; set; }
        public DateTime BeginDate { get; set; }
    }
}
