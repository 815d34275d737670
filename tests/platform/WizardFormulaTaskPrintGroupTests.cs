/*
 * Runs platform services on accounts built through Wizard.MakeAccount and then signed in with
 * Wizard.SignIn, so each call runs as that account's administrator. xunit makes a new instance for
 * every test, so the constructor gives each test its own empty data folder and nothing is shared
 * between tests. Each test follows the same order: make the account, sign in, then call the
 * service and check what it stored or answered. The print-count test also starts a separate
 * process on the same folder and reads its standard output.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Print.BE;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.UIP.TaskManage;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>Wizard-made accounts 76 and 78: formula values read back (J006), running tasks counted and paged (J014), README's 009 line (J020), a group by its DTO property (J022).</summary>
    public class WizardFormulaTaskPrintGroupTests
    {
        /// <summary>
        /// A new GUID on each instance keeps the tests' folders apart; J020 also hands this path to
        /// the child process.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "formulataskprintgroup-" + Guid.NewGuid().ToString("N"));

        public WizardFormulaTaskPrintGroupTests()
        {
            // Points every later DBSession at the new folder, so the wizard builds its system and
            // accounts here.
            DBSessionFactory.UseDataFolder(folder);
        }

        [Fact]
        public void J006_a_reports_formula_values_written_per_sheet_read_back()
        {
            Wizard.MakeAccount(76, "a76", "pw76", "GL");
            Wizard.SignIn(76, "a76", "pw76");
            string id = Guid.NewGuid().ToString();
            // Writes sheet 0 and sheet 1 under the same report id and template, and both writes
            // must answer true.
            Assert.True(new ReportFormulaValue().UpdateFormulaValue(id, "T1", "<f/>", 0) && new ReportFormulaValue().UpdateFormulaValue(id, "T1", "<s1/>", 1));
            var dto = new ReportFormulaValue().GetFormulaValueByReportId(id);
            // With two sheets stored, the read answers sheet 0's row, which is why the expected
            // string ends in "<f/> 0".
            Assert.Equal(id + " T1 <f/> 0", dto.ReportID + " " + dto.TemplateId + " " + dto.ReportFormulaValue + " " + dto.Sheet);
        }

        [Fact]
        public void J014_GetTotalRecord_the_task_page_count_and_its_next_page_the_tasks_running_on_the_cards_accounts()
        {
            Wizard.MakeAccount(76, "a76", "pw76", "GL");
            Wizard.MakeAccount(78, "a78", "pw78", "GL");
            // One mutex service serves both accounts. The assert at 279 shows t1 filed under 76
            // and t2, t3 under 78, so each registration takes the account signed in when it is
            // made.
            IMutex mutex = ServiceFactory.getService<IMutex>();
            Wizard.SignIn(76, "a76", "pw76");
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t1", "GL0101");
            Wizard.SignIn(78, "a78", "pw78");
            mutex.RegisterFunction("GL/Voucher.aspx?taskid=t2", "GL0101");
            mutex.RegisterFunction("GL/Report.aspx?taskid=t3", "GL0201");
            // Empty filters count every task across both accounts: one from 76 plus two from 78
            // gives 3.
            Assert.Equal(3, mutex.GetTotalRecord(string.Empty, string.Empty, string.Empty));
            // 下一页 after account 76's task (its id the page's lastId) goes on with account 78's tasks, newest first
            object id76 = DBSessionFactory.getDBSession("CALVERIXSystem").findValue("select id from eap_mutex where Acaa_Num=76");
            // findValue answers an object, so the id is converted to an int for lastId. A page
            // size of 10 holds all the remaining tasks.
            var ctx = new TaskManageController().RunAjaxAction("NextPageAction", new AjaxActionContext { RequestData = { { "Account", "76" }, { "Action", "nextpage" }, { "lastId", Convert.ToInt32(id76) }, { "pageSize", 10 } } });
            // Each row is rendered as "cacc_Num Url". The account number comes back padded to six
            // digits, for example 000078.
            Assert.Equal("000078 GL/Report.aspx?taskid=t3;000078 GL/Voucher.aspx?taskid=t2",
                string.Join(";", ((Ufida.T.EAP.Data.UFTable)ctx.ResponseData.Data).DataTable.Rows.Cast<DataRow>().Select(r => r["cacc_Num"] + " " + r["Url"])));
            Assert.True(mutex.LogoutFunction("GL/Report.aspx?taskid=t3", "GL0201"));
            // After t3 is logged out only t1 and t2 remain, so the count is 2.
            Assert.Equal(2, new TaskManageController().GetCount());
        }

        [Fact]
        public void J020_READMEs_009_line_prints_and_an_accounts_sale_delivery_keeps_its_print_count()
        {
            string ds = Wizard.MakeAccount(78, "a78", "pw78", "GL");
            Wizard.SignIn(78, "a78", "pw78");
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into SA_SaleDelivery(id,code) values(101,'SD-101'),(102,'SD-102')");
            // Sets the print count of vouchers 101 and 102 to 1, so their minimum is 1.
            PrintCountBE.UpdatePrintCount("SA_SaleDelivery", new[] { "101", "102" }.ToList(), 1);
            Assert.Equal(1, PrintCountBE.GetMinPrintCountFromVoucherIds("SA_SaleDelivery", new[] { "101", "102" }.ToList()));
            // README: mono web/bin/Ufida.T.Examples.exe 009 u1 tpl-1 SA_SaleDelivery 101 102 103, on the data folder the wizard made the account in
            ProcessStartInfo start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "bin", "Ufida.T.Examples.exe") + " 009 u1 tpl-1 SA_SaleDelivery 101 102 103") { UseShellExecute = false, RedirectStandardOutput = true };
            // The child reads its data folder from this variable, so it sees the account and rows
            // this test wrote.
            start.EnvironmentVariables["TPLUS_DataFolder"] = folder;
            using (Process example = Process.Start(start))
            {
                // Reading the whole output before WaitForExit keeps a full pipe buffer from
                // blocking the child.
                string output = example.StandardOutput.ReadToEnd();
                example.WaitForExit();
                // Only this line in standard output is checked. The exit code is not read.
                Assert.Contains("J020 print count max 2, min 1", output);
            }
        }

        [Fact]
        public void J022_GetGroupInfoListByDTOProp_answers_the_groups_of_the_DTO_property()
        {
            Wizard.MakeAccount(76, "a76", "pw76", "GL");
            Wizard.SignIn(76, "a76", "pw76");
            GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = "1", FieldName = "Partner", DTOProp = "Partner.Code", GroupTitle = "往来单位" });
            // This item has no DTOProp, but its semicolon-delimited RefDTOProp list contains
            // Partner.Code.
            GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = "1", FieldName = "SettleCustomer", RefDTOProp = ";Customer.Code;Partner.Code;", GroupTitle = "结算客户" });
            GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = "1", FieldName = "Department", DTOProp = "Department.Code", GroupTitle = "部门" });
            // Department matches neither way, so only Partner and SettleCustomer are expected.
            // Sorting first makes the check ignore the order the call answers in.
            Assert.Equal(new[] { "Partner", "SettleCustomer" }, GroupItemInfoBE.GetGroupInfoListByDTOProp("Partner.Code").Cast<GroupItemInfo>().Select(g => g.FieldName).OrderBy(f => f));
        }
    }
}
