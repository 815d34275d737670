/*
 * Input to IVoucherQuery.Execute: a voucher-type code plus a SearchEntityForVoucherQuery whose
 * filters, dates included, are all plain strings, none typed or checked here.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    public class VoucherQueryContext
    {
        public string VoucherTypeCode { get; set; }
        public SearchEntityForVoucherQuery SearchEntity { get; set; }
    }

    /// <summary>单据查询视图的查询条件。</summary>
    public class SearchEntityForVoucherQuery
    {
        public string Department { get; set; }
        public string Maker { get; set; }
        public string Partner { get; set; }
        public string Person { get; set; }
        public string VoucherCode { get; set; }
        public string VoucherDate { get; set; }
    }
}
