/*
 * Builds a fresh wizard account with the LM module in its own temporary data folder, seeds the
 * user's member, project and consignment rows, and then checks the option page three ways in
 * sequence. It reads and writes the options through the Web API controller, saves a project
 * storage voucher through the service, and drives the web pages of a local site over HTTP. The
 * data folder must be set before the account is made, and signing in must come before any API or
 * service call. The site is started only after the database work, and the login request precedes
 * the page requests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.ME.DTO;
using Ufida.T.ME.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.SMUIP
{
    /// <summary>On an account the wizard makes, the options the code reads by name are the account's from its start, the wizard's keep their type.</summary>
    public class WizardOptionsTests
    {
        // J111 J098 J179 J180 J064 J113: the option page opens with the account's values (no Retail or Member module ticked) and lists the wizard's QuantityPrecision and the logistics options; LMDeliverFromSaleOrder
        // switched on there runs its operator; a project sale is stored; with UseReceiveWarning on, a warning rule is made on its card and listed
        [Fact]
        public void On_a_wizard_account_the_option_page_lists_the_options_read_a_project_sale_is_stored_and_a_warning_rule_is_made_and_listed()
        {
            // The GUID suffix gives each run its own folder, and the site sits inside the same
            // root as the data.
            string dir = Path.Combine(Path.GetTempPath(), "tplus-158-" + Guid.NewGuid().ToString("N")), site = Path.Combine(dir, "site");
            // This must come before MakeAccount, or the account is not created under dir.
            DBSessionFactory.UseDataFolder(dir);
            string ds = Wizard.MakeAccount(89, "a89", "pw89", "LM");
            DBSession db = DBSessionFactory.getDBSession(ds);
            // the user's rows: README's member and project data, two consignment rows (from a sale order and a sale delivery)
            db.executeNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/points.sql")) + File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/027/project.sql")) +
                "insert into LM_DeliverTool(id,IdSourceVoucherType) values (1,43),(2,104);insert into AA_MarketingOrgan (id,code,name) values (2,'02','分部');update AA_Partner set idmarketingOrgan=2 where id=9");
            Wizard.SignIn(89, "a89", "pw89");
            var api = new Ufida.T.SM.UIP.WebApi.OptionSettingApiController { Request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Get, "http://127.0.0.1/tplus/api/OptionSettingApi/GetAccInfos") };
            // Web API builds its response using the configuration stored under this request
            // property, so ExecuteAsync needs it set.
            api.Request.Properties["MS_HttpConfiguration"] = new System.Web.Http.HttpConfiguration();
            // The action result is run and read synchronously; Models holds one entry per option.
            var models = Newtonsoft.Json.Linq.JObject.Parse(api.GetAccInfos().ExecuteAsync(default(System.Threading.CancellationToken)).Result.Content.ReadAsStringAsync().Result)["Models"];
            // Sorting by name keeps the joined string stable; for example, QuantityPrecision comes
            // out as "QuantityPrecision,2,True", meaning value 2 and visible.
            Assert.Equal("LMBillType,0,True;LMDeliverFromSaleOrder,0,True;QuantityPrecision,2,True", string.Join(";", models.Where(m => new[] { "QuantityPrecision", "LMBillType", "LMDeliverFromSaleOrder" }.Contains((string)m["Name"]))
                .OrderBy(m => (string)m["Name"]).Select(m => m["Name"] + "," + m["Value"] + "," + m["IsVisible"])));
            // Switching LMDeliverFromSaleOrder on runs its operator over the two seeded
            // LM_DeliverTool rows.
            api.SetAccInfos(new List<Ufida.T.SM.DTO.AccInformationView> { new Ufida.T.SM.DTO.AccInformationView { Name = "LMDeliverFromSaleOrder", Value = "1" }, new Ufida.T.SM.DTO.AccInformationView { Name = "UseReceiveWarning", Value = "1" } });
            // After the switch, only the row with source type 43 is left; the row with 104 is
            // gone.
            Assert.Equal("43", Convert.ToString(db.findValue("select group_concat(IdSourceVoucherType) from LM_DeliverTool")));

            var sale = new ProjectStorageVoucherDTO { IdMember = 1, IdStore = 1, VoucherDate = new DateTime(2026, 12, 13), StorageAmount = 300,
                Details = new List<ProjectStorageVoucherProjectDetailDTO> { new ProjectStorageVoucherProjectDetailDTO { IdServiceProject = 1, Quantity = 10, Amount = 300 } },
                StorageMutiSettleDetails = new List<ProjectStorageVoucherMutiSettleDetailDTO> { new ProjectStorageVoucherMutiSettleDetailDTO { IdsettleStyle = 1, SettleStyle = new Ufida.T.AA.DTO.SettleStyleDTO { ID = 1, Code = "01" }, StorageAmount = 300 } } };
            var result = ServiceFactory.getService<IProjectStorage>().SaveByPost(sale);
            Assert.True(result.IsSucceed, result.ErrorMsg);
            // Customer 9 is the partner moved to organ 2; the cast prints "300" rather than a
            // decimal.
            Assert.Equal("9|300", Convert.ToString(db.findValue("select idcustomer||'|'||cast(storageamount as int) from ME_ProjectStorage")));

            WebSessionTests.Site web = WebSessionTests.Site.Start(site, dir);
            // The web pages are taken from the folder two levels above the test binaries.
            string webDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web");
            foreach (string page in new[] { "SM/AccountOption/MainOption.aspx", "SM/MessageCenter/MessageView.aspx", "BAPView/Template.aspx", "THelp.xml" })
            {
                // File.Copy needs the target folder to exist; because the run folder is new, no
                // target file exists yet.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(site, page)));
                File.Copy(Path.Combine(webDir, page), Path.Combine(site, page));
            }
            web.Send("SM/Login.ashx?userName=a89&password=pw89&accNum=89&date=" + DateTime.Today.ToString("yyyy-MM-dd"));
            Assert.Contains("<input type=\"text\" name=\"txtIsSenderUseMobileReceive\" value=\"0\"", web.Send("SM/AccountOption/MainOption.aspx"));
            // Action=add opens an empty warning rule card; message object 90104 must be offered in
            // its list.
            string card = "SM/MessageCenter/MessageView.aspx?MenuCode=SYS2510&Action=add", open = web.Send(card);
            Assert.Contains("<option value=\"90104\"", open);
            // The view state is scraped from the opened form and escaped, since it can hold '+',
            // '/' and '='. Setting __EVENTTARGET=btnOK posts the form as a press of OK, with user
            // 1 as the receiver.
            string saved = web.Send(card, "__VIEWSTATE=" + Uri.EscapeDataString(Regex.Match(open, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value) +
                "&__EVENTTARGET=btnOK&txtMessageCode=W1&txtMessageName=r&rcbMessageObject=90104&rcbPriority=956&chkInterMessage=on&MessageReceiverData=" + Uri.EscapeDataString("[{\"UserDTO\":{\"ID\":\"1\"}}]"));
            Assert.Contains("PageAlert('MC_SaveSuccess')", saved);
            // The rule list page must show the new code W1.
            Assert.Contains("<td>W1</td>", web.Send("BAPView/Template.aspx?controller=Ufida.T.SM.UIP.WarningMessageRuleListController,Ufida.T.SM.UIP&MenuCode=SYS2510"));
        }
    }
}
