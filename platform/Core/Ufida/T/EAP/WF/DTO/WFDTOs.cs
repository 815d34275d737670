/*
 * Data shapes for approval workflow. They cover a solution per voucher kind with its nodes and
 * routes, each node's performers, and the runtime rows for tasks, the audit log and vouchers in
 * process, each mapped to its table by a Table attribute. Further classes carry computed routes,
 * task users and the parameters of one approval action. Several enums give two names the same
 * number, so stored columns match by number, and turning a number back into a name may give either
 * alias.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.WF.DTO
{
    /// <summary>审批方案：一种单据（BizCode）的节点与路线</summary>
    [Serializable, Table("eap_WFSolution")]
    public class WFSolution : Ufida.T.EAP.Domains.DTO
    {
        public string BizCode { get; set; }
        public string Title { get; set; }
        public string CreateUserID { get; set; }
        public DateTime CreateTime { get; set; }
        public string UpdatedBy { get; set; }
        public DateTime Updated { get; set; }
        /// <summary>
        /// Both lists start empty, not null.
        /// </summary>
        public List<WFNode> WFNodes { get; set; } = new List<WFNode>();
        public List<WFRoute> WFRoutes { get; set; } = new List<WFRoute>();
    }

    /// <summary>审批节点（NodeType：0 开始，1 审批，2 结束）与其审批人</summary>
    [Serializable, Table("eap_WFNode")]
    public class WFNode : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// SolutionID and the other ID links in this file are typed object. Compare them with
        /// Equals: == on two boxed ints compares references and is false even for equal numbers.
        /// </summary>
        public object SolutionID { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// An int holding a WFNodeType value: 0 Start, 1 Audit, 2 End.
        /// </summary>
        public int NodeType { get; set; }
        public object MsgRuleID { get; set; }
        public object MailRuleID { get; set; }
        public bool CanFinal { get; set; }
        public bool CreditControl { get; set; }
        public bool HighestPriceControl { get; set; }
        public bool LowestPriceControl { get; set; }
        public bool OutSourcePriceControl { get; set; }
        public List<WFPerformer> Performers { get; set; } = new List<WFPerformer>();
    }

    /// <summary>节点间的路线（ConditionPlanID：路线条件的查询方案）</summary>
    [Serializable, Table("eap_WFRoute")]
    public class WFRoute : Ufida.T.EAP.Domains.DTO
    {
        public object SolutionID { get; set; }
        /// <summary>
        /// CurNodeID and NextNodeID make one directed edge between two nodes, so a node with
        /// several outgoing routes has one WFRoute row per route.
        /// </summary>
        public object CurNodeID { get; set; }
        public object NextNodeID { get; set; }
        public object ConditionPlanID { get; set; }
    }

    /// <summary>节点的审批人：PerformerType 0 用户（PerformerValue 为用户 ID），2 部门岗位（岗位 ID）</summary>
    [Serializable, Table("eap_WFPerformer")]
    public class WFPerformer : Ufida.T.EAP.Domains.DTO
    {
        public object NodeID { get; set; }
        /// <summary>
        /// An int holding a WFPerformerType value: 0 for a user, 2 for a department job; the number
        /// 1 has no name.
        /// </summary>
        public int PerformerType { get; set; }
        public string PerformerValue { get; set; }
        public int? DepartmentId { get; set; }
    }

    /// <summary>待办任务：节点上一位审批人的一件单据</summary>
    [Serializable, Table("eap_WFTask")]
    public class WFTask : Ufida.T.EAP.Domains.DTO
    {
        public string BizCode { get; set; }
        public object EntityID { get; set; }
        public string EntityCode { get; set; }
        public object NodeID { get; set; }
        public object PreNodeID { get; set; }
        public object UserID { get; set; }
        public int AuditorType { get; set; }
        public int? DepartmentId { get; set; }
        /// <summary>
        /// Resolves to the TaskStatus enum declared in this namespace, which takes precedence over
        /// any imported type of the same name.
        /// </summary>
        public TaskStatus TaskStatus { get; set; }
        public object AuditLogID { get; set; }
        public int? AbandonStatus { get; set; }
        public DateTime CreateTime { get; set; }
        public string UserName { get; set; }
    }

    /// <summary>审批日志：提交、同意、不同意……</summary>
    [Serializable, Table("eap_WFAuditLog")]
    public class WFAuditLog : Ufida.T.EAP.Domains.DTO
    {
        public object SolutionID { get; set; }
        public string BizCode { get; set; }
        public object EntityID { get; set; }
        public string EntityCode { get; set; }
        public string Opinion { get; set; }
        /// <summary>
        /// An int holding a WFAuditAction number, for example 1 for Agree; its aliases Audited and
        /// Agree store the same 1.
        /// </summary>
        public int AuditAction { get; set; }
        public object AuditorID { get; set; }
        public string AuditorName { get; set; }
        public DateTime AuditTime { get; set; }
        public bool IsCurrent { get; set; }
    }

    /// <summary>在审单据的标记</summary>
    [Serializable, Table("eap_WFInProcess")]
    public class WFInProcess : Ufida.T.EAP.Domains.DTO
    {
        public string BizCode { get; set; }
        public object EntityID { get; set; }
        public string EntityCode { get; set; }
    }

    /// <summary>审批日志的一行（审批进度）</summary>
    [Serializable]
    public class WFAuditInfo
    {
        public string Title { get; set; }
        public int AuditAction { get; set; }
        public string Auditor { get; set; }
        public string AuditDate { get; set; }
        public string Opinion { get; set; }
        /// <summary>
        /// UserId is an int here, while WFAuditor.UserId and WFAuditTaskUser.UserId are strings, so
        /// values must be converted between them.
        /// </summary>
        public int UserId { get; set; }
        public string Action { get; set; }
        public string Status { get; set; }
    }

    /// <summary>审批人：用户，或部门下的岗位</summary>
    [Serializable]
    public class WFAuditor
    {
        /// <summary>
        /// The empty constructor leaves AuditorType at 0, which is AuditorTypes.User, with no
        /// UserId.
        /// </summary>
        public WFAuditor() { }
        /// <summary>
        /// This form sets AuditorType to User and leaves DepartmentId and PositionId null.
        /// </summary>
        public WFAuditor(string userId) { AuditorType = (int)AuditorTypes.User; UserId = userId; }
        /// <summary>
        /// This form sets AuditorType to Position and leaves UserId null; departmentId may itself
        /// be null.
        /// </summary>
        public WFAuditor(int? departmentId, string positionId) { AuditorType = (int)AuditorTypes.Position; DepartmentId = departmentId; PositionId = positionId; }
        public int AuditorType { get; set; }
        public string UserId { get; set; }
        public int? DepartmentId { get; set; }
        public string PositionId { get; set; }
    }

    [Serializable]
    public class DepPositionUsers
    {
        public int DepartmentId { get; set; }
        public string PositionId { get; set; }
        /// <summary>
        /// Starts empty, not null.
        /// </summary>
        public List<string> UserIds { get; set; } = new List<string>();
    }

    /// <summary>审批线路的计算：节点上的任务人</summary>
    [Serializable]
    public class WFAuditTaskUser
    {
        public int TaskId { get; set; }
        public string UserId { get; set; }
        public int? AuditAction { get; set; }
        /// <summary>
        /// In WFTaskStatus, UnHandled and Active are both 0, so a status of 0 may print as either
        /// name.
        /// </summary>
        public WFTaskStatus Status { get; set; }
        public WFAuditor Auditor { get; set; }
        public int? AuditLogId { get; set; }
    }

    [Serializable]
    public class WFAuditNode
    {
        public int Id { get; set; }
        public string NodeId { get; set; }
        public string PreNodeId { get; set; }
        public bool AbandonNode { get; set; }
        /// <summary>
        /// Starts empty, not null, as does TaskUsers on WFAuditRoute.
        /// </summary>
        public List<WFAuditTaskUser> TaskUsers { get; set; } = new List<WFAuditTaskUser>();
    }

    [Serializable]
    public class WFAuditRoute
    {
        public int Id { get; set; }
        public string CurNodeId { get; set; }
        public string PreNodeId { get; set; }
        public bool IsGoing { get; set; }
        public bool CanAbandon { get; set; }
        public string AgreePreNodeId { get; set; }
        public int AgreeRootId { get; set; }
        public int? AgreePreRootId { get; set; }
        public List<WFAuditTaskUser> TaskUsers { get; set; } = new List<WFAuditTaskUser>();
    }

    [Serializable]
    public class WFAuditAgreeRoute
    {
        public int OrderId { get; set; }
        public string NodeId { get; set; }
        public string NextNodeId { get; set; }
        public bool IsLast { get; set; }
    }

    /// <summary>任务状态（eap_wftask.TaskStatus；AuditAction 同值）</summary>
    public enum WFTaskStatus { UnHandled = 0, Active = 0, Agree = 1, DisAgree = 2, Completed = 3 }

    /// <summary>
    /// WFPerformerType, AuditorTypes and AuditorType share the numbers 0 and 2, so a cast between
    /// them maps 0 to User and 2 to DepartmentJob or Position.
    /// </summary>
    public enum WFPerformerType { User = 0, DepartmentJob = 2 }

    public enum AuditorTypes { User = 0, Position = 2 }

    /// <summary>
    /// AuditorType has the same values as AuditorTypes. The AuditorType properties on WFTask and
    /// WFAuditor are ints, not this enum.
    /// </summary>
    public enum AuditorType { User = 0, Position = 2 }
}

namespace Ufida.T.EAP.WF.DTO
{
    /// <summary>审批动作（审批日志 AuditAction 同值）；Audited/Reject/Return/GiveUp 为接口里的别名</summary>
    public enum WFAuditAction
    {
        /// <summary>
        /// These numbers are the ones stored in WFAuditLog.AuditAction, so existing members must
        /// keep their values.
        /// </summary>
        Submit = 0, Agree = 1, BackToPrevious = 2, BackToMaker = 3, Abandon = 4, ReSave = 5, AbandonOnAuditing = 6, Forward = 7,
        /// <summary>
        /// Audited, Reject, Return, GiveUp and SUBMIT repeat 1, 2, 3, 4 and 0. Reject ==
        /// BackToPrevious is therefore true, and a switch cannot list both names of one value as
        /// separate cases.
        /// </summary>
        Audited = 1, Reject = 2, Return = 3, GiveUp = 4, SUBMIT = 0
    }

    /// <summary>
    /// The same numbers that WFNode.NodeType stores as an int.
    /// </summary>
    public enum WFNodeType { Start = 0, Audit = 1, End = 2 }

    public enum WFProcessStatus { RunningNotCompleted, Completed }
}

namespace Ufida.T.EAP.WF.DTO
{
    /// <summary>待办任务的状态（eap_wftask.TaskStatus）</summary>
    public enum TaskStatus { UnHandled = 0, Agree = 1, DisAgree = 2, Completed = 3 }

    /// <summary>一次审批动作的参数</summary>
    [Serializable]
    public class WFParameter
    {
        /// <summary>
        /// Aliases name the same action here, so Audited behaves as Agree and Reject as
        /// BackToPrevious.
        /// </summary>
        public WFAuditAction Action { get; set; }
        public string BizCode { get; set; }
        public Ufida.T.EAP.Domains.DTO Entity { get; set; }
        public string Opinion { get; set; }
        /// <summary>
        /// SelNextNodeID is a string here but object in WFAuditItemInfo, so copying from one to the
        /// other needs a conversion.
        /// </summary>
        public string SelNextNodeID { get; set; }
        public bool AutoLock { get; set; }
        public string ControlCode { get; set; }
        public int ClientFlag { get; set; }
    }

    /// <summary>审批界面交来的审批信息</summary>
    [Serializable]
    public class WFAuditItemInfo
    {
        public WFAuditAction Action { get; set; }
        public string Opinion { get; set; }
        public object SelNextNodeID { get; set; }
    }

    /// <summary>可选的下一节点与其审批人</summary>
    [Serializable]
    public class WFUserSelNodeInfo
    {
        /// <summary>
        /// With Json.NET's default settings these properties serialize under their lower-case names
        /// (nodeID, nodeTitle, and so on), so renaming them changes that output.
        /// </summary>
        public string nodeID { get; set; }
        public string nodeTitle { get; set; }
        /// <summary>
        /// nodeType is a string, unlike the int NodeType on WFNode.
        /// </summary>
        public string nodeType { get; set; }
        public string nodeCondition { get; set; }
        /// <summary>
        /// Not initialized, so it stays null until set, unlike the lists elsewhere in this file.
        /// </summary>
        public List<string> AuditUserNames { get; set; }
    }

    [Serializable]
    public class WFOtherAuditor
    {
        public string Name { get; set; }
        /// <summary>
        /// Sql is plain text carried alongside Name; nothing in this class runs it.
        /// </summary>
        public string Sql { get; set; }
    }

    [Serializable]
    public class WFNextNodeListEntity
    {
        public string NodeId { get; set; }
        public string NodeTitle { get; set; }
    }
}
