// Stand-in (037): platform types of Lanmeria.TP.EAP.YXY.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.EAP.YXY.Interface
{
    public interface IYXYUPCService
    {
        dynamic StopYXAlnoRo(params object[] args);
    }
}
