/*
 * Checks how saved workflow solutions are stored and used: the design read back, the mail rules
 * built for each node, node options and credit control, performer replacement, audits addressed by
 * voucher code, and the plug-ins that follow account settings. Mail rules created through
 * IVoucherMessageRule go into the base class's Rules list, so counts and ids on that list show
 * what the solution service created or removed.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.FunctionEnable;
using Ufida.T.BAP.BusinessApplication.SMBase;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Xunit;

namespace Ufida.T.Tests.WF
{
    public class WFSolutionTests : WFTestBase
    {
        private static IWFSolutionService Solutions { get { return ServiceFactory.getService<IWFSolutionService>(); } }

        // J047: 保存方案后读回同一设计，每个节点有一条隐藏的邮件规则
        [Fact]
        public void SavesAndLoadsTheDesignAndBuildsMailRules()
        {
            // Even before any save, the solution XML for WA08 already holds an end node.
            Assert.Contains("NodeType=\"2\"", Solutions.GetWFSolutionXMLByBizCode(Biz));
            Design();
            WFSolution s = Solutions.GetWFSolutionByBizCode(Biz);
            Assert.Equal(new[] { "s", "n1", "e" }, s.WFNodes.Select(n => n.ID.ToString()).ToArray());
            Assert.Equal("2", s.WFNodes[1].Performers.Single().PerformerValue);
            Assert.Equal(3, Rules.Count(r => !r.IsVisiable && r.Mail));
            // Create names each rule after the list count, so n1 got rule1 as the second of three
            // rules.
            Assert.Equal("rule1", Value("select MailRuleID from eap_WFNode where id='n1'"));
            Solutions.SaveWFSolution(Biz, Solutions.GetWFSolutionXMLByBizCode(Biz));
            // Saving the read-back XML again leaves three rules and one solution row, so the save
            // replaces rather than adds.
            Assert.Equal(3, Rules.Count);
            Assert.Equal(1L, Value("select count(*) from eap_WFSolution"));
            Assert.Contains("PerformerValue=\"2\"", Solutions.GetWFSolutionXMLByBizCode(Biz));
        }

        // J048: 节点选项、信用控制节点、批量替换审批人
        [Fact]
        public void SetsNodeOptionsCreditControlAndReplacesAnApprover()
        {
            Design();
            IWFOptionSettingService options = ServiceFactory.getService<IWFOptionSettingService>();
            // Updata stores the option value for node n1; 1 turns CanUpdateVoucher on and 0 turns
            // it off.
            Assert.True(options.Updata(Biz, "CanUpdateVoucher", "1", "n1"));
            Assert.True(options.CanUpdateVoucher(Biz, "n1"));
            Assert.True(options.Updata(Biz, "CanUpdateVoucher", "0", "n1"));
            Assert.False(options.CanUpdateVoucher(Biz, "n1"));
            // Turning credit control on for WA08 sets both the voucher type's flag and node n1's
            // CreditControl.
            ServiceFactory.getService<IWFAuditService>().WFCreditControlOperate(new List<string> { Biz }, true);
            Assert.Equal(1L, Value("select IsCreditControl from SM_VoucherType where code='WA08'"));
            Assert.Equal(1L, Value("select CreditControl from eap_WFNode where id='n1'"));
            // Replaces performer value 2 by 3 in the single performer row.
            Assert.True(ServiceFactory.getService<IWFPerformerService>().UpdatePerformer(2, 3));
            Assert.Equal("3", Value("select PerformerValue from eap_WFPerformer"));
        }

        // J051: 按单据编码取审批信息、审核、是否已审（审到最后一个节点的单据已审）、弃审
        [Fact]
        public void WorksByVoucherCode()
        {
            Design();
            Audit.Submit(Biz, 7, null);
            IWFRestService rest = ServiceFactory.getService<IWFRestService>();
            List<WFAuditInfo> infos = rest.GetWFAuditInfosByCode("V007", Biz);
            Assert.Equal(2, infos.Count);
            Assert.False(rest.HasAudited("V007", Biz));
            // Assert.Throws matches the exact type, so both calls throw plain System.Exception,
            // one for the unknown action 99 and one for the unknown code V404.
            Assert.Throws<System.Exception>(() => rest.VoucherControlAuditByCode("V007", Biz, 99, "", "", ""));
            Assert.Throws<System.Exception>(() => rest.GetWFAuditInfosByCode("V404", Biz));
            LogIn("2");
            // Only after logging in as user 2, the task's auditor, does the agreement by code
            // succeed and close the task.
            Assert.True(rest.VoucherControlAuditByCode("V007", Biz, (int)WFAuditAction.Agree, "按编码同意", "", ""));
            Assert.Empty(Audit.GetUnHandledWFTasks(Biz, 7));
            Assert.Equal("按编码同意", Value("select Opinion from eap_WFAuditLog where AuditAction=1"));
            // 收款单：单据状态 189（已审）为已审
            Sql("insert into SM_VoucherType (id, code, name, DtoName) values (2, 'SK01', '收款单', 'ArapReceivePaymentDTO'); insert into ARAP_ReceivePayment (id, code, voucherstate) values (52, 'SK-52', 181), (53, 'SK-53', 189)");
            Assert.True(rest.HasAudited("SK-53", "SK01"));
            Assert.False(rest.HasAudited("SK-52", "SK01"));
            // 按编码审到最后一个节点：单据审核（189，审核日期）
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution("SK01", SolutionXml().Replace("WA08", "SK01"));
            LogIn("1");
            Audit.Submit("SK01", 52, null);
            LogIn("2");
            // Agreeing at the last node as user 2 audits the receive payment itself and sets its
            // audit date and auditor id.
            Assert.True(rest.VoucherControlAuditByCode("SK-52", "SK01", (int)WFAuditAction.Agree, "", "", ""));
            Assert.True(rest.HasAudited("SK-52", "SK01"));
            Assert.Equal(1L, Value("select count(*) from ARAP_ReceivePayment where id=52 and auditeddate is not null and auditorid='2'"));
            // 其审核人按编码弃审：单据回到 181，审核人与日期清空，审批记录记一条弃审
            Assert.True(rest.VoucherControlAuditByCode("SK-52", "SK01", (int)WFAuditAction.GiveUp, "", "", ""));
            Assert.False(rest.HasAudited("SK-52", "SK01"));
            Assert.Equal(1L, Value("select count(*) from ARAP_ReceivePayment where id=52 and auditor is null and auditorid is null and auditeddate is null"));
            // The give-up log row is written with auditor 2 and an id of SQLite integer type.
            Assert.Equal(1L, Value("select count(*) from eap_WFAuditLog where EntityID='52' and AuditAction=4 and AuditorID='2' and typeof(id)='integer'"));
        }

        // J053: 功能启用开关审批流；清空“单据审批的基础信息”关掉它；单据类型审核设置后重建邮件规则
        [Fact]
        public void PlugInsFollowFunctionEnableAccountClearAndVoucherTypeAudit()
        {
            Sql("update SM_VoucherType set IsNeedWorkFlow=0");
            // Enabling the IsWorkFlow function turns IsNeedWorkFlow on for WA08, and the account
            // clear of item 1742 turns it off again.
            FunctionEnableDispatcher.Operate(new AccInformationDTO { Name = "IsWorkFlow", Value = "true" }, Ufida.T.BAP.Base.SM.Interface.DataStatus.EnableFunction);
            Assert.Equal(1L, Value("select IsNeedWorkFlow from SM_VoucherType where code='WA08'"));
            Assert.True(AccountClearDispatcher.AfterClear("acc1", new List<EnumItem> { new EnumItem { Id = "1742" } }));
            Assert.Equal(0L, Value("select IsNeedWorkFlow from SM_VoucherType where code='WA08'"));
            Design();
            Rules.Clear();
            // A fresh VoucherTypeService, not the factory's, sets IsNeedAudit and rebuilds the
            // three mail rules that were cleared just above.
            new Ufida.T.SM.VoucherSetting.Service.VoucherTypeService().SetIsNeedAudit(Biz, true);
            Assert.Equal(3, Rules.Count);
            Assert.Equal(1L, Value("select IsNeedAudit from SM_VoucherType where code='WA08'"));
        }
    }
}
