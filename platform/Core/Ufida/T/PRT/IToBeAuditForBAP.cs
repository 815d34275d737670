/*
 * Declares three SQL builders for vouchers waiting for audit: extra workflow SQL for a table, and
 * mobile SQL for one biz code or for a list, the latter returned as a dictionary keyed by string.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PRT.Interface
{
    /// <summary>待审单据的查询语句</summary>
    public interface IToBeAuditForBAP
    {
        string GetWorkFlowAddtionalSql(string bizCode, string tableName);
        string GetToBeAutitSqlForMobile(string bizCode, DateTime? begin, DateTime? end);
        Dictionary<string, string> GetToBeAutitSqlListForMobile(List<string> bizCodeLst, DateTime? begin, DateTime? end);
    }
}
