// Stand-in (037): the members of IReportService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public partial interface IReportService
    {
        dynamic GetSystemReportSolution(params object[] args);
        ReportSolution GetOnlySolutionById(int id);
    }
}
