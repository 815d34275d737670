/*
 * Runs workflow on a wizard-made account for two voucher types. One design is built for the
 * account's user and saved for WA08 as is, and for WL20 with its type code swapped and its node
 * ids prefixed. WL20 is then submitted, agreed and given up. A submitted WA08 voucher is deleted
 * behind the workflow's back, and the forward processor clears its task. Finally, another WA08
 * voucher is agreed and given up by code. Dispose clears the HTTP context and the signed-in user
 * after the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.WF
{
    public class WizardVoucherTypesTests : IDisposable
    {
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        // J044 J050 J051: on an account the wizard makes, with workflow switched on and only business rows (the vouchers) entered,
        // a WL20 voucher is submitted and audited, the forward processor removes the task of a deleted WA08 voucher, and audited WL20 and WA08
        // vouchers are given up by code by their auditor
        [Fact]
        public void On_a_wizard_account_WL20_is_audited_a_deleted_vouchers_task_is_removed_and_WA08_is_given_up_by_code()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-wfvt-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(83, "a83", "pw83", "GL");
            Wizard.SignIn(83, "a83", "pw83");
            DBSession db = DBSessionFactory.getDBSession(ds);
            // WL20 rows live in PBC_PieceWageSettle with their type code in the row; WA08 rows
            // live in their own table, two of them, so one can be deleted while the other stays.
            db.executeNonQuery("insert into PBC_PieceWageSettle(id,code,VoucherTypeCode) values (3,'WL20-0003','WL20'); insert into WA_WagesSettleVoucher(id,code) values (7,'WA08-0007'),(8,'WA08-0008')");
            // Here the options are only set, so the request is a POST to SetAccInfos.
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1/tplus/api/OptionSettingApi/SetAccInfos") };
            api.Request.Properties["MS_HttpConfiguration"] = new System.Web.Http.HttpConfiguration();
            api.SetAccInfos(new List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "IsWorkFlow", Value = "1" } });
            string design = WFTestBase.SolutionXml("<Performer PerformerType='0' PerformerValue='" + db.findValue("select id from eap_user where name='a83'") + "' />");
            // The same design text serves WL20: the type code is swapped and every ID=' attribute
            // gets a w prefix, so the two saved designs share no node ids.
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution("WL20", design.Replace("WA08", "WL20").Replace("ID='", "ID='w"));
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution("WA08", design);
            IWFAuditService audit = ServiceFactory.getService<IWFAuditService>();
            IWFRestService rest = ServiceFactory.getService<IWFRestService>();
            Assert.True(audit.Submit("WL20", 3, null));
            Assert.True(rest.VoucherControlAuditByCode("WL20-0003", "WL20", (int)WFAuditAction.Agree, "同意", "", ""));
            Assert.True(rest.HasAudited("WL20-0003", "WL20"));
            // GiveUp reverses the agreement, so HasAudited turns false again.
            Assert.True(rest.VoucherControlAuditByCode("WL20-0003", "WL20", (int)WFAuditAction.GiveUp, "弃审", "", ""));
            Assert.False(rest.HasAudited("WL20-0003", "WL20"));
            Assert.True(audit.Submit("WA08", 8, null));
            // The voucher row is removed directly while its task is still open.
            db.executeNonQuery("delete from WA_WagesSettleVoucher where id=8");
            // The processor runs over the account's data source ds; the next assertion shows it
            // dropped the task whose voucher row is gone.
            Assert.True(audit.WFForwardProcessor(ds));
            Assert.Empty(audit.GetUnHandledWFTasks("WA08", 8));
            // Voucher 7 is submitted only now, after the forward processor has run.
            Assert.True(audit.Submit("WA08", 7, null));
            Assert.True(rest.VoucherControlAuditByCode("WA08-0007", "WA08", (int)WFAuditAction.Agree, "同意", "", ""));
            Assert.True(rest.VoucherControlAuditByCode("WA08-0007", "WA08", (int)WFAuditAction.GiveUp, "弃审", "", ""));
            Assert.False(rest.HasAudited("WA08-0007", "WA08"));
        }
    }
}
