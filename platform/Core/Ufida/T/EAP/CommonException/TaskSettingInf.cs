// Stand-in (037): platform types of Ufida.T.EAP.CommonException that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.CommonException
{
    public class TaskSettingInf
    {
        public TaskSettingInf() { }
        public TaskSettingInf(params object[] args) { }
    }
}
