/*
 * Holds the paging bounds of a query result: the total row count and the begin and end indexes.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.ME.DTO
{
    public class DataRecordEntity
    {
        public int TotalCount { get; set; }
        public int EndIndex { get; set; }
        public int BeginIndex { get; set; }
    }
}
