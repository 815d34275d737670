// Stand-in (037): platform types of Lanmeria.TP.SM.UIP that 037 calls; only the members it calls (the service is ReportManualSendService).
using System;
using System.Collections.Generic;

namespace Lanmeria.TP.SM.UIP
{
    public interface IReportManualSend
    {
        Ufida.T.EAP.Data.UFTable FindTable(string selectedFields, string whereOql, Dictionary<string, object> parameters);
        Ufida.T.SM.MessageCenter.DTO.ReportManualSendRuleDTO FindById(string id);
    }
}
