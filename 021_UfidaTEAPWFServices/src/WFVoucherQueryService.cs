/*
 * Builds a workflow audit summary for vouchers, per business code and entity ID.
 * WFVoucherQueryService hands each request to a fresh VoucherAuditInfoService. For each bizCode,
 * that class loads the in-process, task and audit-log tables once through the BP classes, then
 * classifies every entity ID by filtering those tables in memory. Each classified entity maps,
 * under its lowercased ID, to a three-item list of status, comma-joined names and comma-joined
 * times. Status is chosen in a fixed order (Refused, Auditing, Waiting, Audited), and entities
 * with no matching record are left out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.DataStruct;
using System.Data;
using Ufida.T.EAP.WF.BP;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;

namespace Ufida.T.EAP.WF.Services
{
    public class WFVoucherQueryService : IWFVoucherQueryService
    {
        public Dictionary<string, Dictionary<string, List<string>>> GetVoucherAuditInfo(Dictionary<string, List<string>> entityIDList)
        {
            VoucherAuditInfoService voucherAuditInfoService = new VoucherAuditInfoService(entityIDList);
            return voucherAuditInfoService.GetVoucherEntityAuditInfos();
        }
    }

    /// <summary>
    /// 返回项:0-状态；1-审批人列表；2-审批时间列表
    /// </summary>
    internal class VoucherAuditInfoService
    {
        /// <summary>
        /// Input: each bizCode mapped to the entity IDs to report on.
        /// </summary>
        private Dictionary<string, List<string>> _entityIDList;
        /// <summary>
        /// Tables loaded by InitParams for the bizCode being processed; they are replaced on each
        /// pass of the outer loop.
        /// </summary>
        private DataTable _inProgressDt = null;
        private DataTable _taskDt = null;
        private DataTable _logDt = null;
        /// <summary>
        /// Rows for one bizCode and entity, set by InitDrArrayParam before Execute_Waiting,
        /// Execute_Auditing or Execute_Audited reads them.
        /// </summary>
        private DataRow[] _inProgressDrArr = null;
        private DataRow[] _taskDrArr = null;
        private DataRow[] _logDrArr = null;

        /// <summary>
        /// Results accumulate here and are never cleared; a bizCode already present makes Add throw
        /// ArgumentException.
        /// </summary>
        private Dictionary<string, Dictionary<string, List<string>>> _retDic = new Dictionary<string, Dictionary<string, List<string>>>();

        public VoucherAuditInfoService(Dictionary<string, List<string>> entityIDList)
        {
            this._entityIDList = entityIDList;
        }

        private void InitParams(string bizCode, List<string> entityIDs)
        {
            _inProgressDt = new WFInProcessBP().GetWFInProcess(bizCode, entityIDs);
            _taskDt = new WFTaskBP().GetWFTasks(bizCode, entityIDs);
            _logDt = new WFAuditLogBP().GetAuditLogs(bizCode, entityIDs, false);
        }

        public Dictionary<string, Dictionary<string, List<string>>> GetVoucherEntityAuditInfos()
        {

            foreach (KeyValuePair<string, List<string>> kv in _entityIDList)
            {
                Dictionary<string, List<string>> entityDic = new Dictionary<string, List<string>>();
                string bizCode = kv.Key.ToString();
                // The three tables are fetched once per bizCode and reused for all of its entity
                // IDs.
                InitParams(bizCode, kv.Value);

                foreach (string entityID in kv.Value)
                {
                    List<string> valueLst = new List<string>();

                    // 获取单据状态优先级：审批拒绝>审批中>等待审批>已审批

                    // 2-审批拒绝，3-撤回，删除单据
                    DataRow[] auditLogDrArr = _logDt.Select(string.Format("EntityID='{0}'", entityID), "AuditTime asc");
                    // Log rows are sorted by AuditTime ascending, so the last row is the latest
                    // action. If that action is 2 or 3, the voucher reports Refused even when
                    // tasks are still open. For example, actions 1 then 2 give Refused, while
                    // actions 2 then 1 fall through to the checks below.
                    if (auditLogDrArr.Length > 0)
                    {
                        string lastAuditAction = auditLogDrArr[auditLogDrArr.Length - 1]["AuditAction"].ToString();
                        if (lastAuditAction == "2" || lastAuditAction == "3")
                        {
                            valueLst = Execute_Refused(bizCode, entityID, valueLst);
                            // Keys are lowercased, so an entity ID listed twice, even in different
                            // case, makes Add throw ArgumentException.
                            entityDic.Add(entityID.ToLower(), valueLst);
                            continue;
                        }
                    }

                    // 审批中
                    DataRow[] auditingDrArr = _inProgressDt.Select(string.Format(" BizCode ='{0}' and  EntityID='{1}' ", bizCode, entityID));
                    // Any in-process row for the bizCode and entity means Auditing, which outranks
                    // an open task.
                    if (auditingDrArr.Length > 0)
                    {
                        valueLst = Execute_Auditing(bizCode, entityID, valueLst);
                        entityDic.Add(entityID.ToLower(), valueLst);
                        continue;
                    }

                    // 等待审批
                    DataRow[] waitingDrArr = _taskDt.Select(string.Format("EntityID='{0}' and TaskStatus=0", entityID));
                    // Open tasks (TaskStatus 0) with no in-process row mean Waiting.
                    if (waitingDrArr.Length > 0)
                    {
                        valueLst = Execute_Waiting(bizCode, entityID, valueLst);
                        entityDic.Add(entityID.ToLower(), valueLst);
                        continue;
                    }

                    // 没有审批记录的单据不返回
                    if (auditLogDrArr.Length < 1)
                    {
                        // An entity with no log rows, no in-process row and no open task is
                        // omitted from entityDic entirely.
                        continue;
                    }

                    // 已审批
                    valueLst = Execute_Audited(bizCode, entityID, valueLst);
                    // Reached only when the entity has log rows whose latest action is not 2 or 3,
                    // and nothing is in progress or waiting.
                    entityDic.Add(entityID.ToLower(), valueLst);

                }
                _retDic.Add(bizCode, entityDic);
            }
            return _retDic;
        }

        private void InitDrArrayParam(string bizCode, string entityID)
        {
            // Unlike the checks in GetVoucherEntityAuditInfos, all three filters here also require
            // the BizCode column to match.
            _inProgressDrArr = _inProgressDt.Select(string.Format(" BizCode ='{0}' and EntityID='{1}'", bizCode, entityID));
            _taskDrArr = _taskDt.Select(string.Format(" BizCode ='{0}' and EntityID='{1}'", bizCode, entityID));
            _logDrArr = _logDt.Select(string.Format(" BizCode ='{0}' and EntityID='{1}'", bizCode, entityID));
        }

        /// <summary>
        /// 等待审批的情形需要取出当前节点所有需要审批的任务，即需要返回任务人列表
        /// </summary>
        /// <param name="entityID"></param>
        /// <param name="valueLst"></param>
        /// <returns></returns>
        private List<string> Execute_Waiting(string bizCode, string entityID, List<string> valueLst)
        {
            InitDrArrayParam(bizCode, entityID);

            // 状态字符串，审批人，审批时间
            valueLst.Add("Waiting");

            StringBuilder auditorStr = new StringBuilder(128);
            // Names of open tasks are joined with commas and the trailing comma is removed. Two
            // open tasks for A and B give A,B; none give an empty string.
            foreach (DataRow dr in _taskDrArr)
            {
                if (dr["TaskStatus"].ToString() == "0")
                {
                    auditorStr.Append(dr["UserName"]);
                    auditorStr.Append(",");
                }
            }
            if (auditorStr.Length > 0)
            {
                auditorStr.Remove(auditorStr.Length - 1, 1);

            }
            valueLst.Add(auditorStr.ToString());

            // Waiting has no audit times, so the third item is empty.
            valueLst.Add(string.Empty);

            return valueLst;
        }

        /// <summary>
        /// 审批中的状态：当前待审批人列表
        /// </summary>
        private List<string> Execute_Auditing(string bizCode, string entityID, List<string> valueLst)
        {
            // Builds the same auditor list as Execute_Waiting, taken from tasks still at
            // TaskStatus 0; only the status text differs.
            InitDrArrayParam(bizCode, entityID);

            valueLst.Add("Auditing");

            StringBuilder auditorStr = new StringBuilder(128);
            foreach (DataRow dr in _taskDrArr)
            {
                if (dr["TaskStatus"].ToString() == "0")
                {
                    auditorStr.Append(dr["UserName"]);
                    auditorStr.Append(",");
                }
            }
            if (auditorStr.Length > 0)
            {
                auditorStr.Remove(auditorStr.Length - 1, 1);
            }
            valueLst.Add(auditorStr.ToString());

            valueLst.Add(string.Empty);

            return valueLst;
        }

        private List<string> Execute_Audited(string bizCode, string entityID, List<string> valueLst)
        {
            InitDrArrayParam(bizCode, entityID);

            valueLst.Add("Audited");

            StringBuilder auditorStr = new StringBuilder(128);
            StringBuilder auditTimeStr = new StringBuilder(128);

            // Names and times are appended together from the same rows, so item n of each list
            // belongs to the same log row.
            foreach (DataRow dr in _logDrArr)
            {
                string action = dr["AuditAction"].ToString();
                // Only actions 1, 2 and 3 are listed, and other actions are skipped. For example,
                // rows for A (action 1, time t1) and B (action 1, time t2) give names A,B and
                // times t1,t2.
                if (action == "1" || action == "2"
                   || action == "3") // 完成、拒绝、撤回，记录依次加入
                {
                    auditorStr.Append(dr["AuditorName"]);
                    auditorStr.Append(",");

                    // AuditTime is converted to text, read back with DateTime.Parse, and then
                    // formatted by TPDateTime.ToString. Text that DateTime.Parse cannot read
                    // throws FormatException.
                    auditTimeStr.Append(TPDateTime.ToString(DateTime.Parse(dr["AuditTime"].ToString())));
                    auditTimeStr.Append(",");
                }
            }
            if (auditorStr.Length > 0)
            {
                auditorStr.Remove(auditorStr.Length - 1, 1);
            }
            if (auditTimeStr.Length > 0)
            {
                auditTimeStr.Remove(auditTimeStr.Length - 1, 1);
            }

            valueLst.Add(auditorStr.ToString());

            valueLst.Add(auditTimeStr.ToString());

            return valueLst;
        }

        private List<string> Execute_Refused(string bizCode, string entityID, List<string> valueLst)
        {
            // Refused carries no names or times, only the status.
            valueLst.Add("Refused");

            valueLst.Add(string.Empty);

            valueLst.Add(string.Empty);

            return valueLst;
        }
    }
}
