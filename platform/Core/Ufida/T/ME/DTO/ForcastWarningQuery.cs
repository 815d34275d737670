/*
 * Carries the options of a forecast-warning query: a search plan, a count-only switch, paging
 * bounds in a DataRecordEntity and the ordering fields as text.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable]
    public class ForcastWarningQuery : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo SearchPlanInfoForMessage { get; set; }
        public bool OnlyGetRecordCount { get; set; }
        public DataRecordEntity RecordEntity { get; set; }
        /// <summary>
        /// The ordering fields travel as one string, not a list.
        /// </summary>
        public string OrderByFields { get; set; }
    }
}
