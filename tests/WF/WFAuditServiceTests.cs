/*
 * Exercises the workflow audit service on the WA08 voucher 7 that WFTestBase prepares: submitting,
 * auditing, sending back to the maker, reading progress and receivers, and the cleanups that run
 * when org records or vouchers go away. Each test first saves a solution, either Design's single
 * node for user 2 or a SolutionXml with other performers. It then submits while user 1 is logged
 * in and switches users with LogIn before auditing, since the outcome depends on the current user.
 * Results are checked through the service's own queries and by reading the eap_WF tables with
 * Value.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Xunit;

namespace Ufida.T.Tests.WF
{
    /// <summary>
    /// Covers the normal paths of submit and audit, including performers given by position.
    /// </summary>
    public class WFAuditServiceTests : WFTestBase
    {
        // J044: 提交生成审批人的待办；审批人同意后审批结束
        [Fact]
        public void SubmitThenAgreeCompletesTheApproval()
        {
            Design();
            Assert.True(Audit.Submit(Biz, 7, null));
            // Design's node n1 names user 2, so the submit leaves exactly one open task, on n1 for
            // that user.
            WFTask task = Audit.GetUnHandledWFTasks(Biz, 7).Single();
            Assert.Equal("2", task.UserID.ToString());
            Assert.Equal("n1", task.NodeID.ToString());
            LogIn("2");
            // Node n1 routes straight to the end node, so one agreement completes the process.
            Assert.Equal(WFProcessStatus.Completed, Audit.Audit(Biz, 7, new WFAuditItemInfo { Action = WFAuditAction.Agree, Opinion = "好" }));
            Assert.Empty(Audit.GetUnHandledWFTasks(Biz, 7));
            // The submit and the agreement each left one log row; their actions read 0 and then 1.
            Assert.Equal(new[] { 0L, 1L }, Audit.GetWFAuditLogs_All(Biz, 7).Select(l => (long)l.AuditAction).ToArray());
        }

        // J044: 节点审批人为部门岗位时，担任该岗位的人员（用户 3：岗位 POS1，部门 5）审批；别的部门的同岗位人员不能审批
        [Fact]
        public void ThePositionHolderOfTheDepartmentApproves()
        {
            // Performer type 2 names position POS1 within department 5; person 13 of user 3 holds
            // POS1 in department 5.
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml("<Performer PerformerType='2' PerformerValue='POS1' DepartmentId='5' />"));
            Audit.Submit(Biz, 7, null);
            // User 4 is added after the submit, and their person holds POS1 but in department 6,
            // so the check made at audit time refuses them.
            Sql("insert into EAP_User (id, code, name, IdPerson, isStoped) values ('4', 'u4', '外部门', 14, 0); insert into AA_Person(id,code,name,position,iddepartment) values (14, 'p4', '赵', 'POS1', 6)");
            LogIn("4");
            Assert.Equal("WF_NoAuditAuthority", Assert.Throws<BusinessException>(() => Audit.Audit(Biz, 7, new WFAuditItemInfo { Action = WFAuditAction.Agree })).ErrorCode);
            LogIn("3");
            Assert.Equal(WFProcessStatus.Completed, Audit.Audit(Biz, 7, new WFAuditItemInfo { Action = WFAuditAction.Agree, Opinion = "岗位同意" }));
        }

        // J044: 岗位审批人不限部门时，没有部门的岗位人员（用户 4：岗位 POS1）也能审批
        [Fact]
        public void APositionHolderWithoutADepartmentApproves()
        {
            // Without a DepartmentId the position alone decides, so a holder whose department is
            // null may approve.
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml("<Performer PerformerType='2' PerformerValue='POS1' />"));
            Audit.Submit(Biz, 7, null);
            Sql("insert into EAP_User (id, code, name, IdPerson, isStoped) values ('4', 'u4', '无部门', 14, 0); insert into AA_Person(id,code,name,position,iddepartment) values (14, 'p4', '赵', 'POS1', null)");
            LogIn("4");
            Assert.Equal(WFProcessStatus.Completed, Audit.Audit(Biz, 7, new WFAuditItemInfo { Action = WFAuditAction.Agree, Opinion = "岗位同意" }));
        }
    }
}

namespace Ufida.T.Tests.WF
{
    using System;
    using System.Data;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.MessageCenter.DTO;
    using Ufida.T.EAP.WF.BE;
    using Ufida.T.EAP.WF.Interface;
    using Ufida.T.BAP.Base.MessageCenter;
    using Ufida.T.SM.VoucherSetting.DTO;
    using Ufida.T.SM.VoucherSetting.Interface;

    /// <summary>
    /// Covers refusals, sending back to the maker, workflow switches, voucher-type flags and the
    /// cleanup entry points of the audit service.
    /// </summary>
    public class WFAuditRulesTests : WFTestBase
    {
        // J044: 不是待办人的用户审批被拒绝；没有方案时不能提交
        [Fact]
        public void OnlyTheAuditorMayAuditAndSubmitNeedsASolution()
        {
            // With no solution saved for WA08, the submit is refused before any task exists.
            Assert.Equal("WF_NoWFSolution", Assert.Throws<BusinessException>(() => Audit.Submit(Biz, 7, null)).ErrorCode);
            Design();
            Audit.Submit(Biz, 7, null);
            Assert.Equal("WF_NoAuditAuthority", Assert.Throws<BusinessException>(() => Audit.Audit(Biz, 7, new WFAuditItemInfo { Action = WFAuditAction.Agree })).ErrorCode);
        }

        // J044: 审批人退回给制单人：待办关闭，单据不再在审，审批未结束
        [Fact]
        public void BackToMakerClosesTheTasksAndTheProcess()
        {
            Design();
            Audit.Submit(Biz, 7, null);
            LogIn("2");
            bool isEnd;
            // BackToMaker goes through WFAudit with a WFParameter that carries the voucher DTO;
            // isEnd reports whether the process ended, and here it has not.
            Audit.WFAudit(new WFParameter { Action = WFAuditAction.BackToMaker, BizCode = Biz, Entity = new Ufida.T.WA.DTO.WagesSettleVoucherDTO { ID = 7, Code = "V007" }, Opinion = "不行" }, out isEnd);
            Assert.False(isEnd);
            Assert.Empty(Audit.GetUnHandledWFTasks(Biz, 7));
            Assert.False(Audit.ChecHasInProcess(Biz, "7"));
            // The task row stays in eap_WFTask with status 2, even though it no longer counts as
            // unhandled.
            Assert.Equal(2L, Value("select TaskStatus from eap_WFTask"));
        }

        // J044: 节点没有审批人时，提交报 NodeHasNoAuditor
        [Fact]
        public void ANodeWithoutAuditorRefusesTheSubmit()
        {
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml(""));
            // An empty performer list fails at submit with a PlatformException, and its Message,
            // not an ErrorCode, carries the key.
            Assert.Equal("NodeHasNoAuditor", Assert.Throws<PlatformException>(() => Audit.Submit(Biz, 7, null)).Message);
        }

        // J045: 启用审批流（单据类型的 IsNeedWorkFlow）、单据在审、在审单据的查询语句
        [Fact]
        public void TellsWhetherWorkflowIsOnAndTheVoucherInApproval()
        {
            Design();
            Assert.True(Audit.IsEnableWF(Biz));
            // IsEnableWF follows the voucher type's IsNeedWorkFlow column, and an unknown code
            // answers false.
            Sql("update SM_VoucherType set IsNeedWorkFlow=0");
            Assert.False(Audit.IsEnableWF(Biz));
            Assert.False(Audit.IsEnableWF("NONE"));
            Assert.False(Audit.ChecHasInProcess(Biz, "7"));
            Audit.Submit(Biz, 7, null);
            Assert.True(Audit.ChecHasInProcess(Biz, "7"));
            Assert.False(Audit.ChecHasInProcess(Biz, "x7"));
            // GetInprocessVoucher answers SQL, and its first value here is the submitted voucher's
            // id.
            Assert.Equal("7", Value(Audit.GetInprocessVoucher(Biz)));
        }

        // J045, J048, J190: 单据类型的标志按编码读写 SM_VoucherType，FindList 按条件读它的行
        [Fact]
        public void VoucherTypeFlagsAndListAreTheTablesRows()
        {
            IVoucherTypeService types = ServiceFactory.getService<IVoucherTypeService>();
            types.SetIsCreditControl(Biz, true);
            Assert.True(types.IsCreditControl(Biz));
            types.SetIsCreditControl(Biz, false);
            Assert.False(types.IsCreditControl(Biz));
            // FindList takes an OQL where clause on [VoucherTypeDTO] and answers the matching
            // rows; no match gives an empty list.
            Assert.Equal("WA", ((VoucherTypeDTO)types.FindList(" [VoucherTypeDTO].Code='WA08'")[0]).ModuleName);
            Assert.Empty(types.FindList(" [VoucherTypeDTO].Code='NONE'"));
        }

        // J046: 待办、审批进度、单据的审批状态
        [Fact]
        public void ShowsTasksProgressAndVoucherAuditInfo()
        {
            Design();
            Audit.Submit(Biz, 7, null);
            DataTable progress = ServiceFactory.getService<IWFDataService>().GetAuditProgressData(Biz, "7");
            // After one submit, the progress table has two rows and the audit info of voucher 7
            // has three entries.
            Assert.Equal(2, progress.Rows.Count);
            var info = ServiceFactory.getService<IWFVoucherQueryService>().GetVoucherAuditInfo(new Dictionary<string, List<string>> { { Biz, new List<string> { "7" } } });
            Assert.Equal(3, info[Biz]["7"].Count);
        }

        // J049: 删除岗位、人员、部门前，列出以其为审批人的单据类型
        [Fact]
        public void OrgChangesNameTheVoucherTypesThatUseTheApprover()
        {
            // User 2 is a direct performer and POS1 in department 5 is a position performer, so
            // each delete check below finds the voucher type.
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml("<Performer PerformerType='0' PerformerValue='2' /><Performer PerformerType='2' PerformerValue='POS1' DepartmentId='5' />"));
            Assert.Equal("工资结算单", Audit.DeletePosition("POS1"));
            Assert.Equal("", Audit.DeletePosition("POS2"));
            Assert.Equal("工资结算单", Audit.DeletePerson(12));
            Assert.Equal("工资结算单", Audit.DeleteOrStopUser("2"));
            // 部门档案的删除先问审批流：部门 5 的岗位是审批人，不能删；部门 6 删掉
            Sql("insert into AA_Department (id, code, name) values (5, 'D5', '财务部'), (6, 'D6', '行政部')");
            Ufida.T.AA.Interface.IDepartmentService departments = ServiceFactory.getService<Ufida.T.AA.Interface.IDepartmentService>();
            // Department 5 is named by the position performer, so deleting it throws a
            // BusinessException whose message starts with the voucher type's name in brackets;
            // department 6 is not named and is deleted.
            Assert.StartsWith("【工资结算单】", Assert.Throws<BusinessException>(() => departments.Delete(departments.FindById(5))).Message);
            departments.Delete(departments.FindById(6));
            Assert.Equal("D5", Value("select group_concat(code) from AA_Department"));
        }

        // J050: 删除单据的待办与日志；清除已删除单据的审批记录
        [Fact]
        public void DeletesTasksAndLogsAndRowsOfDeletedVouchers()
        {
            Design();
            Audit.Submit(Biz, 7, null);
            Assert.True(Audit.DeleteTaskAndAuditLogs(Biz, 7));
            Assert.Empty(Audit.GetUnHandledWFTasks(Biz, 7));
            Assert.Empty(Audit.GetWFAuditLogs_All(Biz, 7));
            Audit.Submit(Biz, 7, null);
            // The new task gets the voucher's code V007 and then the voucher rows are deleted;
            // after that, WFForwardProcessor for acc1 leaves no task and no in-process row.
            Sql("update eap_WFTask set EntityCode='V007'; delete from WA_WagesSettleVoucher");
            Assert.True(Audit.WFForwardProcessor("acc1"));
            Assert.Equal(0L, Value("select count(*) from eap_WFTask"));
            Assert.Equal(0L, Value("select count(*) from eap_WFInProcess"));
        }

        // J050: 按任务、日志 ID 清除提交记录
        [Fact]
        public void ClearsTheGivenTasksAndSubmitLogs()
        {
            Design();
            Audit.Submit(Biz, 7, null);
            // The keys taskIds and auditLogIds pick what to clear; after one submit, the task and
            // its log both have id 1.
            Audit.ClearVoucherTaskAndSubmitLogs(Biz, new Dictionary<string, List<string>> { { "taskIds", new List<string> { "1" } }, { "auditLogIds", new List<string> { "1" } } });
            Assert.Equal(0L, Value("select count(*) from eap_WFTask"));
            Assert.Equal(0L, Value("select count(*) from eap_WFAuditLog"));
        }

        // J052: 提交后，审批通知的收件人是下一节点的审批人
        [Fact]
        public void TheNoticeGoesToTheNextAuditors()
        {
            Design();
            Audit.Submit(Biz, 7, null);
            // The audit service also answers IDefReceiverService; for a notice on submitted
            // voucher 7, the message-center receiver is user 2 with that user's name.
            Dictionary<SendType, MessageAddressCollection> to = ((IDefReceiverService)Audit).GetDefReceivers(MessageType.Notice, "", "7", Biz, "");
            Assert.Equal("2|审批人", to[SendType.SendByMessageCenter].Single().UserId + "|" + to[SendType.SendByMessageCenter].Single().DisplayName);
            // Voucher 8 was never submitted, so there is no receiver map at all, not even an empty
            // one.
            Assert.Null(((IDefReceiverService)Audit).GetDefReceivers(MessageType.Notice, "", "8", Biz, ""));
        }

        // J052: 用户改挂了人员（岗位 POS1，部门 5）后，该岗位在审的待办通知补发给他
        [Fact]
        public void AUserNowHoldingThePositionIsNotifiedAgain()
        {
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml("<Performer PerformerType='2' PerformerValue='POS1' DepartmentId='5' />"));
            Audit.Submit(Biz, 7, null);
            LogIn("2");
            // While user 2 is logged in the lookup answers null; once SendMsgAsync names user 3,
            // it answers user 3.
            Assert.Null(((IDefReceiverService)Audit).GetDefReceivers(MessageType.Notice, "", "7", Biz, ""));
            Audit.SendMsgAsync("99", "3");
            Assert.Equal("3", ((IDefReceiverService)Audit).GetDefReceivers(MessageType.Notice, "", "7", Biz, "")[SendType.SendByMessageCenter].Single().UserId);
        }
    }
}
