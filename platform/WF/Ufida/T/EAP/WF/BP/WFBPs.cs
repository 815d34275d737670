/*
 * Business-process classes of the approval workflow sit over the entity classes they extend,
 * mostly as thin wrappers that rename, reorder or fill in arguments of base-class methods.
 * WFTaskBP turns a user id into the department and position of the user's person record before
 * each task lookup. WFAuditUserBP resolves auditors to user ids and names. When positions,
 * departments, persons or users change, it reports the affected voucher type names as one
 * comma-separated string. Queries go through DBSessionFactory sessions with SQL parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.WF.BE;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.WF.BP
{
    /// <summary>待办任务：WFTaskBE，审批人取用户本人及其人员的部门、岗位（岗位审批的任务）</summary>
    public class WFTaskBP : WFTaskBE
    {
        /// <summary>用户所挂人员（EAP_User.IdPerson → AA_Person）的部门、岗位；没有时为 null</summary>
        private static void GetDepPosition(object userId, out object departmentId, out string positionId)
        {
            // Both outputs start as null, so the early return for a missing row leaves them null
            // and the five-argument lookups get nulls for a user with no linked person.
            departmentId = null;
            positionId = null;
            // The inner join yields no row when the user has no matching person; userId is bound
            // as a string whatever type the caller passes.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable("select b.iddepartment,b.position from EAP_User a join AA_Person b on a.IdPerson=b.id where a.id=@u", new SqlParameter("@u", Convert.ToString(userId)));
            if (dt.Rows.Count == 0) return;
            if (dt.Rows[0][0] != DBNull.Value) departmentId = dt.Rows[0][0];
            // A position that is NULL or empty both come out as null, so callers never get an
            // empty-string position.
            if (dt.Rows[0][1] != DBNull.Value && dt.Rows[0][1].ToString() != string.Empty) positionId = dt.Rows[0][1].ToString();
        }

        public WFTask GetLastWFTask(string bizCode, object entityID, object userId)
        {
            object departmentId;
            string positionId;
            // Each public lookup below resolves department and position first, then hands all five
            // values to the base-class overload of the same name.
            GetDepPosition(userId, out departmentId, out positionId);
            return GetLastWFTask(bizCode, entityID, userId, departmentId, positionId);
        }

        public WFTask GetUnHandledWFTask(string bizCode, object entityID, object userID)
        {
            object departmentId;
            string positionId;
            GetDepPosition(userID, out departmentId, out positionId);
            return GetUnHandledWFTask(bizCode, entityID, userID, departmentId, positionId);
        }

        public IList<WFTask> GetUnHandledWFTasksByUserID(string bizCode, string userID)
        {
            object departmentId;
            string positionId;
            GetDepPosition(userID, out departmentId, out positionId);
            return GetUnHandledWFTasksByUserID(bizCode, userID, departmentId, positionId);
        }

        public bool CheckHasUnHandledWFTasksByUserID(string userID)
        {
            object departmentId;
            string positionId;
            GetDepPosition(userID, out departmentId, out positionId);
            return CheckHasUnHandledWFTasksByUserID(userID, departmentId, positionId);
        }

        public bool CheckHasUnHandledWFTasks(string bizCode, List<string> entityIDs, object userID)
        {
            object departmentId;
            string positionId;
            GetDepPosition(userID, out departmentId, out positionId);
            return CheckHasUnHandledWFTasks(bizCode, entityIDs, userID, departmentId, positionId);
        }

        /// <summary>审批中的单据，当前用户有待办任务时可重新保存</summary>
        public bool CanReSave(string bizCode, string entityId, string userId)
        {
            // The in-process check runs first, so the task query is skipped for vouchers not under
            // approval; both conditions must hold.
            return new WFInProcessBE().CheckHasInProcess(bizCode, entityId) && GetUnHandledWFTask(bizCode, entityId, userId) != null;
        }

        /// <summary>审批中的单据，当前用户最近一次任务已同意时可在审批中弃审</summary>
        public bool CanAbandonOnAudting(string entityId, string bizCode, string userId)
        {
            WFTask task = GetLastWFTask(bizCode, entityId, userId);
            // Only a last task with status Agree counts; an unhandled or disagreed last task, no
            // task, or a voucher no longer in process gives false.
            return task != null && task.TaskStatus == TaskStatus.Agree && new WFInProcessBE().CheckHasInProcess(bizCode, entityId);
        }
    }

    public class WFAuditLogBP : WFAuditLogBE
    {
        public IList<WFAuditLog> GetWFAuditLogs_All(string bizCode, object entityID)
        {
            // Passes true where the two wrappers below pass false.
            return GetAuditLogs(bizCode, entityID, true);
        }

        public IList<WFAuditLog> GetAuditLogs(string bizCode, object entityID)
        {
            return GetAuditLogs(bizCode, entityID, false);
        }

        public IList<WFAuditLog> GetAuditLogs(object entityID)
        {
            return GetAuditLogs(entityID, false);
        }

        public void DeleteWFAuditLog(object logID)
        {
            DeleteAuditLog(logID);
        }
    }

    public class WFInProcessBP : WFInProcessBE { }

    public class WFOptionSettingBP : WFOptionSettingBE
    {
        /// <summary>
        /// Get returns the stored setting as text; only the exact value "1" counts as enabled, so
        /// null, empty or any other text reads as false.
        /// </summary>
        public bool CanUpdateVoucher(string bizCode, string nodeId) { return Get("CanUpdateVoucher", bizCode, nodeId) == "1"; }
        public bool CanUpdateVoucherDelRows(string bizCode, string nodeId) { return Get("CanUpdateVoucherDelRows", bizCode, nodeId) == "1"; }
        public bool CanUpdateVoucherInsertRows(string bizCode, string nodeId) { return Get("CanUpdateVoucherInsertRows", bizCode, nodeId) == "1"; }
        public bool CanUpdateVoucherAttachment(string bizCode, string nodeId) { return Get("CanUpdateVoucherAttachment", bizCode, nodeId) == "1"; }

        /// <summary>服务按 (单据, 名称, 值, 节点) 传入</summary>
        public new bool Updata(string bizCode, string name, string value, string nodeId)
        {
            // Swaps the last two arguments: callers give value before nodeId, the base takes
            // nodeId before value. Because this method is declared new, a call through a
            // WFOptionSettingBE reference reaches the base order instead.
            return base.Updata(bizCode, name, nodeId, value);
        }
    }

    public class WFPerformerBP : WFPerformerBE
    {
        public IList<WFPerformer> GetWFPerformersByNodeId(string nodeID)
        {
            return GetWFPerformers(nodeID);
        }
    }

    public class WFBatchReplaceBP : WFBatchReplaceBE { }

    /// <summary>审批人：节点审批人的用户，及部门、岗位、人员、用户变动对审批流的影响（返回受影响的单据类型名称）</summary>
    public class WFAuditUserBP : WFPerformerBE
    {
        public IList<string> GetUserIds(IList<WFAuditor> auditors)
        {
            List<string> ids = new List<string>();
            if (auditors == null) return ids;
            // User-type auditors give their UserId directly; every auditor, of any type, is also
            // passed to the department-position lookup.
            ids.AddRange(auditors.Where(a => a.AuditorType == (int)AuditorTypes.User).Select(a => a.UserId));
            ids.AddRange(GetUserIdsByDepPosition(auditors.ToList()));
            // Distinct drops repeats, e.g. a user named directly who also holds a named position
            // appears once.
            return ids.Distinct().ToList();
        }

        public List<string> GetUserNameList(IList<string> userIds)
        {
            List<string> names = new List<string>();
            DBSession db = DBSessionFactory.getDBSession();
            foreach (string id in userIds)
                names.Add(Convert.ToString(db.findValue("select name from EAP_User where id=@id", new SqlParameter("@id", id))));
            return names;
        }

        public string DeletePosition(string positionId)
        {
            // The affected voucher type names are joined with commas; an empty list gives an empty
            // string.
            return string.Join(",", OnDeletePosition(positionId));
        }

        public string BeforeDeleteDepartment(int departmentId)
        {
            return string.Join(",", OnDeleteDepartment(departmentId));
        }

        /// <summary>删除人员：其用户为审批人的单据类型</summary>
        public string DeletePerson(int personId)
        {
            // The subquery picks every user linked to the person, so voucher types where any of
            // them is a performer are listed.
            return string.Join(",", VoucherNamesOfUsers("select id from EAP_User where IdPerson=@p", personId));
        }

        /// <summary>删除或停用用户：以其为审批人的单据类型</summary>
        public string DeleteOrStopUser(string userId)
        {
            // select @p makes the IN list hold just the given user id.
            return string.Join(",", VoucherNamesOfUsers("select @p", userId));
        }

        /// <summary>人员换部门、岗位：原岗位下再无人审批的单据类型</summary>
        public string UpdatePersonDepPos(int personId, int departmetnId, string positionId)
        {
            // The left join keeps a person with no user; the third column is then DBNull, whose
            // ToString is an empty string. When several users are linked, only the first row is
            // used.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable("select a.position,a.iddepartment,b.id from AA_Person a left join EAP_User b on b.IdPerson=a.id where a.id=@p", new SqlParameter("@p", personId));
            if (dt.Rows.Count == 0) return string.Empty;
            DataRow r = dt.Rows[0];
            // New position and department go first, then the old ones, with a NULL old department
            // passed as 0, then the user id.
            return string.Join(",", OnChangeDepPos(positionId, departmetnId, r[0].ToString(), r[1] == DBNull.Value ? 0 : Convert.ToInt32(r[1]), r[2].ToString()));
        }

        /// <summary>用户改挂人员：按新人员的部门、岗位</summary>
        public string UpdateUser(string userId, object personId)
        {
            // A null personId is bound as DBNull, which matches no row, so the method returns an
            // empty string.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable("select position,iddepartment from AA_Person where id=@p", new SqlParameter("@p", personId ?? DBNull.Value));
            if (dt.Rows.Count == 0) return string.Empty;
            // The old values come from the person the user is linked to now, so this call must
            // come before the user's new person is saved.
            DataTable old = DBSessionFactory.getDBSession().findDataTable("select b.position,b.iddepartment from EAP_User a join AA_Person b on a.IdPerson=b.id where a.id=@u", new SqlParameter("@u", userId));
            if (old.Rows.Count == 0) return string.Empty;
            return string.Join(",", OnChangeDepPos(dt.Rows[0][0].ToString(), Convert.ToInt32(dt.Rows[0][1]), old.Rows[0][0].ToString(), old.Rows[0][1] == DBNull.Value ? 0 : Convert.ToInt32(old.Rows[0][1]), userId));
        }

        private static List<string> VoucherNamesOfUsers(string userSql, object value)
        {
            // userSql is placed inside IN (...) and must be a one-column select that uses only @p.
            // PerformerType=0 limits matches to performers of that type, and distinct lists each
            // voucher type name once.
            DataTable dt = DBSessionFactory.getDBSession().findDataTable("select distinct d.name from eap_wfperformer a join eap_wfnode b on a.NodeID=b.id join eap_wfsolution c on b.SolutionID=c.ID join SM_VoucherType d on d.code=c.BizCode where a.PerformerType=0 and a.PerformerValue in (" + userSql + ")", new SqlParameter("@p", value));
            return dt.Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();
        }
    }
}
