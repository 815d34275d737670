/*
 * Carries a drill-through's answer: the SQL for detail row ids, or a dictionary of such SQL
 * strings.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public class ReportAssociateResult
    {
        public string DetailIDSql { get; set; }
        public Ufida.T.BAP.Base.DataStructure.SerializableDictionary<string, string> DetailIDSqlOfDict { get; set; }
    }
}
