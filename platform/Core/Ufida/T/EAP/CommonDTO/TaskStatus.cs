// Stand-in (037): platform types of Ufida.T.EAP.CommonDTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.CommonDTO
{
    /// <summary>A task's state as the task list offers it (正常, 锁定, 异常).</summary>
    public enum TaskStatus
    {
        Normal, Lock, Exception
    }
}
