/*
 * Carries a lookup picker's request as a serialisable set of plain settings. These cover which
 * data source and account, which user, paging, filter strings, display flags and the DTO
 * descriptions for the left and right trees. The class holds no logic, and each value keeps its
 * default (null, false or 0) until a caller sets it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.EAP.DataStruct
{
    /// <summary>The lookup picker's request: data source, page, filters and display mode.</summary>
    [Serializable]
    public class DataParas
    {
        public string DataSourceKey { get; set; }
        public string DBAccount { get; set; }
        public string UserId { get; set; }
        public string Mode { get; set; }
        public string Where { get; set; }
        public string Filter { get; set; }
        public string Search { get; set; }
        public string CustomDefined { get; set; }
        public string ColumnKey { get; set; }
        public string MustShowField { get; set; }
        public string BussCode { get; set; }
        public string RefControlText { get; set; }
        public string CodeFilterValue { get; set; }
        public string EndCodeValues { get; set; }
        public string FinalBooleanFilter { get; set; }
        public string CategoryTree { get; set; }
        public bool IsSelectGrid { get; set; }
        public bool IsLoadAll { get; set; }
        public bool IsFirst { get; set; }
        public bool OnlyDisplayEndNode { get; set; }
        public bool MidNodeAsOpe { get; set; }
        public bool IncludeDisabled { get; set; }
        /// <summary>
        /// Both this and CurrentPage read 0 until set; nothing here checks that either is positive.
        /// </summary>
        public int PageSize { get; set; }
        public int CurrentPage { get; set; }
        public Domains.DTOInfo dinLeftTree { get; set; }
        public Domains.DTOInfo dinRightTree { get; set; }
    }
}
