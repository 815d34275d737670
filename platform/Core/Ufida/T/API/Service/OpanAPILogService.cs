/*
 * Builds a filtered, paged query over EAP_OpenAPILog from a dictionary of conditions. Each key is
 * reduced to a column name, checked against Columns, and turned into a parameterized equality or
 * range test. The page size and the offset are added last.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.API.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.API.Service
{
    /// <summary>
    /// Open-API 调用日志：用户账套的 EAP_OpenAPILog。条件按列名：xxx_Start / xxx_End 是该列（CallDate、LoginDate）的起止，其他的是列的值；
    /// 最新的在前，第 currentPage 页（从0）
    /// </summary>
    public class OpanAPILogService : IOpanAPILog
    {
        private static readonly string[] Columns = { "CaseID", "CallDate", "UserID", "LoginDate", "Version", "APIResource", "MethodName", "CallFrom", "Token", "CallJson", "ResultJson", "IsFree", "IsDebug", "Status", "Result" };

        public UFTable GetAllLog(Dictionary<string, string> conditions, int currentPage, int pageSize)
        {
            List<SqlParameter> ps = new List<SqlParameter>();
            string sql = "select * from EAP_OpenAPILog where 1=1";
            foreach (KeyValuePair<string, string> c in conditions)
            {
                // Example: CallDate_Start gives CallDate >= @p0, CallDate_End gives <= @p1, and
                // Status gives =. A key that names no listed column is skipped, so only listed
                // names reach the SQL text.
                string column = c.Key.EndsWith("_Start") || c.Key.EndsWith("_End") ? c.Key.Substring(0, c.Key.LastIndexOf('_')) : c.Key;
                if (!Columns.Contains(column)) continue;
                ps.Add(new SqlParameter("@p" + ps.Count, c.Value));
                sql += " and " + column + (c.Key.EndsWith("_Start") ? ">=" : c.Key.EndsWith("_End") ? "<=" : "=") + "@p" + (ps.Count - 1);
            }
            ps.Add(new SqlParameter("@n", pageSize));
            // The offset is page times size: currentPage 2 with pageSize 20 skips 40 rows.
            ps.Add(new SqlParameter("@o", currentPage * pageSize));
            return DBSessionFactory.getDBSession().findTable(sql + " order by CallDate desc limit @n offset @o", ps.ToArray());
        }
    }
}
