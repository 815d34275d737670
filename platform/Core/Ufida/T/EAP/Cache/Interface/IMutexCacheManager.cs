/*
 * Contract for the log of functions and tasks in use. Rows are added once per use and counted by
 * function or by module. They can also be read as tables, and removed by a condition, by account,
 * or when they are in the exception state or older than a lock time.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Mutex.DTO;

namespace Ufida.T.EAP.Cache.Interface
{
    /// <summary>
    /// 功能使用日志缓存（正在使用的功能、任务、站点数）；条件是 eap_mutex 上的 SQL 条件
    /// </summary>
    public interface IMutexCacheManager
    {
        void Reset();
        void Add(EAP_UseFunctionLogDTO ufld, string modelClassType, string modelClassType2, string serverName);
        int Remove(string strWhere, AccountStruct accStruct);
        int GetCount(string strWhere);
        int GetCountByFunction(string functionCode, VersionTypeEnum version);
        int GetCountByModelClassType(string modelClassType, VersionTypeEnum version);
        int GetCountByModelClassTypeN(string userID, string accountNum, string modelClassType, VersionTypeEnum version);
        int GetCountByModelClassTypeN(string userID, string accountNum, string modelClassType, string modelTypes, VersionTypeEnum version);
        int GetOccupiedCountByModelClassType(string userID, string accountNum, string modelClassType, VersionTypeEnum version);
        string GetID(string strWhere);
        DataTable GetDataTable(string strWhere);
        DataTable GetDataTable(string strWhere, string sort);
        DataTable GetDataTable(string strWhere, AccountStruct accStruct);
        DataTable GetDataTable(string strWhere, string sort, AccountStruct accStruct);
        DataTable GetDataTable(IList<string> columns, bool isDistinct, string strWhere, AccountStruct accStruct);
        IList<string> GetFieldValue(string columnName, string strWhere);
        int ClearAllException(int lockTime, string version, AccountStruct accStruct);
        int ClearExceptionExceptMB(int lockTime, string version);
        /// <summary>
        /// Resets the start time of the matching rows, so that the age test in ClearAllException
        /// stops treating them as stale.
        /// </summary>
        void RefreshTaskTime(string strWhere);
    }
}
