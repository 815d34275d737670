using System;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportSolution : EAP.Domains.DTO
    {
    }
}
