/*
 * Tests for report templates, reports, check formulas, keywords and the quick-tax export. Each
 * test runs against a database that the constructor opens through ReportWorld. The Template and
 * Report helpers build fixtures through the same business classes under test. Tests then read rows
 * back with ReportWorld.Value, often joining several counts or fields into one string with
 * group_concat and || so that a single assertion covers several tables. Some tests swap in a fake
 * ITemplateService or IWorkPlanForm through ServiceFactory, and Dispose overwrites both
 * registrations with null after every test.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.SR.SmartReport.Interface;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.BE.QuickTax;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.DTO.QuickTax;
using Xunit;

namespace Ufida.T.Tests.TufoFormReport
{
    /// <summary>
    /// xUnit builds a new instance for each test and disposes it afterwards, so every test starts
    /// from ReportWorld.Open and ends with the two service registrations reset.
    /// </summary>
    public class TufoReportTests : IDisposable
    {
        public TufoReportTests() { ReportWorld.Open(); }

        /// <summary>
        /// ADeleteWhoseWorkbenchFailsIsDone and ExportNewTufoHandsTheOldTemplatesToTheSmartReport
        /// register fakes. Without this reset, those fakes would stay in ServiceFactory for later
        /// tests.
        /// </summary>
        public void Dispose() { ServiceFactory.Register(typeof(ITemplateService), null); ServiceFactory.Register(typeof(Ufida.T.EAP.Portal.Interface.IWorkPlanForm), null); }

        /// <summary>
        /// Creates a level-1 GL category whose name is "T" + name and whose code is "C" + name,
        /// then a template under it. The template has one model sheet of 1 row by 3 columns and one
        /// byte of format data.
        /// </summary>
        private static ReportTemplateBasicDTO Template(string name)
        {
            ReportTypeDTO type = new ReportTypeDTO { TypeName = "T" + name, TypeCode = "C" + name, SubSysId = "GL", TypeLevel = 1 };
            // The DTO is read again for TypeID on the next lines, so Create must write the new
            // category's id back into it.
            Assert.True(new ReportType().Create(type));
            string id = new ReportTemplateBasic().GetTemplateId().ToString();
            // The template code is "T" followed by the id from GetTemplateId. The returned DTO is
            // also where CreateTemplate leaves the MenuCode that later tests assert.
            ReportTemplateBasicDTO t = new ReportTemplateBasicDTO { TemplateID = id, Name = name, Code = "T" + id, TypeID = type.TypeID, SubSysId = "GL", InSubSys = 1, Creator = "demo", CreateTime = DateTime.Now, UpdateDate = DateTime.Now };
            Assert.True(new ReportTemplateEntity().CreateTemplate(t, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { Sheet = 0, SheetName = "Sheet1", Rows = 1, Cols = 3 } }, new ReportTemplateFormatDTO { TemplateData = new byte[] { 1 } }));
            return t;
        }

        /// <summary>
        /// Saves a report of template t whose only data row holds a1, b1 and c1. Each key string is
        /// split on '=' into name and value, so "KeyYear=X" becomes KeyName KeyYear with KeyValue
        /// X. The id comes from GetReportId, and DeleteReportRemovesItsRowsAndKeywords shows that
        /// it can hand out a deleted report's id again.
        /// </summary>
        private static string Report(ReportTemplateBasicDTO t, int a1, int b1, int c1, params string[] keys)
        {
            string id = new ReportEntity().GetReportId().ToString();
            // Row 0 and column 0 carry the headers: a, b, c across the top and '1' down the side.
            // For example, Report(t, 100, 200, 300) puts 100, 200 and 300 in columns 1 to 3 of row
            // 1, which check formulas name as a1, b1 and c1.
            string cells = "<cells><cell row='0' col='0' cell_text=''/><cell row='0' col='1' cell_text='a'/><cell row='0' col='2' cell_text='b'/><cell row='0' col='3' cell_text='c'/>"
                + "<cell row='1' col='0' cell_text='1'/><cell row='1' col='1' cell_text='" + a1 + "'/><cell row='1' col='2' cell_text='" + b1 + "'/><cell row='1' col='3' cell_text='" + c1 + "'/></cells>";
            Assert.True(new ReportEntity().CreateReport(new ReportBasicDTO { ReportID = id, TemplateId = t.TemplateID, ReportName = t.Name, SubSysId = "GL", ReportFlag = ReportFlagDTO.Report },
                new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 1 } }, new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = t.TemplateID, ReportData = cells, Rows = 1, Cols = 3 } },
                new List<string>(keys).ConvertAll(k => new ReportKeyWordsDataDTO { ID = id, KeyName = k.Split('=')[0], KeyValue = k.Split('=')[1], KeyDataType = ReportKeyWordsDataTypeDTO.ReportKeyWordsData })));
            return id;
        }

        [Fact] // J160
        public void CreateTemplateGivesItAMenuUnderTheReports()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            // The first template created in a fresh database gets menu number 00001 after the
            // GLFIR prefix.
            Assert.Equal("GLFIR00001", t.MenuCode);
            Assert.Equal("利润表", ReportWorld.Value("select Name from TUFO_ReportTemplateBasic where MenuCode='GLFIR00001'"));
            Assert.True(new ReportType().Create(new ReportTypeDTO { TypeName = "系统报表", TypeCode = "GL0002", SubSysId = "GL", TypeLevel = 1 }));
            // The system template 900 with industry type '1' is the one that ImportReportTemplate
            // picks up for industry "1". Its menu code, 00002, shows that numbering continues
            // after the template created above.
            ReportWorld.Run("insert into TUFO_SYSReportTemplateBasic (TemplateID, TemplateName, Code, SubSysId, IDIndustryType, InSubSys) values (900, '资产负债表', 'S900', 'GL', '1', 1)");
            ReportWorld.Run("insert into TUFO_SYSReportTemplateFormulas (TemplateID, Sheet, FormulaText) values (900, 0, '<formulas/>')");
            Assert.True(new ReportTemplateEntity().ImportReportTemplate("Demo", "1", ReportSubSysDTO.GL, "", ""));
            Assert.Equal("GLFIR00002", ReportWorld.Value("select MenuCode from TUFO_ReportTemplateBasic where Name='资产负债表'"));
        }

        [Fact] // J160, J163: a rename's transaction, begun and ended on sessions Command asks for anew, is committed: another thread's connection reads it and the template made after it
        public void ARenameIsCommittedWithWhatFollowsIt()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            t.Name = "利润表2";
            Assert.True(new ReportTemplateBasic().Update(t));
            Template("现金流量表");
            // The read runs on a thread-pool thread with its own session from DBSessionFactory, so
            // it sees only committed rows. Both the renamed name and the later template must be
            // there.
            Assert.Equal("利润表2,现金流量表", System.Threading.Tasks.Task.Run(() => Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("Demo").findValue("select group_concat(Name) from TUFO_ReportTemplateBasic")).Result);
        }

        [Fact] // J160: the shared menu FIR06 is found, not made again; the template's menu, tree node and relation, rights are kept; its delete removes them (the category's node stays)
        public void ATemplatesMenuTreeAndRightsAreKeptThenRemoved()
        {
            // FIR06 is inserted beforehand so the test can show that creating a template reuses
            // this menu: afterwards there is still only one FIR06 row.
            ReportWorld.Run("insert into eap_menu (Code, Name) values ('FIR06', '财务报表')");
            ReportTemplateBasicDTO t = Template("利润表");
            // Three parts are joined by '|': every menu whose code contains FIR; each tree
            // relation's name with its tree node's title; and the rights held under the template's
            // menu GLFIR00001.
            const string kept = "select (select group_concat(Code || ' ' || Name, ',') from eap_menu where Code like '%FIR%') || '|' || ifnull((select group_concat(r.Name || ' ' || m.title, ',') from Eap_MenuTreeRelation r join Eap_MenuTree m on m.id = r.TreeID), '') || '|' || ifnull((select group_concat(name) from EAP_FunctionAuth where menucode='GLFIR00001'), '')";
            Assert.Equal("FIR06 财务报表,GLFIR00001 利润表|利润表 T利润表|Read,ReadReport,Edit,Delete,Print,Export,Import,SendMail", ReportWorld.Value(kept));
            Assert.True(new ReportTemplateEntity().DelTemplate(t.TemplateID));
            // After the delete, only the shared FIR06 menu is left, and the relation and rights
            // parts are empty.
            Assert.Equal("FIR06 财务报表||", ReportWorld.Value(kept));
            // The node titled with the category's name ("T" + template name) survives the delete.
            Assert.Equal(1L, ReportWorld.Value("select count(*) from Eap_MenuTree where title='T利润表'"));
        }

        [Fact] // J160, J165: the options are the signed-in account's (an empty data source name), not the system database's; a module switch on is true
        public void OptionsAreTheSignedInAccounts()
        {
            // The system database is given TradeKind 2, yet industry code 1 comes back. The option
            // is therefore read from the signed-in account's database, not from this one.
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_accInformation (name, value) values ('TradeKind', '2')");
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("insert into Eap_IndustryType (Code, Name, IndexOrder, Disabled) values ('1', 'SME', 1, 0), ('2', 'LE', 2, 0)");
            Assert.Equal("1", new QuickTaxBE().GetIndustryTypeDTOByCode().Code);
            // Turning on the StdAccount switch in the account's options does not change the menu
            // code a new template receives.
            ReportWorld.Run("update eap_accInformation set value='1' where name='StdAccount'");
            Assert.Equal("GLFIR00001", Template("利润表").MenuCode);
        }

        [Fact] // J160: the keywords' re-save rebuilds the template's search TUFO_<id> from TUFO_pubplan; the delete removes it
        public void DelTemplateDeletesItsSearchScheme()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            // Saves the given template keywords for t, then counts search plan items with Id under
            // 90000, which are the ones the save produced.
            Func<string[], long> keys = names => { new ReportKeyWordsData().Create(new List<string>(names).ConvertAll(k => new ReportKeyWordsDataDTO { ID = t.TemplateID, KeyName = k, KeyDataType = ReportKeyWordsDataTypeDTO.TemplateKeyWordsData })); return (long)ReportWorld.Value("select count(*) from EAP_SearchPlanItem_Ext where Id < 90000"); };
            Assert.Equal(3L, keys(new[] { "KeyYear" })); // TUFO_1's plan keeps KeyYear, with KeyMonth and KeyMonthEnd
            // Saving two keywords yields 4 items, not 3 + 4 = 7, so each save rebuilds the plan
            // rather than adding to the earlier one.
            Assert.Equal(4L, keys(new[] { "KeyYear", "KeyDeptName" }));
            Assert.True(new ReportTemplateEntity().DelTemplate(t.TemplateID));
            // Adds up the matching rows of all five search tables. The total must be zero once the
            // template is deleted.
            Assert.Equal(0L, ReportWorld.Value("select (select count(*) from EAP_SearchInfo_Ext where Id < 90000) + (select count(*) from EAP_SearchItem_Ext where Id < 90000) + (select count(*) from EAP_SearchItemCtrlInfo_Ext where Id < 90000) + (select count(*) from EAP_SearchPlanInfo_Ext where Id < 90000) + (select count(*) from EAP_SearchPlanItem_Ext where Id < 90000)"));
        }

        /// <summary>A workbench that cannot drop an entry.</summary>
        public class FailingWorkbench : Ufida.T.EAP.Portal.Interface.IWorkPlanForm
        {
            /// <summary>
            /// Only the delete throws. Save and SetIsSystem do nothing, so creating a template
            /// still works with this fake registered.
            /// </summary>
            public void SaveDefaultWorkPlatFormTable(string moduleName, DataTable table, Ufida.T.EAP.Portal.DTO.WorkPlanForm.ListType listType) { }
            public void DeleteWorkPlatFormTable(string moduleName, DataTable table, Ufida.T.EAP.Portal.DTO.WorkPlanForm.ListType listType) { throw new InvalidOperationException("workbench unavailable"); }
            public void SetIsSystem(string code, bool isSystem) { }
        }

        [Fact] // J160: a delete whose workbench entry cannot be dropped is done all the same: its rows gone, its sheets no longer cached
        public void ADeleteWhoseWorkbenchFailsIsDone()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            // Reading the sheets before the delete puts them in the cache, so the empty result
            // afterwards shows the delete cleared the cache as well as the rows.
            Assert.Single(new ReportTemplateModel().GetTemplateModelByID(t.TemplateID));
            ServiceFactory.Register(typeof(Ufida.T.EAP.Portal.Interface.IWorkPlanForm), new FailingWorkbench());
            Assert.True(new ReportTemplateEntity().DelTemplate(t.TemplateID));
            Assert.Empty(new ReportTemplateModel().GetTemplateModelByID(t.TemplateID));
        }

        [Fact] // J160: an update keeps a one-digit copy source; a template with two reports is listed once
        public void AnUpdatedCopyKeepsItsSourceAndIsListedOnce()
        {
            ReportTemplateBasicDTO source = Template("资产负债表"), t = Template("利润表");
            t.CopyFrom = source.TemplateID;
            t.IsVisible = true;
            Assert.True(new ReportTemplateBasic().Update(t));
            // The stored CopyFrom is compared as text, so it must match the source id string
            // exactly.
            Assert.Equal(source.TemplateID, ReportWorld.Value("select CopyFrom from TUFO_ReportTemplateBasic where TemplateID=@id", new SqlParameter("@id", t.TemplateID)).ToString());
            Report(t, 1, 2, 3);
            Report(t, 4, 5, 6);
            // Even though t has two reports, the template list holds a single entry.
            Assert.Single(new ReportTemplateBasic().GetTemplateBasicByTable(ReportSubSysDTO.GL));
        }

        [Fact] // J163: a category moves under a parent whose id has one digit
        public void ACategoryMovesUnderItsNewParent()
        {
            ReportTypeDTO a = new ReportTypeDTO { TypeName = "资产类", TypeCode = "01", SubSysId = "GL", TypeLevel = 1 }, b = new ReportTypeDTO { TypeName = "负债类", TypeCode = "02", SubSysId = "GL", TypeLevel = 1 };
            Assert.True(new ReportType().Create(a));
            Assert.True(new ReportType().Create(b));
            ReportTypeDTO c = new ReportTypeDTO { TypeName = "流动资产", TypeCode = "0101", ParentID = a.TypeID, SubSysId = "GL", TypeLevel = 2 };
            Assert.True(new ReportType().Create(c));
            c.ParentID = b.TypeID;
            Assert.True(new ReportType().Update(c));
            // IDParent is compared as text with b's id, which shows that Update moved c from a to
            // b.
            Assert.Equal(b.TypeID, ReportWorld.Value("select IDParent from TUFO_ReportType where ID=@id", new SqlParameter("@id", c.TypeID)).ToString());
        }

        private class Converter : ITemplateService
        {
            /// <summary>
            /// Holds whatever dictionary the export passes in, so the test can count it; it stays
            /// null if OldTemplateToNewTemplate is never called.
            /// </summary>
            public Dictionary<string, Cell2000Net> Converted;
            public void OldTemplateToNewTemplate(Dictionary<string, Cell2000Net> templates) { Converted = templates; }
        }

        [Fact] // J161
        public void ExportNewTufoHandsTheOldTemplatesToTheSmartReport()
        {
            Converter converter = new Converter();
            ServiceFactory.Register(typeof(ITemplateService), converter);
            Assert.True(new ReportTemplateEntity().ExportNewTUFO(Template("利润表").TemplateID));
            // A single exported template produces exactly one entry; a null dictionary would make
            // Single throw.
            Assert.Single(converter.Converted);
        }

        [Fact] // J162: after an import (it leaves its data source in the call context: one shared session) the reports are kept
        public void ReportDataIsSummedAndChecked()
        {
            Assert.True(new ReportTemplateEntity().ImportReportTemplate("Demo", "99", ReportSubSysDTO.GL, "", ""));
            // The import leaves two named call-context slots pointing at one shared session. They
            // are freed in finally so tests that run afterwards on this thread do not inherit that
            // session, even when an assertion fails.
            try { SumAndCheck(); }
            finally { System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("UserCtrlTranSessionDsName"); System.Runtime.Remoting.Messaging.CallContext.FreeNamedDataSlot("UserCtrlTranSession_Demo"); }
        }

        private static void SumAndCheck()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            // The check requires a1 + b1 = c1. When it fails, CheckReportData returns the
            // ErrDescript text.
            Assert.True(new ReportFormulaCheck().CreateBaseFormulaCheck(new ReportFormulaCheckDTO { ID = "1", TemplateID = t.TemplateID, CheckName = "c", Formulas = "a1+b1=c1", ErrDescript = "a1+b1<>c1", CheckType = FormulaCheckTypeDTO.Base }));
            string good = Report(t, 100, 200, 300, "KeyYear=2026"), bad = Report(t, 1, 2, 4);
            // The summed table for sheet 0: cell row 1, col 3 is 300 + 4 = 304, and the value sits
            // in the row's third column. The two reports may carry different keywords and still be
            // summed.
            DataTable sum = new ReportData().SumReportData(new[] { good, bad })[0];
            Assert.Equal("304", sum.Select("row=1 and col=3")[0][2].ToString());
            Assert.Empty(new ReportData().CheckReportData(good));
            // 1 + 2 = 3, which is not the 4 stored in c1, so the bad report fails the check.
            Assert.Equal(new[] { "a1+b1<>c1" }, new ReportData().CheckReportData(bad));
        }

        [Fact] // J162: a delete removes the report's rows, its formula values and keywords too; the other report's stay; the next report (the same id again) reads its keywords once
        public void DeleteReportRemovesItsRowsAndKeywords()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            string kept = Report(t, 1, 2, 3, "KeyYear=2026"), gone = Report(t, 4, 5, 6, "KeyYear=2026", "KeyMonth=11");
            // Gives both reports a formula value row, so all five tables in the count below have a
            // row for each report.
            foreach (string id in new[] { kept, gone }) Assert.True(new ReportFormulaValue().UpdateFormulaValue(id, t.TemplateID, "<f/>", 0));
            // Concatenates one count per table: basic, format, data, formula value and keywords.
            // "11111" means one row in each, and "00000" means none.
            Func<string, object> rows = id => ReportWorld.Value("select (select count(*) from TUFO_ReportBasic where ID=@id) || (select count(*) from TUFO_ReportFormat where ReportID=@id) || (select count(*) from TUFO_ReportData where ReportID=@id)"
                + " || (select count(*) from TUFO_ReportFormulaValue where ReportID=@id) || (select count(*) from TUFO_ReportKeyWordsData where ReportID=@id)", new SqlParameter("@id", id));
            Assert.True(new ReportEntity().DeleteReport(gone));
            Assert.Equal("00000", rows(gone));
            Assert.Equal("11111", rows(kept));
            // A second delete of the same id returns false.
            Assert.False(new ReportEntity().DeleteReport(gone));
            // The next report receives the deleted report's id again.
            Assert.Equal(gone, Report(t, 7, 8, 9, "KeyYear=2027"));
            // Only the new report's single keyword is read back. The deleted report's two keywords
            // did not survive under the reused id.
            Assert.Equal("2027", Assert.Single(new ReportKeyWordsData().GetReportKeyWrodsDataByReportID(gone)).KeyValue);
        }

        [Fact] // J162: a check may name a cell twice; a report's second sheet is saved beside its first
        public void ACellNamedTwiceIsCheckedAndASecondSheetIsSaved()
        {
            ReportTemplateBasicDTO t = Template("利润表");
            // Cell a1 appears twice in the formula. Since 1 + 1 = 2 is b1 in Report(t, 1, 2, 3),
            // the check passes.
            Assert.True(new ReportFormulaCheck().CreateBaseFormulaCheck(new ReportFormulaCheckDTO { ID = "1", TemplateID = t.TemplateID, CheckName = "c", Formulas = "a1+a1=b1", ErrDescript = "a1+a1<>b1", CheckType = FormulaCheckTypeDTO.Base }));
            string id = Report(t, 1, 2, 3);
            Assert.Empty(new ReportData().CheckReportData(id));
            // Updating with sheet 1 adds a row beside sheet 0's instead of replacing it, which
            // gives two data rows.
            Assert.True(new ReportData().Update(new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = t.TemplateID, Sheet = 1, SheetName = "Sheet2", ReportData = "<cells/>", Rows = 1, Cols = 3 } }));
            Assert.Equal("2", ReportWorld.Value("select count(*) from TUFO_ReportData where ReportID=@id", new SqlParameter("@id", id)).ToString());
            // an update without sheets still saves its keywords
            Assert.True(new ReportEntity().UpdateReport(new ReportBasicDTO { ReportID = id, TemplateId = t.TemplateID, ReportName = t.Name, SubSysId = "GL", ReportFlag = ReportFlagDTO.Report }, new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 2 } },
                new List<ReportDataDTO>(), new List<ReportKeyWordsDataDTO> { new ReportKeyWordsDataDTO { ID = id, KeyName = "KeyYear", KeyValue = "2027", KeyDataType = ReportKeyWordsDataTypeDTO.ReportKeyWordsData } }));
            Assert.Equal("2027", Assert.Single(new ReportKeyWordsData().GetReportKeyWrodsDataByReportID(id)).KeyValue);
        }

        [Fact] // each sheet of a restored template takes its own sheet's system rows; its fill-formula keys are the system's, its other keywords stay once
        public void ARestoredTemplatesSheetsTakeTheirOwnSystemRows()
        {
            // Template 900 has sheets 0 and 1. Its own model and formula rows (1 row each, empty
            // formulas) differ from the system's (10 and 20 rows, <a/> and <b/>). Its keywords
            // have KeyYear as type 2 in both, and type 3 is f0 in its own table but f1 in the
            // system's.
            ReportWorld.Run("insert into TUFO_ReportTemplateModel (TemplateID, Sheet, Rows, Cols) values (900, 0, 1, 1), (900, 1, 1, 1); insert into TUFO_SYSReportTemplateModel (TemplateID, Sheet, Rows, Cols) values (900, 0, 10, 2), (900, 1, 20, 3);"
                + "insert into TUFO_ReportTemplateFormulas (TemplateID, Sheet, FormulaText) values (900, 0, ''), (900, 1, ''); insert into TUFO_SYSReportTemplateFormulas (TemplateID, Sheet, FormulaText) values (900, 0, '<a/>'), (900, 1, '<b/>');"
                + "insert into TUFO_ReportKeyWordsData (ReportID, KeyDataType, KeyName) values ('900', 2, 'KeyYear'), ('900', 3, 'f0'); insert into TUFO_SYSReportKeyWordsData (ID, KeyDataType, KeyName) values ('900', 2, 'KeyYear'), ('900', 3, 'f1')");
            Assert.True(new ReportTemplateEntity().RestoreTemplate("900"));
            // The rows are joined on sheet only; this works because template 900 is the only
            // template in these tables. Each sheet must get its own system row count and formula.
            Assert.Equal("0 10 <a/>,1 20 <b/>", ReportWorld.Value("select group_concat(s) from (select m.Sheet || ' ' || m.Rows || ' ' || f.FormulaText as s from TUFO_ReportTemplateModel m join TUFO_ReportTemplateFormulas f on f.Sheet=m.Sheet order by s)"));
            // KeyYear appears once, not twice, and the type-3 key f0 is replaced by the system's
            // f1.
            Assert.Equal("2 KeyYear,3 f1", ReportWorld.Value("select group_concat(s) from (select KeyDataType || ' ' || KeyName as s from TUFO_ReportKeyWordsData where ReportID='900' order by s)"));
        }

        [Fact] // a report's template-change flag is read back as set
        public void AReportsTemplateChangeFlagIsReadBack()
        {
            string id = Report(Template("利润表"), 1, 2, 3);
            // ChangeTemplateFlag must store the flag so that GetTemplateChangeFlag returns the
            // same value.
            Assert.True(new ReportData().ChangeTemplateFlag(id, TemplateChangeFlagDTO.CheckToUpgrade));
            Assert.Equal(TemplateChangeFlagDTO.CheckToUpgrade, new ReportData().GetTemplateChangeFlag(id));
        }

        [Fact] // J163
        public void FormulasTypesAndKeywordsAreKept()
        {
            ReportFormulaTypeDTO type = new ReportFormulaTypeDTO { TypeID = Guid.NewGuid().ToString("N"), TypeName = "账务函数", SubSysId = ReportSubSysDTO.GL, IsVisible = true };
            Assert.True(new ReportFormulaType().Create(type, FormulaTypeFlag.BusinessTemp));
            ReportFormulaDTO f = new ReportFormulaDTO { FormulaId = "F1", FormulaCode = "QM", FormulaName = "期末", TypeID = type.TypeID };
            Assert.True(new ReportFormula().Create(f));
            f.FormulaTitle = "期末余额";
            Assert.True(new ReportFormula().Update(f));
            // The title was set only by the update, so reading it back by name shows the update
            // was saved.
            Assert.Equal("期末余额", new ReportFormula().GetFormulaByName("期末").FormulaTitle);
            Assert.True(new ReportFormula().Delete("F1"));
            ReportTypeDTO parent = new ReportTypeDTO { TypeName = "资产类", TypeCode = "01", SubSysId = "GL", TypeLevel = 1 };
            Assert.True(new ReportType().Create(parent));
            Assert.True(new ReportType().Create(new ReportTypeDTO { TypeName = "流动资产", TypeCode = "0101", ParentID = parent.TypeID, SubSysId = "GL", TypeLevel = 2 }));
            // A level-2 child's InId is its parent's id followed by "_2".
            Assert.Equal(parent.TypeID + "_2", new ReportType().GetReportTypeByParentID(parent.TypeID)[0].InId);
            Assert.True(new ReportKeyWords().Create(new ReportKeyWordsDTO { ID = "1", KeyName = "KeyYear", KeyText = "年", KeyType = "1", SubSysId = "GL" }));
            Assert.Equal("年", new ReportKeyWords().GetAllReportKeyWords()[0].KeyText);
        }

        [Fact]
        public void AFormulaNameIsTakenOnce()
        {
            ReportFormulaDTO f = new ReportFormulaDTO { FormulaCode = "QM", FormulaName = "期末", TypeID = "1" };
            Assert.True(new ReportFormula().Create(f));
            // Creating the same formula name again throws a BusinessException whose message is the
            // code FP0004.
            Assert.Equal("FP0004", Assert.Throws<BusinessException>(() => new ReportFormula().Create(f)).Message);
        }

        /// <summary>
        /// An extension class found through ReportWorld.RegisterExtend rather than an interface. It
        /// drops any sheet named "Hidden".
        /// </summary>
        public class AddOn
        {
            public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO s, List<ReportTemplateModelDTO> models, bool f) { return models.FindAll(m => m.SheetName != "Hidden"); }
        }

        [Fact] // J164
        public void AnAddOnFiltersTheTemplateSheets()
        {
            ReportWorld.RegisterExtend(typeof(AddOn), "GL", 2);
            bool filtered = false;
            // The ref flag is set to true when a registered extension handled the sheets. The
            // result then keeps only sheet A.
            List<ReportTemplateModelDTO> models = new ReportServiceExtend().ProcessTemplateModel(ReportSubSysDTO.GL, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { SheetName = "A" }, new ReportTemplateModelDTO { SheetName = "Hidden" } }, ref filtered);
            Assert.True(filtered);
            Assert.Equal("A", Assert.Single(models).SheetName);
            // This Create call is asserted to return false.
            Assert.False(new Report_ClientExtend().Create(new Report_ClientExtendDTO { ExtendId = "1", SubSysId = "GL" }));
        }

        [Fact] // J165: the tax robot's address is only handed back (checkUrl), never called
        public void QuickTaxWritesLastMonthsReportAsTaxXml()
        {
            ReportWorld.Run("insert into tufo_taxSetting (code, taxArea, periodType, robotCheckType, ratifyType) values ('11', '11', '月报', '110000', '月报')");
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account (DsName, CompanyName, CompanyTax, CompanyTaxCatelog, TaxArea) values ('Demo', 'Demo Co', '9111', '1', '11')");
            Ufida.T.EAP.Dal.DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("insert into Eap_IndustryType (Code, Name, IndexOrder, Disabled) values ('1', 'SME', 1, 0)");
            // Industry type '1' is refused with Tax_NotSuport_IndustryType while no tax-area map
            // exists for it; that map is added only afterwards.
            Assert.Equal("Tax_NotSuport_IndustryType", new QuickTaxBE().CheckBeforeTax("1").errorCode);
            ReportTemplateBasicDTO t = Template("利润表");
            ReportWorld.Run("insert into tufo_taxAreaMap (taxArea, IDIndustryType, TaxCatelog, TemplateId) values ('北京', '1', '-1', @t)", new SqlParameter("@t", t.TemplateID));
            ReportWorld.Run("insert into tufo_taxTemplateMap (id, TemplateId, periodType, GridAttr, RowAttr, RowIndexAttr, Je1Attr) values (1, @t, '月报', 'g', 'r', 'i', 'bqje')", new SqlParameter("@t", t.TemplateID));
            // Maps row 1 of the tax grid to cell row 1, col 2, which is the value 2 in Report(t,
            // 1, 2, 3). With Je1Attr 'bqje', the exported XML therefore holds <bqje>2</bqje>.
            ReportWorld.Run("insert into tufo_taxTemplateCellMap (idTaxTemplateMapDTO, Rownum, Hxmxh, Je1row, Je1col) values (1, 1, 1, 1, 2)");
            // The year and month keywords name the month before the date passed to
            // CreateLastMonthTaxData, and the department keyword matches the account's company
            // name.
            string id = Report(t, 1, 2, 3, "KeyYear=2026", "KeyMonth=11", "KeyDeptName=Demo Co");
            TaxSubmitInfo info = new QuickTaxBE().CreateLastMonthTaxData(new DateTime(2026, 12, 1), "1");
            Assert.True(info.result);
            // info.data is JSON whose monthData field is a string holding the tax XML.
            Assert.Contains("<bqje>2</bqje>", (string)Newtonsoft.Json.Linq.JObject.Parse(info.data)["monthData"]);
            // The robot's address is only returned in checkUrl; the test makes no call to it.
            Assert.Equal("http://127.0.0.1:9998", info.checkUrl);
            new QuickTaxBE().UpdateTaxInfo(info.TaxReportIDS, "10", info.period);
            // The status is set for the report's period, and the report's taxState then reads back
            // as "TufoTaxState20".
            new QuickTaxBE().UpdateTaxStatus("202611", "20");
            Assert.Equal("TufoTaxState20", ReportWorld.Value("select taxState from TUFO_ReportBasic where ID=@id", new SqlParameter("@id", id)));
        }
    }
}
