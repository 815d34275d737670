using System.Collections.Generic;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    /// <summary>The report service; no class of the repo implements it.</summary>
    public interface IReportService
    {
        ReportSolution GetReportSolutionAndColumnsByName(string reportName, string solutionId, bool isAll, string userId);
        void DeleteReportSolution(object solutionId);
        int GetDisplayStyle(string reportName, object planId);
        void UpdateDisplayStyle(string reportName, object planId, int displayStyle);
        bool GetIsDirectSearch(string reportName);
        void UpdateIsDirectSearch(string reportName, bool isDirectSearch);
        void SetDisplayForTableCol(Ufida.T.BAP.BusinessApplication.Report.ReportSolution solution, object fieldNames);
        void SetCanDisplayForTableCol(Ufida.T.BAP.BusinessApplication.Report.ReportSolution solution, object fieldNames);
        void SetTableColsTotalSumToUser(Ufida.T.BAP.BusinessApplication.Report.ReportSolution solution, object idUser, List<string> fieldNames, bool isSum = true);
    }

    /// <summary>The report header's carried search conditions; no class of the repo implements it.</summary>
    public interface IReportCarriedItem
    {
        void SetSearchCarriedItemIsSytem(string reportName, string itemName, bool isSystem);
    }
}
