/*
 * Contract for the mutex service: maintenance of the function list and mutex content, registering
 * and logging out functions in use, clearing tasks, online-user queries and site counts.
 * Registration overloads differ only in which of url, account number, function tag, task ID, state
 * and description the caller supplies. Query members return UFTable, except one GetOnlineUser
 * overload that returns a plain DataTable. The interface fixes no storage, ordering or concurrency
 * rules; those belong to the implementing class.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.SM.SecurityStrategy;

namespace Ufida.T.EAP.Mutex.Interface
{
    /// <summary>
    /// 互斥服务（功能互斥、任务、在线用户、站点数）；实现是 007 的 MutexService。
    /// </summary>
    public interface IMutex
    {
        bool AddFunction(Eap_FunctionListDTO fDto);
        bool UpateFunction(Eap_FunctionListDTO fDto);
        bool DeleteFunction(string flID);
        /// <summary>
        /// The returned MutexMsgInfo and the isSucceed flag are separate results, so callers must
        /// read the out flag rather than infer success from the returned object.
        /// </summary>
        MutexMsgInfo AddMutex(EAP_MutexContentDTO mDto, out bool isSucceed);
        bool UpdateMutex(EAP_MutexContentDTO mDto);
        bool DeleteMutex(string mcID);
        UFTable GetMutexContent();
        string AddAdminTask();
        string AddAdminTask(string taskID);
        UFTable GetTasks(bool blnLoadAll, string strAccountID, string strUserID, TaskState state, string strSortExpression, bool IsAdmin);
        UFTable GetPagingTasks(string cacc_num, string strUserID, TaskState state, string action, int pointId, int pageSize);
        UFTable GetAccountAllCategory(bool IsAdmin);
        UFTable GetUserAllCategory(bool IsAdmin);
        /// <summary>
        /// The account number is an int here, in ClearFunctionExceptSelf and in
        /// ClearMutexRedisToken, but a string in GetPagingTasks, the acaaNum overloads and
        /// GetTotalRecord, so callers convert between the two forms.
        /// </summary>
        UFTable GetOnlineUser(int cacc_Num);
        DataTable GetOnlineUser();
        UFTable GetUseFunctionAsFunction(string functionTag);
        bool ClearAllException();
        bool ClearAllException(string strAccountID);
        bool ClearFunctionExceptSelf(string uflID, int cacc_num);
        bool ClearApplyAsFunctions(string url, List<string> functions);
        bool ClearApplyAsFunctions(string url, List<string> functions, string taskID);
        bool ClearApplyAsFunctions(string url, string acaaNum, List<string> functions);
        void ClearApplyAsUser();
        void ClearApplyAsUser(string accountNum, string userID);
        void ClearApplyAsUserBySession(string taskID);
        void ClearMutex(string taskID, string functionCode);
        void CheckUserFunction(string accountNum);
        /// <summary>
        /// The conflict answer comes back through isMutex; the returned MutexMsgInfo carries the
        /// accompanying message.
        /// </summary>
        MutexMsgInfo IsMutex(string taskID, string functionTag, out bool isMutex);
        void RegisterFunction(string url, string functionTag);
        void RegisterFunctionByTask(string url, string functionTag, string taskID);
        void RegisterFunction(string url, string acaaNum, string functionTag);
        void RegisterMutex(string url, string acaaNum, string functionTag, string dsName);
        void RegisterFunction(string url, string acaaNum, string functionTag, string taskID);
        void RegisterFunction(string url, string acaaNum, string functionTag, string taskID, string description);
        void RegisterFunction(string url, string acaaNum, string functionTag, TaskState state);
        void RegisterFunction(string url, string acaaNum, string functionTag, TaskState state, string description);
        bool LogoutFunction(string url, string functionTag);
        bool LogoutFunction(string url, string acaaNum, string functionTag);
        List<string> GetFunctionCodes(string code);
        int GetSiteCountByFunction(string functionCode);
        int GetSiteCountByModelClassType(ModelTypeEnum modelClassType);
        int GetSiteCountByModelClassType(string userID, ModelTypeEnum modelClassType);
        int GetSiteCountByModelClassType(string userID, ModelTypeEnum modelClassType, List<ModelTypeEnum> modelTypes);
        int GetSiteCountByModelClassType(string userID, string modelClassType);
        int GetOccupiedCountByModelClassType(string userID, ModelTypeEnum modelClassType);
        void ClearMutexRedisToken(string logid, int accNum);
        void RefreshTaskTime(string accountNum, string userID, VersionTypeEnum version);
        int GetTotalRecord(string acc_num, string user, string state);
    }
}
