/*
 * Writes one Info-level entry to the agent's DBServer.log under the logger name DBSqlCmdUtil.
 */
using Ufida.T.SM.DBServerOperator.Logging;

namespace Ufida.T.SM.DBServerOperator.Util
{
    public static class DBSqlCmdUtil
    {
        public static void WriteLog(string log)
        {
            LogManager.GetLogger("DBSqlCmdUtil").Info(log);
        }
    }
}
