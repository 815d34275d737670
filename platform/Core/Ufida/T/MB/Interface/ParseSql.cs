using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.MB.Interface
{
    /// <summary>Runs a board's SQL on the current account.</summary>
    public interface IParseSql
    {
        object GetExecuteValueBySql2(string sql, string userId);
        UFTable GetExecuteDataBySql(string sql, string userId);
        UFTable GetExecuteDataBySqlForNI(string sql, string userId);
    }

    /// <summary>Shared helpers of the mobile boards.</summary>
    public interface ITxBusCommon
    {
        string FormatTime(DateTime time);
    }

    public class ParseSql : IParseSql
    {
        public object GetExecuteValueBySql2(string sql, string userId) { return DBSessionFactory.getDBSession().findValue(sql); }
        public UFTable GetExecuteDataBySql(string sql, string userId) { return DBSessionFactory.getDBSession().findTable(sql); }

        public UFTable GetExecuteDataBySqlForNI(string sql, string userId) { return GetExecuteDataBySql(sql, userId); }
    }

    public class TxBusCommon : ITxBusCommon
    {
        /// <summary>The date as the boards show it ("" for none).</summary>
        public string FormatTime(DateTime time) { return time == DateTime.MinValue ? "" : time.ToString("yyyy-MM-dd"); }
    }
}
