/*
 * Carries the outcome of a forecast warning query: whether records exist, their count, the rows as
 * a UFTable, and a record entity. IMemberUpgrade.Execute returns this type.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class ForcastWarningResult : Ufida.T.EAP.Domains.DTO
    {
        public bool HasRecord { get; set; }
        public int RecordCount { get; set; }
        public Ufida.T.EAP.Data.UFTable RecordData { get; set; }
        public DataRecordEntity RecordEntity { get; set; }
    }
}
