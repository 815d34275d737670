/*
 * Builds a display table of the approval history for one business document, identified by a
 * business code and an entity ID. Each audit log becomes a row, and in the progress view each
 * still-open task is appended as a pending row. Both public methods call Init, which replaces the
 * shared table and reloads logs and unhandled tasks, then fill that table in order and pass it
 * through SetUserName. SetUserName resolves user rows to display names and expands each position
 * row into one row per user found for that department and position. It returns a new table; rows
 * of other auditor types, and user rows with no matching user, are not carried over.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.MB.DTO;

namespace Ufida.T.EAP.WF.Services {
    /// <summary>
    /// The fields carry data between the private steps of one public call; both public methods run
    /// Init first, so nothing read by the steps survives from an earlier call.
    /// </summary>
    internal class WFAuditDataService {
        private string _bizCode;
        private string _entityID;

        /// <summary>
        /// Filled by ConvertLogsToDT and ConvertTasksToDT and read by SetUserName; Init replaces it
        /// with a fresh empty table.
        /// </summary>
        private DataTable _dt;
        private IList<WFAuditLog> _logList;
        private IList<WFTask> _taskList;

        public WFAuditDataService(string bizCode, string entityID) {
            _bizCode = bizCode;
            _entityID = entityID;
        }

        /// <summary>
        /// Must run before the conversion methods, which read _dt, _logList and _taskList without
        /// checking them.
        /// </summary>
        private void Init() {
            _dt = InitDataTable();
            IWFAuditService service = new WFAuditService();
            _logList = service.GetWFAuditLogs_All(_bizCode, _entityID);
            _taskList = service.GetUnHandledWFTasks(_bizCode, _entityID);
        }

        /// <summary>
        /// All nine columns are strings, so AuditorType and DepartmentId are stored as text;
        /// SetUserName compares AuditorType with the enum value's ToString and parses DepartmentId
        /// with int.Parse. SetUserName reuses this schema for its result so CopyRow can copy by
        /// column name.
        /// </summary>
        private DataTable InitDataTable() {
            var dt = new DataTable();
            var dc = new DataColumn("Time", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("User", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("Status", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("Action", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("Opinion", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("AuditAction", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("AuditorID", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("AuditorType", typeof(string));
            dt.Columns.Add(dc);
            dc = new DataColumn("DepartmentId", typeof(string));
            dt.Columns.Add(dc);
            return dt;
        }

        /// <summary>
        /// 将审批日志集合转换为dataTable类型的集合
        /// </summary>
        private void ConvertLogsToDT() {
            var workflowService = ServiceFactory.getService<IWFDataService>();
            foreach (var log in _logList) {
                var newRow = _dt.NewRow();
                newRow["Time"] = TPDateTime.ToString(log.AuditTime, TPDateTime.ToStringStyle.DateLongTime);
                newRow["User"] = log.AuditorName;
                // Status and Action are both derived from the same AuditAction code through the
                // workflow data service.
                newRow["Status"] = workflowService.GetStatus(log.AuditAction);
                newRow["Action"] = workflowService.GetAction(log.AuditAction);
                newRow["Opinion"] = log.Opinion;
                newRow["AuditAction"] = log.AuditAction;
                newRow["AuditorID"] = log.AuditorID;

                newRow["AuditorType"] = (int)AuditorType.User; //审批日志中暂时一律作用户处理
                // Log rows carry no department; since their AuditorType is User, SetUserName never
                // parses this value for them.
                newRow["DepartmentId"] = null;

                _dt.Rows.Add(newRow);
            }

            // Runs before ConvertTasksToDT appends task rows, so it only sees log rows. Whenever a
            // row's AuditAction text is "4", the row just before it is relabeled 终审通过; the i > 0
            // check keeps the first row from reaching index -1. Example: actions Submit then 4
            // relabel row 0.
            for (var i = 0; i < _dt.Rows.Count; i++) {
                if (_dt.Rows[i]["AuditAction"].ToString() == "4" && i > 0) {
                    _dt.Rows[i - 1]["Action"] = "终审通过";
                }
            }
            // With no open task, at least two logs and a last log of Submit, the last row is
            // relabeled 终审通过. At this point the last row is the last log's row, because task rows
            // are added later. Example: logs Submit, Audited, Submit with no tasks relabel row 2.
            if (_taskList.Count == 0 && _logList.Count > 1 &&
                _logList[_logList.Count - 1].AuditAction == ((int)WFAuditAction.Submit)) {
                _dt.Rows[_dt.Rows.Count - 1]["Action"] = "终审通过";
            }
        }

        /// <summary>
        /// 将任务集合转换为dataTable类型的集合
        /// </summary>
        private void ConvertTasksToDT() {
            // Each unhandled task becomes a pending row (待审) with empty time, action and opinion.
            // AuditorType and DepartmentId come from the task, so a position task is expanded to
            // its users in SetUserName.
            foreach (var task in _taskList) {
                var newRow = _dt.NewRow();
                newRow["Time"] = string.Empty;
                newRow["User"] = task.UserName;
                newRow["Status"] = "待审";
                newRow["Action"] = string.Empty;
                newRow["Opinion"] = string.Empty;
                newRow["AuditAction"] = string.Empty;
                newRow["AuditorID"] = task.UserID;
                newRow["AuditorType"] = task.AuditorType;
                newRow["DepartmentId"] = task.DepartmentId;
                _dt.Rows.Add(newRow);
            }
        }

        #region user处理的相关方法

        //获取userdto集合
        private IList<UserDTO> GetUserDTOList(string whereSql) {
            // A null result from FindList becomes an empty list, so callers can iterate without a
            // null check.
            IUserService userService = ServiceFactory.getService<IUserService>();
            var result = userService.FindList(whereSql);
            if (result == null) {
                return new List<UserDTO>();
            }
            return result;
        }

        /// <summary>
        /// Builds a filter such as ID in ('7','o''k') for the IDs 7 and o'k, quoting each ID and
        /// doubling embedded single quotes; a null ID becomes ''. A null or empty list returns an
        /// empty list without querying.
        /// </summary>
        private IList<UserDTO> GetUserDTOList(IList<string> userIDList) {
            if (userIDList == null || userIDList.Count == 0) {
                return new List<UserDTO>();
            }
            string whereSql = @" ID in (";
            foreach (string id in userIDList) {
                whereSql += @"'" + (id ?? string.Empty).Replace("'", "''") + @"',";
            }
            // Removes the trailing comma the loop leaves before closing the parenthesis.
            whereSql = whereSql.TrimEnd(',');
            whereSql += ")";
            return GetUserDTOList(whereSql);
        }

        /// <summary>
        /// Keys are the user IDs lowercased, so lookups must use lowercase IDs; Add throws if two
        /// returned users share an ID after lowercasing.
        /// </summary>
        private Dictionary<string, UserDTO> GetUserID_NameDic(IList<string> userIDList) {
            IList<UserDTO> userList = GetUserDTOList(userIDList);
            var usersById = new Dictionary<string, UserDTO>();
            foreach (UserDTO user in userList) {
                usersById.Add(user.ID.ToString().ToLower(), user);
            }
            return usersById;
        }
        //获取userName
        private string GetUserName(Dictionary<string, UserDTO> usersById, string userId) {
            // Returns the first non-blank value of PersionName, then Mobile, then Email, or an
            // empty string if all are blank. The key must be present, because the dictionary
            // indexer throws otherwise.
            var result = string.Empty;
            if (!string.IsNullOrWhiteSpace(usersById[userId].PersionName)) {
                result = usersById[userId].PersionName.ToString();
            }
            else if (!string.IsNullOrWhiteSpace(usersById[userId].Mobile)) {
                result = usersById[userId].Mobile.ToString();
            }
            else if (!string.IsNullOrWhiteSpace(usersById[userId].Email)) {
                result = usersById[userId].Email.ToString();
            }
            return result;
        }

        /// <summary>
        /// Copies all nine columns by name, so both rows need the InitDataTable schema; callers
        /// overwrite User afterwards where it differs.
        /// </summary>
        private void CopyRow(DataRow newRow, DataRow dr) {
            newRow["Time"] = dr["Time"];
            newRow["Status"] = dr["Status"];
            newRow["Action"] = dr["Action"];
            newRow["Opinion"] = dr["Opinion"];
            newRow["AuditAction"] = dr["AuditAction"];
            newRow["AuditorID"] = dr["AuditorID"];
            newRow["AuditorType"] = dr["AuditorType"];
            newRow["DepartmentId"] = dr["DepartmentId"];
            newRow["User"] = dr["User"];
        }

        /// <summary>
        /// 处理用户和岗位相关的情况
        /// </summary>
        private DataTable SetUserName(DataTable dt) {
            // The first pass collects user IDs and the distinct department/position pairs. One
            // GetDepPositionUsers call then fetches users for all pairs, and their IDs join the
            // list so a single user query covers both kinds of row. The second pass copies rows
            // that resolve into a new table in dt's order.
            DataTable result = InitDataTable();
            var userIds = new List<string>();
            var needGetUserIdByPositions = new List<WFAuditor>();

            foreach (DataRow dr in dt.Rows) {
                if (dr["AuditorType"].ToString() == ((int)AuditorType.User).ToString()) {
                    if (!userIds.Contains(dr["AuditorID"].ToString().ToLower())) {
                        userIds.Add(dr["AuditorID"].ToString());
                    }
                }
                else if (dr["AuditorType"].ToString() == ((int)AuditorType.Position).ToString()) {
                    // A DBNull DepartmentId becomes null, meaning the position matches in any
                    // department; otherwise the stored text must parse as an int or int.Parse
                    // throws.
                    int? departmentId = dr["DepartmentId"] == DBNull.Value
                        ? (int?)null
                        : int.Parse(dr["DepartmentId"].ToString());
                    string position = dr["AuditorID"].ToString();
                    // A pair already queued is skipped, so each department/position combination is
                    // queried once.
                    if (needGetUserIdByPositions.Any(m => m.PositionId == position && m.DepartmentId == departmentId)) {
                        continue;
                    }
                    needGetUserIdByPositions.Add(new WFAuditor(departmentId, position));
                }
            }
            var positionUsers = ServiceFactory.getService<IWFAuditService>().GetDepPositionUsers(needGetUserIdByPositions);

            //将岗位信息获取的所有用户id加入指定用户id集合
            foreach (DepPositionUsers dp in positionUsers) {
                userIds.AddRange(dp.UserIds);
            }
            // Distinct here compares case-sensitively.
            userIds = userIds.Distinct().ToList();

            Dictionary<string, UserDTO> usersById = GetUserID_NameDic(userIds);


            foreach (DataRow dr in dt.Rows) {
                string userId = dr["AuditorID"].ToString().ToLower();
                // A user row is kept only if its lowercased AuditorID was found. Its User text
                // becomes Name followed by PersonName in full-width parentheses: Name a and
                // PersonName b give "a （b）".
                if (usersById.ContainsKey(userId) && dr["AuditorType"].ToString() == ((int)AuditorType.User).ToString()) {
                    var auditorName = GetUserName(usersById, userId);
                    dr["User"] = usersById[userId].Name + " （" + usersById[userId].PersonName + "）";
                    var newRow = result.NewRow();
                    CopyRow(newRow, dr);
                    result.Rows.Add(newRow);
                    continue;
                }

                // Rows that are neither user nor position, and user rows whose ID was not found,
                // are not copied.
                if (dr["AuditorType"].ToString() != ((int)AuditorType.Position).ToString()) {
                    continue;
                }

                int? departmentId = dr["DepartmentId"] == DBNull.Value
                    ? (int?)null
                    : int.Parse(dr["DepartmentId"].ToString());

                IEnumerable<DepPositionUsers> positionUser =
                    positionUsers.Where(m => m.PositionId == dr["AuditorID"].ToString());

                // With a department, only entries for that department match; without one, every
                // entry for the position matches, across departments.
                if (departmentId.HasValue) {
                    positionUser = positionUser.Where(m => m.DepartmentId == departmentId);
                }
                var dpUserIds = new List<string>();
                foreach (DepPositionUsers dp in positionUser) {
                    dpUserIds.AddRange(dp.UserIds);
                }
                // Distinct after lowercasing collapses IDs that differ only in case, so each user
                // appears once per position row.
                dpUserIds = dpUserIds.Select(m => m.ToLower()).Distinct().ToList();
                foreach (string userID in dpUserIds) {
                    // Dictionary keys are lowercase, and position user IDs are lowercased above
                    // before lookup.
                    if (usersById.ContainsKey(userID)) {
                        string personName = usersById[userID].PersonName;
                        string userName = usersById[userID].Name + " （" + personName + "）";
                        // Each found user gets its own copy of the position row, differing only in
                        // User. A position with three users, one of them not returned by the user
                        // query, yields two rows.
                        var newRow = result.NewRow();
                        CopyRow(newRow, dr);
                        newRow["User"] = userName;
                        result.Rows.Add(newRow);
                    }
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Progress view: log rows first, then pending task rows, with names resolved. Logs go
        /// first so the 终审通过 passes see only log rows.
        /// </summary>
        public DataTable GetAuditProgressData() {
            Init();
            ConvertLogsToDT();
            ConvertTasksToDT();
            return SetUserName(_dt);
        }

        /// <summary>
        /// Log view without task rows. Init still loads the tasks, because ConvertLogsToDT checks
        /// whether any are open.
        /// </summary>
        public DataTable GetAuditLogData() {
            Init();
            ConvertLogsToDT();
            return SetUserName(_dt);
        }
    }
    }
