/*
 * Builds a new account with the Wizard helper, signs its user in, and runs workflow end to end for
 * voucher type WA08. The option controller first reads, then writes, the IsWorkFlow option, and
 * IWFAuditService shows whether workflow is on. Once a design naming the account's own user as
 * performer is saved, a WA08 voucher row inserted directly is submitted, gets one task for that
 * user, and is agreed by code through IWFRestService. Each step checks the state the step before
 * it left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.WF.DTO;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.WF
{
    public class WizardAccountWFTests
    {
        // J044 J053: on an account the wizard makes, the option page lists the workflow option, its operator switches the account's
        // voucher types to workflow, and a design on WA08 is submitted and audited; only business rows (the voucher) are entered
        [Fact]
        public void On_a_wizard_account_the_option_page_switches_workflow_on_and_a_WA08_voucher_is_submitted_and_audited()
        {
            // A new, uniquely named temp folder for each run keeps this account's database apart
            // from other tests and earlier runs.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-wfwizard-" + Guid.NewGuid().ToString("N")));
            string ds = Wizard.MakeAccount(81, "a81", "pw81", "GL");
            Wizard.SignIn(81, "a81", "pw81");
            DBSession db = DBSessionFactory.getDBSession(ds);
            // Only the business row is inserted, with today's date passed as year-month-day text.
            db.executeNonQuery("insert into WA_WagesSettleVoucher(id,code,VoucherDate) values (7,'WA08-0007',@d)", new System.Data.SqlClient.SqlParameter("@d", DateTime.Today.ToString("yyyy-MM-dd")));
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://127.0.0.1/tplus/api/OptionSettingApi/GetAccInfos") };
            // Web API looks up the request's configuration under this property key when the action
            // builds its response.
            api.Request.Properties["MS_HttpConfiguration"] = new System.Web.Http.HttpConfiguration();
            // The action's result is run synchronously and its JSON parsed; Single fails the test
            // unless exactly one model is named IsWorkFlow.
            var option = Newtonsoft.Json.Linq.JObject.Parse(api.GetAccInfos().ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result)["Models"].Single(m => (string)m["Name"] == "IsWorkFlow");
            // The option is visible but off (value 0) on a new wizard account; the next assertion
            // checks the same thing from the audit service.
            Assert.Equal("0,True", option["Value"] + "," + option["IsVisible"]);
            IWFAuditService audit = ServiceFactory.getService<IWFAuditService>();
            Assert.False(audit.IsEnableWF("WA08"));
            api.SetAccInfos(new List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "IsWorkFlow", Value = "1" } });
            Assert.True(audit.IsEnableWF("WA08"));
            string admin = Convert.ToString(db.findValue("select id from eap_user where name='a81'"));
            // The performer value is the id of the signed-in user a81, read from eap_user, so the
            // one task the submit creates goes to that user.
            ServiceFactory.getService<IWFSolutionService>().SaveWFSolution("WA08", WFTestBase.SolutionXml("<Performer PerformerType='0' PerformerValue='" + admin + "' />"));
            Assert.True(audit.Submit("WA08", 7, null));
            Assert.Equal(admin, audit.GetUnHandledWFTasks("WA08", 7).Single().UserID.ToString());
            IWFRestService rest = ServiceFactory.getService<IWFRestService>();
            // Agrees by voucher code rather than by id; the Chinese text is the audit opinion.
            Assert.True(rest.VoucherControlAuditByCode("WA08-0007", "WA08", (int)WFAuditAction.Agree, "同意", "", ""));
            Assert.True(rest.HasAudited("WA08-0007", "WA08"));
        }
    }
}
