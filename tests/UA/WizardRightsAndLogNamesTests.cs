using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Ufida.T.BAP.Base.PagePreCondition.Interface;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.PR.BP;
using Ufida.T.PR.DTO;
using Ufida.T.SM.UIP.UA;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.UA
{
    /// <summary>On an account the wizard makes, the rights of 048's stock-request reports and the log's operation names are the account's from its start.</summary>
    public class WizardRightsAndLogNamesTests : IDisposable
    {
        public void Dispose() { HttpContext.Current = null; TPContext.Current.SetUser(null); }

        // J111 J128 J079: the warning setting page's save, the e-invoice setting's change and an audited promotion's end date extended write their log rows with the
        // operation's name; J177: the reports ST7018, ST4025, ST6034 refuse a plain user until he holds DI3530, DI3501, DI3510
        [Fact]
        public void On_a_wizard_account_the_log_rows_carry_their_operation_names_and_the_stock_request_reports_want_their_rights()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tplus-165-" + Guid.NewGuid().ToString("N"));
            DBSessionFactory.UseDataFolder(dir);
            DBSession db = DBSessionFactory.getDBSession(Wizard.MakeAccount(95, "a95", "pw95", "Member", "Promotion"));
            // the user's rows: a store, a member type, a plain user
            db.executeNonQuery("insert into AA_DR_Store (id, code, name) values (1, 'S01', 'S'); insert into AA_DR_MemberType (id, code, name) values (1, '01', 'M')");
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('95','u95','pw',0)");
            Wizard.SignIn(95, "a95", "pw95");
            Assert.True(new WarningSettingController().SaveData(new List<string>()));
            HttpContext.Current = new HttpContext(new Ufida.T.Tests.IR.IRTests.SiteRequest(TextWriter.Null, "")); // the page's request (~/UserFiles)
            Assert.True(new EInvoiceSettingController().Save("app1", "cert.pfx", "pin1"));
            var svc = new BusinessVoucherServiceBase<SalesPromotionBP, SalesPromotionDTO>();
            SalesPromotionDTO dto = new SalesPromotionBP().GetInstance("PR0501");
            dto.Code = "PR-1"; dto.VoucherDate = dto.BeginDate = DateTime.Today; dto.EndDate = DateTime.Today.AddDays(10); dto.OverallDiscountRate = 0.9M; dto.MemberType = "1,01,M;";
            dto.Stores.Add(new SalesPromotionStoreDTO { Code = "0001", Idstore = 1 });
            svc.Create(dto);
            dto.MemberType = "1,01,M;";
            svc.Audit(dto);
            SalesPromotionDTO d = svc.FindById(dto.ID);
            d.IsChanged = true; d.EndDate = DateTime.Today.AddDays(40); d.MemberType = "1,01,M;"; d.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            svc.Update(d);
            Assert.Equal("SYS0405 业务流程,SYS0406 变更,PR0501 修改", db.findValue("select group_concat(FunctionName || ' ' || Operate) from EAP_OperationLog"));

            Wizard.SignIn(95, "u95", "pw");
            var pages = ServiceFactory.getService<IPagePreConditionService>();
            var rights = new Dictionary<string, string> { { "ST7018", "DI3530" }, { "ST4025", "DI3501" }, { "ST6034", "DI3510" } };
            foreach (var r in rights)
            {
                Assert.Equal("没有此功能（" + r.Value + "）的权限", Assert.Throws<PermissionException>(() => pages.Validate("u", r.Key)).Message);
                db.executeNonQuery("insert into EAP_HoldFunctionAuth(menucode,name,idactor) values (@p0,'Read','95')", new System.Data.SqlClient.SqlParameter("@p0", r.Value));
                pages.Validate("u", r.Key);
            }
        }
    }
}
