// Stand-in (037): the members of IReportFilterItem that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public partial interface IReportFilterItem
    {
        dynamic GetReportFilterByPrintCenter(params object[] args);
        dynamic DeleteReportFilterItems(params object[] args);
    }
}
