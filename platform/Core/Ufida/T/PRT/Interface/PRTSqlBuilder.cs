using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    public static class PRTSqlBuilder
    {
        /// <summary>The list SQL of a voucher table for the to-do/voucher query (its search entity's filter is not applied here).</summary>
        public static string GetVoucherQuerySql(string tableName, string url, string voucherTypeCode, object searchEntity, object extend)
        {
            return "select id, code, '" + url.Replace("'", "''") + "' as url from " + tableName;
        }
    }
}
