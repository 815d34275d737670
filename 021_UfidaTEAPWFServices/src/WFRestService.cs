/*
 * Exposes approval-flow queries and actions keyed by voucher ID or voucher code. GetWFAuditInfos
 * merges labeled audit logs with pending-task entries and expands each position task into one
 * entry per user of that department and position. It then keeps only entries whose user is found
 * and sets their Auditor text. The code-based methods look the voucher up with
 * VoucherUtilBP.GetDTOByCode and throw when none is returned. Otherwise they use its ID to run an
 * audit action, list next nodes, check in-process state, or read its state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.MB.DTO;
using Ufida.T.MB.Interface;

namespace Ufida.T.EAP.WF.Services
{
    public class WFRestService : IWFRestService
    {
        #region 根据单据id获取审批流信息

        /// <summary>
        /// Status and Action for each log come from the data service by AuditAction code.
        /// </summary>
        public List<WFAuditInfo> GetWFAuditInfos(string voucherId, string bizCode) {
            #region 获取真正的情况
            //获取所有审核流 审核日志
            var logList = new WFAuditLogBP().GetWFAuditInfosByLogs(bizCode, voucherId);
            //获取系统审核中的节点   
            var taskList = new WFTaskBP().GetUnHandledWFTasksWithNode(bizCode, voucherId);
            // Relabeling index i-1 sticks because that entry's Action was already set in the
            // previous iteration, so the loop never overwrites 终审通过. Example: actions Submit then
            // 4 relabel index 0.
            for (int i = 0; i < logList.Count; i++) {
                var log = logList[i];
                var workflowService = ServiceFactory.getService<IWFDataService>();
                log.Action = workflowService.GetAction(log.AuditAction);
                log.Status = workflowService.GetStatus(log.AuditAction);
                // Like the table version, this relabels the log before the one with action "4".
                if (log.AuditAction.ToString() == "4" && i > 0) {
                    logList[i - 1].Action = "终审通过";
                }
            }
            // With no pending task, more than one log and a last log of Submit, that last log's
            // Action becomes 终审通过.
            if (taskList.Count == 0 && logList.Count > 1 &&
                logList[logList.Count - 1].AuditAction == ((int)WFAuditAction.Submit)) {
                logList[logList.Count - 1].Action = "终审通过";
            }

            #endregion
            // Pending entries follow the logs, and ValidUserName keeps this order, dropping
            // entries whose user is not found.
            var taskList1 = ConvertToAuditInfos(taskList);
            logList.AddRange(taskList1);
            return ValidUserName(logList);
        }

        #endregion

        #region 根据单据编码获取审批流信息

        /// <summary>
        /// An unknown code throws before any audit data is read; otherwise the result is that of
        /// GetWFAuditInfos for the voucher's ID.
        /// </summary>
        public List<WFAuditInfo> GetWFAuditInfosByCode(string voucherCode, string bizCode) {
            Domains.DTO voucher = VoucherUtilBP.GetDTOByCode(bizCode, voucherCode);
            if (voucher == null) {
                throw new Exception(@"Error Code");
            }
            return GetWFAuditInfos(voucher.ID.ToString(), bizCode);
        }

        /// <summary>
        /// 验证是否存在有效的用户名，同时转换为需要显示的名称（personName（userName））
        /// </summary>
        private List<WFAuditInfo> ValidUserName(List<WFAuditInfo> infos) {
            // The Auditor text puts PersonName first and GetUserName's result in full-width
            // parentheses: PersonName a and Name b give "a （b）".
            var userIdList = infos.Select(s => s.UserId.ToString()).Distinct().ToList();
            var userDictionary = GetUserID_NameDic(userIdList);
            var result = new List<WFAuditInfo>();
            foreach (var auditInfo in infos) {
                var userId = auditInfo.UserId.ToString();
                if (!userDictionary.ContainsKey(userId)) {
                    continue;
                }
                var auditor = userDictionary[userId].PersonName + @" （" + GetUserName(userDictionary, userId) + @"）";
                auditInfo.Auditor = auditor;
                result.Add(auditInfo);
            }
            return result;
        }

        /// <summary>
        /// 转换为AuditInfos
        /// </summary>
        private List<WFAuditInfo> ConvertToAuditInfos(List<WFTask> tasks) {
            // Works in two passes: first it collects the distinct department/position pairs of
            // position tasks, then one GetDepPositionUsers call serves every position task in the
            // second pass.
            var resultList = new List<WFAuditInfo>();
            var needGetUserIdByPositions = new List<WFAuditor>();
            //所有的部门->岗位的组合
            foreach (var task in tasks) {
                if (task.AuditorType != (int)AuditorType.Position) {
                    continue;
                }
                int? departmentId = task.DepartmentId;
                string position = task.UserID.ToString();
                if (needGetUserIdByPositions.Any(m => m.PositionId == position && m.DepartmentId == departmentId)) {
                    continue;
                }
                needGetUserIdByPositions.Add(new WFAuditor(departmentId, position));
            }

            //获取每个部门->岗位所有的用户信息
            var positionUsers =
                ServiceFactory.getService<IWFAuditService>().GetDepPositionUsers(needGetUserIdByPositions);

            foreach (var task in tasks) {
                var auditInfo = new WFAuditInfo();
                // Title comes from the WFNode dynamic field and stays null if the field is missing
                // or is not a WFNode.
                var wfNode = task.GetDynamicFieldValue("WFNode") as WFNode;
                auditInfo.Title = wfNode?.Title;

                //节点是人的情况
                if (task.AuditorType == (int)AuditorType.User) {
                    // A user task gives one pending entry; its UserID goes through a string and
                    // int.Parse to fill UserId.
                    var appointNodeTask = task.UserID.ToString();
                    auditInfo.Status = @"待审";
                    auditInfo.UserId = int.Parse(appointNodeTask);
                    resultList.Add(auditInfo);
                    continue;
                }

                // Tasks that are neither user nor position add no entry.
                if (task.AuditorType != (int)AuditorType.Position) {
                    continue;
                }

                int? departmentId = task.DepartmentId;
                string position = task.UserID.ToString();

                IEnumerable<DepPositionUsers> positionUser =
                    positionUsers.Where(m => m.PositionId == position);

                // Without a department, entries for the position in every department match.
                if (departmentId.HasValue) {
                    positionUser = positionUser.Where(m => m.DepartmentId == departmentId);
                }
                var userIDList = new List<string>();
                foreach (DepPositionUsers dp in positionUser) {
                    userIDList.AddRange(dp.UserIds);
                }
                // Distinct here is case-sensitive, and each ID must parse as an int or int.Parse
                // throws.
                userIDList = userIDList.Distinct().ToList();
                foreach (string userID in userIDList) {
                    // Each user of the position gets its own pending entry sharing the node title.
                    var userAuditInfo = new WFAuditInfo { Title = auditInfo.Title };
                    userAuditInfo.UserId = int.Parse(userID);
                    userAuditInfo.Status = @"待审";
                    resultList.Add(userAuditInfo);
                }
            }
            return resultList;
        }

        #region 用户处理相关的方法

        private Dictionary<string, UserDTO> GetUserID_NameDic(IList<string> userIdList) {
            // Keys are lowercased IDs; ToDictionary throws if two returned users share an ID after
            // lowercasing.
            return GetUserDtoList(userIdList).ToDictionary(dto => dto.ID.ToString().ToLower());
        }


        /// <summary>
        /// 获取用户名称
        /// </summary>
        private string GetUserName(Dictionary<string, UserDTO> dict, string userId) {
            // Returns the first non-blank value of Name, then Mobile, then Email, or an empty
            // string if all are blank. A Name equal, ignoring case, to one specific account name
            // is shown as 系统用户 instead.
            var result = string.Empty;
            if (!string.IsNullOrWhiteSpace(dict[userId.ToLower()].Name)) {
                result = dict[userId].Name.ToLower() == "lanmeriasimulateuser" ? "系统用户" : dict[userId].Name;
            }
            else if (!string.IsNullOrWhiteSpace(dict[userId].Mobile)) {
                result = dict[userId].Mobile;
            }
            else if (!string.IsNullOrWhiteSpace(dict[userId].Email)) {
                result = dict[userId].Email;
            }
            return result;
        }

        private IList<UserDTO> GetUserDtoList(string whereSql) {
            // A null result from FindList becomes an empty list.
            IUserService userService = ServiceFactory.getService<IUserService>();
            var result = userService.FindList(whereSql);
            return result ?? new List<UserDTO>();
        }

        private IList<UserDTO> GetUserDtoList(IList<string> userIdList) {
            // Same filter as the other service: IDs 7 and o'k give ID in ('7','o''k'); a null or
            // empty list skips the query.
            if (userIdList == null || userIdList.Count == 0) {
                return new List<UserDTO>();
            }
            string whereSql = @" ID in (";
            foreach (string id in userIdList) {
                whereSql += @"'" + (id ?? string.Empty).Replace("'", "''") + @"',";
            }
            whereSql = whereSql.TrimEnd(',');
            whereSql += ")";
            return GetUserDtoList(whereSql);
        }

        #endregion

        #endregion

        /// <summary>
        /// Action codes that VoucherControlAuditByCode accepts; each member's GetHashCode is
        /// compared with the incoming int.
        /// </summary>
        private static List<WFAuditAction> _allowAction = new List<WFAuditAction>() {
            WFAuditAction.Audited, WFAuditAction.Forward, WFAuditAction.GiveUp, WFAuditAction.Reject,
            WFAuditAction.Return,
            WFAuditAction.Submit
        };

        /// <summary>
        /// Steps run in order: reject an unsupported action, resolve the voucher, check the give-up
        /// permission, then delegate with the voucher ID. For give-up it reads the context user and
        /// the voucher's auditorid field, and throws unless IsUnauditOtherAuditorVoucher returns
        /// true.
        /// </summary>
        public bool VoucherControlAuditByCode(string voucherCode, string bizCode, int action, string opinion,
            string selNextNodeId, string controlCode) {
            if (_allowAction.All(a => a.GetHashCode() != action)) {
                throw new Exception("错误的参数action，不支持的审批行为");
            }
            var voucher = VoucherUtilBP.GetDTOByCode(bizCode, voucherCode);
            if (voucher == null || voucher.ID == null) {
                throw new Exception("错误的参数voucherCode或者bizCode，查无此单据");
            }

            if (action == WFAuditAction.GiveUp.GetHashCode()) {
                var userInfo = TPContext.Current.User as UserInfo;
                var userId = userInfo.UserID;
                var auditorId = voucher.GetFieldValue("auditorid").ToString();
                if (!IsUnauditOtherAuditorVoucher(userId, bizCode, auditorId)) {
                    throw new Exception("没有【弃审其他人审核的单据】权限");
                    }
            }

            return ServiceFactory.getService<IVoucherAuditManageExt>()
                .VoucherControlAudit(voucher.ID.ToString(), bizCode, action, opinion, selNextNodeId, controlCode);
        }

        /// <summary>
        /// The next-node query passes the Submit action and returns the "List" entry of the result.
        /// </summary>
        public IList<WFNextNodeListEntity> GetNextAvailableNodeByCode(string voucherCode,
            int action, string bizCode) {
            var voucher = VoucherUtilBP.GetDTOByCode(bizCode, voucherCode);
            if (voucher == null || voucher.ID == null) {
                throw new Exception("错误的参数voucherCode或者bizCode，查无此单据");
            }
            return ServiceFactory.getService<IVoucherAuditManageExt>().GetNextAvailableNode(voucher.ID.ToString(), 
                WFAuditAction.Submit.GetHashCode(), bizCode)[@"List"];
        }

        public bool CheckHasInProcess(string voucherCode, string bizCode) {
            // Throws for an unknown voucher; otherwise WFInProcessBP answers by business code and
            // voucher ID.
            WFInProcessBP inProcessBp=new WFInProcessBP();
            Domains.DTO voucher = VoucherUtilBP.GetDTOByCode(bizCode, voucherCode);
            if (voucher == null || voucher.ID == null) {
                throw new Exception("错误的参数voucherCode或者bizCode，查无此单据");
            }
            return inProcessBp.CheckHasInProcess(bizCode, voucher.ID.ToString());
        }

        public bool HasAudited(string voucherCode, string bizCode) {
            // True only when VoucherState is an EnumItem whose Id is "189"; any other value or
            // type gives false.
            var voucher = VoucherUtilBP.GetDTOByCode(bizCode, voucherCode);
            if (voucher == null || voucher.ID == null) {
                throw new Exception("错误的参数voucherCode或者bizCode，查无此单据");
            }
            var result = (voucher.GetFieldValue("VoucherState") as EnumItem);
            return result != null && result.Id == @"189";
        }



        /// <summary>
        /// For gl0101, compared ignoring case, the document privilege check is used; other business
        /// codes use the voucher check. Returns true when that check is false or the user is the
        /// auditor: privilege true, userId 5 and auditorId 7 give false.
        /// </summary>
        public bool IsUnauditOtherAuditorVoucher(string userId, string bizCode, string auditorId)
        {
            var holdRowAuthService = ServiceFactory.getService<IHoldRowAuthService>();
            var checkGl0101 = bizCode.ToLower() == @"gl0101";
            var hasPrivilege = checkGl0101 ? holdRowAuthService.IsHasDocUnAuditByMaker(userId) :
                holdRowAuthService.IsHasVoucherUnAuditByMaker(userId);
            return !hasPrivilege || userId == auditorId;
        }
    }
}
