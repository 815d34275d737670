using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.Tests.WF
{
    [Table("ST_Voucher")]
    public class StVoucherDTO : DTO { }

    /// <summary>
    /// 一个账套（数据源 acc1）：单据类型 ST01（表 ST_Voucher，单据 7 = V007），用户 1 制单、2 审批；
    /// 方案：开始 → 审批（用户 2）→ 结束。单据类型、消息规则、用户三项平台服务由测试自己的类回答。
    /// </summary>
    public abstract class WFTestBase : IVoucherTypeService, IVoucherMessageRule, IUserService, System.IDisposable
    {
        public void Dispose() { foreach (System.Type t in new[] { typeof(IVoucherTypeService), typeof(IVoucherMessageRule), typeof(IUserService) }) Ufida.T.EAP.Aop.ServiceFactory.Register(t, null); }

        public const string Biz = "ST01";
        public readonly List<VoucherMessageRuleDTO> Rules = new List<VoucherMessageRuleDTO>();

        protected WFTestBase()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-wf-" + Guid.NewGuid().ToString("N")));
            ServiceFactory.Register(typeof(IVoucherTypeService), this);
            ServiceFactory.Register(typeof(IVoucherMessageRule), this);
            ServiceFactory.Register(typeof(IUserService), this);
            LogIn("1");
            Sql("create table ST_Voucher (id INTEGER, code TEXT); insert into ST_Voucher values (7, 'V007');" +
                "insert into SM_VoucherType (id, code, name, ModuleName, DtoName, IsNeedWorkFlow, IsEnableWFEmail) values (1, 'ST01', '测试单', 'ST', 'StVoucherDTO', 1, 1);" +
                "insert into EAP_User (id, code, name, IdPerson, isStoped) values ('1', 'u1', '制单人', 11, 0), ('2', 'u2', '审批人', 12, 0), ('3', 'u3', '岗位人', 13, 0);" +
                "insert into AA_Person values (11, 'p1', '张', null, 5), (12, 'p2', '李', null, 5), (13, 'p3', '王', 'POS1', 5);");
        }

        public static string SolutionXml(string performers = "<Performer PerformerType='0' PerformerValue='2' />")
        {
            return "<WFSolution BizCode='ST01' Title='t'><Node ID='s' Title='开始' NodeType='0' /><Node ID='n1' Title='主管' NodeType='1'>" + performers +
                "</Node><Node ID='e' Title='结束' NodeType='2' /><Route ID='r1' CurNodeID='s' NextNodeID='n1' /><Route ID='r2' CurNodeID='n1' NextNodeID='e' /></WFSolution>";
        }

        protected static void LogIn(string userId)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = userId, Name = "u" + userId, DataSource = "acc1" });
        }

        protected static void Sql(string sql) { DBSessionFactory.getDBSession().executeNonQuery(sql); }

        protected static object Value(string sql) { return DBSessionFactory.getDBSession().findValue(sql); }

        protected static IWFAuditService Audit { get { return ServiceFactory.getService<IWFAuditService>(); } }

        protected void Design() { ServiceFactory.getService<IWFSolutionService>().SaveWFSolution(Biz, SolutionXml()); }

        public VoucherTypeDTO FindByCode(string code)
        {
            return new VoucherTypeDTO { ID = 1, Code = code, Name = "测试单", ModuleName = "ST", IsEnableWFEmail = true, IsNeedWorkFlow = IsNeedWorkFlow(code) };
        }

        public VoucherTypeDTO FindFirst(out int totalCount, VoucherTypeDTO dto, string whereOql, int level) { totalCount = 1; return FindByCode(Biz); }
        public string GetNewAutoCode(string voucherTypeCode, DTO voucherDto) { return null; }
        public bool IsNeedWorkFlow(string code) { return Convert.ToInt32(Value("select IsNeedWorkFlow from SM_VoucherType where code='" + code + "'")) == 1; }
        public bool IsNeedAudit(string code) { return false; }
        public bool IsCreditControl(string code) { return false; }
        bool IVoucherTypeService.IsNeedAudit(string code) { return false; }
        bool IVoucherTypeService.IsAutoEncoding(string code) { return false; }
        void IVoucherTypeService.SetVoucherCodingVisibleByCode(string code, bool visible) { }
        void IVoucherTypeService.SetVoucherAudingVisibleByCode(string code, bool visible) { }
        public void SetIsCreditControl(string code, bool value) { }
        void IVoucherTypeService.SetIsNeedAudit(string code, bool value) { }
        string IVoucherTypeService.GetNewAutoCode(string code, DTO dto) { return null; }
        void IVoucherTypeService.DoCodeConcurrent(string code, DTO dto) { }
        void IVoucherTypeService.DoBreakNumberCode(string code, DTO dto) { }
        System.Collections.IList IVoucherTypeService.FindList(string whereOql) { return new List<VoucherTypeDTO> { FindByCode(Biz) }; }
        VoucherTypeDTO IVoucherTypeService.GetCodeRule(string code) { return null; }
        VoucherTypeDTO IVoucherTypeService.FindById(object id) { return null; }
        int IVoucherTypeService.GetOrdinalNumberLength(string code) { return 0; }
        void IVoucherMessageRule.SendMessage(string code, SendState state, DTO dto) { }
        Ufida.T.EAP.Privilege.UserDTO IUserService.GetCurrentUser() { return null; }
        public VoucherMessageRuleDTO FindByIDNoDetail(string id) { return Rules.FirstOrDefault(r => Equals(r.ID, id)); }
        public IList<VoucherMessageRuleDTO> FindList(string whereOql) { return Rules; }
        public void Create(VoucherMessageRuleDTO dto) { dto.ID = "rule" + Rules.Count; Rules.Add(dto); }
        public void Delete(VoucherMessageRuleDTO dto) { Rules.Remove(dto); }
        public UserDTO FindById(object id) { return FindListWithPersonInfo("1=1").FirstOrDefault(u => Equals(u.ID, id)); }
        public DTO GetCurrentUser() { return null; }
        IList<UserDTO> IUserService.FindList(string where) { return FindListWithPersonInfo(where); }
        public IList<UserDTO> FindListWithPersonInfo(string where)
        {
            return DBSessionFactory.getDBSession().findDataTable("select id, name from EAP_User where " + where).Rows.Cast<System.Data.DataRow>()
                .Select(r => new UserDTO { ID = r[0].ToString(), Name = r[1].ToString(), Person = new Ufida.T.AA.DTO.PersonDTO { EmailAddr = r[0] + "@127.0.0.1" } }).ToList();
        }
    }
}
