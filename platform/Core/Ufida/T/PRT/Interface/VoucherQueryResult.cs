/*
 * Holds one string, DataRecordSql, which IVoucherQuery.Execute returns.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    public class VoucherQueryResult
    {
        public string DataRecordSql { get; set; }
    }
}
