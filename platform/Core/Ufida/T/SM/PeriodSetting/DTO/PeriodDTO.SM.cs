// Stand-in (037): the members of PeriodDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.SM.PeriodSetting.DTO
{
    public partial class PeriodDTO
    {
        public dynamic BizTerminalState { get; set; }
        public dynamic FiTerminalState { get; set; }
        public dynamic IsEnable { get; set; }
        public dynamic IsFITerminalClosing { get; set; }
        public dynamic IYear { get; set; }
    }
}
