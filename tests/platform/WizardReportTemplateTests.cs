/*
 * Tests for report templates and reports, each run on a fresh data folder with the cache cleared.
 * Each test makes a wizard account, signs in, and builds a template with Template and reports with
 * Report. It then checks what the entity classes return, or reads the tables directly through a
 * DBSession. Keys flattens keyword lists into one "name=value" string, so one assertion checks
 * both order and values.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.VCache;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.DTO;
using Xunit;

namespace Ufida.T.Tests.Platform
{
    /// <summary>Wizard-made accounts 88 and 101: a template's keywords and its plan's account item (J163), a system template's import (J160), a plain user's report list by the template's rights, the report list's keyword columns and department tree (J163); a template's and a report's new size kept (J160, J162), a subsystem's reports deleted (J162).</summary>
    public class WizardReportTemplateTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so every test gets its own folder.
        /// </summary>
        public WizardReportTemplateTests()
        {
            // A new GUID in the folder name keeps one test's databases from being reused by
            // another test.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "reporttemplate-" + Guid.NewGuid().ToString("N")));
            // Clears values an earlier test may have cached, which would otherwise be read instead
            // of this test's data.
            CacheManager.ClearAll();
        }

        /// <summary>
        /// Creates a GL report type first, because the template takes its TypeID from the type DTO
        /// after Create. The template code is "T" plus the new id. The template gets one 1-by-1
        /// sheet and a one-byte format. Each create is asserted, so a failure shows up here and not
        /// later in the test.
        /// </summary>
        private static ReportTemplateBasicDTO Template(string name)
        {
            ReportTypeDTO type = new ReportTypeDTO { TypeName = "T" + name, TypeCode = "C" + name, SubSysId = "GL", TypeLevel = 1 };
            Assert.True(new ReportType().Create(type));
            string id = new ReportTemplateBasic().GetTemplateId().ToString();
            ReportTemplateBasicDTO t = new ReportTemplateBasicDTO { TemplateID = id, Name = name, Code = "T" + id, TypeID = type.TypeID, SubSysId = "GL", InSubSys = 1, Creator = "a", CreateTime = DateTime.Now, UpdateDate = DateTime.Now };
            Assert.True(new ReportTemplateEntity().CreateTemplate(t, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { Sheet = 0, SheetName = "Sheet1", Rows = 1, Cols = 1 } }, new ReportTemplateFormatDTO { TemplateData = new byte[] { 1 } }));
            return t;
        }

        /// <summary>
        /// Each key is written "name=value" and split at '='. For example, "KeyYear=2026" becomes
        /// KeyName KeyYear and KeyValue 2026. A key without '=' throws on index 1. Only the text
        /// between the first and second '=' becomes the value. The report is named after the
        /// template and stored in GL.
        /// </summary>
        private static string Report(ReportTemplateBasicDTO t, params string[] keys)
        {
            string id = new ReportEntity().GetReportId().ToString();
            Assert.True(new ReportEntity().CreateReport(new ReportBasicDTO { ReportID = id, TemplateId = t.TemplateID, ReportName = t.Name, SubSysId = "GL", ReportFlag = ReportFlagDTO.Report },
                new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 1 } }, new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = t.TemplateID, ReportData = "<cells/>", Rows = 1, Cols = 1 } },
                keys.ToList().ConvertAll(k => new ReportKeyWordsDataDTO { ID = id, KeyName = k.Split('=')[0], KeyValue = k.Split('=')[1], KeyDataType = ReportKeyWordsDataTypeDTO.ReportKeyWordsData })));
            return id;
        }

        /// <summary>
        /// Joins the keywords in list order, so KeyYear and KeyMonth give
        /// "KeyYear=2026,KeyMonth=11". An empty list gives an empty string.
        /// </summary>
        private static string Keys(List<ReportKeyWordsDataDTO> keys)
        {
            return string.Join(",", keys.Select(k => k.KeyName + "=" + k.KeyValue));
        }

        [Fact]
        public void J163_a_templates_keywords_are_saved_and_read_back_with_its_reports_and_its_account_item_names_it()
        {
            Wizard.MakeAccount(88, "a88", "pw88", "GL", "StdAccount");
            Wizard.SignIn(88, "a88", "pw88");
            ReportTemplateBasicDTO t = Template("利润表");
            // Template keywords are saved with empty values and typed TemplateKeyWordsData, unlike
            // a report's keywords.
            Assert.True(new ReportKeyWordsData().Create(new[] { "KeyYear", "KeyMonth", "auxAccDepartment" }.ToList().ConvertAll(k => new ReportKeyWordsDataDTO { ID = t.TemplateID, KeyName = k, KeyValue = "", KeyDataType = ReportKeyWordsDataTypeDTO.TemplateKeyWordsData })));
            Assert.Equal("KeyYear=,KeyMonth=,auxAccDepartment=", Keys(new ReportKeyWordsData().GetTemplateKeyWordsDataByTemplateID(t.TemplateID)));
            string report = Report(t, "KeyYear=2026", "KeyMonth=11", "auxAccDepartment=1");
            // The report stored auxAccDepartment=1, but the show data returns it with an empty
            // value, and the test expects exactly that.
            Assert.Equal("KeyYear=2026,KeyMonth=11,auxAccDepartment=", Keys(new ReportKeyWordsData().GetReportKeyWrodsShowDataByReportID(report)));
            ReportTemplateBasicDTO account = Template("资产负债表");
            Assert.True(new ReportKeyWordsData().Create(new[] { "KeyYear", "KeyAccount" }.ToList().ConvertAll(k => new ReportKeyWordsDataDTO { ID = account.TemplateID, KeyName = k, KeyValue = "", KeyDataType = ReportKeyWordsDataTypeDTO.TemplateKeyWordsData })));
            // Only the second template has KeyAccount among its keywords. It is the only pair
            // returned, keyed by template id and holding the template's name.
            Assert.Equal(account.TemplateID + "=资产负债表", string.Join(",", new ReportKeyWordsData().TemplateHasAccountSearchItem(new List<string> { t.TemplateID, account.TemplateID }).Select(p => p.Key + "=" + p.Value)));
        }

        [Fact]
        public void J160_a_system_template_is_imported_with_its_keywords()
        {
            string ds = Wizard.MakeAccount(101, "a101", "pw101", "GL", "StdAccount");
            Wizard.SignIn(101, "a101", "pw101");
            Assert.True(new ReportType().Create(new ReportTypeDTO { TypeName = "系统报表", TypeCode = "GL0002", SubSysId = "GL", TypeLevel = 1 }));
            DBSession db = DBSessionFactory.getDBSession(ds);
            // Writes system template 900 with industry type '1', and one formula row, straight
            // into the TUFO_SYS tables that the import reads.
            db.executeNonQuery("insert into TUFO_SYSReportTemplateBasic (TemplateID, TemplateName, Code, SubSysId, IDIndustryType, InSubSys) values (900, '资产负债表', 'S900', 'GL', '1', 1);"
                + "insert into TUFO_SYSReportTemplateFormulas (TemplateID, Sheet, FormulaText) values (900, 0, '<formulas/>')");
            // The finally block frees both named CallContext slots, whether the import succeeds or
            // throws, so no session is left on the thread for later code.
            try { Assert.True(new ReportTemplateEntity().ImportReportTemplate(ds, "1", ReportSubSysDTO.GL, "", "")); }
            finally { CallContext.FreeNamedDataSlot("UserCtrlTranSessionDsName"); CallContext.FreeNamedDataSlot("UserCtrlTranSession_" + ds); }
            Assert.Equal("资产负债表", new ReportTemplateBasic().GetTemplateBasicByTemplateID("900").Name);
            // No keywords were inserted for 900, so these four come from the import itself.
            Assert.Equal("KeyYear=,KeyMonth=,KeyDeptName=,KeyProof=", Keys(new ReportKeyWordsData().GetTemplateKeyWordsDataByTemplateID("900")));
        }

        [Fact] // a sheet's new size is committed, read back on another session
        public void J160_a_templates_new_size_is_kept()
        {
            string ds = Wizard.MakeAccount(88, "a88", "pw88", "GL", "StdAccount");
            Wizard.SignIn(88, "a88", "pw88");
            ReportTemplateBasicDTO t = Template("利润表");
            // The stored row reads Rows 9 and Cols 5, so the 5 passed here lands in Cols and the 9
            // in Rows.
            Assert.True(new ReportTemplateEntity().UpdateSize(t.TemplateID, 5, 9, 0));
            Assert.Equal("9 5", DBSessionFactory.getDBSession(ds).findValue("select Rows || ' ' || Cols from TUFO_ReportTemplateModel where TemplateID=@t", new SqlParameter("@t", t.TemplateID)));
        }

        [Fact] // a report's new size is committed; the GL delete removes the GL reports with their rows, the other subsystem's stay
        public void J162_a_reports_new_size_is_kept_and_the_subsystems_delete_removes_its_reports()
        {
            string ds = Wizard.MakeAccount(88, "a88", "pw88", "GL", "StdAccount");
            Wizard.SignIn(88, "a88", "pw88");
            DBSession db = DBSessionFactory.getDBSession(ds);
            ReportTemplateBasicDTO t = Template("利润表");
            // Both reports start in GL with one keyword each, so each has one row in every report
            // table.
            string gl = Report(t, "KeyYear=2026"), other = Report(t, "KeyYear=2026");
            Assert.True(new ReportEntity().UpdateSize(gl, 5, 9, 0));
            Assert.Equal("9 5", db.findValue("select Rows || ' ' || Cols from TUFO_ReportData where ReportID=@id", new SqlParameter("@id", gl)));
            // Moving the second report to CA means the GL delete must leave it alone.
            db.executeNonQuery("update TUFO_ReportBasic set SubSysId='CA' where ID=@id", new SqlParameter("@id", other));
            Assert.True(new ReportEntity().DeleteBySubSysId("GL"));
            // The four tables are unioned. The surviving report's id appearing once per table
            // means it kept its basic, format, data and keyword rows, and the GL report lost all
            // of them.
            Assert.Equal(string.Join(",", Enumerable.Repeat(other, 4)), db.findValue("select group_concat(ReportID) from (select ID as ReportID from TUFO_ReportBasic union all select ReportID from TUFO_ReportFormat"
                + " union all select ReportID from TUFO_ReportData union all select ReportID from TUFO_ReportKeyWordsData)"));
        }

        [Fact]
        public void J163_a_plain_user_given_the_templates_rights_lists_its_reports()
        {
            string ds = Wizard.MakeAccount(101, "a101", "pw101", "GL", "StdAccount");
            Wizard.SignIn(101, "a101", "pw101");
            ReportTemplateBasicDTO t = Template("利润表");
            Report(t, "KeyYear=2026", "KeyMonth=11");
            // Creates user 1181 in the system database, with isAdmin 0 so the admin path does not
            // apply.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password,isAdmin) values('1181','u181','pw181',0)");
            // Gives user 1181 a holding of every function right under the template's menu code.
            // These are the rights the report list checks.
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into EAP_HoldFunctionAuth (menucode, idFunctionAuth, name, idactor) select menucode, id, name, '1181' from EAP_FunctionAuth where menucode=@m", new SqlParameter("@m", t.MenuCode));
            // Signs in again as the plain user, so the next list runs with that user's rights.
            Wizard.SignIn(101, "u181", "pw181");
            Assert.Equal(1, new ReportBasic().GetReportBasicListWhere(ReportSubSysDTO.GL, "", "", false, 0, 0, true).DataTable.Rows.Count);
        }

        [Fact]
        public void J163_the_report_list_shows_keyword_columns_and_filters_by_its_department_tree()
        {
            string ds = Wizard.MakeAccount(88, "a88", "pw88", "GL", "StdAccount");
            Wizard.SignIn(88, "a88", "pw88");
            // Two departments, with ids 1 and 2, that the reports' auxAccDepartment values point
            // to.
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into AA_Department (id, code, name) values (1, '01', '销售部'), (2, '02', '财务部')");
            ReportTemplateBasicDTO t = Template("利润表");
            Report(t, "KeyYear=2026", "KeyMonth=10", "auxAccDepartment=1");
            Report(t, "KeyYear=2026", "KeyMonth=11", "auxAccDepartment=2");
            // The department names come back in insert order.
            Assert.Equal("销售部,财务部", string.Join(",", new ReportBasic().GetAuxSettingType("AA_Department", "auxAccDepartment").Rows.Cast<DataRow>().Select(r => r["name"])));
            // The filter joins department 2's id, its name and the keyword name with '#'. Only the
            // report with auxAccDepartment=2 should pass.
            DataTable list = new ReportBasic().GetReportBasicListWhere(ReportSubSysDTO.GL, "2#财务部#auxAccDepartment", "", false).DataTable;
            // Year and month are columns built from each report's keywords, so the one remaining
            // report shows "2026 11".
            Assert.Equal("2026 11", string.Join(";", list.Rows.Cast<DataRow>().Select(r => r["year"] + " " + r["month"])));
        }
    }
}
