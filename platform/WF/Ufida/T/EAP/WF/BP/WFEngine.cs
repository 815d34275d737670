/*
 * Carries out one approval action on one voucher, described by a WFParameter. It loads the
 * approval solution for the voucher type once, finds the next node from the solution's routes, and
 * writes logs, tasks and the in-process mark through the BP classes. Execute fixes the order of
 * these steps, and GetSuitableNextNode is public so callers can check before acting. AddSendMsg
 * records a task notification's recipients in a memory cache. WFLockUtil keeps a process-wide set
 * of voucher keys. VoucherUtilBP and VoucherDTOInfo load voucher DTOs by type code, id or code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.WF.BE;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.EAP.WF.BP
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 审批引擎（最简形式）：提交时从开始节点走到下一节点，给节点的每位审批人生成待办任务并标记单据在审；
    /// 同意时完成当前用户在该节点的任务（同节点其余任务随之完成），走到下一节点，到结束节点即审批结束；
    /// 退回（上一级或制单人）时关闭待办、撤去在审标记；弃审见 GiveUp。路线条件不作判断：一个节点有多条出路时，须选定下一节点。
    /// </summary>
    public class WFEngine
    {
        private readonly WFParameter param;
        /// <summary>
        /// Loaded on first use by the Solution property and kept for the engine's life, so one
        /// engine works on one solution object.
        /// </summary>
        private WFSolution solution;

        public WFEngine(WFParameter paramObj)
        {
            param = paramObj;
        }

        /// <summary>审批已走到结束节点</summary>
        public bool IsEnd { get; private set; }

        private string EntityID { get { return Convert.ToString(param.Entity.ID); } }

        private string UserID { get { return TPContext.Current.User.UserID; } }

        private WFSolution Solution
        {
            get
            {
                if (solution == null) solution = new WFSolutionBP().GetWFSolutionByBizCode(param.BizCode);
                // When no solution exists the field stays null, so every later access queries
                // again and throws WF_NoWFSolution again.
                if (solution == null) throw new BusinessException("WF_NoWFSolution");
                return solution;
            }
        }

        /// <summary>提交前的检查：有方案、有且只有一个可走的下一节点</summary>
        public void BeforeAction()
        {
            // Called only for the exceptions the next-node checks throw; the node it finds is
            // discarded.
            GetSuitableNextNode();
        }

        public void Execute()
        {
            // Abandon needs no task and writes no log here, so it branches off before those steps.
            if (param.Action == WFAuditAction.Abandon)
            {
                GiveUp();
                return;
            }
            WFTaskBP taskBp = new WFTaskBP();
            WFTask task = null;
            if (param.Action != WFAuditAction.Submit)
            {
                task = taskBp.GetUnHandledWFTask(param.BizCode, EntityID, UserID);
                // Every action except Submit needs an unhandled task of the current user on this
                // voucher.
                if (task == null) throw new BusinessException("WF_NoAuditAuthority");
            }
            WFAuditLogBP logBp = new WFAuditLogBP();
            // A new submission first marks earlier logs as not current, and only the submit log is
            // written as current, so the current logs start at the latest submission.
            if (param.Action == WFAuditAction.Submit) logBp.UpdateWFAudit_IsCurrent(param.BizCode, EntityID, false);
            WFAuditLog log = new WFAuditLog
            {
                SolutionID = Solution.ID, BizCode = param.BizCode, EntityID = EntityID, EntityCode = param.Entity.Code, Opinion = param.Opinion,
                AuditAction = (int)param.Action, AuditorID = UserID, AuditorName = TPContext.Current.User.Name, AuditTime = DateTime.Now, IsCurrent = param.Action == WFAuditAction.Submit
            };
            // The log is written before the node steps; CloseTasks later stores log.ID on the
            // user's task.
            logBp.AddWFAuditLog(log);
            WFInProcessBP inProcessBp = new WFInProcessBP();
            switch (param.Action)
            {
                case WFAuditAction.Submit:
                    WFNode first = GetSuitableNextNode();
                    // A route straight from start to end finishes approval at once: IsEnd is set
                    // and the method returns before the in-process mark, the tasks and
                    // ClearAuditRoutes.
                    if (first.NodeType == (int)WFNodeType.End) { IsEnd = true; return; }
                    // The in-process mark is added only when missing, so a resubmission does not
                    // add a second one.
                    if (!inProcessBp.CheckHasInProcess(param.BizCode, EntityID))
                        inProcessBp.AddWFInProcess(new WFInProcess { BizCode = param.BizCode, EntityID = EntityID, EntityCode = param.Entity.Code });
                    AddTasks(first, Solution.WFNodes.First(n => n.NodeType == (int)WFNodeType.Start).ID, log);
                    break;
                case WFAuditAction.Agree:
                case WFAuditAction.ReSave:
                    // The next node must be found before CloseTasks. GetSuitableNextNodes finds
                    // the current node through this user's unhandled task, which is no longer
                    // unhandled once closed, so after closing it would throw
                    // WF_NoNextNodeException.
                    WFNode next = GetSuitableNextNode();
                    CloseTasks(task, TaskStatus.Agree, log);
                    if (next.NodeType == (int)WFNodeType.End)
                    {
                        IsEnd = true;
                        inProcessBp.DeleteWFInProces(param.BizCode, EntityID);
                    }
                    else AddTasks(next, task.NodeID, log);
                    break;
                case WFAuditAction.BackToPrevious:
                case WFAuditAction.BackToMaker:
                    // Both back actions close the node's tasks with DisAgree and remove the
                    // in-process mark, and create no new tasks.
                    CloseTasks(task, TaskStatus.DisAgree, log);
                    inProcessBp.DeleteWFInProces(param.BizCode, EntityID);
                    break;
                default:
                    throw new BusinessException("WF_NotSupportedAction", param.Action);
            }
            taskBp.ClearAuditRoutes(param.BizCode, EntityID);
        }

        /// <summary>
        /// 弃审：审批已走完的单据没有待办，谁可弃审由调用方判断；审批记录记一条弃审，此前的记录不再是当前的
        /// （IWFAuditService.SetAuditLogsAbandon），单据可重新提交。仍在审批中的单据不是此动作（WF_NotSupportedAction）。
        /// </summary>
        private void GiveUp()
        {
            // Abandon is refused while the voucher is still in process, so only a voucher with no
            // in-process mark reaches SetAuditLogsAbandon.
            if (new WFInProcessBP().CheckHasInProcess(param.BizCode, EntityID)) throw new BusinessException("WF_NotSupportedAction", param.Action);
            ServiceFactory.getService<IWFAuditService>().SetAuditLogsAbandon(param.BizCode, EntityID);
        }

        /// <summary>当前用户的任务记为同意/不同意，同节点其余待办随之完成</summary>
        private void CloseTasks(WFTask task, TaskStatus status, WFAuditLog log)
        {
            WFTaskBP taskBp = new WFTaskBP();
            // Only unhandled tasks on the node of the user's task are touched. E.g. with auditors
            // A, B and C on a node and B agreeing, B gets Agree and the log ID, while A and C get
            // Completed.
            foreach (WFTask t in taskBp.GetUnHandledWFTasks(param.BizCode, EntityID, Convert.ToString(task.NodeID)))
            {
                t.TaskStatus = Equals(t.ID, task.ID) ? status : TaskStatus.Completed;
                if (Equals(t.ID, task.ID)) t.AuditLogID = log.ID;
                taskBp.UpdateWFTask(t);
            }
        }

        /// <summary>节点的每位审批人一条待办，并通知他们</summary>
        private void AddTasks(WFNode node, object preNodeID, WFAuditLog log)
        {
            WFTaskBP taskBp = new WFTaskBP();
            // One task per performer: UserID takes PerformerValue for every performer type, and
            // AuditorType and DepartmentId are kept so the types can be told apart.
            foreach (WFPerformer p in node.Performers)
            {
                WFTask t = new WFTask
                {
                    BizCode = param.BizCode, EntityID = EntityID, EntityCode = param.Entity.Code, NodeID = node.ID, PreNodeID = preNodeID,
                    UserID = p.PerformerValue, AuditorType = p.PerformerType, DepartmentId = p.DepartmentId, TaskStatus = TaskStatus.UnHandled, CreateTime = DateTime.Now
                };
                taskBp.AddWFTask(t);
                // MsgRuleID is set after the task is saved; AddSendMsg reads it to build the cache
                // key.
                t.SetDynamicFieldValue("MsgRuleID", Convert.ToString(node.MsgRuleID));
                // The recipient list holds all of the node's auditors, not just this performer,
                // and the cache key is the same on every pass, so each pass rewrites the same
                // entry with the same list.
                new AddSendMsg(t, "").SendNoticeMsg(new WFAuditUserBP().GetUserIds(Auditors(node)).ToList());
            }
        }

        /// <summary>下一节点；没有时抛 WF_NoNextNodeException，有多个而未选定时抛 WF_MoreNextNodeException，节点无审批人时抛 WF_NoAuditorExceptiont</summary>
        public WFNode GetSuitableNextNode()
        {
            IList<WFNode> nodes = GetSuitableNextNodes();
            // SelNextNodeID narrows the candidates by string id. E.g. with routes to nodes 5 and
            // 7, choosing "7" leaves one node, and with no choice the two nodes throw
            // WF_MoreNextNodeException.
            if (!string.IsNullOrEmpty(param.SelNextNodeID)) nodes = nodes.Where(n => Convert.ToString(n.ID) == param.SelNextNodeID).ToList();
            if (nodes.Count == 0) throw new BusinessException("WF_NoNextNodeException");
            if (nodes.Count > 1) throw new BusinessException("WF_MoreNextNodeException");
            // An end node needs no performers; any other node must have at least one.
            if (nodes[0].NodeType != (int)WFNodeType.End && nodes[0].Performers.Count == 0) throw new BusinessException("WF_NoAuditorExceptiont");
            return nodes[0];
        }

        /// <summary>同 GetSuitableNextNode，找不到合适的节点时为 null</summary>
        public WFNode GetWFSuitableNextNode()
        {
            // Any BusinessException, including a missing solution, becomes null.
            try { return GetSuitableNextNode(); }
            catch (BusinessException) { return null; }
        }

        /// <summary>当前节点（提交时为开始节点，审批时为当前用户待办所在节点）出路所到的节点，带动态字段 AuditorIDs（审批人）</summary>
        public IList<WFNode> GetSuitableNextNodes()
        {
            object current;
            if (param.Action == WFAuditAction.Submit) current = Solution.WFNodes.First(n => n.NodeType == (int)WFNodeType.Start).ID;
            else
            {
                WFTask task = new WFTaskBP().GetUnHandledWFTask(param.BizCode, EntityID, UserID);
                // When this user has no unhandled task the list is empty, which
                // GetSuitableNextNode reports as WF_NoNextNodeException.
                if (task == null) return new List<WFNode>();
                current = task.NodeID;
            }
            // Ids are compared as strings, so numeric and text ids match. A route whose target
            // node is absent is dropped, and two routes to one node list that node twice.
            List<WFNode> nodes = Solution.WFRoutes.Where(r => Equals(Convert.ToString(r.CurNodeID), Convert.ToString(current)))
                .Select(r => Solution.WFNodes.FirstOrDefault(n => Convert.ToString(n.ID) == Convert.ToString(r.NextNodeID))).Where(n => n != null).ToList();
            // AuditorIDs is set on the node objects of the solution held by this engine, so later
            // calls see the value too.
            foreach (WFNode node in nodes) node.SetDynamicFieldValue("AuditorIDs", Auditors(node));
            return nodes;
        }

        private static IList<WFAuditor> Auditors(WFNode node)
        {
            // Department-job performers carry both department and value; every other type carries
            // only its value.
            return node.Performers.Select(p => p.PerformerType == (int)WFPerformerType.DepartmentJob ? new WFAuditor(p.DepartmentId, p.PerformerValue) : new WFAuditor(p.PerformerValue)).ToList();
        }
    }

    /// <summary>
    /// 审批通知：把收件的用户记入内存缓存 eap_wf_{数据源}_{用户}_{单据类型}_{单据}（键 {单据类型}_{单据}_{消息规则}_，值 Hashtable 的 "sessionid"），
    /// 消息中心按消息规则取收件人时由 IDefReceiverService.GetDefReceivers 读出。
    /// </summary>
    public class AddSendMsg
    {
        private readonly WFTask task;
        private readonly string sendDate;

        public AddSendMsg(WFTask task, string sendDate)
        {
            this.task = task;
            this.sendDate = sendDate;
        }

        public void SendNoticeMsg(List<string> userIds)
        {
            UserInfo user = TPContext.Current.User;
            // The cache is named by data source, sending user, voucher type and voucher, so each
            // sender has one cache per voucher.
            ICache cache = CacheManager.getMemoryCache("eap_wf_" + user.DataSource + "_" + user.UserID + "_" + task.BizCode + "_" + task.EntityID);
            // With the empty sendDate that AddTasks passes, the key ends in an underscore, e.g.
            // SA_15_3_ for type SA, voucher 15 and rule 3. A later write with the same key
            // replaces the earlier list.
            cache[task.BizCode + "_" + task.EntityID + "_" + task.GetDynamicFieldValue("MsgRuleID") + "_" + sendDate] = new Hashtable { { "sessionid", userIds } };
        }

        /// <summary>同 SendNoticeMsg：收件人同一份</summary>
        public void SendDALREVIKMessage(List<string> userIds)
        {
            SendNoticeMsg(userIds);
        }
    }

    /// <summary>单据的审批锁：同一单据同一时间只能有一个审批在进行</summary>
    public static class WFLockUtil
    {
        /// <summary>
        /// Static, so one set is shared by all engines and threads in the process; it does not span
        /// processes.
        /// </summary>
        private static readonly HashSet<string> Locks = new HashSet<string>();

        public static void AddLock(string entityID)
        {
            // HashSet.Add returns false for a key already held, which becomes WF_VoucherLocked.
            // The check and the add happen under one lock, so two threads cannot both take the
            // same key.
            lock (Locks)
                if (!Locks.Add(entityID)) throw new BusinessException("WF_VoucherLocked", entityID);
        }

        /// <summary>
        /// The key is BizCode_EntityID, e.g. SA_15. The string overloads take the key as given, so
        /// adding and releasing must use the same form.
        /// </summary>
        public static void AddLock(WFParameter paramObj) { AddLock(paramObj.BizCode + "_" + paramObj.Entity.ID); }

        public static void ReleaseLock(string entityID)
        {
            // Removing a key that is not held has no effect.
            lock (Locks) Locks.Remove(entityID);
        }

        public static void ReleaseLock(WFParameter paramObj) { ReleaseLock(paramObj.BizCode + "_" + paramObj.Entity.ID); }
    }

    /// <summary>
    /// 单据类型的 DTO（SM_VoucherType.DtoName）。GetDTOByBizCode 的结果既当 DTO 用（空单据）也当 Type 用（单据的类型），两者皆可隐式转换。
    /// </summary>
    public static class VoucherUtilBP
    {
        public static VoucherDTOInfo GetDTOByBizCode(string bizCode)
        {
            return new VoucherDTOInfo(VoucherUtilBE.GetDTOInstanceByBizCode(bizCode));
        }

        /// <summary>
        /// A VoucherDTOInfo converts implicitly to both DTO and Type, so a call with one would be
        /// ambiguous between those overloads; this overload sends it down the DTO path.
        /// </summary>
        public static DTO GetDTOByID(VoucherDTOInfo dto, object id, int standLevel) { return GetDTOByID((DTO)dto, id, standLevel); }

        /// <summary>
        /// Needs a type with a public parameterless constructor; a fresh instance is passed on in
        /// place of a loaded DTO.
        /// </summary>
        public static DTO GetDTOByID(Type dtoType, object id, int standLevel) { return GetDTOByID((DTO)Activator.CreateInstance(dtoType), id, standLevel); }

        public static DTO GetDTOByID(DTO dto, object id, int standLevel)
        {
            return PersistUtil.GetDTOByID(dto, id, standLevel);
        }

        public static DTO GetDTOByCode(string bizCode, string code)
        {
            // The wrapper converts implicitly to the parameter type SearchByCode takes.
            return new NewDTOPersister().SearchByCode(GetDTOByBizCode(bizCode), code);
        }

        public static IList GetDTOList(DTO dto, string whereSql, int standLevel)
        {
            return PersistUtil.GetDTOList(dto, whereSql, standLevel);
        }
    }

    public sealed class VoucherDTOInfo
    {
        private readonly DTO dto;

        public VoucherDTOInfo(DTO dto) { this.dto = dto; }

        public static implicit operator DTO(VoucherDTOInfo info) { return info.dto; }

        /// <summary>
        /// Gives the runtime type of the wrapped DTO; a null DTO makes this conversion throw
        /// NullReferenceException.
        /// </summary>
        public static implicit operator Type(VoucherDTOInfo info) { return info.dto.GetType(); }
    }
}
