// Stand-in (037): platform types of Ufida.T.EAP.CommonException that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.CommonException
{
    /// <summary>The task settings: the lock time of a task, in minutes.</summary>
    public class TaskSettingInf
    {
        public TaskSettingInf() { }
        public TaskSettingInf(string locktime) { Locktime = locktime; }

        public string Locktime { get; set; }
    }
}
