/*
 * Two serializable DTOs: a report solution, whose ID comes from the base DTO, and its columns.
 * TableCols starts empty, so callers can add to it without a null check.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportSolution : EAP.Domains.DTO
    {
        public List<ReportTableCol> TableCols { get; set; } = new List<ReportTableCol>();
    }

    [Serializable]
    public class ReportTableCol : EAP.Domains.DTO
    {
        public string FieldName { get; set; }
        public string Idparent { get; set; }
        public string Title { get; set; }
        public int ShowIndex { get; set; }
    }

}
