// Stand-in (037): the members of PeriodDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    public partial class PeriodDTO
    {
        public int BizTerminalState { get; set; }
        public int FiTerminalState { get; set; }
        public bool IsEnable { get; set; }
        public bool IsFITerminalClosing { get; set; }
        public int IYear { get; set; }
    }
}
