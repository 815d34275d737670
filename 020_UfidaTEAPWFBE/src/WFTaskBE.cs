/*
 * Reads and writes workflow task rows in eap_wftask and derives approval routes from them. Most
 * queries are built by concatenating values into SQL text after passing each through SqlValue, and
 * run through PersistUtil, which returns task DTOs or DataTables or executes statements; a few use
 * a DBSession with SqlParameters. GetSqlWhere supplies the shared user-or-position filter that the
 * per-user lookups append. GetAuditRoutes groups task rows into audit nodes and routes and caches
 * the result in CallContext per business code and entity. GetGoAuditRoutes walks those routes
 * backwards along agreed predecessors, and GetGoNodes and WFIsPassFirstControlNode build on that
 * walk, so ClearAuditRoutes has to run after tasks change within the same call context or stale
 * routes are returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Collections;
using System.Data;
using System.Runtime.Remoting.Messaging;

using System.Data.SqlClient;
using Ufida.T.EAP.Dal;

using Ufida.T.EAP.WF.DTO;


namespace Ufida.T.EAP.WF.BE
{
    /// <summary>
    /// Holds no instance fields; the only state shared between calls is the CallContext route cache
    /// written by GetAuditRoutes and cleared by ClearAuditRoutes.
    /// </summary>
    public class WFTaskBE
    {
        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string SqlValue(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Brien becomes O''Brien; null returns null, which string concatenation turns into
            // an empty literal such as N''.
            return value == null ? null : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// The filter comes entirely from whereSql, which the public overloads build; the untyped
        /// DTO list is copied into a typed list, and an empty list, never null, is returned when
        /// nothing matches.
        /// </summary>
        private IList<WFTask> GetWFTasks(string bizCode, string whereSql)
        {
            IList<WFTask> wftasks = new List<WFTask>();
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql);
            if (list != null && list.Count > 0)
            {
                // The foreach casts each element to WFTask, so the list from PersistUtil must hold
                // only WFTask items.
                foreach (WFTask task in list)
                {
                    wftasks.Add(task);
                }
            }
            return wftasks;
        }

        /// <summary>
        /// 取指定业务，所有未处理的待办任务
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasks(string bizCode)
        {
            // Matches every UnHandled task of the business code, across all entities and nodes.
            string whereSql = " BizCode=N'" + SqlValue(bizCode) + "' and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString();
            return GetWFTasks(bizCode, whereSql);
        }

        /// <summary>
        /// 取指定业务，所有未处理的待办任务,不包含同一单据两个节点都要审批的情况
        /// </summary>
        /// <param name="bilCode"></param>
        public IList<WFTask> GetUnHandledWFTasksByBizCode(string bizCode)
        {
            // The inner query keeps tasks for which no eap_wfinprocess row exists with the same
            // BizCode and EntityID, so entities that already have an in-process record are left
            // out; the outer id in (...) then loads those task ids as DTOs.
            string whereSql = " id in (select id from eap_wftask a where not exists (select 1 from eap_wfinprocess b where BizCode=N'" + SqlValue(bizCode) + "' and a.EntityID=b.EntityID) and a.BizCode=N'" + SqlValue(bizCode) + "' and a.TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString() + ") ";
            return GetWFTasks(bizCode, whereSql);
        }

        /// <summary>
        /// 取指定业务，指定单据的未处理的待办任务列表,不包含同一单据两个节点都要审批的情况
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <param name="entityID">单据ID</param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasksByEntityID(string bizCode, object entityID)
        {
            // Same in-process exclusion as GetUnHandledWFTasksByBizCode, narrowed to one entity,
            // so the result is empty whenever that entity has an eap_wfinprocess row for this
            // business code.
            string whereSql = " id in (select id from eap_wftask a where not exists (select 1 from eap_wfinprocess b where BizCode=N'" + SqlValue(bizCode) + "' and a.EntityID=b.EntityID) and a.BizCode=N'" + SqlValue(bizCode) + "' and a.EntityID=N'" + SqlValue(entityID) + "' and a.TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString() + ") ";
            return GetWFTasks(bizCode, whereSql);
        }

        /// <summary>
        /// 取指定业务，指定单据的未处理的待办任务列表,如果为连审转，审转时会返回全部
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <param name="entityID">单据ID</param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasks(string bizCode, object entityID)
        {
            // No eap_wfinprocess check here, so every UnHandled task of the entity is returned,
            // whatever node it belongs to.
            string whereSql = " BizCode=N'" + SqlValue(bizCode) + "' and EntityID=N'" + SqlValue(entityID) + "' and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString();
            return GetWFTasks(bizCode, whereSql);
        }

        /// <summary>
        /// 取指定业务，指定单据，指定审批节点下的的未处理的待办任务列表
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <param name="entityID">单据ID</param>
        /// <param name="nodeID">节点ID</param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasks(string bizCode, object entityID, string nodeID)
        {
            // Adds NodeID to the entity filter, giving only the pending tasks of one node.
            string whereSql = " BizCode=N'" + SqlValue(bizCode) + "' and EntityID=N'" + SqlValue(entityID) + "' and NodeID=N'" + SqlValue(nodeID) + "' and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString();
            return GetWFTasks(bizCode, whereSql);
        }

        /// <summary>
        /// 取已经审核通过单据的信息（现阶段用于审转流单据）
        /// </summary>
        public IList<WFTask> GetAgreeHandledWFTasks(string bizCode, object entityID)
        {
            // Tasks are matched by status Agree and by an AuditLogID that points at a current
            // audit-log entry of this entity whose AuditAction equals the Agree value; the entity
            // is filtered only through that subquery. Rows come back ordered by CreateTime.
            string whereSql = " BizCode=N'" + SqlValue(bizCode) + "' and TaskStatus=" + ((int)WFTaskStatus.Agree).ToString() + " and AuditLogID in (select  ID from eap_wfauditlog where BizCode=N'" + SqlValue(bizCode) + "' and EntityID=N'" + SqlValue(entityID) + "' and IsCurrent=1 and AuditAction=" + ((int)WFTaskStatus.Agree).ToString() + ") Order by CreateTime";
            return GetWFTasks(bizCode, whereSql);
        }

        /// <summary>
        /// 批量得到待办任务
        /// </summary>
        public DataTable GetWFTasks(string bizCode, List<string> entityIDList)
        {
            // Builds one batch: a table variable is filled with the entity ids, then the task
            // query filters on it, so the id list is not inlined into both halves of the union.
            var sqlIn = new StringBuilder(@"declare @tmp table (entityId int);");
            for (int i = 0, j = entityIDList.Count; i < j; i++)
            {
                // A fresh insert statement starts at index 0 and at every multiple of 900, and
                // later ids are appended as extra value rows; e.g. 1901 ids give inserts at
                // indexes 0, 900 and 1800, with rows 1-899, 901-1799 and 1801-1900 appended to
                // them.
                if (i == 0 || i % 900 == 0)
                    sqlIn.AppendLine("insert into @tmp(entityId) values(N'" + SqlValue(entityIDList[i]) + "')");
                else
                    sqlIn.Append(",(N'" + SqlValue(entityIDList[i]) + "')");
                // Closes each full group of 900 rows; the last, partial group is closed after the
                // loop.
                if ((i + 1) % 900 == 0)
                    sqlIn.Append(";");
            }
            // With an empty list only the declare is emitted, the table variable stays empty and
            // the query returns no rows.
            sqlIn.Append(";");
            //先对审批人为用户的进行赋值
            var sqlWhere = new StringBuilder("and BizCode ='" + SqlValue(bizCode) + "' and entityID in ( select entityId from @tmp )");
            // The same filter text fills both {0} and {1}. The first branch takes tasks with
            // auditortype 0 and shows the EAP_User code as UserName; the second takes auditortype
            // 2 and builds UserName from the eap_EnumItem name, adding the department name in 【】
            // brackets when a department is joined. union also drops duplicate rows.
            var sql = string.Format(@" select a.*,b.code as UserName from eap_wftask a
                             left join EAP_User b on a.UserID = b.id
                             where a.auditortype = 0 {0}
                                union
                         select a.*, c.name+(case when b.Name is null then N'' else (N'【'+ b.name+ N'】') end) as username from eap_wftask a
                             left join AA_Department b on a.DepartmentId = b.id
                             left join eap_EnumItem c on a.UserID = c.ID and c.idEnum = 47
                             where a.auditortype = 2 {1}", sqlWhere, sqlWhere);
            // The whole batch runs as one command; the outer select only adds ordering by
            // CreateTime across both branches.
            return PersistUtil.GetDataTable(sqlIn + ";select * from (" + sql + ") aa order by CreateTime ");

        }

        /// <summary>
        /// 待办工作项的sql查询条件
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="positionId">岗位ID</param>
        /// <returns></returns>
        private string GetSqlWhere(object userId, object departmentId, string positionId)
        {

            // The result always starts with " and", so it must be appended after an existing
            // predicate.
            string sqlWhere = "";

            // With a position, a task matches when it is assigned directly to the user with any
            // auditor type other than DepartmentJob, or when it is a DepartmentJob task whose
            // UserID column holds the position id.
            if (!string.IsNullOrEmpty(positionId))//如果当前人员存在审批岗位，则等于人员或者岗位相同的都要取出来
            {

                // GetHashCode on an int returns the int itself, so both type placeholders receive
                // the numeric DepartmentJob value D. Example with userId 10, positionId 5,
                // departmentId 3: " and ((UserID=N'10' and AuditorType<>N'D' ) or
                // (AuditorType=N'D' and UserID=N'5' and (DepartmentId=N'3' or DepartmentId is null
                // ) ))".
                sqlWhere += string.Format(" and ((UserID=N'{0}' and AuditorType<>N'{1}' ) or (AuditorType=N'{2}' and UserID=N'{3}'", SqlValue(userId), ((int)WFPerformerType.DepartmentJob).GetHashCode(), ((int)WFPerformerType.DepartmentJob).GetHashCode(), SqlValue(positionId));

                // The two parentheses left open above are closed in both branches.
                if (departmentId != null)//取得岗位下的均可审批，如果存在部门的话，需要根据部门过滤
                {
                    // Position tasks then match only the caller's department or tasks with no
                    // department.
                    sqlWhere += string.Format(" and (DepartmentId=N'{0}' or DepartmentId is null ) ))", SqlValue(departmentId));
                }
                else
                {
                    sqlWhere += " )) ";
                }
            }
            else
            {
                // Without a position only direct user assignments count, and DepartmentJob tasks
                // are never matched.
                sqlWhere += string.Format(" and UserID=N'{0}' and AuditorType<>N'{1}'", SqlValue(userId), ((int)WFPerformerType.DepartmentJob).GetHashCode());
            }

            return sqlWhere;
        }

        /// <summary>
        /// 根据任务标识获取任务
        /// </summary>
        public WFTask GetWFTask(object taskID)
        {
            // Loads one task by id through PersistUtil; the as cast yields null if the returned
            // object is not a WFTask.
            return PersistUtil.GetDTOByID(new WFTask(), taskID, 1) as WFTask;
        }

        /// <summary>
        /// 取当前审批节点下的未完成的任务（现阶段用于审转流单据）
        /// </summary>
        public WFTask GetCurWFTask(object solutionID, object entityID, object userId, object departmentId, string positionId)
        {
            // Restricts to one solution and entity, to tasks with status 0, and to the
            // user/position filter from GetSqlWhere.
            string whereSql = string.Format("solutionID=N'{0}' and EntityID=N'{1}' and TaskStatus=0", SqlValue(solutionID), SqlValue(entityID)) + GetSqlWhere(userId, departmentId, positionId);
            // Sorting by AuditorType makes the task with the lowest auditor type value win when
            // the user matches several.
            whereSql += " order by AuditorType";//各个岗位审批完成后才能流转，用户审批时无需考虑岗位审批，用户审转多个单据时可以通过岗位审批来控制节点流转
            // Only list[0] is used; null is returned when no row matches.
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql, 1);
            if (list != null && list.Count > 0)
            {
                return list[0] as WFTask;
            }
            return null;
        }

        /// <summary>
        /// 取当前审批节点下的未完成的任务（递归回头查找）
        /// 同一节点上的審批规则：
        /// 用户审批时无需考虑岗位审批，用户审转多个单据时可以通过岗位审批来控制节点流转
        /// </summary>
        public WFTask GetLastWFTask(string bizCode, object entityID, object userId, object departmentId, string positionId)
        {
            // Same filters as GetCurWFTask but keyed by business code instead of solution.
            string whereSql = string.Format("bizCode=N'{0}' and EntityID=N'{1}' and TaskStatus=0", SqlValue(bizCode), SqlValue(entityID)) + GetSqlWhere(userId, departmentId, positionId);
            // Newest first by ts, then by CreateTime, so list[0] is the most recently stamped
            // matching task.
            whereSql += " order by ts Desc,CreateTime desc";
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql, 1);
            if (list != null && list.Count > 0)
            {
                return list[0] as WFTask;
            }
            return null;
        }

        /// <summary>
        /// 根据节点标识和单据标识获取任务
        /// </summary>
        public IList<WFTask> GetWFTasksByNodeID(object solutionID, object entityID, object nodeID)
        {
            // Fetches only the ids, then loads each task with GetWFTask, one query per row; tasks
            // of every status are included.
            DataTable dt = PersistUtil.GetDataTable("select id from eap_wftask where SolutionID=N'" + SqlValue(solutionID) + "' and EntityID=N'" + SqlValue(entityID) + "' and NodeID=N'" + SqlValue(nodeID) + "'");
            IList<WFTask> list = new List<WFTask>();
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    // dr[0] is the id column of the select above.
                    list.Add(GetWFTask(dr[0]));
                }
            }
            return list;
        }

        /// <summary>
        /// 取指定用户当前单据的某一审批节点下的待办任务
        /// </summary>
        public WFTask GetUnHandledWFTask(string bizCode, object entityID, object userID, object departmentId, string positionId)
        {
            // Takes the first pending task of the entity matching the user/position filter with no
            // ordering, so with several matches the database decides which one comes back.
            string whereSql = "bizCode=N'" + SqlValue(bizCode) + "' and EntityID=N'" + SqlValue(entityID) + "' and TaskStatus=0" + GetSqlWhere(userID, departmentId, positionId);
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql, 1);
            if (list != null && list.Count > 0)
            {
                return list[0] as WFTask;
            }
            return null;
        }

        /// <summary>
        /// 检查某单据用户是否有要处理的任务。
        /// </summary>
        public bool CheckHasUnHandledWFTasks(string bizCode, List<string> entityIDs, object userID, object departmentId, string positionId)
        {
            // An empty list returns false before any SQL is built, so an empty in () is never
            // produced.
            if (entityIDs.Count == 0) return false;
            string entityIDStr = string.Empty;
            foreach (string entityID in entityIDs)
            {
                // Quoted items are deduplicated by their text, so a repeated id appears once in
                // the in list; the trailing comma is trimmed below.
                string item = "N'" + SqlValue(entityID) + "',";
                if (!entityIDStr.Contains(item))
                    entityIDStr += item;
            }
            entityIDStr = entityIDStr.TrimEnd(',');
            // True when at least one pending task for any of the entities matches the
            // user/position filter.
            string whereSql = "bizCode=N'" + SqlValue(bizCode) + "' and EntityID in (" + entityIDStr + ")  and TaskStatus=0" + GetSqlWhere(userID, departmentId, positionId);
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql, 1);
            if (list != null && list.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检索任务列表是否有用户的任务
        /// </summary>
        public bool CheckHasUnHandledWFTasksByUserID(string userID, object departmentId, string positionId)
        {
            // No business code or entity filter: any pending task that matches the user or
            // position makes this true.
            string whereSql = " TaskStatus=0" + GetSqlWhere(userID, departmentId, positionId);
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql, 1);
            if (list != null && list.Count > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 返回是否存在待办工作项
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="entityID"></param>
        /// <returns></returns>
        public bool CheckHasUnHandledTasks(object nodeID, object entityID)
        {
            // Pending tasks of one node and entity; the rows are loaded only to test whether any
            // exist.
            DataTable dt = PersistUtil.GetDataTable("select * from eap_wftask where nodeID=N'" + SqlValue(nodeID) + "' and entityID=N'" + SqlValue(entityID) + "' and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString());
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 指定业务,是否存在未处理的待办工作项
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <returns></returns>
        public bool CheckHasUnHandledWFTasks(string bizCode)
        {
            // Any UnHandled task of the business code counts, including entities already in
            // process.
            DataTable dt = PersistUtil.GetDataTable("select id from eap_WFTask where bizCode=N'" + SqlValue(bizCode) + "' and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString());
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 指定业务,是否存在未处理的待办工作项,不包含同一单据两个节点都要审批的情况
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <returns></returns>
        public bool CheckHasUnHandledWFTasksByBizCode(string bizCode)
        {
            // Same in-process exclusion as GetUnHandledWFTasksByBizCode, and additionally ignores
            // tasks whose EntityID is null.
            DataTable dt = PersistUtil.GetDataTable("select id from eap_WFTask where  id in (select id from eap_wftask a where not exists (select 1 from eap_wfinprocess b where BizCode=N'" + SqlValue(bizCode) + "' and a.EntityID=b.EntityID) and a.BizCode=N'" + SqlValue(bizCode) + "' and a.EntityID is not null and a.TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString() + ") ");
            if (dt == null || dt.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 取指定用户在具体业务单据的未处理的待办工作项
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <param name="userID">用户ID</param>
        /// <param name="positionId">岗位ID</param>
        /// <returns></returns>
        public IList<WFTask> GetUnHandledWFTasksByUserID(string bizCode, string userID, object departmentId, string positionId)
        {
            IList<WFTask> wftasks = new List<WFTask>();
            // Combines the business code and UnHandled status with GetSqlWhere; no ordering is
            // applied.
            string whereSql = " BizCode=N'" + SqlValue(bizCode) + "' and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString() + GetSqlWhere(userID, departmentId, positionId);
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql);
            if (list != null && list.Count > 0)
            {
                foreach (WFTask task in list)
                {
                    wftasks.Add(task);
                }
            }
            return wftasks;
        }

        /// <summary>
        /// 取指定业务,审批中单据的未处理的待办工作项
        /// </summary>
        /// <param name="bilCode">业务代码</param>
        /// <returns></returns>
        public IList<WFTask> GetInProcessUnHandledWFTasks(string bizCode)
        {
            IList<WFTask> wftasks = new List<WFTask>();
            // Keeps only pending tasks whose entity has at least one eap_wfinprocess row for the
            // same business code, oldest first by CreateTime.
            string whereSql = " BizCode ='" + SqlValue(bizCode) + "' and EntityID in (select distinct EntityID from eap_wfinprocess where BizCode ='" + SqlValue(bizCode) + "') and TaskStatus=" + ((int)WFTaskStatus.UnHandled).ToString() + " order by CreateTime ";
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql);
            IList<string> entityIDs = new List<string>();
            IList<string> userIDs = new List<string>();
            if (list != null && list.Count > 0)
            {
                foreach (WFTask task in list)
                {
                    wftasks.Add(task);
                    if (!userIDs.Contains(task.UserID.ToString()))
                    {
                        userIDs.Add(task.UserID.ToString());
                    }
                    if (!entityIDs.Contains(task.EntityID.ToString()))
                    {
                        entityIDs.Add(task.EntityID.ToString());
                    }
                }
            }

            return wftasks;

        }


        /// <summary>
        /// 检查回退前一节点人审批人
        /// </summary>
        public IList<WFTask> GetBackToPreAuditorDalrevik(string bizCode, string entityID)
        {
            IList<WFTask> wftasks = new List<WFTask>();
            // Takes the PreNodeID of the agreed task with the latest ts; the entity must have at
            // least one agreed task, since Rows[0] is read without a check.
            string tmpsql = "select top 1 PreNodeID from eap_WFTask where BizCode='" + SqlValue(bizCode) + "' and EntityID='" + SqlValue(entityID) + "' and TaskStatus=" + ((int)WFTaskStatus.Agree).ToString() + " order by ts desc";
            string preNodeID = PersistUtil.GetDataTable(tmpsql).Rows[0]["PreNodeID"].ToString();

            // Returns every agreed task on that previous node, i.e. the approvers who agreed
            // there.
            string whereSql = " BizCode='" + SqlValue(bizCode) + "' and EntityID='" + SqlValue(entityID) + "' and NodeID='" + SqlValue(preNodeID) + "' and TaskStatus=" + ((int)WFTaskStatus.Agree).ToString();
            IList list = PersistUtil.GetDTOList(new WFTask(), whereSql);
            if (list != null && list.Count > 0)
            {
                foreach (WFTask task in list)
                {
                    wftasks.Add(task);
                }
            }

            return wftasks;

        }

        /// <summary>
        /// 是否能修改控制操作化
        /// </summary>
        /// <param name="control">eg:WFOptionSetting_ModifyEntityContorl</param>
        public Dictionary<string, string> IsCanChangeControlOccasion(string control)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            StringBuilder sql = new StringBuilder();
            // Pairs each business code that has pending tasks with its voucher-type name, limited
            // to voucher types with IsNeedWorkFlow=1 and to codes whose node-0 option setting of
            // the given name has Data equal to '1'.
            sql.Append(" SELECT DISTINCT eap_wftask.BizCode code ,SM_VoucherType.name name ");
            sql.Append(" FROM eap_wftask ");
            sql.Append(" inner JOIN SM_VoucherType ON eap_wftask.BizCode = SM_VoucherType.code AND IsNeedWorkFlow=1 ");
            sql.Append(" inner JOIN Eap_WfOptionSetting ON eap_wftask.BizCode = Eap_WfOptionSetting.BizCode AND Eap_WfOptionSetting.[Name]='" + SqlValue(control) + "' AND CAST(Eap_WfOptionSetting.[Data] AS NVARCHAR)='1' AND Eap_WfOptionSetting.NodeId='0' ");
            sql.Append(" WHERE TaskStatus =0 ");
            DataTable dtTaskCanOp = PersistUtil.GetDataTable(sql.ToString());
            if (dtTaskCanOp != null && dtTaskCanOp.Rows.Count > 0)
            {
                foreach (DataRow dr in dtTaskCanOp.Rows)
                {
                    // Keys are business codes; DISTINCT makes each code-name pair appear once.
                    dict.Add(dr["code"].ToString(), dr["name"].ToString());
                }
            }
            return dict;
        }

        /// <summary>
        /// 判断后续审批节点中是否存在信用控制节点
        /// </summary>
        public bool WFIsPassFirstControlNode(string bizCode, string entityId)
        {
            List<WFAuditAgreeRoute> goRoutes;
            // GetGoNodes returns null when the agreed path has no entry that is not last, which
            // counts as no credit control node.
            var goNodes = GetGoNodes(bizCode, entityId, out goRoutes);
            if (goNodes == null) return false;
            // True if any node on that path has CreditControl set.
            return goNodes.Any(m => m.CreditControl);
        }

        /// <summary>
        /// 添加工作流任务
        /// </summary>
        public bool AddWFTask(WFTask task)
        {
            // Returns true in every case; errors from PersistUtil are not caught here.
            PersistUtil.Save(task);
            return true;
        }

        /// <summary>
        /// 更新工作流任务
        /// </summary>
        public bool UpdateWFTask(WFTask task)
        {
            PersistUtil.Update(task);
            return true;
        }

        /// <summary>
        /// 删除指定任务标识的任务,具体可参考DTO中的说明
        /// </summary>
        /// <param name="taskID">任务ID</param>
        /// <returns></returns>
        public bool DeleteWFTask(object taskID)
        {
            // Deletes one task row by id, whatever its status.
            PersistUtil.ExecuteSql("delete from eap_wftask where id=N'" + SqlValue(taskID) + "'");
            return true;
        }

        /// <summary>
        /// 批量删除指定任务标识的任务,具体可参考DTO中的说明
        /// </summary>
        /// <param name="taskID">任务ID</param>
        /// <returns></returns>
        public bool DeleteWFTasks(List<string> taskIDList)
        {
            // Null or empty input is a no-op reported as success, so no empty in () is ever built.
            if (taskIDList == null || taskIDList.Count == 0)
            {
                return true;
            }

            PersistUtil.ExecuteSql(GetDeleteWFTasksSql(taskIDList));

            return true;
        }

        /// <summary>
        /// 批量删除指定任务标识的任务,用户控制的事务，可以在回滚事务的时候能回滚
        /// </summary>
        /// <param name="taskIDList"></param>
        /// <returns></returns>
        public bool DeleteWFTasks_UserCtlTran(List<string> taskIDList)
        {
            if (taskIDList == null || taskIDList.Count == 0)
            {
                return true;
            }

            // Same statement as DeleteWFTasks, but run through ExecuteUserCtrlTranSql so it takes
            // part in the caller-controlled transaction.
            PersistUtil.ExecuteUserCtrlTranSql(GetDeleteWFTasksSql(taskIDList));

            return true;
        }

        /// <summary>
        /// 批量删除任务的SQL
        /// </summary>
        /// <param name="taskIDList"></param>
        /// <returns></returns>
        private string GetDeleteWFTasksSql(List<string> taskIDList)
        {
            string taskIDStr = string.Empty;
            foreach (string taskID in taskIDList)
            {
                // Every id is quoted and escaped; duplicates stay in but do not change the delete.
                // E.g. ["4","7"] gives delete from eap_wftask where id in (N'4',N'7').
                taskIDStr += "N'" + SqlValue(taskID) + "',";
            }

            taskIDStr = taskIDStr.TrimEnd(',');

            return "delete from eap_wftask where id in (" + taskIDStr + ")";
        }

        /// <summary>
        /// 根据BizCode与单据删除任务
        /// </summary>
        public bool DeleteWFTasks(string bizCode, object entityID)
        {
            // Removes every task of the entity, whatever its status or node.
            PersistUtil.ExecuteSql("delete from eap_wftask where bizCode=N'" + SqlValue(bizCode) + "' and entityID=N'" + SqlValue(entityID) + "'");
            return true;
        }

        /// <summary>
        /// 更新任务的单据编码
        /// </summary>
        public void UpdateEntityCode(string entityId, string entityCode, string bizCode)
        {
            var db = DBSessionFactory.getDBSession();
            // Values go in as parameters; EntityCode<>@EntityCode skips rows that already carry
            // the new code.
            const string sql = @"update eap_wftask set EntityCode=@EntityCode where EntityID=@EntityId and BizCode=@BizCode and EntityCode<>@EntityCode;";
            var parameters = new IDataParameter[]
            {
                                new SqlParameter{ ParameterName = "@EntityCode",IsNullable = false,SqlDbType = SqlDbType.NVarChar,Direction = ParameterDirection.Input,Value = entityCode},
                                new SqlParameter{ ParameterName = "@EntityId",IsNullable = false,SqlDbType = SqlDbType.NVarChar,Direction = ParameterDirection.Input,Value = entityId},
                                new SqlParameter{ ParameterName = "@BizCode",IsNullable = false,SqlDbType = SqlDbType.NVarChar,Direction = ParameterDirection.Input,Value = bizCode}
            };
            db.executeNonQuery(sql, parameters);
        }

        /// <summary>
        /// 获取后续审批的节点
        /// </summary>
        public List<WFNode> GetGoNodes(string bizCode, object entityId, out List<WFAuditAgreeRoute> goRoutes)
        {
            // goRoutes is assigned first, so the caller receives the agreed path even when the
            // method returns null.
            goRoutes = GetGoAuditRoutes(bizCode, entityId);

            // Entries flagged IsLast are dropped; if none remain the result is null rather than an
            // empty list.
            List<string> nodeIds = goRoutes.Where(m => !m.IsLast).Select(s => s.NodeId).ToList();
            if (nodeIds.Count <= 0)
                return null;

            // E.g. node ids 3 and 8 give id in (N'3',N'8'); the nodes come back in the order
            // PersistUtil yields, not in route order.
            string queryNodeIdStr = string.Join(",", nodeIds.Select(id => "N'" + SqlValue(id) + "'"));
            string SqlWhere = " id in (" + queryNodeIdStr + ")";
            IList list = PersistUtil.GetDTOList(new WFNode(), SqlWhere);
            List<WFNode> wftasks = new List<WFNode>();
            foreach (WFNode task in list)
            {
                wftasks.Add(task);
            }
            return wftasks;
        }

        /// <summary>
        /// 清空当前审批单据的审批线路缓存
        /// </summary>
        public void ClearAuditRoutes(string bizCode, object entityId)
        {
            // Uses the same key format as GetAuditRoutes; storing null makes the next
            // GetAuditRoutes call recompute from the database.
            var dataKey = string.Format("auditRoutes-{0}-{1}", bizCode, entityId);
            CallContext.SetData(dataKey, null);
        }

        /// <summary>
        /// 取审批线路
        /// </summary>
        public List<WFAuditRoute> GetAuditRoutes(string bizCode, object entityId)
        {
            // E.g. bizCode PO and entityId 15 give auditRoutes-PO-15. CallContext keeps the list
            // for the current logical call and returns the stored instance itself, so a caller
            // that changes the list changes the cache.
            var dataKey = string.Format("auditRoutes-{0}-{1}", bizCode, entityId);
            var roadesCached = CallContext.GetData(dataKey) as List<WFAuditRoute>;
            if (roadesCached != null)
                return roadesCached;

            //取最近的审批线路,正序排列
            var result = PersistUtil.GetDataTable(string.Format(@"select a.*,b.AuditAction,b.AuditorID,b.IsCurrent from eap_wftask a
                            left join eap_wfauditlog b on a.AuditLogID=b.id
                            where  a.BizCode='{0}' and a.EntityID=N'{1}'
                            order by a.CreateTime, a.id", SqlValue(bizCode), SqlValue(entityId)));

            //计算节点，审批时间相同的视为同一组
            var auditNodes = new List<WFAuditNode>();
            // The loop groups task rows into audit nodes. seq is the number of the node being
            // filled, and preNodeId keeps the first row's PreNodeID so the first route can start
            // from it. reachedCurrent turns on at the first row whose audit log is current and stays on, so
            // every later row is grouped as well.
            var seq = 0;
            var preNodeId = string.Empty;
            var reachedCurrent = false;
            // Rows arrive oldest first by CreateTime, then id. Rows before the first current audit
            // log are skipped entirely, except that row 0 still supplies preNodeId.
            for (var i = 0; i < result.Rows.Count; i++)
            {
                var row = result.Rows[i];
                // IsCurrent and AbandonStatus are read for every row: IsCurrent decides when
                // grouping starts, and AbandonStatus is needed on each grouped row.
                var isCurrent = row["IsCurrent"] == DBNull.Value ? (byte?)null : byte.Parse(row["IsCurrent"].ToString());
                var abandonStatus = row["AbandonStatus"] == DBNull.Value ? (int?)null : int.Parse(row["AbandonStatus"].ToString());
                if (i == 0)
                    preNodeId = row["PreNodeID"].ToString();

                if (((isCurrent == null ? (int?)null : (int)isCurrent) == 1 || reachedCurrent))
                {
                    reachedCurrent = true;
                    var taskStatus = (WFTaskStatus)Enum.Parse(typeof(WFTaskStatus), row["TaskStatus"].ToString());
                    var nodeId = row["NodeId"].ToString();
                    var taskId = int.Parse(row["Id"].ToString());
                    var userId = row["AuditorID"] == DBNull.Value ? null : row["AuditorID"].ToString();
                    var auditAction = row["AuditAction"] == DBNull.Value ? (int?)null : int.Parse(row["AuditAction"].ToString());
                    var isAbandon = abandonStatus != null && abandonStatus == 1;
                    var auditorType = (WFPerformerType)Enum.Parse(typeof(WFPerformerType), row["AuditorType"].ToString());
                    var auditUserId = row["UserId"].ToString();
                    var departmentId = row["DepartmentId"] == DBNull.Value ? (int?)null : int.Parse(row["DepartmentId"].ToString());
                    var auditLogId = row["AuditLogID"] == DBNull.Value ? (int?)null : int.Parse(row["AuditLogID"].ToString());

                    // An abandoned task becomes a node of its own with no task users, so the route
                    // after it can never count as agreed.
                    if (isAbandon)//放弃了，单独一条
                    {
                        seq++;
                        var newnode = new WFAuditNode { NodeId = row["NodeId"].ToString(), PreNodeId = row["PreNodeId"].ToString(), Id = seq, AbandonNode = true };
                        auditNodes.Add(newnode);
                        continue;
                    }

                    // Only the most recent node (Id == seq) can take more tasks. E.g. rows on
                    // nodes n1, n1, n2, n1 give node 1 = n1 with two tasks, node 2 = n2, and node
                    // 3 = n1 again.
                    var node = auditNodes.FirstOrDefault(m => m.NodeId == nodeId && m.Id == seq);//查找有无同审批日志的审批
                    // A task that follows an abandon node on the same node id starts a new group
                    // instead of joining it.
                    if (node == null || node.AbandonNode) //放弃后的审批开新的节点
                    {
                        seq++;
                        var newnode = new WFAuditNode { NodeId = row["NodeId"].ToString(), PreNodeId = row["PreNodeId"].ToString(), Id = seq, AbandonNode = false };
                        newnode.TaskUsers.Add(new WFAuditTaskUser
                        {
                            TaskId = taskId,
                            UserId = userId,
                            AuditAction = auditAction,
                            Status = taskStatus,
                            Auditor = auditorType == WFPerformerType.DepartmentJob ? new WFAuditor(departmentId, auditUserId) : new WFAuditor(auditUserId),
                            AuditLogId = auditLogId
                        });
                        auditNodes.Add(newnode);
                    }
                    else
                    {
                        node.TaskUsers.Add(new WFAuditTaskUser
                        {
                            TaskId = taskId,
                            UserId = userId,
                            AuditAction = auditAction,
                            Status = taskStatus,
                            Auditor = auditorType == WFPerformerType.DepartmentJob ? new WFAuditor(departmentId, auditUserId) : new WFAuditor(auditUserId),
                            AuditLogId = auditLogId
                        });
                    }
                }
            }


            //按节点次序计算线路
            var routes = new List<WFAuditRoute>();
            // Node Ids run 1, 2, 3 and so on without gaps, so each node after the first finds its
            // predecessor at Id-1.
            foreach (var node in auditNodes)
            {
                var route = new WFAuditRoute();

                // The first route always counts as going and starts from the PreNodeID of the
                // oldest task row, which can lie before the current audit log.
                if (node.Id == 1)//第一个节点
                {
                    route.CurNodeId = node.NodeId;
                    route.PreNodeId = preNodeId;
                    route.IsGoing = true;
                    route.TaskUsers.AddRange(node.TaskUsers);
                    route.Id = node.Id;
                    route.AgreePreNodeId = preNodeId;
                    route.AgreeRootId = route.Id;
                    route.CanAbandon = true;
                }
                else
                {
                    // seq grows by one for each node added, in order, so a predecessor is present
                    // for every node after the first.
                    var preNode = auditNodes.FirstOrDefault(m => m.Id == node.Id - 1);//取得线路上的前一个节点
                    if (preNode == null)
                        throw new Exception("无法计算线路");

                    route.CurNodeId = node.NodeId;
                    route.PreNodeId = node.PreNodeId;
                    // Going only when this node is not an abandon node and every task of the
                    // previous node has AuditAction equal to Agree; a previous node with no tasks,
                    // such as an abandon node, never qualifies.
                    route.IsGoing = !node.AbandonNode && preNode.TaskUsers.Count >= 1 && preNode.TaskUsers.All(a => a.AuditAction == (int)WFTaskStatus.Agree);//前一个节点没有审批过不能计算是否审批通过
                    // After an abandon node the route is not going, yet it can still be abandoned.
                    route.CanAbandon = route.IsGoing || preNode.AbandonNode;
                    route.TaskUsers.AddRange(node.TaskUsers);
                    route.Id = node.Id;

                    // E.g. with nodes 1=n1 and 2=n2 both fully agreed, route 2 gets AgreePreNodeId
                    // n1 and AgreeRootId 2.
                    if (route.IsGoing)//若是审批通过的，则取前一个节点
                    {
                        route.AgreePreNodeId = preNode.NodeId;
                        route.AgreeRootId = route.Id;
                    }
                    else //若不是审批通过的，则取前一个审批通过的节点
                    {
                        // A route that is not going reuses the agreement data of the latest going
                        // route on the same node; if that node never had a going route, the
                        // calculation throws. E.g. route 4, back on n2 after a rejection, inherits
                        // AgreePreNodeId n1 and AgreeRootId 2 from route 2.
                        var prePassedRoute = routes.Where(m => m.IsGoing && m.CurNodeId == route.CurNodeId).OrderByDescending(o => o.Id).FirstOrDefault();
                        if (prePassedRoute == null)
                            throw new Exception("无法计算线路");
                        else
                        {
                            route.AgreePreNodeId = prePassedRoute.AgreePreNodeId;
                            route.AgreeRootId = prePassedRoute.AgreeRootId;
                        }
                    }

                    // AgreePreRootId is the Id of the latest going route sitting on the agreed
                    // predecessor node, or null when there is none, which is where
                    // GetGoAuditRoutes stops following the chain; route 1 never sets it.
                    var pre = routes.Where(m => m.IsGoing && m.CurNodeId == route.AgreePreNodeId).OrderByDescending(o => o.Id).FirstOrDefault();//取前置节点所在组
                    route.AgreePreRootId = pre == null ? (int?)null : pre.Id;//通过前置节点组通过的节点的审批根不能变，否则会影响汇总
                }

                routes.Add(route);
            }

            // Only a freshly computed list is stored; an empty list is cached too, since it is not
            // null.
            CallContext.SetData(dataKey, routes);

            return routes;
        }

        /// <summary>
        /// 取当前审批线路
        /// </summary>
        public WFAuditRoute GetCurAuditRoute(string bizCode, object entityId)
        {
            // The route with the highest Id is the newest; null when the entity has no grouped
            // rows.
            return GetAuditRoutes(bizCode, entityId).OrderByDescending(o => o.Id).FirstOrDefault();
        }

        /// <summary>
        /// 取之前审批行为的线路,倒序排列
        /// </summary>
        public List<WFAuditAgreeRoute> GetGoAuditRoutes(string bizCode, object entityId)
        {
            // Walks the routes from newest to oldest, following AgreePreRootId links, and returns
            // the agreed path newest first with OrderId 0, 1, 2 and so on.
            var routes = GetAuditRoutes(bizCode, entityId);
            var agreeRoutes = new List<WFAuditAgreeRoute>();
            int? agreeRootId = null;
            var order = -1;
            var nextNodeId = string.Empty;
            // With no routes the list stays empty; if the chain never reaches a null
            // AgreePreRootId, the loop ends without the closing entry.
            for (var i = routes.Count - 1; i >= 0; i--)
            {
                var curRoute = routes[i];
                // The newest route is always taken, with an empty NextNodeId.
                if (i == routes.Count - 1)//第一条记录
                {
                    order++;
                    var curAgreeRoute = new WFAuditAgreeRoute
                    {
                        OrderId = order,
                        NodeId = curRoute.CurNodeId,
                        NextNodeId = nextNodeId
                    };
                    agreeRoutes.Add(curAgreeRoute);

                    agreeRootId = curRoute.AgreePreRootId;
                    nextNodeId = curAgreeRoute.NodeId;
                }
                else if (agreeRootId != null && agreeRootId == curRoute.Id)
                {
                    // Only the route whose Id equals the awaited AgreePreRootId joins the path;
                    // routes in between are skipped.
                    order++;
                    var curAgreeRoute = new WFAuditAgreeRoute
                    {
                        OrderId = order,
                        NodeId = curRoute.CurNodeId,
                        NextNodeId = nextNodeId
                    };
                    agreeRoutes.Add(curAgreeRoute);

                    agreeRootId = curRoute.AgreePreRootId;
                    nextNodeId = curAgreeRoute.NodeId;
                }

                // When the chain reaches a route without AgreePreRootId, one last entry is added
                // for that route's AgreePreNodeId and the walk stops. E.g. going routes 1=n1,
                // 2=n2, 3=n3 give n3, n2, n1 and finally the start node stored as route 1's
                // AgreePreNodeId, each entry naming the node after it in NextNodeId.
                if (agreeRootId == null)
                {
                    order++;
                    var curAgreeRoute = new WFAuditAgreeRoute
                    {
                        OrderId = order,
                        NodeId = curRoute.AgreePreNodeId,
                        NextNodeId = curRoute.CurNodeId
                    };
                    agreeRoutes.Add(curAgreeRoute);
                    break;
                }
            }

            return agreeRoutes;
        }

        /// <summary>
        /// 单据弃审修改任务状态
        /// </summary>
        public void UpdateWfTaskOnAbandon(string bizCode, string entityId)
        {
            // Turns every UnHandled task of the entity into Agree and resets abandonStatus to 0;
            // tasks in other states are left unchanged.
            PersistUtil.ExecuteSql(string.Format(@"update eap_wftask set TaskStatus = {0},abandonStatus=0
                            where bizcode='{1}' and entityId=N'{2}' and  TaskStatus = {3}", (int)WFTaskStatus.Agree, SqlValue(bizCode), SqlValue(entityId), (int)WFTaskStatus.UnHandled));
        }

        /// <summary>
        /// 获取含节点信息的未处理待办任务
        /// </summary>
        public List<WFTask> GetUnHandledWFTasksWithNode(string bizCode, object entityId)
        {
            // Only the status is formatted into the text; entity and business code go in as
            // parameters.
            var sqlwhere = string.Format(@"select a.*,b.Title  from eap_wftask a 
                            left join eap_wfnode b on a.NodeID = b.id
                            where a.TaskStatus = '{0}' and a.EntityID = @EntityId and a.BizCode = @BizCode", (int)WFTaskStatus.UnHandled);
            var db = DBSessionFactory.getDBSession();
            var parameters = new IDataParameter[]
            {
                                new SqlParameter{ ParameterName = "@EntityId",IsNullable = false,SqlDbType = SqlDbType.NVarChar,Direction = ParameterDirection.Input,Value = entityId},
                                new SqlParameter{ ParameterName = "@BizCode",IsNullable = false,SqlDbType = SqlDbType.NVarChar,Direction = ParameterDirection.Input,Value = bizCode}
            };
            var list = new List<WFTask>();
            using (var reader = db.getReader(sqlwhere, parameters))
            {
                while (reader.Read())
                {
                    // Only UserID, DepartmentId (0 when null), AuditorType and NodeID are filled;
                    // the other WFTask fields keep their defaults.
                    var wfTask = new WFTask
                    {
                        UserID = reader["UserID"].ToString(),
                        DepartmentId = reader["DepartmentId"] == DBNull.Value ? 0 : int.Parse(reader["DepartmentId"].ToString()),
                        AuditorType = int.Parse(reader["AuditorType"].ToString()),
                        NodeID = reader["NodeID"].ToString()
                    };

                    var node = new WFNode
                    {
                        ID = wfTask.NodeID,
                        Title = reader["Title"] == DBNull.Value ? "" : reader["Title"].ToString()
                    };
                    // The node, holding just its id and Title (empty when null), is attached as
                    // the dynamic field WFNode.
                    wfTask.SetDynamicFieldValue("WFNode", node);

                    list.Add(wfTask);
                }
                reader.Close();
            }
            return list;
        }

        /// <summary>
        /// 获取当前单据业务大类有审批任务但没有审批中记录的单据
        /// </summary>
        public string GetWaitingToAuditVoucher(string bizCode)
        {
            // Returns SQL text, not data: a select of EntityID values for pending tasks whose
            // entity has no eap_wfinprocess row under the same business code, for the caller to
            // run or embed.
            StringBuilder sqlWaitingToAuditVoucher = new StringBuilder();
            sqlWaitingToAuditVoucher.Append(" select EntityID from eap_wftask ");
            sqlWaitingToAuditVoucher.Append(" where BizCode='" + SqlValue(bizCode) + "' and TaskStatus = 0 and EntityID not in ");
            sqlWaitingToAuditVoucher.Append(" (select EntityID from eap_wfinprocess where BizCode='" + SqlValue(bizCode) + "') ");
            return sqlWaitingToAuditVoucher.ToString();
        }
    }
}
