/*
 * Tests report templates, reports, formulas, categories and the add-on extension against the
 * report database that ReportWorld.Open prepares for each test instance. Templates are made either
 * through CreateTemplate, which also sets up a menu, or through SeedTemplate's raw insert, which
 * gives reports a template row without that menu work. Results are read back with
 * ReportWorld.Value. Its SQL joins several rows with group_concat and || concatenation, so rows
 * are first ordered in a subquery. The failing-workbench test registers a service and clears it
 * again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.Tests.TufoFormReport;
using Xunit;

namespace Ufida.T.Tests.EapFormReport
{
    public class EapReportTests
    {
        /// <summary>
        /// xunit builds one instance per test, so each test opens the report world before it runs.
        /// </summary>
        public EapReportTests() { ReportWorld.Open(); }

        /// <summary>
        /// Each call gets a fresh GUID. The code is "T" plus its first four characters, so an id
        /// starting 3f2a gives code T3f2a.
        /// </summary>
        private static ReportTemplateBasicDTO NewTemplate(string name)
        {
            string id = Guid.NewGuid().ToString();
            return new ReportTemplateBasicDTO { TemplateID = id, TemplateName = name, Code = "T" + id.Substring(0, 4), TypeID = Guid.NewGuid().ToString(), SubSysId = "GL", Creator = "demo" };
        }

        /// <summary>A template row as the designer leaves it.</summary>
        private static ReportTemplateBasicDTO SeedTemplate(string name)
        {
            ReportTemplateBasicDTO t = NewTemplate(name);
            // The same GUID fills both ID and TemplateID.
            ReportWorld.Run("insert into EAP_ReportTemplateBasic (ID, TemplateID, TypeID, TemplateName, Code, SubSysId, Creator) values (@id, @id, @type, @name, @code, 'GL', 'demo')",
                new SqlParameter("@id", t.TemplateID), new SqlParameter("@type", t.TypeID), new SqlParameter("@name", name), new SqlParameter("@code", t.Code));
            return t;
        }

        [Fact] // J004: the menus and rights come from 046's FormReportAuth
        public void CreateTemplateGivesItAMenu()
        {
            ReportTemplateBasicDTO t = NewTemplate("资产负债表");
            Assert.True(new ReportTemplateEntity().CreateTemplate(t, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { TemplateID = t.TemplateID, SheetName = "Sheet1" } }, new ReportTemplateFormatDTO { TemplateID = t.TemplateID }));
            // The first template created in a fresh world gets this menu code.
            Assert.Equal("FIR0600001", ReportWorld.Value("select MenuCode from EAP_ReportTemplateBasic where TemplateName='资产负债表'"));
        }

        [Fact] // J004, J006: a template made in a 002 category sits under that category's node; the category's rename retitles the node
        public void ATemplateSitsUnderItsCategorysNodeThatTheRenameRetitles()
        {
            ReportTypeDTO type = new ReportTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "资产类", TypeCode = "01", SubSysId = "EAP_Report", TypeLevel = 1 };
            Assert.True(new ReportType().Create(type));
            ReportTemplateBasicDTO t = NewTemplate("资产负债表");
            t.TypeID = type.TypeID;
            Assert.True(new ReportTemplateEntity().CreateTemplate(t, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { TemplateID = t.TemplateID, SheetName = "Sheet1" } }, new ReportTemplateFormatDTO { TemplateID = t.TemplateID }));
            const string node = "select m.title from Eap_MenuTreeRelation r join Eap_MenuTree m on m.id = r.TreeID where r.MenuCode=@code";
            // t.MenuCode is not set by NewTemplate. It is read after CreateTemplate, which fills
            // it in on the DTO. The node query follows the menu code's tree relation to the node
            // title.
            Assert.Equal("资产类", ReportWorld.Value(node, new SqlParameter("@code", t.MenuCode)));
            type.TypeName = "资产类2";
            // Renaming the category retitles the template's menu node.
            Assert.True(new ReportType().Update(type));
            Assert.Equal("资产类2", ReportWorld.Value(node, new SqlParameter("@code", t.MenuCode)));
        }

        [Fact] // J004: a delete whose workbench entry cannot be dropped is done all the same: its rows are gone
        public void ADeleteWhoseWorkbenchFailsIsDone()
        {
            ReportTemplateBasicDTO t = NewTemplate("资产负债表");
            Assert.True(new ReportTemplateEntity().CreateTemplate(t, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { TemplateID = t.TemplateID, SheetName = "Sheet1" } }, new ReportTemplateFormatDTO { TemplateID = t.TemplateID }));
            // The failing workbench is registered only around the delete. Registering null in the
            // finally block removes it even if the assert fails.
            Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.EAP.Portal.Interface.IWorkPlanForm), new TufoReportTests.FailingWorkbench());
            try { Assert.True(new ReportTemplateEntity().DelTemplate(new Guid(t.TemplateID))); }
            finally { Ufida.T.EAP.Aop.ServiceFactory.Register(typeof(Ufida.T.EAP.Portal.Interface.IWorkPlanForm), null); }
            // The delete returned true, and no template rows remain.
            Assert.Equal(0L, ReportWorld.Value("select count(*) from EAP_ReportTemplateBasic"));
        }

        [Fact] // J005
        public void ReportsAreCreatedUpdatedAndDeletedBySubSystem()
        {
            ReportTemplateBasicDTO t = SeedTemplate("资产负债表");
            string id = Guid.NewGuid().ToString();
            ReportBasicDTO basic = new ReportBasicDTO { ReportID = id, TemplateId = t.TemplateID, ReportName = "资产负债表", SubSysId = "GL", ReportFlag = ReportFlagDTO.Approved, Createor = "demo" };
            ReportFormatDTO format = new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 1 } };
            List<ReportDataDTO> data = new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = t.TemplateID, ReportData = "<cells/>" } };
            Assert.True(new ReportEntity().CreateReport(basic, format, data, new List<ReportKeyWordsDataDTO>()));
            // CreateReport fills in ReportCode on the DTO, starting with the template code and a
            // dash.
            Assert.StartsWith(t.Code + "-", basic.ReportCode);
            Assert.True(new ReportEntity().UpdateReport(basic, format, data, new List<ReportKeyWordsDataDTO>()));
            // Updating with the same data replaces the row rather than adding one, so the count
            // stays 1.
            Assert.Equal(1L, ReportWorld.Value("select count(*) from EAP_ReportData"));
            // an update without sheets still saves its keywords
            Assert.True(new ReportEntity().UpdateReport(basic, format, new List<ReportDataDTO>(), new List<ReportKeyWordsDataDTO> { new ReportKeyWordsDataDTO { ID = id, KeyName = "KeyYear", KeyValue = "2027", KeyDataType = ReportKeyWordsDataTypeDTO.Report } }));
            // The keyword is saved even though the data list is empty.
            Assert.Equal("2027", ReportWorld.Value("select group_concat(KeyValue) from EAP_ReportKeyWordsData where ID=@id", new SqlParameter("@id", id)));
            Assert.True(new ReportEntity().DeleteBySubSysId("GL"));
            // DeleteBySubSysId("GL") removes the report's basic row.
            Assert.Equal(0L, ReportWorld.Value("select count(*) from EAP_ReportBasic"));
        }

        [Fact] // J006
        public void FormulasAndTypeTreesAreKept()
        {
            ReportFormulaTypeDTO type = new ReportFormulaTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "账务函数", SubSysId = ReportSubSysDTO.EAP_Report, IsVisible = true };
            Assert.True(new ReportFormulaType().Create(type, FormulaTypeFlag.所有系统中使用));
            ReportFormulaDTO f = new ReportFormulaDTO { FormulaId = Guid.NewGuid().ToString(), FormulaCode = "QM", FormulaName = "期末", TypeID = type.TypeID };
            Assert.True(new ReportFormula().Create(f));
            f.FormulaTitle = "期末余额";
            Assert.True(new ReportFormula().Update(f));
            // The B2 cell's formula name is resolved to its type, so the result holds one type
            // key, the one just created.
            Dictionary<ReportFormulaTypeDTO, Dictionary<string, string[]>> busi = new FormulaExpert().CreateBusiFormulaList(new Dictionary<string, string[]> { { "B2", new[] { "1001", "期末", "" } } });
            Assert.Equal("账务函数", Assert.Single(busi).Key.TypeName);
            ReportTypeDTO parent = new ReportTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "资产类", TypeCode = "01", SubSysId = "EAP_Report", TypeLevel = 1 };
            ReportTypeDTO child = new ReportTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "流动资产", TypeCode = "0101", ParentID = parent.TypeID, SubSysId = "EAP_Report", TypeLevel = 2 };
            Assert.True(new ReportType().Create(parent) && new ReportType().Create(child));
            // A child's InId is the parent id and the child id joined by an underscore.
            Assert.Equal(parent.TypeID + "_" + child.TypeID, Assert.Single(new ReportType().GetReportTypeByParentID(new Guid(parent.TypeID))).InId);
        }

        [Fact] // J006: a formula the cache has not seen (a type's look-up left it empty) is found by name; with none there the name answers null
        public void AFormulaIsFoundByNameAfterAnEmptyLookUp()
        {
            // With no such formula anywhere, the lookup by name gives null.
            Assert.Null(new ReportFormula().GetFormulaByName("期末"));
            string type = Guid.NewGuid().ToString();
            Assert.Empty(new ReportFormula().GetFormulaByTypeID(type));
            // The formula is inserted with raw SQL after an empty look-up by type. It is found by
            // name all the same.
            ReportWorld.Run("insert into EAP_ReportFormula (FormulaId, TypeID, FormulaCode, FormulaName, ShowIndex) values (@id, @type, 'QM', '期末', 1)", new SqlParameter("@id", Guid.NewGuid().ToString()), new SqlParameter("@type", type));
            Assert.Equal("QM", new ReportFormula().GetFormulaByName("期末").FormulaCode);
        }

        [Fact] // J006: a disabled category is not among its parent's children
        public void ADisabledCategoryIsNotListed()
        {
            ReportTypeDTO parent = new ReportTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "资产类", TypeCode = "01", SubSysId = "EAP_Report", TypeLevel = 1 };
            Assert.True(new ReportType().Create(parent));
            // The child is inserted with TypeState 1. Only this disabled child exists, and the
            // parent's children list comes back empty.
            ReportWorld.Run("insert into EAP_ReportType (ID, Name, Code, IDParent, SubSysId, TypeLevel, HasChild, IsSystem, TypeState) values (@id, '停用类', '0101', @p, 'EAP_Report', 2, 0, 0, 1)", new SqlParameter("@id", Guid.NewGuid().ToString()), new SqlParameter("@p", parent.TypeID));
            Assert.Empty(new ReportType().GetReportTypeByParentID(new Guid(parent.TypeID)));
        }

        [Fact] // a template's second sheet gets its own formula row
        public void EverySheetsFormulasAreSaved()
        {
            string t = Guid.NewGuid().ToString();
            // Two sheets, numbered 0 and 1, each with its own formula text.
            Assert.True(new ReportTemplateFormulas().Update(new List<ReportTemplateFormulasDTO> { new ReportTemplateFormulasDTO { TemplateID = t, Sheet = 0, SheetName = "Sheet1", FormulaText = "<a/>" }, new ReportTemplateFormulasDTO { TemplateID = t, Sheet = 1, SheetName = "Sheet2", FormulaText = "<b/>" } }));
            // Both sheets are read back, one formula row each.
            Assert.Equal(new[] { "Sheet1", "Sheet2" }, new ReportTemplateFormulas().GetTemplateFormulasByID(t).ConvertAll(f => f.SheetName).ToArray());
        }

        [Fact] // each sheet of a restored template takes its own sheet's system rows; its template keywords are the system's, its other keywords stay once
        public void ARestoredTemplatesSheetsTakeTheirOwnSystemRows()
        {
            string t = Guid.NewGuid().ToString();
            // Seeds working and system copies of sheets 0 and 1 with different row counts and
            // formula texts. It also seeds keywords: type 0 KeyYear in both, and type 1 f0 in the
            // working copy and f1 in the system copy.
            ReportWorld.Run("insert into EAP_ReportTemplateModel (TemplateID, Sheet, Rows, Cols) values (@t, 0, 1, 1), (@t, 1, 1, 1); insert into EAP_SYSReportTemplateModel (TemplateID, Sheet, Rows, Cols) values (@t, 0, 10, 2), (@t, 1, 20, 3);"
                + "insert into EAP_ReportTemplateFormulas (TemplateID, Sheet, FormulaText) values (@t, 0, ''), (@t, 1, ''); insert into EAP_SYSReportTemplateFormulas (TemplateID, Sheet, FormulaText) values (@t, 0, '<a/>'), (@t, 1, '<b/>');"
                + "insert into EAP_ReportKeyWordsData (ID, KeyDataType, KeyName) values (@t, 0, 'KeyYear'), (@t, 1, 'f0'); insert into EAP_SYSReportKeyWordsData (ID, KeyDataType, KeyName) values (@t, 0, 'KeyYear'), (@t, 1, 'f1')", new SqlParameter("@t", t));
            Assert.True(new ReportTemplateEntity().RestoreTemplate(t));
            // Each working sheet now has its system copy's rows and formula: sheet 0 has 10 rows
            // with <a/>, sheet 1 has 20 rows with <b/>.
            Assert.Equal("0 10 <a/>,1 20 <b/>", ReportWorld.Value("select group_concat(s) from (select m.Sheet || ' ' || m.Rows || ' ' || f.FormulaText as s from EAP_ReportTemplateModel m join EAP_ReportTemplateFormulas f on f.Sheet=m.Sheet order by s)"));
            // The result holds one type-0 KeyYear row and the type-1 row f1 from the system copy.
            // f0 is gone.
            Assert.Equal("0 KeyYear,1 f1", ReportWorld.Value("select group_concat(s) from (select KeyDataType || ' ' || KeyName as s from EAP_ReportKeyWordsData where ID=@t order by s)", new SqlParameter("@t", t)));
        }

        [Fact] // formats asked for by id come from the cache and, for the rest, from the table
        public void FormatsAreFoundWhetherCachedOrNot()
        {
            ReportTemplateBasicDTO t = SeedTemplate("资产负债表");
            string id = Guid.NewGuid().ToString(), other = Guid.NewGuid().ToString();
            ReportBasicDTO basic = new ReportBasicDTO { ReportID = id, TemplateId = t.TemplateID, ReportName = "资产负债表", SubSysId = "GL", ReportFlag = ReportFlagDTO.Approved, Createor = "demo" };
            Assert.True(new ReportEntity().CreateReport(basic, new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 1 } }, new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = t.TemplateID, ReportData = "<cells/>" } }, new List<ReportKeyWordsDataDTO>()));
            // A second format is written straight into the table, so only the first can have come
            // through CreateReport.
            ReportWorld.Run("insert into EAP_ReportFormat (ReportID, FormatData) values (@id, x'02')", new SqlParameter("@id", other));
            // Both ids are found.
            Assert.Equal(2, new ReportFormat().GetReportFormatByID(new List<string> { id, other }).Count);
        }

        /// <summary>
        /// Registered as the add-on in the next test. GetTemplateId always returns T1, and
        /// ProcessTemplateModel drops the sheets named Hidden.
        /// </summary>
        public class AddOn
        {
            public List<string> GetTemplateId(ReportSubSysDTO s, ReportTypeDTO t, bool f) { return new List<string> { "T1" }; }
            public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO s, List<ReportTemplateModelDTO> models, bool f) { return models.FindAll(m => m.SheetName != "Hidden"); }
        }

        [Fact] // J007
        public void AnAddOnPicksTheTemplatesAndSheets()
        {
            ReportWorld.RegisterExtend(typeof(AddOn), "EAP_Report", 1, 2);
            bool filtered = false;
            // The add-on's own list comes back as the result.
            Assert.Equal(new[] { "T1" }, new ReportServiceExtend().GetTemplateId(ReportSubSysDTO.EAP_Report, new ReportTypeDTO(), ref filtered));
            List<ReportTemplateModelDTO> models = new ReportServiceExtend().ProcessTemplateModel(ReportSubSysDTO.EAP_Report, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { SheetName = "A" }, new ReportTemplateModelDTO { SheetName = "Hidden" } }, ref filtered);
            // Of the two sheets passed in, only the one not named Hidden is left.
            Assert.Equal("A", Assert.Single(models).SheetName);
        }

        [Fact]
        public void WithoutAnAddOnNothingIsFiltered()
        {
            bool filtered = true;
            // With no add-on registered, ProcessTemplateModel returns an empty list and sets
            // filtered to false, even though it was true before.
            Assert.Empty(new ReportServiceExtend().ProcessTemplateModel(ReportSubSysDTO.EAP_Report, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO() }, ref filtered));
            Assert.False(filtered);
        }
    }
}
