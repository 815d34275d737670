/*
 * Builds the workflow filter from the voucher type's setting, the DTO type mapped to the table and
 * the current user's unhandled tasks, and forwards the two mobile queries to the object that
 * ServiceStandIn.Create builds for the interface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.BP;
using Ufida.T.PRT.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.Stubs;

namespace Ufida.T.PRT
{
    /// <summary>
    /// 待审单据的审批流条件，接在待审语句的 where 之后：单据类型不走审批流（SM_VoucherType.IsNeedWorkFlow）时为 ""；走审批流时只留
    /// 当前用户有未处理待办任务（eap_WFTask，WFTaskBP：用户本人及其人员的岗位）的单据，" and 实体.id in (...)"，实体为表的 DTO 名
    /// （待审语句写作 from 表 as DTO名）。手机端的待审语句由服务替身回答。
    /// </summary>
    public class ToBeAuditForBAP : IToBeAuditForBAP
    {
        /// <summary>
        /// Created once per instance; both mobile methods pass their arguments to it unchanged.
        /// </summary>
        private readonly IToBeAuditForBAP standIn = (IToBeAuditForBAP)ServiceStandIn.Create(typeof(IToBeAuditForBAP));

        public string GetWorkFlowAddtionalSql(string bizCode, string tableName)
        {
            if (!ServiceFactory.getService<IVoucherTypeService>().IsNeedWorkFlow(bizCode)) return string.Empty;
            // Picks the first program type deriving from DTO whose table name matches tableName,
            // ignoring case. When none matches, tableName itself is used as the qualifier in the
            // filter.
            Type dto = ServiceFactory.ProgramTypes().FirstOrDefault(t => typeof(DTO).IsAssignableFrom(t) && string.Equals(TableAttribute.Of(t), tableName, StringComparison.OrdinalIgnoreCase));
            // 单据 id 取自待办任务（账套自己的数据），如 WFTaskBE 写 EntityID 一样转义后写入语句
            List<string> ids = new WFTaskBP().GetUnHandledWFTasksByUserID(bizCode, TPContext.Current.User.UserID).Select(t => "N'" + Convert.ToString(t.EntityID).Replace("'", "''") + "'").Distinct().ToList();
            // With no unhandled tasks the result is " and 1=0", which filters out every row. For
            // tasks on entities a, b and a again, Distinct leaves N'a' and N'b', giving " and
            // Dto.id in (N'a',N'b')".
            return ids.Count == 0 ? " and 1=0" : " and " + (dto == null ? tableName : dto.Name) + ".id in (" + string.Join(",", ids) + ")";
        }

        public string GetToBeAutitSqlForMobile(string bizCode, DateTime? begin, DateTime? end) { return standIn.GetToBeAutitSqlForMobile(bizCode, begin, end); }

        public Dictionary<string, string> GetToBeAutitSqlListForMobile(List<string> bizCodeLst, DateTime? begin, DateTime? end) { return standIn.GetToBeAutitSqlListForMobile(bizCodeLst, begin, end); }
    }
}
