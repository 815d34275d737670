/*
 * Manages performer rows of workflow nodes and resolves position-based auditors into user IDs.
 * GetDepPositionTable builds one query that joins users, persons, enum items and departments.
 * GetUserIdsByDepPosition flattens its rows, while GetDepPositionUsers groups them.
 * OnDeleteDepartment and OnDeletePosition return the voucher type names of solutions whose nodes
 * reference a department or position. OnChangeDepPos simulates moving a user between
 * department/position pairs and reports voucher types whose pending nodes would be left with no
 * auditor count. GetNoMsgTask lists pending tasks that a user reaches through a new position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;

namespace Ufida.T.EAP.WF.BE
{
    public class WFPerformerBE
    {
        public IList<WFPerformer> GetWFPerformers(object nodeID)
        {
            // Builds a WHERE condition for GetDTOList, with the node ID quoted as a Unicode
            // literal.
            var sql = "NodeID=N'" + EscapeSql(nodeID) + "'";
            var list = PersistUtil.GetDTOList(new WFPerformer(), sql);
            IList<WFPerformer> ret = new List<WFPerformer>();
            foreach (WFPerformer item in list)
            {
                ret.Add(item);
            }

            return ret;
        }

        public IList<WFPerformer> GetWFPerformers(object nodeID, string performerType)
        {
            // Like the single-argument overload, but also filtered by PerformerType.
            var sql = "NodeID=N'" + EscapeSql(nodeID) + "' and PerformerType=N'" + EscapeSql(performerType) + "'";
            var list = PersistUtil.GetDTOList(new WFPerformer(), sql);
            IList<WFPerformer> ret = new List<WFPerformer>();
            foreach (WFPerformer item in list)
            {
                ret.Add(item);
            }

            return ret;
        }


        public WFPerformer GetWFPerformer(object performerID)
        {
            return PersistUtil.GetDTOByID(new WFPerformer(), performerID) as WFPerformer;
        }

        public List<string> GetUserIdsByDepPosition(List<WFAuditor> models)
        {
            // A null table means no usable Position auditors, so the result is an empty list.
            var dt = GetDepPositionTable(models);
            if (dt == null)
            {
                return new List<string>();
            }
            var ids = new List<string>();
            foreach (DataRow dr in dt.Rows)
            {
                ids.Add(dr["id"].ToString());
            }
            return ids;
        }

        protected DataTable GetDepPositionTable(List<WFAuditor> models)
        {
            if (models == null)
            {
                return null;
            }
            // Keeps only Position-type auditors that have a PositionId. If none remain, the caller
            // gets null instead of running a query with no WHERE clause.
            models = models.Where(m => m.AuditorType == (int)AuditorTypes.Position && !string.IsNullOrEmpty(m.PositionId)).ToList();
            if (models.Count == 0)
            {
                return null;
            }
            // Joins only users that are not stopped. The left join keeps persons with no
            // department, which then carry a null departmentId.
            var sql = @"select a.id,c.ID as positionId,c.Name as position,d.id as departmentId,d.name as department from EAP_User a 
                            join AA_Person b on a.IdPerson = b.id and a.isStoped=0
                            join eap_EnumItem c on idEnum = 47 and c.ID = b.position
                            left join AA_Department d on b.iddepartment = d.Id";
            var wheres = "";
            // Conditions are OR'ed together. For example, auditors (P1, dept 5) and (P2, no dept)
            // give " where (b.position=N'P1'  and b.iddepartment=N'5') or (b.position=N'P2'  ) ".
            foreach (var model in models)
            {
                if (string.IsNullOrEmpty(wheres))
                {
                    wheres += " where ";
                }
                else
                {
                    wheres += " or ";
                }

                wheres += "(b.position=N'" + EscapeSql(model.PositionId) + "' ";
                // Without a DepartmentId, the position matches in any department.
                if (model.DepartmentId != null)
                {
                    wheres += string.Format(" and b.iddepartment=N'{0}') ", EscapeSql(model.DepartmentId));
                }
                else
                {
                    wheres += " ) ";
                }
            }
            sql += wheres;
            var dt = PersistUtil.GetDataTable(sql);
            return dt;
        }

        public List<DepPositionUsers> GetDepPositionUsers(List<WFAuditor> models)
        {
            var dt = GetDepPositionTable(models);
            if (dt == null || dt.Rows.Count == 0)
            {
                return new List<DepPositionUsers>();
            }
            var datas = new List<DepPositionUsers>();
            foreach (DataRow dr in dt.Rows)
            {
                var uId = dr["id"].ToString();
                var pId = dr["positionId"].ToString();
                // A null department becomes 0. Rows are grouped by the pair of position and
                // department.
                var departmentId = dr["departmentId"] == DBNull.Value ? 0 : int.Parse(dr["departmentId"]?.ToString());
                // Linear lookup of an existing group. For example, rows (u1,P1,5), (u2,P1,5) and
                // (u3,P1,null) give groups {P1,5:[u1,u2]} and {P1,0:[u3]}.
                var existdata = datas.FirstOrDefault(m => m.PositionId == pId && m.DepartmentId == departmentId);
                if (existdata == null)
                {
                    existdata = new DepPositionUsers { DepartmentId = departmentId, PositionId = pId };
                    existdata.UserIds.Add(uId);
                    datas.Add(existdata);
                }
                else
                {
                    existdata.UserIds.Add(uId);
                }
            }
            return datas;
        }

        public bool AddWFPerformer(WFPerformer performer)
        {
            // Always returns true, so save failures only show as exceptions.
            PersistUtil.Save(performer);
            return true;
        }

        public bool UpdateWFPerformer(WFPerformer performer)
        {
            PersistUtil.Update(performer);
            return true;
        }

        public bool DeleteWFPerformers(object nodeID)
        {
            PersistUtil.ExecuteSql("delete from eap_wfperformer where NodeID=N'" + EscapeSql(nodeID) + "'");
            return true;
        }

        public List<string> OnDeleteDepartment(int departmentId)
        {
            var ret = new List<string>();
            // The grouped subquery yields one row per node and department among PerformerType=2
            // rows. Names come back as found, so a voucher type can appear more than once.
            var dt = PersistUtil.GetDataTable(string.Format(@"select d.name from (
                            select NodeId,DepartmentId from eap_wfperformer
                            where PerformerType=2 and DepartmentId is not null
                            group by NodeID,DepartmentId
                            having count(1)>=1 ) t 
                       join eap_wfnode b on t.NodeID=b.id
                       join eap_wfsolution c on b.SolutionID=c.ID
                       join SM_VoucherType d on d.code=c.BizCode
					   where t.DepartmentId={0}", departmentId));
            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(dr["name"].ToString());
            }
            return ret;
        }

        public List<string> OnDeletePosition(string position)
        {
            var ret = new List<string>();
            var dt = PersistUtil.GetDataTable(@"select d.name from (
                            select NodeId,PerformerValue as Position from eap_wfperformer
                            where PerformerType=2
                            group by NodeID,PerformerValue
                            having count(PerformerValue)>=1) t 
                       join eap_wfnode b on t.NodeID=b.id
                       join eap_wfsolution c on b.SolutionID=c.ID
                       join SM_VoucherType d on d.code=c.BizCode
                       where t.Position=N'" + EscapeSql(position) + "'");
            foreach (DataRow dr in dt.Rows)
            {
                ret.Add(dr["name"].ToString());
            }

            // Distinct removes repeated voucher type names that come from several matching nodes.
            return ret.Distinct().ToList();
        }

        /// <summary>
        /// Holds the number of active users for one department and position pair.
        /// </summary>
        public class DepPositionCt
        {
            public int DepartmentId { get; set; }
            public string Position { get; set; }
            public int Ct { get; set; }
        }

        /// <summary>
        /// 修改用户岗位，修改后岗位下没有用户
        /// </summary>
        /// <param name="position">修改后的岗位</param>
        /// <param name="departmentId">修改后的部门</param>
        /// <param name="oldPosition">修改前的岗位</param>
        /// <param name="oldDepartmentId">修改前的部门</param>
        /// <param name="excludeUserId">排除后不再有该岗位的用户</param>
        /// <returns></returns>
        public List<string> OnChangeDepPos(string position, int departmentId, string oldPosition, int oldDepartmentId, string excludeUserId)
        {
            // Without a previous position and a positive department, there is nothing to check.
            if (string.IsNullOrEmpty(oldPosition) || oldDepartmentId <= 0)
            {
                return new List<string>();
            }

            //查所有用户，按部门和岗位分组统计人数
            var excludeSql = "";
            if (!string.IsNullOrEmpty(excludeUserId))
            {
                // Leaves the given user out of the head counts.
                excludeSql = " and a.id<>'" + EscapeSql(excludeUserId) + "' ";
            }
            // Counts active users per department and position. A null department is read as 0
            // below.
            var sql = @"select  b.iddepartment,b.position,sum(1) as ct from EAP_User a 
                            join AA_Person b on a.IdPerson=b.Id
                            where position is not null and isStoped=0 " + excludeSql + @"
                            group by b.iddepartment,b.position";
            var dt = PersistUtil.GetDataTable(sql);
            var depPositionCts = new List<DepPositionCt>();
            foreach (DataRow dr in dt.Rows)
            {
                var dId = dr["iddepartment"] == DBNull.Value ? 0 : int.Parse(dr["iddepartment"].ToString());
                var pos = dr["position"].ToString();
                var ct = int.Parse(dr["ct"].ToString());
                depPositionCts.Add(new DepPositionCt { DepartmentId = dId, Ct = ct, Position = pos });
            }

            //如果岗位修改前已经有>0用户,返回空
            var oldData = depPositionCts.FirstOrDefault(m => m.Position == oldPosition && m.DepartmentId == oldDepartmentId);
            // A count above 1 for the old pair means other users stay after the change, so no node
            // can lose its auditors. For example, a count of 1 means only the moving user holds
            // it.
            if (oldData != null && oldData.Ct > 1)
            {
                return new List<string>();
            }

            if (!string.IsNullOrEmpty(excludeUserId))
            {
                // Applies the same exclusion to the user alias of the performer query.
                excludeSql = " and bb.id<>'" + EscapeSql(excludeUserId) + "' ";
            }

            //查wfperformer中wftask审批人都是老岗位，且审批节点是待审核状态，且wfperformer中部门=当前部门或者null
            sql = string.Format(@"   NodeID in 
                        (select a.NodeID from eap_wfperformer a
                        left join (
                            select aa.NodeID,sum(1) as ct from eap_wfperformer aa 
                                join EAP_User bb on aa.PerformerValue=bb.id 
                                where aa.PerformerType=0 and bb.isStoped=0 {0}
                                group by aa.NodeID
                            ) b on a.NodeID=b.NodeID
                        join eap_wftask c on a.NodeID=c.NodeID and c.TaskStatus=0
                        where  a.PerformerValue=N'{1}' and (a.DepartmentId={2} or a.DepartmentId is null) and PerformerType=2 and ISNULL(b.ct,0)=0)", excludeSql, EscapeSql(oldPosition), oldDepartmentId);

            // The query picks PerformerType=2 performers with the old position, whose department
            // equals the old one or is null. Their node must have a TaskStatus 0 task and no
            // counted PerformerType=0 user performers.
            var performers = PersistUtil.GetDTOList(new WFPerformer(), sql);
            if (performers.Count == 0)
            {
                return new List<string>();
            }
            //使用岗位修改后的岗位处理数据
            var tempDepPositionCts = new List<DepPositionCt>();
            // The loop adjusts the same objects held in depPositionCts. For example, moving from
            // (3,P1) with count 1 to (4,P2) with count 2 gives 0 and 3.
            foreach (var d in depPositionCts)
            {
                //新部门+岗位有
                if (d.DepartmentId == departmentId && d.Position == position)
                {
                    d.Ct = d.Ct + 1;
                }

                //旧部门+岗位有
                if (d.DepartmentId == oldDepartmentId && d.Position == oldPosition)
                {
                    d.Ct = d.Ct - 1;
                }
                tempDepPositionCts.Add(d);
            }
            //如果新岗位+部门不存在,则添加一条,人数+=1
            if (!string.IsNullOrEmpty(position) && !tempDepPositionCts.Exists(m => m.DepartmentId == departmentId && m.Position == position))
            {
                tempDepPositionCts.Add(new DepPositionCt { DepartmentId = departmentId, Position = position, Ct = string.IsNullOrEmpty(excludeUserId) ? 1 : 0 });
            }
            // Maps each node ID to the sum of remaining user counts over its position performers.
            var nodeWithInfos = new Dictionary<object, int>();
            //循环异常环节
            foreach (WFPerformer item in performers)
            {
                var key = item.NodeID;
                if (!nodeWithInfos.ContainsKey(item.NodeID))
                {
                    nodeWithInfos.Add(key, 0);
                }
                //审批人有部门则累加该部门岗位下人数，否则累加该岗位下所有人数
                if (item.DepartmentId.HasValue)
                {
                    // A department-bound performer adds the count of that exact pair, or 0 if the
                    // pair is missing. A performer without a department adds the counts of that
                    // position in all departments.
                    var cur = tempDepPositionCts.FirstOrDefault(m => m.DepartmentId == item.DepartmentId && m.Position == item.PerformerValue)?.Ct ?? 0;
                    nodeWithInfos[key] = nodeWithInfos[key] + cur;
                }
                else
                {
                    var cur = tempDepPositionCts.Where(m => m.Position == item.PerformerValue).Sum(m => m.Ct);
                    nodeWithInfos[key] = nodeWithInfos[key] + cur;
                }
            }

            //找出剩余待审核人数<=0的节点
            var ids = new List<object>();
            // Nodes whose total is 0 or less would have no remaining auditor.
            foreach (var id in nodeWithInfos.Keys)
            {
                if (nodeWithInfos[id] <= 0)
                {
                    ids.Add(id);
                }
            }
            if (ids.Count == 0)
            {
                return new List<string>();
            }
            var idstr = "";
            // IDs are comma-joined without quotes for the IN list of the voucher type query.
            foreach (var id in ids)
            {
                if (!string.IsNullOrEmpty(idstr))
                {
                    idstr += "," + id?.ToString();
                }
                else
                {
                    idstr += id?.ToString();
                }
            }
            //查这些待审核节点对应的单据类型名称
            sql = @"select d.name from  eap_wfnode b
                       join eap_wfsolution c on b.SolutionID=c.ID
                       join SM_VoucherType d on d.code=c.BizCode
                      where b.id in ( " + idstr + " )";
            // Returns one voucher type name per matching node, so names can repeat.
            var typeNameTable = PersistUtil.GetDataTable(sql);
            var bizCodes = new List<string>();
            foreach (DataRow dr in typeNameTable.Rows)
            {
                bizCodes.Add(dr["name"].ToString());
            }

            return bizCodes;
        }

        public List<WFTask> GetNoMsgTask(string position, int departmentId, string oldPosition, int oldDepartmentId, string userId)
        {
            // Without a new position, the user gains no position tasks.
            if (string.IsNullOrEmpty(position))
            {
                return new List<WFTask>();
            }
            var sql1 = string.Empty;
            if (!string.IsNullOrEmpty(oldPosition))
            {
                // Adds the old position's pending tasks to the exclusion, so tasks the user could
                // already act on are not reported again.
                sql1 = string.Format(" or(AuditorType = 2 and UserId = N'{0}' and(DepartmentId is null or DepartmentId = {1}) and TaskStatus = 0)", EscapeSql(oldPosition), oldDepartmentId);
            }
            //查相同审批状态下的待审批任务
            var dt = PersistUtil.GetDataTable(string.Format(@"select b.Title,a.PreNodeID as NodeId,a.BizCode,a.EntityCode,a.EntityID,b.MsgRuleID,b.MailRuleID from eap_wftask a 
                        join eap_wfnode b on a.PreNodeID=b.id
                        where AuditorType = 2 and UserId = N'{0}' and(DepartmentId is null or DepartmentId = {1}) and TaskStatus = 0
                        and a.NodeID not in (
                                select NodeID from eap_wftask a
                                where(a.TaskStatus = 0 and  a.AuditorType = 0 and a.UserID = N'{2}') {3}   
                                group by NodeID )
                        group by a.PreNodeID,a.BizCode,a.EntityCode,a.EntityID,b.MsgRuleID,b.MailRuleID,b.Title", EscapeSql(position), departmentId, EscapeSql(userId), sql1));
            // The rows are pending position tasks of the new position and department, or of no
            // department. Nodes where the user already has a pending direct task are excluded, and
            // so are those covered by sql1. Results are grouped per previous node and entity.
            var ret = new List<WFTask>();
            foreach (DataRow dr in dt.Rows)
            {
                var task = new WFTask();
                // NodeID is filled from PreNodeID, aliased as NodeId in the query, so it refers to
                // the previous node whose rules and title were selected.
                task.NodeID = dr["NodeId"].ToString();
                task.BizCode = dr["BizCode"].ToString();
                task.EntityCode = dr["EntityCode"].ToString();
                task.EntityID = dr["EntityID"].ToString();
                // The rule IDs and the title are not WFTask properties here, so they are carried
                // as dynamic fields.
                task.SetDynamicFieldValue("MsgRuleID", dr["MsgRuleID"]?.ToString());
                task.SetDynamicFieldValue("MailRuleID", dr["MailRuleID"]?.ToString());
                task.SetDynamicFieldValue("Title", dr["Title"]?.ToString());
                ret.Add(task);
            }
            return ret;
        }

        /// <summary>
        /// 获取第三方审批人
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public List<string> GetOrtherAuditorBySql(string sql)
        {
            var ret = new List<string>();
            // Blank SQL returns an empty list. Otherwise the first column of each row is read as a
            // user ID.
            if (string.IsNullOrWhiteSpace(sql))
            {
                return ret;
            }
            var dt = PersistUtil.GetDataTable(sql);
            foreach (DataRow dr in dt.Rows)
            {
                var userid = dr[0].ToString();
                ret.Add(userid);
            }

            return ret;
        }

        private static string EscapeSql(object value)
        {
            // Doubles single quotes, and a null value yields null.
            return value?.ToString().Replace("'", "''");
        }
    }

}
