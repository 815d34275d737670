using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WF.DTO;
using Xunit;

namespace Ufida.T.Tests.WF
{
    public class WFAuditServiceTests : WFTestBase
    {
        // J044: 提交生成审批人的待办；审批人同意后审批结束
        [Fact]
        public void SubmitThenAgreeCompletesTheApproval()
        {
            Design();
            Assert.True(Audit.Submit(Biz, 7, null));
            WFTask task = Audit.GetUnHandledWFTasks(Biz, 7).Single();
            Assert.Equal("2", task.UserID.ToString());
            Assert.Equal("n1", task.NodeID.ToString());
            LogIn("2");
            Assert.Equal(WFProcessStatus.Completed, Audit.Audit(Biz, 7, new WFAuditItemInfo { Action = WFAuditAction.Agree, Opinion = "好" }));
            Assert.Empty(Audit.GetUnHandledWFTasks(Biz, 7));
            Assert.Equal(new[] { 0L, 1L }, Audit.GetWFAuditLogs_All(Biz, 7).Select(l => (long)l.AuditAction).ToArray());
        }
    }
}
