/*
 * Gives every workflow test a fresh account on data source acc1 and answers the message-rule
 * service itself. The constructor, which xUnit runs for each test, points the data folder to a new
 * temp directory, registers this instance as IVoucherMessageRule, logs in user 1 and seeds voucher
 * 7 along with three users and their persons. Dispose removes the registration. The helpers run
 * SQL on the current session, log users in and save solutions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.Tests.WF
{
    /// <summary>
    /// 一个账套（数据源 acc1）：单据类型 WA08（账套本有的；表 WA_WagesSettleVoucher，单据 7 = V007，审批流已开），用户 1 制单、2 审批；
    /// 方案：开始 → 审批（用户 2）→ 结束。消息规则这项平台服务由测试自己的类回答。
    /// </summary>
    public abstract class WFTestBase : IVoucherMessageRule, System.IDisposable
    {
        /// <summary>
        /// Clears the registration made in the constructor.
        /// </summary>
        public void Dispose() { Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(IVoucherMessageRule), null); }

        public const string Biz = "WA08";
        /// <summary>
        /// Holds every rule the workflow services create through IVoucherMessageRule, in creation
        /// order.
        /// </summary>
        public readonly List<VoucherMessageRuleDTO> Rules = new List<VoucherMessageRuleDTO>();

        protected WFTestBase()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-wf-" + Guid.NewGuid().ToString("N")));
            ServiceFactory.Register(typeof(IVoucherMessageRule), this);
            LogIn("1");
            // Users 1, 2 and 3 map to persons 11, 12 and 13, all in department 5; only person 13
            // holds position POS1.
            Sql("insert into WA_WagesSettleVoucher (id, code) values (7, 'V007'); update SM_VoucherType set IsNeedWorkFlow=1 where code='WA08';" +
                "insert into EAP_User (id, code, name, IdPerson, isStoped) values ('1', 'u1', '制单人', 11, 0), ('2', 'u2', '审批人', 12, 0), ('3', 'u3', '岗位人', 13, 0);" +
                "insert into AA_Person(id,code,name,position,iddepartment) values (11, 'p1', '张', null, 5), (12, 'p2', '李', null, 5), (13, 'p3', '王', 'POS1', 5);");
        }

        /// <summary>
        /// Builds start s, node n1 with the given performers, and end e, routed s to n1 to e; an
        /// empty string leaves n1 with no performer.
        /// </summary>
        public static string SolutionXml(string performers = "<Performer PerformerType='0' PerformerValue='2' />")
        {
            return "<WFSolution BizCode='WA08' Title='t'><Node ID='s' Title='开始' NodeType='0' /><Node ID='n1' Title='主管' NodeType='1'>" + performers +
                "</Node><Node ID='e' Title='结束' NodeType='2' /><Route ID='r1' CurNodeID='s' NextNodeID='n1' /><Route ID='r2' CurNodeID='n1' NextNodeID='e' /></WFSolution>";
        }

        protected static void LogIn(string userId)
        {
            // DataSource acc1 ties the user to the account that the tests seed.
            TPContext.Current.SetUser(new UserInfo { UserID = userId, Name = "u" + userId, DataSource = "acc1" });
        }

        protected static void Sql(string sql) { DBSessionFactory.getDBSession().executeNonQuery(sql); }

        protected static object Value(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        protected static IWFAuditService Audit { get { return ServiceFactory.getService<IWFAuditService>(); } }

        protected void Design() { ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml()); }

        /// <summary>单据类型（SM_VoucherType 的行），由平台的单据类型服务读出</summary>
        protected static VoucherTypeDTO FindByCode(string code)
        {
            // Index 0 throws when no voucher type has that code.
            return (VoucherTypeDTO)ServiceFactory.getService<IVoucherTypeService>().FindList("VoucherTypeDTO.Code='" + code + "'")[0];
        }
        /// <summary>
        /// Sends nothing, so rule triggers have no effect in the tests.
        /// </summary>
        void IVoucherMessageRule.SendMessage(string code, SendState state, DTO dto) { }
        public VoucherMessageRuleDTO FindByIDNoDetail(string id) { return Rules.FirstOrDefault(r => Equals(r.ID, id)); }
        /// <summary>
        /// Ignores the OQL filter and answers every rule.
        /// </summary>
        public IList<VoucherMessageRuleDTO> FindList(string whereOql) { return Rules; }
        /// <summary>
        /// Ids come from the count before adding, so three creates give rule0, rule1 and rule2.
        /// </summary>
        public void Create(VoucherMessageRuleDTO dto) { dto.ID = "rule" + Rules.Count; Rules.Add(dto); }
        public void Delete(VoucherMessageRuleDTO dto) { Rules.Remove(dto); }
        public bool IsExist(string code) { return Rules.Any(r => r.Code == code); }
        public VoucherMessageRuleDTO FindById(string id) { return FindByIDNoDetail(id); }
    }
}
