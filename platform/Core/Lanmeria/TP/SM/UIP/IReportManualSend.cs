// Stand-in (037): platform types of Lanmeria.TP.SM.UIP that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.SM.UIP
{
    public interface IReportManualSend
    {
        dynamic FindTable(params object[] args);
        dynamic FindById(params object[] args);
    }
}
