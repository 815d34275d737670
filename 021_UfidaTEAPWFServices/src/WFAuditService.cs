/*
 * Handles workflow approval: most public methods turn a business code and either an entity or an
 * entity ID into a WFParameter and hand it to a WFEngine, or pass straight through to WFTaskBP,
 * WFAuditLogBP, WFInProcessBP, WFSolutionBP or WFAuditUserBP. When only an ID is given,
 * VoucherUtilBP loads the entity, or supplies a blank template when the ID is blank. Submit and
 * Audit turn three engine error codes into PlatformException keys. WFSubmit and WFAudit can wrap
 * the engine run in a lock that a finally block releases, and WFAudit runs configured audit
 * controls by reflection before the engine executes. GetDefReceivers reads a per-user, per-entity
 * cached hashtable of user IDs and builds SMS, email, message-center and Dalrevik address lists
 * from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.MessageCenter;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Sync.BE;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.MB.DTO;
using Ufida.T.MB.Interface;
using Ufida.T.PRT.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.EAP.WF.Services
{
    /// <summary>
    /// The only instance state is the WFSolutionBP set in the constructor. Every other business
    /// object or service is created or fetched inside the method that uses it, so calls share no
    /// mutable state beyond the static logger and the ambient TPContext user.
    /// </summary>
    public class WFAuditService : IWFAuditService, IDefReceiverService
    {
        /// <summary>
        /// Static logger shared by all instances. It records missing receiver caches, reflection
        /// failures in audit controls, and in-process records that remain when tasks are deleted.
        /// </summary>
        private static ILog log = LogManager.GetLogger("WFAuditService");

        /// <summary>
        /// Used only by GetWFSolution. Other methods that need solution logic build their own
        /// WFSolutionBP.
        /// </summary>
        private WFSolutionBP solutionBP;

        public WFAuditService()
        {
            solutionBP = new WFSolutionBP();
        }

        #region 查询审批信息
        /// <summary>
        /// 获取下一审批人数
        /// </summary>
        /// <returns></returns>
        public int GetNextAvailableNodeCount(string bizCode, object entityID, WFAuditAction action)
        {
            // A null and an empty result both give 0, so callers can compare with 0 or 1 without a
            // null check. For example, three suitable nodes give 3.
            IList<WFUserSelNodeInfo> ret = GetNextAvailableNode(bizCode, entityID, action);
            if (ret == null || ret.Count == 0)
                return 0;
            return ret.Count;
        }

        public int GetNextAvailableNodeCount(string bizCode, Domains.DTO entity, WFAuditAction action)
        {
            // Same count as the ID overload, but the caller's DTO is used as is, with no lookup by
            // ID.
            IList<WFUserSelNodeInfo> ret = GetNextAvailableNode(bizCode, entity, action);
            if (ret == null || ret.Count == 0)
                return 0;
            return ret.Count;
        }


        /// <summary>
        /// 获取下级审批人(业务单据提交时)
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public IList<WFUserSelNodeInfo> GetNextAvailableNode(string bizCode, object entityID,WFAuditAction action)
        {
            // This initial DTO is always replaced by one of the branches. A null ID, or one whose
            // text is blank or whitespace, gets a blank template for the business code. Any other
            // ID loads the stored record, with flag 1 passed to GetDTOByID.
            Domains.DTO entity = new Domains.DTO();
            if (entityID != null && !string.IsNullOrWhiteSpace(entityID.ToString()))
            {
                entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(bizCode), entityID, 1);
            }
            else
            {
                entity = VoucherUtilBP.GetDTOByBizCode(bizCode);
            }
            // The ID is set to the caller's value in both branches, so the template case also
            // carries the ID (possibly null) into the engine.
            entity.ID = entityID;
            return GetNextAvailableNode(bizCode, entity, action);
        }

        /// <summary>
        /// 获取下级审批人(业务单据提交时)
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        public IList<WFUserSelNodeInfo> GetNextAvailableNode(string bizCode, Domains.DTO entity,WFAuditAction action)
        {
            // Only the next-node route is evaluated here, so the opinion and the chosen next node
            // are left empty. The action is passed through so the engine picks routes for that
            // action.
            WFParameter paramObj = new WFParameter();
            paramObj.Action = action;
            paramObj.BizCode = bizCode;
            paramObj.Entity = entity;
            paramObj.Opinion = string.Empty;
            paramObj.SelNextNodeID = string.Empty;

            // GetNextAvailableNodes asks the engine for every suitable next node and converts each
            // one to a WFUserSelNodeInfo with its auditor names.
            return GetNextAvailableNodes(paramObj);
        }
        #endregion


        #region 处理工作流任务
        /// <summary>
        /// 提交
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public bool Submit(string bizCode, Domains.DTO entity, object selNextNodeID)
        {
            // The action is fixed to Submit. A null selNextNodeID becomes an empty string; any
            // other value is passed as its ToString text.
            WFParameter paramObj = new WFParameter();
            paramObj.Action = WFAuditAction.Submit;
            paramObj.BizCode = bizCode;
            paramObj.Entity = entity;
            paramObj.Opinion = string.Empty;
            paramObj.SelNextNodeID = selNextNodeID == null ? string.Empty : selNextNodeID.ToString();
            try 
            {
                // The engine is built and executed inside the try block, so a BusinessException
                // from either the constructor or Execute goes through the error-code mapping
                // below.
                WFEngine engine = new WFEngine(paramObj);
                engine.Execute();
            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException exp)
            {
                // Three engine error codes are turned into PlatformException keys. Any other
                // BusinessException is rethrown with `throw;`, which keeps its stack trace.
                // Exceptions of other types are not caught here. The case labels must match the
                // engine's codes character for character.
                switch (exp.ErrorCode)
                {
                    case "WF_NoNextNodeException":
                        throw new PlatformException("NoAvailableNextNode");
                    case "WF_MoreNextNodeException":
                        throw new PlatformException("HasMultiAvailableNextNode");
                    case "WF_NoAuditorExceptiont":
                        throw new PlatformException("NodeHasNoAuditor");
                    default:
                        throw;
                }
            }
            
            // Failure is reported only by exceptions, so a normal return is always true.
            return true;
        }

        /// <summary>
        /// 提交，应用与红冲单据生成的智能提交做流程提交时使用
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="selNextNodeID"></param>
        /// <returns></returns>
        public bool Submit(string bizCode, object entityID, object selNextNodeID)
        {
            // Loads or templates the entity in the same way as GetNextAvailableNode, then submits
            // it through the DTO overload.
            Domains.DTO entity = new Domains.DTO();
            if (entityID != null && !string.IsNullOrWhiteSpace(entityID.ToString()))
            {
                entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(bizCode), entityID, 1);
            }
            else
            {
                entity = VoucherUtilBP.GetDTOByBizCode(bizCode);
            }
            entity.ID = entityID;
            return Submit(bizCode, entity, selNextNodeID);
        }

        /// <summary>
        /// 工作流校验当前用户是否有该单据的审批权限
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public bool CheckCanAudit(string bizCode, object entityID)
        {
            // Looks up the latest task for this entity that belongs to the logged-in user. No
            // task, or a completed one, means false; a task in any other status means true.
            WFTaskBP taskBp = new WFTaskBP();
            WFTask task = taskBp.GetLastWFTask(bizCode, entityID, GetCurUserID());
            if (task == null || task.TaskStatus == TaskStatus.Completed)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 判断是否是最后一步审批环节
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="auditInfo"></param>
        /// <returns></returns>
        public bool IsLastAudit(string bizCode, Domains.DTO entity, WFAuditItemInfo auditInfo)
        {
            // The same WFParameter fields are filled as in Audit, so the last-step check sees the
            // action, opinion and chosen node that the real audit would use.
            WFParameter paramObj = new WFParameter();
            paramObj.Action = auditInfo.Action;
            paramObj.BizCode = bizCode;
            paramObj.Entity = entity;
            paramObj.Opinion = auditInfo.Opinion;
            paramObj.SelNextNodeID = auditInfo.SelNextNodeID == null ? string.Empty : auditInfo.SelNextNodeID.ToString();

            return IsLastAudit(paramObj);
        }

        /// <summary>
        /// 判断是否是最后一步审批环节
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entity"></param>
        /// <param name="auditInfo"></param>
        /// <returns></returns>
        public bool IsWFLastAudit(string bizCode, Domains.DTO entity, WFAuditItemInfo auditInfo)
        {
            // Same parameter building as IsLastAudit, but the WFParameter overload it calls
            // returns false when the engine finds no next node.
            WFParameter paramObj = new WFParameter();
            paramObj.Action = auditInfo.Action;
            paramObj.BizCode = bizCode;
            paramObj.Entity = entity;
            paramObj.Opinion = auditInfo.Opinion;
            paramObj.SelNextNodeID = auditInfo.SelNextNodeID == null ? string.Empty : auditInfo.SelNextNodeID.ToString();

            return IsWFLastAudit(paramObj);
        }


        /// <summary>
        /// 工作流审批动作
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entity"></param>
        /// <param name="auditInfo"></param>
        /// <returns></returns>
        public WFProcessStatus Audit(string bizCode, Domains.DTO entity, WFAuditItemInfo auditInfo)
        {
            WFParameter paramObj = new WFParameter();
            paramObj.Action = auditInfo.Action;
            paramObj.BizCode = bizCode;
            paramObj.Entity = entity;
            paramObj.Opinion = auditInfo.Opinion;
            paramObj.SelNextNodeID = auditInfo.SelNextNodeID == null ? string.Empty : auditInfo.SelNextNodeID.ToString();
            try
            {
                // IsEnd is read after Execute: true maps to Completed and false to
                // RunningNotCompleted. No other WFProcessStatus value is returned.
                WFEngine engine = new WFEngine(paramObj);
                engine.Execute();
                if (engine.IsEnd)
                    return WFProcessStatus.Completed;
                return WFProcessStatus.RunningNotCompleted;
            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException exp)
            {
                // Same error-code mapping as Submit.
                switch (exp.ErrorCode)
                {
                    case "WF_NoNextNodeException":
                        throw new PlatformException("NoAvailableNextNode");
                    case "WF_MoreNextNodeException":
                        throw new PlatformException("HasMultiAvailableNextNode");
                    case "WF_NoAuditorExceptiont":
                        throw new PlatformException("NodeHasNoAuditor");
                    default:
                        throw;
                }
            }
        }
        /// <summary>
        /// 工作流审批动作
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <param name="auditInfo"></param>
        /// <returns></returns>
        public WFProcessStatus Audit(string bizCode, object entityID, WFAuditItemInfo auditInfo)
        {
            // Loads or templates the entity in the same way as Submit(bizCode, entityID, ...),
            // then audits through the DTO overload.
            Domains.DTO entity = new Domains.DTO();
            if (entityID != null && !string.IsNullOrWhiteSpace(entityID.ToString()))
            {
                entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(bizCode), entityID, 1);
            }
            else
            {
                entity = VoucherUtilBP.GetDTOByBizCode(bizCode);
            }
            entity.ID = entityID;
            return Audit(bizCode, entity, auditInfo);
        }
        #endregion



        #region 查询操作
        /// <summary>
        /// 获取最后一个WFTask
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public WFTask GetLastWFTask(string bizCode, object entityID, object userID)
        {
            // Unlike CheckCanAudit, the user is passed in by the caller rather than read from the
            // current context.
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetLastWFTask(bizCode, entityID, userID);
        }

        /// <summary>
        /// 获取单据的未被处理的工作流任务
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasks(string bizCode, object entityID)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetUnHandledWFTasks(bizCode, entityID);
        }

        /// <summary>
        /// 获取单据的未被处理的工作流任务
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasks(string bizCode)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetUnHandledWFTasks(bizCode);
        }

        /// <summary>
        /// 按单据类型获取单据的未被处理的工作流任务
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasksByBizCode(string bizCode)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetUnHandledWFTasksByBizCode(bizCode);
        }

        /// <summary>
        /// 校验是否还存在有未审批的单据
        /// </summary>
        /// <param name="bizCode">单据类型编码</param>
        /// <returns></returns>
        public bool CheckHasUnHandledWFTasks(string bizCode)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.CheckHasUnHandledWFTasks(bizCode);
        }


        public bool CheckHasUnHandledWFTasksByBizCode(string bizCode)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.CheckHasUnHandledWFTasksByBizCode(bizCode);
        }

        /// <summary>
        /// 校验是否还存在有未审批的单据
        /// </summary>
        /// <param name="userID">用户ID</param>
        /// <returns></returns>
        public bool CheckHasUnHandledWFTasksByUserID(string userID)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.CheckHasUnHandledWFTasksByUserID(userID);
        }

        /// <summary>
        /// 指定的单据ID集合中是否还存在有未审批的单据
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityIDs"></param>
        /// <returns></returns>
        public bool CheckHasUnHandledWFTasks(string bizCode,List<string> entityIDs, object userID)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.CheckHasUnHandledWFTasks(bizCode, entityIDs, userID);
        }

        /// <summary>
        /// 获取单据针对当前用户的的未被处理的工作流任务
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public WFTask GetUnHandledWFTask(string bizCode, object entityID)
        {
            // The user is always the logged-in user from TPContext, so the same call made under
            // different users can return different tasks.
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetUnHandledWFTask(bizCode, entityID, GetCurUserID());
        }


        /// <summary>
        /// 获取用户未被处理的工作流任务
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="userID"></param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasksByUserID(string bizCode, string userID)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetUnHandledWFTasksByUserID(bizCode, userID);
        }

        /// <summary>
        ///获取在流程中的，未完成的审批任务列表
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public IList<WFTask> GetInProcessUnHandledWFTasks(string bizCode)
        {
            WFTaskBP taskBp = new WFTaskBP();
            return taskBp.GetInProcessUnHandledWFTasks(bizCode);
        }
        /// <summary>
        /// 获取单据的工作流审批历史，包括单据审批中弃审的记录
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public IList<WFAuditLog> GetWFAuditLogs_All(string bizCode, object entityID)
        {
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            return auditLogBp.GetWFAuditLogs_All(bizCode, entityID);
        }

        /// <summary>
        /// 获取业务单据的工作流方案
        /// </summary>
        /// <param name="bizCode"></param>
        /// <returns></returns>
        public WFSolution GetWFSolution(string bizCode)
        {
            // The only method that uses the shared solutionBP field.
            return solutionBP.GetWFSolutionByBizCode(bizCode);
        }


        /// <summary>
        /// 获取单据的工作流审批历史
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public IList<WFAuditLog> GetWFAuditLogs(string bizCode, object entityID)
        {
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            return auditLogBp.GetAuditLogs(bizCode, entityID);
        }

        /// <summary>
        /// 单据审批历史中的审批人集合
        /// </summary>
        /// <returns></returns>
        public List<string> GetWFAuditors(string bizCode, object entityID)
        {
            // Collects distinct auditor IDs in order of first appearance. Null or empty IDs are
            // skipped. Inside the loop, `log` is the audit record and hides the static logger of
            // the same name. For example, logs by A, B, A and one with a null auditor give [A, B].
            List<string> retList = new List<string>();
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            IList<WFAuditLog> logLst = auditLogBp.GetWFAuditLogs_All(bizCode, entityID);
            foreach (WFAuditLog log in logLst)
            {
                if (log.AuditorID != null
                    && !string.IsNullOrEmpty(log.AuditorID.ToString())
                    && !retList.Contains(log.AuditorID.ToString()))
                {
                    retList.Add(log.AuditorID.ToString());
                }
            }
            return retList;
        }
        #endregion

        #region 私有方法
        /// <summary>
        /// Reads the ambient TPContext, so any method that uses it needs a logged-in user context.
        /// </summary>
        private string GetCurUserID()
        {
            return TPContext.Current.User.UserID;
        }
        /// <summary>
        /// PersonName is what the abandon log records as the auditor's name.
        /// </summary>
        private string GetCurUserName()
        {
            return TPContext.Current.User.PersonName;
        }
        /// <summary>
        /// 获取工作流发送消息人
        /// </summary>
        /// <returns></returns>
        public Dictionary<SendType, MessageAddressCollection> GetDefReceivers(MessageType mType, string idrule, string entityID,string bizCode, string sendDate)
        {
            // All four send types are seeded with empty collections before anything is read, so
            // the messDict[...] lookups in the loop below always find their key.
            Dictionary<SendType, MessageAddressCollection> messDict = new Dictionary<SendType, MessageAddressCollection>();

            if (!messDict.ContainsKey(SendType.SendBySms))
            {
                MessageAddressCollection smsLst = new MessageAddressCollection();
                messDict.Add(SendType.SendBySms, smsLst);
            }
            if (!messDict.ContainsKey(SendType.SendByEmail))
            {
                MessageAddressCollection emailLst = new MessageAddressCollection();
                messDict.Add(SendType.SendByEmail, emailLst);
            }
            if (!messDict.ContainsKey(SendType.SendByMessageCenter))
            {
                MessageAddressCollection messCenterLst = new MessageAddressCollection();
                messDict.Add(SendType.SendByMessageCenter, messCenterLst);
            }
            if (!messDict.ContainsKey(SendType.SendByDalrevikMessage))
            {
                MessageAddressCollection dalrevikMessCenterLst = new MessageAddressCollection();
                messDict.Add(SendType.SendByDalrevikMessage, dalrevikMessCenterLst);
            }
            // When the cache yields no users, null is returned instead of the seeded dictionary,
            // so callers must handle null.
            var result = GetReceivers(idrule, entityID, bizCode, sendDate);

            if (result == null || result.Count == 0)
                return null;
            // Each list removes duplicates for one channel: by user ID, cloud user ID, mobile
            // number and email. When two users share a mobile number, only the first gets an SMS
            // entry, and that entry carries the first user's ID.
            List<string> mobileList = new List<string>();
            List<string> emailList = new List<string>();
            List<string> personList = new List<string>();
            List<string> cloudUserIdList = new List<string>();
            foreach (var currUser in result)
            {
                if (currUser != null)
                {
                    // The message-center entry uses the user ID both as UserId and as Address,
                    // with the user's Name as display name.
                    if (!personList.Contains(currUser.ID.ToString()))
                    {
                        personList.Add(currUser.ID.ToString());
                        MessageAddress msgAddMs = new MessageAddress();
                        msgAddMs.UserId = currUser.ID.ToString();
                        msgAddMs.Address = currUser.ID.ToString();
                        msgAddMs.DisplayName = currUser.Name;
                        if (!messDict[SendType.SendByMessageCenter].Contains(msgAddMs))
                        {
                            messDict[SendType.SendByMessageCenter].Add(msgAddMs);
                        }
                    }
                    // Users with a null CloudUserId all share one key, so only the first of them
                    // gets a Dalrevik entry.
                    if (!cloudUserIdList.Contains(currUser.CloudUserId))
                    {
                        cloudUserIdList.Add(currUser.CloudUserId);
                        // The Dalrevik entry also carries CloudUserId, and it shows the user's
                        // Code as display name where the message-center entry shows Name.
                        MessageAddress msgAddMs = new MessageAddress();
                        msgAddMs.UserId = currUser.ID.ToString();
                        msgAddMs.Address = currUser.ID.ToString();
                        msgAddMs.DisplayName = currUser.Code;
                        msgAddMs.CloudUserId = currUser.CloudUserId;
                        if (!messDict[SendType.SendByDalrevikMessage].Contains(msgAddMs))
                        {
                            messDict[SendType.SendByDalrevikMessage].Add(msgAddMs);
                        }
                    }
                    // A user with no Person record still gets message-center and Dalrevik entries
                    // but no SMS or email entry.
                    if (currUser.Person != null)
                    {
                        // Users whose mobile number is empty are skipped for SMS.
                        string mobileStr = currUser.Person.MobilePhoneNo;
                        if (!string.IsNullOrEmpty(mobileStr) && !mobileList.Contains(mobileStr))
                        {
                            mobileList.Add(mobileStr);
                            MessageAddress msgAddMs = new MessageAddress();
                            msgAddMs.Address = mobileStr;
                            msgAddMs.UserId = currUser.ID.ToString();
                            if (!messDict[SendType.SendBySms].Contains(msgAddMs))
                            {
                                messDict[SendType.SendBySms].Add(msgAddMs);
                            }
                        }
                        // The email entry shows PersonName as display name, so its label can
                        // differ from the message-center one.
                        string emailStr = currUser.Person.EmailAddr;
                        if (!string.IsNullOrEmpty(emailStr) && !emailList.Contains(emailStr))
                        {
                            emailList.Add(emailStr);
                            MessageAddress msgAddMs = new MessageAddress();
                            msgAddMs.Address = emailStr;
                            msgAddMs.DisplayName = currUser.PersonName;
                            msgAddMs.UserId = currUser.ID.ToString();
                            if (!messDict[SendType.SendByEmail].Contains(msgAddMs))
                            {
                                messDict[SendType.SendByEmail].Add(msgAddMs);
                            }

                        }
                    }
                }
            }
            return messDict;
        }

        /// <summary>
        /// Passes an empty sendDate, so it only finds cache entries that were stored with an empty
        /// send date in the key.
        /// </summary>
        [Obsolete("使用增加sendDate参数的方法")]
        public Dictionary<SendType, MessageAddressCollection> GetDefReceivers(MessageType mType, string idrule, string entityID, string bizCode)
        {
            return GetDefReceivers(mType, idrule, entityID, bizCode, "");
        }


        /// <summary>
        /// The cache name combines data source, current user ID, business code and entity ID. The
        /// key inside it combines business code, entity ID, rule ID and send date. For example,
        /// "X", "5", "r", "d" give key "X_5_r_d". A lookup made under a different logged-in user
        /// reads a different cache.
        /// </summary>
        private IList<UserDTO> GetReceivers(string ruleID, string entityID, string bizCode, string sendDate)
        {
            //用户的详细数据中有这个业务的单据ID，模拟hashtable的缓存机制，获取缓存然后转成list对象，获取的时候获取session Id的list，然后通过session获取hashtable，获取从hashtable获取人员
            string dataSource = TPContext.Current.User.DataSource;
            string userID = TPContext.Current.User.UserID;
            ICache hashCache = CacheManager.getMemoryCache("eap_wf_" + dataSource + "_" + userID + "_" + bizCode + "_" + entityID);
            string key = bizCode + "_" + entityID + "_" + ruleID + "_" + sendDate;
            // When the hashtable is missing, a warning is logged and null is returned, which makes
            // GetDefReceivers return null.
            Hashtable hasht = hashCache[key] as Hashtable;
            //有时工作流审批异步发生消息内容为空，保存日志
            if (hasht == null)
            {
                log.Warn("WFAuditService:GetReceivers:hasht is null，审批流发送消息时，从缓存获取下级审批人为空");
                return null;
            }
            // The "sessionid" entry must be an IList<string>; any other type, or a missing entry,
            // gives null. Its values are matched against the user id column below.
            IList<string> sessionIdList = hasht["sessionid"] as IList<string>;
            if (sessionIdList == null)
            {
                return null;
            }
            string sessionids = string.Empty;
            foreach (string sessionId in sessionIdList)
            {
                // Each value is wrapped as N'…' with single quotes doubled, and null becomes an
                // empty string. For example, ["a", "b'c"] becomes N'a',N'b''c' once the trailing
                // comma is trimmed.
                sessionids = sessionids + "N'" + (sessionId ?? string.Empty).Replace("'", "''") + "',";
            }
            if (!string.IsNullOrEmpty(sessionids))
            {
                sessionids = sessionids.TrimEnd(new char[]{','});
            }
            IList<UserDTO> userList = new List<UserDTO>();
            // An empty ID list skips the query and returns an empty list, not null.
            if (!string.IsNullOrEmpty(sessionids))
            {
                IUserService users = ServiceFactory.getService<IUserService>();
                // Stopped users (isstoped other than 0) are left out, and each returned user
                // carries person data for the phone and email checks.
                string strRow = " id in (" + sessionids + ") and  isstoped=0";
                userList = users.FindListWithPersonInfo(strRow);
            }

            return userList;
        }
        /// <summary>
        /// Quotes each ID the same way as GetReceivers inside an "id in (...)" condition and loads
        /// the matching records with flag 0, copying them into a new list.
        /// </summary>
        public IList<Domains.DTO> GetDTOList(List<string> entityIDList,string bizCode)
        {
            IList<Domains.DTO> ret = new List<Domains.DTO>();
            Domains.DTO dto = VoucherUtilBP.GetDTOByBizCode(bizCode);
            string condition = "id in (";
            foreach (string id in entityIDList)
            {
                condition = condition + "N'" + (id ?? string.Empty).Replace("'", "''") + "',";
            }
            condition = condition.TrimEnd(new char[] { ',' });
            condition += ")";
            foreach (Domains.DTO one in VoucherUtilBP.GetDTOList(dto,condition, 0))
            {
                ret.Add(one);
            }
            return ret;
        }
        #endregion

        /// <summary>
        /// Returns false for an empty ID or one that does not parse as an int, before any query
        /// runs. So "12" is checked against the in-process store, while "abc" or a GUID string
        /// always gives false.
        /// </summary>
        public bool ChecHasInProcess(string bizCode, string entityID)
        {
            if (string.IsNullOrEmpty(entityID))
            {
                return false;
            }
            int id;
            if (!int.TryParse(entityID, out id))
            {
                return false;
            }
            return new WFInProcessBP().CheckHasInProcess(bizCode, entityID);
        }

        /// <summary>
        /// The in-process check and log run before the deletes. After deletion the tasks are gone,
        /// but in-process records for the entity would still be found and logged with a stack
        /// trace. Tasks are deleted before audit logs, and the method returns true unless an
        /// exception is thrown.
        /// </summary>
        public bool DeleteTaskAndAuditLogs(string bizCode, object entityID)
        {
            LogWFInProcess(bizCode, entityID);
            new WFTaskBP().DeleteWFTasks(bizCode, entityID);
            new WFAuditLogBP().DeleteAuditLogs(bizCode, entityID);
            return true;
        }

        public bool CheckHasInProcess(string bizCode)
        {
            return new WFInProcessBP().CheckHasInProcess(bizCode);
        }

        /// <summary>
        /// Returns true at once when there is nothing to delete. Tasks with a null EntityID are
        /// skipped entirely, so neither their task ID nor an entity ID is collected.
        /// </summary>
        public bool DeleteTaskAndAuditLogs(string bizCode)
        {
            WFTaskBP taskBp = new WFTaskBP();
            IList<WFTask> taskList = taskBp.GetUnHandledWFTasks(bizCode);
            if (taskList == null || taskList.Count == 0)
            {
                return true;
            }
            List<string> taskIds = new List<string>();
            List<string> entityIds = new List<string>();
            foreach (WFTask task in taskList)
            {
                if (task.EntityID != null)
                {
                    taskIds.Add(task.ID.ToString());
                    // Entity IDs are lower-cased before the duplicate check, so "AB" and "ab"
                    // remove audit logs only once.
                    if (!entityIds.Contains(task.EntityID.ToString().ToLower()))
                    {
                        entityIds.Add(task.EntityID.ToString().ToLower());
                    }
                }
            }
            LogWFInProcess(taskIds);
            taskBp.DeleteWFTasks(taskIds);
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            foreach (string entityId in entityIds)
            {
                // Audit logs are removed per distinct entity, passing false as the third argument.
                auditLogBp.DeleteAuditLogs(bizCode, entityId, false);
            }
            return true;
        }

        /// <summary>
        /// Existing logs for the entity are first marked as not current. Then a new log with action
        /// code 4, the current user, the current time and IsCurrent false is added under the
        /// solution for the business code. The new log gets an empty ID.
        /// </summary>
        public bool SetAuditLogsAbandon(string bizCode, object entityID)
        {
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            auditLogBp.UpdateWFAudit_IsCurrent(bizCode, entityID, false);
            WFAuditLog auditLog = new WFAuditLog();
            auditLog.AuditAction = 4;
            auditLog.AuditorID = GetCurUserID();
            auditLog.AuditorName = GetCurUserName();
            auditLog.AuditTime = DateTime.Now;
            auditLog.BizCode = bizCode;
            auditLog.EntityID = entityID;
            auditLog.ID = string.Empty;
            auditLog.Opinion = string.Empty;
            auditLog.IsCurrent = false;
            WFSolution solution = GetWFSolution(bizCode);
            auditLog.SolutionID = solution.ID;
            auditLogBp.AddWFAuditLog(auditLog);
            return true;
        }

        /// <summary>
        /// Same as SetAuditLogsAbandon, except that the new log gets a fresh Guid, which is
        /// returned so the caller can later remove that one record with DeleteAuditLog.
        /// </summary>
        public object SetAuditLogsAbandonRetId(string bizCode, object entityID)
        {
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            auditLogBp.UpdateWFAudit_IsCurrent(bizCode, entityID, false);
            WFAuditLog auditLog = new WFAuditLog();
            auditLog.AuditAction = 4;
            auditLog.AuditorID = GetCurUserID();
            auditLog.AuditorName = GetCurUserName();
            auditLog.AuditTime = DateTime.Now;
            auditLog.BizCode = bizCode;
            auditLog.EntityID = entityID;
            auditLog.ID = Guid.NewGuid();
            auditLog.Opinion = string.Empty;
            auditLog.IsCurrent = false;
            WFSolution solution = GetWFSolution(bizCode);
            auditLog.SolutionID = solution.ID;
            auditLogBp.AddWFAuditLog(auditLog);
            return auditLog.ID;
        }

        public void DeleteAuditLog(object logID)
        {
            new WFAuditLogBP().DeleteWFAuditLog(logID);
        }

        public string GetConditionDescription(string planID)
        {
            return SerializeUtil.GetConditionDescription(planID);
        }

        /// <summary>
        /// Builds a table of three string columns. It stays empty when there are no unhandled
        /// tasks. Otherwise there is one row per audit log returned for the distinct, lower-cased
        /// entity IDs, so an entity with several logs yields several rows.
        /// </summary>
        public DataTable GetReSubmitVoucherList(string bizCode)
        {
            DataTable table = new DataTable();
            DataColumn codeColumn = new DataColumn("EntityCode");
            DataColumn userColumn = new DataColumn("SubmitUserName");
            DataColumn idColumn = new DataColumn("EntityId");
            table.Columns.Add(codeColumn);
            table.Columns.Add(userColumn);
            table.Columns.Add(idColumn);
            IList<WFTask> taskList = GetUnHandledWFTasksByBizCode(bizCode);
            if (taskList == null || taskList.Count == 0)
            {
                return table;
            }
            IList<string> entityIds = new List<string>();
            foreach (WFTask task in taskList)
            {
                if (task.EntityID != null && !entityIds.Contains(task.EntityID.ToString().ToLower()))
                {
                    entityIds.Add(task.EntityID.ToString().ToLower());
                }
            }
            foreach (WFAuditLog auditLog in new WFAuditLogBP().GetAuditLogs(bizCode, entityIds))
            {
                if (auditLog.EntityID != null)
                {
                    DataRow row = table.NewRow();
                    row["EntityCode"] = auditLog.EntityCode;
                    row["SubmitUserName"] = auditLog.AuditorName;
                    row["EntityId"] = auditLog.EntityID.ToString();
                    table.Rows.Add(row);
                }
            }
            return table;
        }

        /// <summary>
        /// Expects the dictionary from GetUnHandledTaskAndSubmitLogs, with keys "taskIds" and
        /// "auditLogIds". A missing key throws KeyNotFoundException before anything is deleted.
        /// </summary>
        public bool ClearVoucherTaskAndSubmitLogs(string bizCode, Dictionary<string, List<string>> clearId)
        {
            List<string> taskIds = clearId["taskIds"];
            IList<string> auditLogIds = clearId["auditLogIds"];
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            new WFTaskBP().DeleteWFTasks(taskIds);
            auditLogBp.DeleteAuditLogs(auditLogIds);
            return true;
        }

        /// <summary>
        /// Gathers task IDs and audit log IDs for one entity, to pair with
        /// ClearVoucherTaskAndSubmitLogs. Tasks with a null ID are skipped; every audit log
        /// returned for the entity is included.
        /// </summary>
        public Dictionary<string, List<string>> GetUnHandledTaskAndSubmitLogs(string bizCode, string entityID)
        {
            List<string> taskIds = new List<string>();
            List<string> auditLogIds = new List<string>();
            IList<string> entityIds = new List<string>();
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            entityIds.Add(entityID);
            foreach (WFTask task in new WFTaskBP().GetUnHandledWFTasksByEntityID(bizCode, entityID))
            {
                if (task.ID != null)
                {
                    taskIds.Add(task.ID.ToString());
                }
            }
            result.Add("taskIds", taskIds);
            foreach (WFAuditLog auditLog in new WFAuditLogBP().GetAuditLogs(bizCode, entityIds))
            {
                auditLogIds.Add(auditLog.ID.ToString());
            }
            result.Add("auditLogIds", auditLogIds);
            return result;
        }

        /// <summary>
        /// Audit log IDs are gathered before the tasks are deleted, and both deletes work by ID.
        /// Unlike DeleteTaskAndAuditLogs(bizCode), this path writes no in-process log.
        /// </summary>
        public bool ClearUnHandledTaskAndSubmitLogs(string bizCode)
        {
            List<string> taskIds = new List<string>();
            IList<string> auditLogIds = new List<string>();
            IList<WFTask> taskList = GetUnHandledWFTasksByBizCode(bizCode);
            IList<string> entityIds = new List<string>();
            foreach (WFTask task in taskList)
            {
                if (task.EntityID != null)
                {
                    if (!entityIds.Contains(task.EntityID.ToString().ToLower()))
                    {
                        entityIds.Add(task.EntityID.ToString().ToLower());
                    }
                    taskIds.Add(task.ID.ToString());
                }
            }
            WFAuditLogBP auditLogBp = new WFAuditLogBP();
            foreach (WFAuditLog auditLog in auditLogBp.GetAuditLogs(bizCode, entityIds))
            {
                auditLogIds.Add(auditLog.ID.ToString());
            }
            new WFTaskBP().DeleteWFTasks(taskIds);
            auditLogBp.DeleteAuditLogs(auditLogIds);
            return true;
        }

        /// <summary>
        /// Runs only the engine's BeforeAction for a submit, never Execute. The entity is loaded or
        /// templated as in Submit, and true is returned unless an exception is thrown.
        /// </summary>
        public bool BeforeSubmit(string bizCode, object entityID)
        {
            WFParameter paramObj = new WFParameter();
            paramObj.Action = WFAuditAction.Submit;
            paramObj.BizCode = bizCode;
            if (entityID != null && !string.IsNullOrWhiteSpace(entityID.ToString()))
            {
                paramObj.Entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(bizCode), entityID, 1);
            }
            else
            {
                paramObj.Entity = VoucherUtilBP.GetDTOByBizCode(bizCode);
            }
            paramObj.Entity.ID = entityID;
            new WFEngine(paramObj).BeforeAction();
            return true;
        }

        public string GetInprocessVoucher(string bizCode)
        {
            return new WFInProcessBP().GetInprocessVoucher(bizCode);
        }

        /// <summary>
        /// Status codes map as follows: "13" to in-process vouchers, "14" to the back-audit list,
        /// "15" to vouchers waiting for audit. Any other code returns an empty string.
        /// </summary>
        public string GetVoucherByStatus(string bizCode, string enumCode)
        {
            string vouchers = string.Empty;
            if (enumCode == "13")
            {
                vouchers = new WFInProcessBP().GetInprocessVoucher(bizCode);
            }
            else if (enumCode == "14")
            {
                vouchers = new WFAuditLogBP().GetBackAuditVoucher(bizCode);
            }
            else if (enumCode == "15")
            {
                vouchers = new WFTaskBP().GetWaitingToAuditVoucher(bizCode);
            }
            return vouchers;
        }

        public string GetBackAuditVoucher(string bizCode)
        {
            return new WFAuditLogBP().GetBackAuditVoucher(bizCode);
        }

        /// <summary>
        /// Workflow is on for a business code when its voucher type reports IsNeedWorkFlow.
        /// </summary>
        public bool IsEnableWF(string bizCode)
        {
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            return voucherTypeService.IsNeedWorkFlow(bizCode);
        }

        /// <summary>
        /// Always returns false, whatever the state.
        /// </summary>
        public bool IsWFExpired()
        {
            return false;
        }

        /// <summary>
        /// True only when the engine's chosen suitable next node has NodeType 2.
        /// GetSuitableNextNode is asked for a single node, not the full list.
        /// </summary>
        public bool IsLastAudit(WFParameter paramObj)
        {
            if (new WFEngine(paramObj).GetSuitableNextNode().NodeType == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses GetWFSuitableNextNode and returns false when it finds no node. Otherwise the same
        /// NodeType 2 test applies.
        /// </summary>
        public bool IsWFLastAudit(WFParameter paramObj)
        {
            WFNode nextNode = new WFEngine(paramObj).GetWFSuitableNextNode();
            if (nextNode == null)
            {
                return false;
            }
            if (nextNode.NodeType == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reloads the entity by paramObj.Entity.ID with flag 0 and throws BusinessException
        /// "WF_NoVoucherEntity" when nothing is found. The caller's paramObj.Entity is replaced by
        /// the loaded record.
        /// </summary>
        public bool IsLastAuditForWFEmail(WFParameter paramObj)
        {
            Domains.DTO entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(paramObj.BizCode), paramObj.Entity.ID, 0);
            if (entity == null)
            {
                throw new Ufida.T.EAP.ErrorInfo.BusinessException("WF_NoVoucherEntity");
            }
            paramObj.Entity = entity;
            return IsLastAudit(paramObj);
        }

        /// <summary>
        /// The engine is built from paramObj before the entity may be swapped below. The lock is
        /// taken outside the try block and is released after the reload or Execute, even if they throw.
        /// </summary>
        public void WFSubmit(WFParameter paramObj)
        {
            WFEngine engine = new WFEngine(paramObj);
            if (paramObj.AutoLock)
            {
                WFLockUtil.AddLock(paramObj);
            }
            try
            {
                // When Code is null or empty, paramObj.Entity is replaced by the record loaded by
                // its ID with flag 0.
                if (string.IsNullOrEmpty(paramObj.Entity.Code))
                {
                    paramObj.Entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(paramObj.BizCode), paramObj.Entity.ID, 0);
                }
                engine.Execute();
            }
            finally
            {
                // The release uses the same AutoLock test as the acquire, so a lock is released
                // only when one was taken.
                if (paramObj.AutoLock)
                {
                    WFLockUtil.ReleaseLock(paramObj);
                }
            }
        }

        /// <summary>
        /// Each dict comes from GetAuditInterface and holds an assembly name, a type name and a
        /// method name. The method must be public and take exactly one parameter of the DTO's
        /// runtime type. The type is created with its parameterless constructor. A null or empty
        /// dict does nothing.
        /// </summary>
        private void WFCreditControl(Dictionary<string, string> dict, Domains.DTO dto)
        {
            if (dict == null || dict.Count == 0)
            {
                return;
            }
            string nameSpace = dict["nameSpace"];
            string className = dict["className"];
            string methodName = dict["methodName"];
            try
            {
                Assembly assembly = Assembly.Load(nameSpace);
                MethodInfo method = assembly.GetType(className).GetMethod(methodName, new Type[] { dto.GetType() });
                object[] args = new object[] { dto };
                object instance = assembly.CreateInstance(className);
                method.Invoke(instance, args);
            }
            catch (Exception ex)
            {
                // MethodInfo.Invoke wraps errors thrown by the target in
                // TargetInvocationException. A BusinessException inside it is rethrown directly so
                // callers see its error code. Any other failure is logged with the inner message
                // and stack trace, then the original exception is rethrown.
                Ufida.T.EAP.ErrorInfo.BusinessException bizEx = ex.InnerException as Ufida.T.EAP.ErrorInfo.BusinessException;
                if (bizEx != null)
                {
                    throw bizEx;
                }
                Exception inner = ex.InnerException ?? ex;
                log.Warn(inner.Message + "\r\n" + inner.StackTrace);
                throw;
            }
        }

        public void WFAuditControl(WFParameter paramObj)
        {
            try
            {
                // Controls run only for an Agree action with a non-blank ControlCode. Every other
                // action, or a blank code, returns without loading anything.
                if (paramObj.Action == WFAuditAction.Agree && !string.IsNullOrWhiteSpace(paramObj.ControlCode))
                {
                    string controls = string.Empty;
                    // Builds a comma-joined control list. For example, credit control applies, the
                    // config lists HighestPrice and LowestPrice, and only HighestPrice applies at
                    // this node: the list becomes "Credit,HighestPrice".
                    if (GetCurNodeCreditControl(paramObj.BizCode, paramObj.Entity.ID))
                    {
                        controls = "Credit";
                    }
                    foreach (string control in GetWFConfigList(paramObj.BizCode))
                    {
                        if (GetCurNodeAuditControl(paramObj.BizCode, control, paramObj.Entity.ID))
                        {
                            if (!string.IsNullOrWhiteSpace(controls))
                            {
                                controls = controls + "," + control;
                            }
                            else
                            {
                                controls = control;
                            }
                        }
                    }
                    if (!string.IsNullOrWhiteSpace(controls))
                    {
                        // GetAuditInterface matches configs by substring against this joined
                        // string, so one call returns the handlers for all active controls.
                        List<Dictionary<string, string>> interfaceList = GetAuditInterface(paramObj.BizCode, controls);
                        if (interfaceList != null && interfaceList.Count > 0)
                        {
                            // The entity is loaded once with flag 2 and the same DTO is passed to
                            // every handler in order. An exception from a handler stops the loop.
                            Domains.DTO dto = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(paramObj.BizCode), paramObj.Entity.ID, 2);
                            foreach (Dictionary<string, string> dict in interfaceList)
                            {
                                WFCreditControl(dict, dto);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public void WFAudit(WFParameter paramObj, out bool isEnd)
        {
            // A warning-level entry is written at the start of every audit.
            log.Warn("审批流开始审批！");
            if (paramObj.AutoLock)
            {
                WFLockUtil.AddLock(paramObj);
            }
            try
            {
                if (string.IsNullOrEmpty(paramObj.Entity.Code))
                {
                    paramObj.Entity = VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(paramObj.BizCode), paramObj.Entity.ID, 0);
                }
                // Unlike WFSubmit, the engine is built after any entity reload. WFAuditControl
                // runs before Execute, so a control exception aborts the audit before the engine
                // changes anything. The lock is still released by the finally block.
                WFEngine engine = new WFEngine(paramObj);
                WFAuditControl(paramObj);
                engine.Execute();
                isEnd = engine.IsEnd;
                // The operation log is written only while the process continues. Its text holds
                // the entity ID, the action label and the opinion, and the module name comes from
                // the voucher type. A run that ends the process writes no log here.
                if (!isEnd)
                {
                    IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
                    IOperationLogService logService = ServiceFactory.getService<IOperationLogService>();
                    string moduleName = voucherTypeService.FindByCode(paramObj.BizCode).ModuleName;
                    StringBuilder sb = new StringBuilder();
                    sb.Append("ID=" + paramObj.Entity.ID?.ToString());
                    sb.Append("。审核动作：" + GetAuditActionStr(paramObj.Action));
                    sb.Append("。审核意见：" + paramObj.Opinion);
                    logService.AddLogInf(CommonDTO.BringType.Normal, moduleName, paramObj.BizCode, "审核", CommonDTO.Status.Success, paramObj.Entity.Code, sb.ToString(), DateTime.Now);
                }
            }
            finally
            {
                if (paramObj.AutoLock)
                {
                    WFLockUtil.ReleaseLock(paramObj);
                }
            }
        }

        /// <summary>
        /// Returns a display label for each handled action. An action not listed in the switch
        /// returns an empty string.
        /// </summary>
        private string GetAuditActionStr(WFAuditAction action)
        {
            string actionStr = string.Empty;
            switch (action)
            {
                case WFAuditAction.Submit:
                    actionStr = "提交";
                    break;
                case WFAuditAction.Agree:
                    actionStr = "通过";
                    break;
                case WFAuditAction.BackToPrevious:
                    actionStr = "不同意，退回到上一级";
                    break;
                case WFAuditAction.BackToMaker:
                    actionStr = "不同意，退回给制单人";
                    break;
                case WFAuditAction.Abandon:
                    actionStr = "弃审";
                    break;
                case WFAuditAction.ReSave:
                    actionStr = "重新保存";
                    break;
                case WFAuditAction.AbandonOnAuditing:
                    actionStr = "审批中弃审";
                    break;
            }
            return actionStr;
        }

        /// <summary>
        /// A blank control string returns an empty list. Otherwise a config matches when the
        /// control string contains its ControlType and its ControlVoucher contains bizCode followed
        /// by a comma, both compared upper-cased. For example, bizCode "SA0" looks for "SA0,",
        /// which does not match a ControlVoucher "SA01,".
        /// </summary>
        private List<Dictionary<string, string>> GetAuditInterface(string bizCode, string control)
        {
            List<Dictionary<string, string>> interfaceList = new List<Dictionary<string, string>>();
            if (string.IsNullOrWhiteSpace(control))
            {
                return interfaceList;
            }
            IMBAuditConfigService configService = ServiceFactory.getService<IMBAuditConfigService>();
            List<MobileAuditControlConfig> configList = configService.GetAllMobileAuditControlConfigs().FindAll(
                c => control.ToUpper().Contains(c.ControlType.ToUpper()) && c.ControlVoucher.ToUpper().Contains((bizCode + ",").ToUpper()));
            foreach (MobileAuditControlConfig config in configList)
            {
                Dictionary<string, string> dict = new Dictionary<string, string>();
                // ClassName must be "TypeName,AssemblyName". Part 1 is used as the assembly to
                // load and part 0 as the type. A ClassName without a comma throws
                // IndexOutOfRangeException.
                dict.Add("nameSpace", config.ClassName.Split(new char[] { ',' })[1]);
                dict.Add("className", config.ClassName.Split(new char[] { ',' })[0]);
                dict.Add("methodName", config.MethodName);
                interfaceList.Add(dict);
            }
            return interfaceList;
        }

        public IList<WFUserSelNodeInfo> GetNextAvailableNodes(WFParameter paramObj)
        {
            // Produces one WFUserSelNodeInfo per suitable node, in the engine's order.
            IList<WFNode> nodes = new WFEngine(paramObj).GetSuitableNextNodes();
            IList<WFUserSelNodeInfo> ret = new List<WFUserSelNodeInfo>();
            foreach (WFNode node in nodes)
            {
                ret.Add(ConvertToWFUserSelNodeInfo(node));
            }
            return ret;
        }

        private WFUserSelNodeInfo ConvertToWFUserSelNodeInfo(WFNode node)
        {
            // nodeCondition is always empty, and nodeType is the number converted to text.
            WFUserSelNodeInfo nodeInfo = new WFUserSelNodeInfo
            {
                nodeID = node.ID.ToString(),
                nodeTitle = node.Title,
                nodeType = node.NodeType.ToString(),
                nodeCondition = string.Empty
            };
            WFAuditUserBP auditUserBp = new WFAuditUserBP();
            // Auditors come from the node's dynamic field "AuditorIDs". If that value is not an
            // IList<WFAuditor>, the cast gives null, which is what GetUserIds receives.
            IList<WFAuditor> auditors = node.GetDynamicFieldValue("AuditorIDs") as IList<WFAuditor>;
            IList<string> userIds = auditUserBp.GetUserIds(auditors);
            nodeInfo.AuditUserNames = auditUserBp.GetUserNameList(userIds);
            return nodeInfo;
        }

        /// <summary>
        /// The string and WFParameter overloads go to different WFLockUtil methods, so a lock
        /// should be released with the same argument type that added it.
        /// </summary>
        public void AddWFLock(string entityID)
        {
            WFLockUtil.AddLock(entityID);
        }

        public void AddWFLock(WFParameter paramObj)
        {
            WFLockUtil.AddLock(paramObj);
        }

        public void ReleaseWFLock(string entityID)
        {
            WFLockUtil.ReleaseLock(entityID);
        }

        public void ReleaseWFLock(WFParameter paramObj)
        {
            WFLockUtil.ReleaseLock(paramObj);
        }

        public string GetToBeAutitSqlForMobile(string bizCode, DateTime? begin, DateTime? end)
        {
            IToBeAuditForBAP toBeAuditService = ServiceFactory.getService<IToBeAuditForBAP>();
            return toBeAuditService.GetToBeAutitSqlForMobile(bizCode, begin, end);
        }

        public Dictionary<string, string> GetToBeAutitSqlListForMobile(List<string> bizCodeLst, DateTime? begin, DateTime? end)
        {
            IToBeAuditForBAP toBeAuditService = ServiceFactory.getService<IToBeAuditForBAP>();
            return toBeAuditService.GetToBeAutitSqlListForMobile(bizCodeLst, begin, end);
        }

        public bool HasWFAuditAuth(WFParameter paramObj)
        {
            // Same rule as CheckCanAudit, but the entity ID comes from paramObj.Entity.ID.
            WFTask task = new WFTaskBP().GetLastWFTask(paramObj.BizCode, paramObj.Entity.ID, GetCurUserID());
            if (task == null || task.TaskStatus == TaskStatus.Completed)
            {
                return false;
            }
            return true;
        }

        public string GetAuditerNames(string bizCode, string entityID)
        {
            IList<WFAuditLog> logLst = GetWFAuditLogs(bizCode, entityID);
            return GetAuditNames(logLst);
        }

        public string GetAuditerNames(string entityID)
        {
            // Looks up logs by entity ID alone, without a business code.
            IList<WFAuditLog> logLst = new WFAuditLogBP().GetAuditLogs((object)entityID);
            return GetAuditNames(logLst);
        }

        /// <summary>
        /// Only logs with AuditAction 1 count, and each auditor ID appears once. The names are
        /// joined with "、" and the trailing separator is removed. For example, logs A(1), B(1),
        /// A(1), C(3) give "A、B".
        /// </summary>
        private string GetAuditNames(IList<WFAuditLog> logLst)
        {
            StringBuilder names = new StringBuilder(32);
            List<string> auditorIds = new List<string>();
            foreach (WFAuditLog auditLog in logLst)
            {
                if (auditLog.AuditAction == 1 && !auditorIds.Contains(auditLog.AuditorID.ToString()))
                {
                    names.Append(auditLog.AuditorName);
                    auditorIds.Add(auditLog.AuditorID.ToString());
                    names.Append("、");
                }
            }
            return names.ToString().TrimEnd(new char[] { '、' });
        }

        public IList<string> GetBackToPreAuditorDalrevik(string bizCode, string entityID)
        {
            IList<string> userIds = new List<string>();
            // Returns the user ID of each task found. When there are none, it falls back to the
            // entity's "makerid" field, so the result has at least one entry.
            IList<WFTask> taskList = new WFTaskBP().GetBackToPreAuditorDalrevik(bizCode, entityID);
            if (taskList.Count > 0)
            {
                foreach (WFTask task in taskList)
                {
                    userIds.Add(task.UserID.ToString());
                }
            }
            else
            {
                Domains.DTO entity = GetEntityDTOByID(bizCode, entityID);
                userIds.Add(entity.GetFieldValue("makerid").ToString());
            }
            return userIds;
        }

        public bool isWorkFlowAudit(string entityId)
        {
            // Returns the boolean WFAuditLogBP.GetWFAuditLogs gives for this entity ID.
            return new WFAuditLogBP().GetWFAuditLogs(entityId);
        }

        public IList<string> GetAuditEntityId(string bizCode, string auditor, DateTime dateStart, DateTime dateEnd)
        {
            return new WFAuditLogBP().GetAuditEntityId(bizCode, auditor, dateStart, dateEnd);
        }

        public Domains.DTO GetEntityDTOByID(string bizCode, string entityID)
        {
            // Loads with flag 0, the same flag used by IsLastAuditForWFEmail and the stub reloads
            // in WFSubmit and WFAudit.
            return VoucherUtilBP.GetDTOByID(VoucherUtilBP.GetDTOByBizCode(bizCode), entityID, 0);
        }

        public WFNode GetWFNode(object nodeID)
        {
            return new WFSolutionBP().GetWFNode(nodeID);
        }

        public void WFCreditControlOperate(List<string> bizCodes, bool isControl)
        {
            // Every business code gets its credit-control flag set. Node settings change, and the
            // cached solution is cleared so the next read sees them, only when enabling on a
            // voucher type that uses workflow. Disabling only changes the flag.
            foreach (string bizCode in bizCodes)
            {
                IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
                voucherTypeService.SetIsCreditControl(bizCode, isControl);
                if (isControl && voucherTypeService.IsNeedWorkFlow(bizCode))
                {
                    new WFSolutionBP().SetWFNodesCreditControl(bizCode);
                    IWFSolutionService solutionService = ServiceFactory.getService<IWFSolutionService>();
                    solutionService.RemoveWFSolutionCache(bizCode);
                }
            }
        }

        public void SetWFNodesCreditControl(string bizCode)
        {
            new WFSolutionBP().SetWFNodesCreditControl(bizCode);
        }

        public bool WFIsPassFirstControlNode(string bizCode, string entityId)
        {
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            // Returns false without asking the task store when credit control is off for the
            // voucher type.
            if (!voucherTypeService.IsCreditControl(bizCode))
            {
                return false;
            }
            return new WFTaskBP().WFIsPassFirstControlNode(bizCode, entityId);
        }

        public bool IsPlanContainControl(string bizCode, string planId, SearchPlanInfo searchPlan)
        {
            // A null plan is loaded by planId. The result is true when any plan item's field name
            // equals, ignoring case, a field configured for "Credit" and this business code.
            if (searchPlan == null)
            {
                searchPlan = GetSearchPlanInfo(planId);
            }
            foreach (string fieldName in GetWFConfig(bizCode, "Credit"))
            {
                foreach (SearchPlanItem item in searchPlan.SearchPlanItems)
                {
                    if (item.SearchItem.FieldName.ToString().ToLower() == fieldName.ToLower())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same test as IsPlanContainControl, but for the given control type instead of the fixed
        /// "Credit".
        /// </summary>
        public bool IsPlanContainAuditControl(string bizCode, string control, string planId, SearchPlanInfo searchPlan)
        {
            if (searchPlan == null)
            {
                searchPlan = GetSearchPlanInfo(planId);
            }
            foreach (string fieldName in GetWFConfig(bizCode, control))
            {
                foreach (SearchPlanItem item in searchPlan.SearchPlanItems)
                {
                    if (item.SearchItem.FieldName.ToString().ToLower() == fieldName.ToLower())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private SearchPlanInfo GetSearchPlanInfo(string planID)
        {
            ISearchService searchService = ServiceFactory.getService<ISearchService>();
            return searchService.GetSearchPlanInfoByID(planID);
        }

        /// <summary>
        /// Reads WorkFlow.config from disk on every call, skipping comments. It takes the service
        /// elements under wfSearchItem whose searchType equals control and whose voucherType
        /// contains bizCode followed by a comma. For example, voucherType "A,B," matches bizCode
        /// "B", and that element's fieldName is returned.
        /// </summary>
        private List<string> GetWFConfig(string bizCode, string control)
        {
            List<string> fieldNames = new List<string>();
            string configPath = Aop.Util.Constants.BaseFilePath + "config\\WorkFlow.config";
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            using (XmlReader reader = XmlReader.Create(configPath, settings))
            {
                doc.Load(reader);
            }
            XmlNode root = doc.DocumentElement;
            if (root != null)
            {
                XmlNode searchItemNode = root.SelectSingleNode("wfSearchItem");
                if (searchItemNode != null)
                {
                    foreach (XmlNode serviceNode in searchItemNode.SelectNodes("service[@searchType='" + control + "']"))
                    {
                        if (serviceNode.Attributes["voucherType"].Value.Contains(bizCode + ","))
                        {
                            fieldNames.Add(serviceNode.Attributes["fieldName"].Value);
                        }
                    }
                }
            }
            return fieldNames;
        }

        public bool WFForwardProcessor(string dataSource)
        {
            return new WFSolutionBP().WFForwardProcessor(dataSource);
        }

        /// <summary>
        /// Only consulted when credit control is on for the voucher type. The node check then runs
        /// for the current user, whose context is cast to UserInfo.
        /// </summary>
        public bool GetCurNodeCreditControl(string bizCode, object entityId)
        {
            WFSolutionBP wfSolutionBp = new WFSolutionBP();
            IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
            if (voucherTypeService.IsCreditControl(bizCode))
            {
                UserInfo user = TPContext.Current.User as UserInfo;
                return wfSolutionBp.GetCurNodeCreditControl(bizCode, entityId, user.UserID);
            }
            return false;
        }

        public void WFHighestPriceControlOperate(List<string> bizCodes, bool isControl)
        {
            // The three price wrappers differ only in the fixed control name passed to
            // WFAuditControlOperate.
            WFAuditControlOperate(bizCodes, "HighestPrice", isControl);
        }

        public void WFLowestPriceControlOperate(List<string> bizCodes, bool isControl)
        {
            WFAuditControlOperate(bizCodes, "LowestPrice", isControl);
        }

        public void WFOutSourcePriceControlOperate(List<string> bizCodes, bool isControl)
        {
            WFAuditControlOperate(bizCodes, "OutSourcePrice", isControl);
        }

        public void WFAuditControlOperate(List<string> bizCodes, string control, bool isControl)
        {
            foreach (string bizCode in bizCodes)
            {
                IVoucherTypeService voucherTypeService = ServiceFactory.getService<IVoucherTypeService>();
                IWFOptionSettingService optionService = ServiceFactory.getService<IWFOptionSettingService>();
                // The option is stored as "1" for on and "0" for off. Node settings and the cached
                // solution are refreshed only when enabling on a voucher type that uses workflow.
                optionService.Updata(bizCode, control, isControl ? "1" : "0", "0");
                if (isControl && voucherTypeService.IsNeedWorkFlow(bizCode))
                {
                    SetWFNodesAuditControl(bizCode, control);
                    IWFSolutionService solutionService = ServiceFactory.getService<IWFSolutionService>();
                    solutionService.RemoveWFSolutionCache(bizCode);
                }
            }
        }

        public void SetWFNodesAuditControl(string bizCode, string control)
        {
            new WFSolutionBP().SetWFNodesAuditControls(bizCode, control);
        }

        public bool GetCurNodeAuditControl(string bizCode, string control, object entityId)
        {
            WFSolutionBP wfSolutionBp = new WFSolutionBP();
            IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
            AccInformationDTO accInfo = accountOptionService.GetAccountInfo("IsWFPriceControl");
            // When the account option "IsWFPriceControl" is missing, blank or "0", HighestPrice
            // and LowestPrice apply exactly when the entity has no in-process record. Because
            // ChecHasInProcess treats non-numeric IDs as not in process, such IDs give true. Other
            // controls fall through to the solution check.
            if (accInfo == null || string.IsNullOrWhiteSpace(accInfo.Value) || accInfo.Value.ToString() == "0")
            {
                if (control == "HighestPrice" || control == "LowestPrice")
                {
                    if (!ChecHasInProcess(bizCode, entityId.ToString()))
                    {
                        return true;
                    }
                    return false;
                }
            }
            // The node-level check runs only when the solution enables this control for the
            // business code, and it runs for the current user.
            if (IsNeedWFAuditControl(bizCode, control))
            {
                UserInfo user = TPContext.Current.User as UserInfo;
                return wfSolutionBp.GetCurNodeAuditControl(bizCode, control, entityId, user.UserID);
            }
            return false;
        }

        /// <summary>
        /// Reads the same config as GetWFConfig and returns true on the first service element
        /// matching control, field name and business code.
        /// </summary>
        public bool IsControlField(string bizCode, string control, string fieldName)
        {
            bool isControl = false;
            string configPath = Aop.Util.Constants.BaseFilePath + "config\\WorkFlow.config";
            XmlDocument doc = new XmlDocument();
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreComments = true;
            using (XmlReader reader = XmlReader.Create(configPath, settings))
            {
                doc.Load(reader);
            }
            XmlNode root = doc.DocumentElement;
            if (root != null)
            {
                XmlNode searchItemNode = root.SelectSingleNode("wfSearchItem");
                if (searchItemNode != null)
                {
                    // Quote characters are removed from both values before they go into the quoted
                    // XPath literals. For example, "High'Price" becomes "HighPrice".
                    control = GetClear(control);
                    fieldName = GetClear(fieldName);
                    foreach (XmlNode serviceNode in searchItemNode.SelectNodes("service[@searchType='" + control + "' and @fieldName='" + fieldName + "']"))
                    {
                        if (serviceNode.Attributes["voucherType"].Value.Contains(bizCode + ","))
                        {
                            return true;
                        }
                    }
                }
            }
            return isControl;
        }

        /// <summary>
        /// Removes every single and double quote character. A null or empty string is returned
        /// unchanged.
        /// </summary>
        private string GetClear(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                str = str.Replace("'", "");
                str = str.Replace("\"", "");
            }
            return str;
        }

        public Dictionary<string, string> IsCanChangeControlOccasion(string control)
        {
            return new WFTaskBP().IsCanChangeControlOccasion(control);
        }

        public bool IsNeedWFAuditControl(string bizCode, string control)
        {
            return new WFSolutionBP().IsWFAuditContol(bizCode, control);
        }

        public List<string> GetWFConfigList(string bizCode)
        {
            return new WFSolutionBP().GetWFConfigList(bizCode);
        }

        public List<string> DeleteTaskAndAuditLogs(List<DataRow> rowList, Dictionary<string, int> sqlDict)
        {
            string bizCode = string.Empty;
            WFTaskBP taskBp = new WFTaskBP();
            foreach (DataRow row in rowList)
            {
                // Each row supplies its business code from column "parameter1". Its unhandled
                // tasks and their audit logs are cleared just as in
                // DeleteTaskAndAuditLogs(bizCode).
                bizCode = Convert.ToString(row["parameter1"]);
                IList<WFTask> taskList = taskBp.GetUnHandledWFTasks(bizCode);
                if (taskList != null && taskList.Count != 0)
                {
                    List<string> taskIds = new List<string>();
                    List<string> entityIds = new List<string>();
                    foreach (WFTask task in taskList)
                    {
                        taskIds.Add(task.ID.ToString());
                        if (!entityIds.Contains(task.EntityID.ToString().ToLower()))
                        {
                            entityIds.Add(task.EntityID.ToString().ToLower());
                        }
                    }
                    LogWFInProcess(taskIds);
                    taskBp.DeleteWFTasks(taskIds);
                    WFAuditLogBP auditLogBp = new WFAuditLogBP();
                    foreach (string entityId in entityIds)
                    {
                        auditLogBp.DeleteAuditLogs(bizCode, entityId, false);
                    }
                }
            }
            // The batch SQL in sqlDict runs only after all rows are processed, with an empty
            // StringBuilder, and its result is returned.
            return ExecuteBatchSql.ExecuteSql(new StringBuilder(), sqlDict);
        }

        public List<DepPositionUsers> GetDepPositionUsers(List<WFAuditor> models)
        {
            return new WFAuditUserBP().GetDepPositionUsers(models);
        }

        public string DeletePosition(string positionId)
        {
            return new WFAuditUserBP().DeletePosition(positionId);
        }

        public string DeletePerson(int personId)
        {
            return new WFAuditUserBP().DeletePerson(personId);
        }

        public string UpdatePersonDepPos(int personId, int departmetnId, string positionId)
        {
            return new WFAuditUserBP().UpdatePersonDepPos(personId, departmetnId, positionId);
        }

        public string DeleteOrStopUser(string userId)
        {
            return new WFAuditUserBP().DeleteOrStopUser(userId);
        }

        public string UpdateUser(string userId, object personId)
        {
            return new WFAuditUserBP().UpdateUser(userId, personId);
        }

        public void SendMsgAsync(string oldPersonId, string userId)
        {
            IUserService userService = ServiceFactory.getService<IUserService>();
            UserDTO userDto = userService.FindById(userId);
            // Nothing happens unless the user now has a person, and that person's ID differs from
            // oldPersonId.
            if (userDto.IdPerson != null && userDto.IdPerson?.ToString() != oldPersonId)
            {
                IPersonService perService = ServiceFactory.getService<IPersonService>();
                PersonDTO perDto = perService.FindById(userDto.IdPerson);
                PersonDTO oldPerDto = perService.FindById(oldPersonId);
                if (perDto != null)
                {
                    WFAuditUserBP wfBp = new WFAuditUserBP();
                    // Tasks are looked up using the new person's position and department and the
                    // old person's. Convert.ToInt32 of a null department gives 0, so a missing old
                    // person is searched with department 0 and a null position.
                    IList<WFTask> taskList = wfBp.GetNoMsgTask(perDto.Position?.Id, Convert.ToInt32(perDto.Iddepartment) , oldPerDto?.Position?.Id, Convert.ToInt32(oldPerDto?.Iddepartment) , userId);
                    foreach (var task in taskList)
                    {
                        // For each task found, a notice and a Dalrevik message go to this one
                        // user.
                        var smNotice = new AddSendMsg(task, "");
                        smNotice.SendNoticeMsg(new List<string>() { userId });
                        smNotice.SendDALREVIKMessage(new List<string>() { userId });
                    }
                }
            }

        }

        public void SendMsgAsync(int? departmentId, string positionId, string personId)
        {
            IPersonService perService = ServiceFactory.getService<IPersonService>();
            PersonDTO perDto = perService.FindById(personId);
            if (perDto != null)
            {
                int curDepartmentId = Convert.ToInt32(perDto.Iddepartment);
                // Nothing is sent when both department and position are unchanged. A null
                // departmentId never equals the person's department, so the method continues in
                // that case.
                if (curDepartmentId == departmentId)
                {
                    if (perDto.Position?.Id == positionId)
                    {
                        return;
                    }
                }
                IUserService userService = ServiceFactory.getService<IUserService>();
                // Finds the non-stopped users linked to the person, with single quotes in the ID
                // doubled.
                IList<UserDTO> userList = userService.FindList("idperson='" + (personId ?? string.Empty).Replace("'", "''") + "' and isstoped=0 ");
                if (userList.Count > 0)
                {
                    foreach (UserDTO user in userList)
                    {
                        WFAuditUserBP wfBp = new WFAuditUserBP();
                        // A null departmentId is passed as 0 via GetValueOrDefault.
                        foreach (WFTask task in wfBp.GetNoMsgTask(perDto.Position?.Id, Convert.ToInt32(perDto.Iddepartment), positionId, departmentId.GetValueOrDefault(), user.ID.ToString()))
                        {
                            var smNotice = new AddSendMsg(task, "");
                            smNotice.SendNoticeMsg(new List<string>() { user.ID.ToString() });
                            smNotice.SendDALREVIKMessage(new List<string>() { user.ID.ToString() });
                        }
                    }
                }
            }
        }

        public bool ExistUserByDepPosition(int? departmentId, string positionId)
        {
            // Builds a single department/position auditor and reports whether any user ID resolves
            // from it.
            List<WFAuditor> auditors = new List<WFAuditor>() { new WFAuditor(departmentId, positionId) };
            return new WFAuditUserBP().GetUserIdsByDepPosition(auditors).Count > 0;
        }

        public string BeforeDeleteDepartment(int departmentId)
        {
            return new WFAuditUserBP().BeforeDeleteDepartment(departmentId);
        }

        /// <summary>
        /// 转单回过程中点击保存重新审批
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool CanReSave(string bizCode, string entityId, string userId)
        {
            return new WFTaskBP().CanReSave(bizCode, entityId, userId);            
        }

        /// <summary>
        /// 判断当前登录人是否可以单据审批中弃审
        /// </summary>
        /// <param name="bizCode"></param>
        /// <param name="entityId"></param>
        /// <param name="userId"></param>
        /// <returns></returns>
        public bool CanAbandonOnAuditing(string bizCode, string entityId, string userId)
        {
            // WFTaskBP.CanAbandonOnAudting takes the entity ID before the business code, the
            // reverse of this method's parameter order.
            return new WFTaskBP().CanAbandonOnAudting(entityId, bizCode, userId);            
        }

        /// <summary>
        /// 转单回过程中保存自动审批
        /// </summary>
        /// <param name="dto"></param>
        /// <param name="bizCode"></param>
        public void WFReSave(Domains.DTO dto, string bizCode)
        {
            // Runs a ReSave through WFAudit. Opinion, ControlCode and AutoLock are left at their
            // defaults, and the end flag is discarded.
            WFParameter paramObj = new WFParameter
            {
                Action = WFAuditAction.ReSave,
                Entity = dto,
                BizCode = bizCode
            };
            this.WFAudit(paramObj, out bool isEnd);
        }

        public List<string> GetInProcess(string bizCode, List<string> ids)
        {
            List<string> inProcessIds = new WFInProcessBP().GetInProcess(bizCode);
            // Enumerable.Intersect keeps the order of ids, removes duplicates and compares strings
            // exactly. For example, ids ["1","2","2","5"] with in-process ["2","5"] give
            // ["2","5"].
            return ids.Intersect(inProcessIds).ToList();
        }

        private void LogWFInProcess(string bizCode, object entityId)
        {
            try
            {
                // A null entity ID is passed on as null.
                string entityIdStr = entityId != null ? entityId.ToString() : null;
                if (new WFInProcessBP().CheckHasInProcess(bizCode, entityIdStr))
                {
                    log.Warn("wftask删除，但wfinprocess 还存在！" + bizCode + " " + entityIdStr);
                    // Builds the call stack as "DeclaringType.Method >> " for each frame, so the
                    // warning shows which caller deleted tasks while an in-process record
                    // remained.
                    StackTrace stackTrace = new StackTrace();
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < stackTrace.FrameCount; i++)
                    {
                        MethodBase method = stackTrace.GetFrame(i).GetMethod();
                        if (method != null)
                        {
                            string frame = method.DeclaringType?.FullName + "." + method.ToString();
                            sb.Append(frame + " >> ");
                        }
                    }
                    log.Warn(string.Format("调用堆栈是：{0}", sb));
                }
            }
            catch (Exception ex)
            {
                // Any exception in this diagnostic is logged and swallowed, so it never stops the
                // deletion that follows.
                log.Error("LogWFInProcess", ex);
            }
        }

        private void LogWFInProcess(List<string> taskIds)
        {
            try
            {
                // Returns early on a null or empty list, so no in-process query runs.
                if (taskIds == null || taskIds.Count == 0)
                {
                    return;
                }
                List<string> inProcessIds = new WFInProcessBP().GetInProcess(taskIds);
                // In-process IDs are joined with "|" for the warning, which is written only when
                // at least one exists.
                string inProcessStr = string.Join("|", inProcessIds);
                if (inProcessIds.Count > 0)
                {
                    log.Warn("wftask删除，但wfinprocess 还存在！" + inProcessStr);
                    StackTrace stackTrace = new StackTrace();
                    StringBuilder sb = new StringBuilder();
                    for (int i = 0; i < stackTrace.FrameCount; i++)
                    {
                        MethodBase method = stackTrace.GetFrame(i).GetMethod();
                        if (method != null)
                        {
                            string frame = method.DeclaringType?.FullName + "." + method.ToString();
                            sb.Append(frame + " >> ");
                        }
                    }
                    log.Warn(string.Format("调用堆栈是：{0}", sb));
                }
            }
            catch (Exception ex)
            {
                log.Error("LogWFInProcess", ex);
            }
        }
    }
}
