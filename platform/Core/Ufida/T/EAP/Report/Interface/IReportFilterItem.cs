using System.Collections.Generic;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    /// <summary>A report's filter items; no class of the repo implements it.</summary>
    public partial interface IReportFilterItem
    {
        System.Data.DataTable GetReportFilterItems(string planId);
        void UpdateReportFilterItems(string planId, System.Data.DataTable items, string reportName, string userId);
        List<string> GetCanMatrixFieldNameList(string searchName, string userId);
    }
}
