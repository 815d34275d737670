/*
 * Console example that exercises report-designer entities on the "Demo" account: Run logs in, then
 * runs one job chosen by the first argument, with an optional name. Template creates, copies,
 * renames and deletes templates, then restores one from rows inserted into the system template
 * tables. Report creates, updates and bulk-deletes a report. Formula creates, edits, groups and
 * deletes a formula and builds a two-level report type. The extend job registers the nested Extend
 * class and calls the extend service. Show wraps each call, so a failing step prints its exception
 * and the next step still runs.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.FormReport.BE;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 002 报表设计器实体：`002 template|report|formula|extend [name]` runs J004..J007 on the account "Demo".
    /// The extend job loads this program itself as the add-on assembly (class Example002+Extend).
    /// </summary>
    public static class Example002
    {
        public static void Run(string[] input)
        {
            // Missing arguments fall back to the template job and the default name, so running 002
            // with no arguments still runs a job.
            string job = input.Length > 0 ? input[0] : "template";
            string name = input.Length > 1 ? input[1] : "资产负债表";
            // Login runs before every job, even an unknown one, so the user and the Demo data
            // source are set before any session is opened.
            Login();
            if (job == "template") Template(name);
            else if (job == "report") Report(name);
            else if (job == "formula") Formula(name);
            else if (job == "extend") ExtendJob();
            else Console.WriteLine("jobs: template, report, formula, extend");
        }

        /// <summary>Logs the example user into the account "Demo", which holds the options and enumerations 002 and 046 read (made when
        /// missing): StdAccount off, the industry (TradeKind) 1, the tax area 11 北京 and the tax states 10 and 20.</summary>
        public static void Login()
        {
            // SetUser comes before getDBSession, so the session is taken with the Demo user
            // already in place.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", PersonName = "demo", DataSource = "Demo", LoginDate = DateTime.Today });
            DBSession db = DBSessionFactory.getDBSession();
            // The StdAccount row is the only thing checked: if it exists, none of the other seed
            // rows are inserted or checked, so a partly seeded account stays as it is.
            if (db.getCount("eap_accInformation", "name='StdAccount'") > 0) return;
            db.executeNonQuery("insert into eap_accInformation (name, value, SysID, OptionType) values ('StdAccount', '0', 'StdAccount', 1), ('TradeKind', '1', 'FI', 0);"
                + "insert into eap_enum (id, enumType, code, name) values ('TaxArea11', 'TaxArea', '11', '北京'), ('TufoTaxState10', 'TufoTaxState', '10', '已提交'), ('TufoTaxState20', 'TufoTaxState', '20', '已申报')");
        }

        /// <summary>Prints what a step returned, or the exception it ended with.</summary>
        public static void Show(string step, Func<object> run)
        {
            // run() is called inside the try, so exceptions from the step itself are caught; a
            // null result is concatenated as an empty string.
            try { Console.WriteLine(step + ": " + run()); }
            catch (Exception e) { Console.WriteLine(step + ": " + e.GetType().Name + " " + e.Message); }
        }

        public static ReportTemplateBasicDTO NewTemplate(string name)
        {
            // The code is "T" plus the first four characters of a fresh GUID (for example "3f2a…"
            // gives "T3f2a"), and TypeID is another fresh GUID, so each template gets its own type
            // id.
            string id = Guid.NewGuid().ToString();
            return new ReportTemplateBasicDTO { TemplateID = id, TemplateName = name, Code = "T" + id.Substring(0, 4), TypeID = Guid.NewGuid().ToString(), SubSysId = "GL", Creator = "demo", CreateTime = DateTime.Now, UpdateDate = DateTime.Now };
        }

        public static bool CreateTemplate(ReportTemplateBasicDTO basic)
        {
            // One 20×6 sheet named Sheet1 at index 0, tied to the template by TemplateID; the
            // format's UpdateID reuses the template id.
            List<ReportTemplateModelDTO> models = new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { TemplateID = basic.TemplateID, Sheet = 0, SheetName = "Sheet1", Rows = 20, Cols = 6 } };
            return new ReportTemplateEntity().CreateTemplate(basic, models, new ReportTemplateFormatDTO { TemplateID = basic.TemplateID, UpdateID = basic.TemplateID });
        }

        private static void Template(string name)
        {
            ReportTemplateBasicDTO basic = NewTemplate(name);
            // String concatenation evaluates left to right, so MenuCode is read after
            // CreateTemplate returns and shows what the entity left on the DTO.
            Show("CreateTemplate " + name, () => CreateTemplate(basic) + ", menu " + basic.MenuCode);
            ReportTemplateBasicDTO copy = NewTemplate(name + "(2)");
            // The copy starts from a new DTO and the source template's id, and its MenuCode is
            // read after the copy call.
            Show("CopyTemplate", () => new ReportTemplateEntity().CopyTemplate(copy, new Guid(basic.TemplateID)) + ", menu " + copy.MenuCode);
            basic.TemplateName = name + "(改)";
            // The rename is sent with empty formula and model lists and a format keyed by the
            // template id.
            Show("UpdateTemplate", () => new ReportTemplateEntity().UpdateTemplate(basic, new ReportTemplateFormatDTO { TemplateID = basic.TemplateID, UpdateID = basic.TemplateID }, new List<ReportTemplateFormulasDTO>(), new List<ReportTemplateModelDTO>()));
            // Only the copy is deleted; the renamed original is still listed at the end.
            Show("DelTemplate " + copy.TemplateName, () => new ReportTemplateEntity().DelTemplate(new Guid(copy.TemplateID)));
            string sys = Guid.NewGuid().ToString();
            // Industry type '1' matches the TradeKind seeded by Login and the industry passed to
            // ImportReportTemplate below; ID and TemplateID share one value.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_SYSReportTemplateBasic (ID, TemplateID, TemplateName, IDIndustryType) values (@id, @id, @name, '1')", new SqlParameter("@id", sys), new SqlParameter("@name", name + "(系统)"));
            // The model row and an empty <formulas/> block use the same id as the system basic row
            // that RestoreTemplate is given.
            DBSessionFactory.getDBSession().executeNonQuery("insert into EAP_SYSReportTemplateModel (TemplateID, Sheet, SheetName, Rows, Cols) values (@id, 0, 'Sheet1', 20, 6); insert into EAP_SYSReportTemplateFormulas (TemplateID, Sheet, SheetName, FormulaText) values (@id, 0, 'Sheet1', '<formulas/>')", new SqlParameter("@id", sys));
            Show("ImportReportTemplate industry 1", () => new ReportTemplateEntity().ImportReportTemplate("1", ReportSubSysDTO.GL));
            Show("RestoreTemplate " + name + "(系统)", () => new ReportTemplateEntity().RestoreTemplate(sys));
            // Joins every template name into one string separated by ", ", so the effect of all
            // the steps above shows in one line.
            Console.WriteLine("templates now: " + DBSessionFactory.getDBSession().findValue("select group_concat(TemplateName, ', ') from EAP_ReportTemplateBasic"));
        }

        private static void Report(string name)
        {
            ReportTemplateBasicDTO template = NewTemplate(name);
            // The report needs a template of its own, and it reuses that template's TemplateID and
            // TypeID.
            CreateTemplate(template);
            string id = Guid.NewGuid().ToString();
            ReportBasicDTO basic = new ReportBasicDTO { ReportID = id, TemplateId = template.TemplateID, ReportName = name, TypeID = template.TypeID, SubSysId = "GL", ReportFlag = ReportFlagDTO.Approved, Createor = "demo", CreateDate = DateTime.Now, UpdateDate = DateTime.Now };
            // One Sheet1 block with a single cell at row 1, column 1 holding 100; the update below
            // changes the same list item to 150.
            List<ReportDataDTO> data = new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = template.TemplateID, ReportData = "<cells><cell row='1' col='1' cell_text='100'/></cells>", Sheet = 0, SheetName = "Sheet1", Rows = 1, Cols = 1 } };
            // The keyword row uses the report's id as its ID.
            List<ReportKeyWordsDataDTO> keys = new List<ReportKeyWordsDataDTO> { new ReportKeyWordsDataDTO { ID = id, KeyName = "KeyYear", KeyValue = "2026", KeyDataType = ReportKeyWordsDataTypeDTO.Report } };
            ReportFormatDTO format = new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 1 }, UpdateID = id };
            // ReportCode and ReportName are read after CreateReport returns, so they show what the
            // entity left on the DTO.
            Show("CreateReport " + name, () => new ReportEntity().CreateReport(basic, format, data, keys) + ", code " + basic.ReportCode + ", name " + basic.ReportName);
            data[0].ReportData = "<cells><cell row='1' col='1' cell_text='150'/></cells>";
            // Basic, format and keys are the same objects as in the create, so the update differs
            // only in the cell text.
            Show("UpdateReport", () => new ReportEntity().UpdateReport(basic, format, data, keys));
            // Joins every stored ReportData with spaces, showing whether the 150 block replaced
            // the 100 one or was added beside it.
            Console.WriteLine("report data now: " + DBSessionFactory.getDBSession().findValue("select group_concat(ReportData, ' ') from EAP_ReportData"));
            // The count query runs after DeleteBySubSysId, because the concatenation evaluates
            // left to right, so it gives the rows left in EAP_ReportBasic.
            Show("DeleteBySubSysId GL", () => new ReportEntity().DeleteBySubSysId("GL") + ", reports left " + DBSessionFactory.getDBSession().findValue("select count(*) from EAP_ReportBasic"));
        }

        private static void Formula(string name)
        {
            // The type is visible and names no assembly or class.
            ReportFormulaTypeDTO type = new ReportFormulaTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "账务函数", SubSysId = ReportSubSysDTO.EAP_Report, Assembly = "", ClassName = "", IsVisible = true };
            Show("ReportFormulaType.Create", () => new ReportFormulaType().Create(type, FormulaTypeFlag.所有系统中使用));
            ReportFormulaDTO formula = new ReportFormulaDTO { FormulaId = Guid.NewGuid().ToString(), FormulaCode = "QM", FormulaName = name, FormulaTitle = name, TypeID = type.TypeID, ShowIndex = 1 };
            Show("ReportFormula.Create " + name, () => new ReportFormula().Create(formula));
            formula.FormulaTitle = name + "（期末）";
            Show("ReportFormula.Update", () => new ReportFormula().Update(formula));
            // The lookup uses the same name as FormulaName; if it returns null, the .FormulaTitle
            // access throws inside Show and the exception is printed.
            Show("ReportFormula.GetFormulaByName", () => new ReportFormula().GetFormulaByName(name).FormulaTitle);
            // One cell, B2, holding three strings: "1001", the name and an empty one. The result
            // maps each formula type to its cells and is printed as the type name and the cell
            // keys.
            Dictionary<string, string[]> cells = new Dictionary<string, string[]> { { "B2", new[] { "1001", name, "" } } };
            foreach (KeyValuePair<ReportFormulaTypeDTO, Dictionary<string, string[]>> group in new FormulaExpert().CreateBusiFormulaList(cells))
                Console.WriteLine("FormulaExpert.CreateBusiFormulaList: " + group.Key.TypeName + " <- " + string.Join(",", group.Value.Keys));
            // The delete comes after the update and the lookup, so both still see the formula.
            Show("ReportFormula.Delete", () => new ReportFormula().Delete(new Guid(formula.FormulaId)));
            // The child points to the parent through ParentID, one level down, with code 0101
            // under 01, and the parent is created first.
            ReportTypeDTO parent = new ReportTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "资产类", TypeCode = "01", SubSysId = "EAP_Report", TypeLevel = 1, CreateDate = DateTime.Now };
            ReportTypeDTO child = new ReportTypeDTO { TypeID = Guid.NewGuid().ToString(), TypeName = "流动资产", TypeCode = "0101", ParentID = parent.TypeID, SubSysId = "EAP_Report", TypeLevel = 2, CreateDate = DateTime.Now };
            Show("ReportType.Create " + parent.TypeName, () => new ReportType().Create(parent));
            Show("ReportType.Create " + child.TypeName, () => new ReportType().Create(child));
            // Lists the children read back by parent id, together with the InId each received.
            foreach (ReportTypeDTO t in new ReportType().GetReportTypeByParentID(new Guid(parent.TypeID))) Console.WriteLine("ReportType child of " + parent.TypeName + ": " + t.TypeName + " inid " + t.InId);
        }

        private static void ExtendJob()
        {
            // Registers the nested Extend type for EAP_ReportServiceExtend through
            // Example046.RegisterExtend, before the service object is created.
            Example046.RegisterExtend("EAP_ReportServiceExtend", typeof(Extend), 1, 2, 3);
            ReportServiceExtend extend = new ReportServiceExtend();
            bool filtered = false;
            // filtered starts false and is passed by ref to each call; its value is printed after
            // every call.
            List<string> ids = extend.GetTemplateId(ReportSubSysDTO.EAP_Report, new ReportTypeDTO(), ref filtered);
            Console.WriteLine("GetTemplateId: filtered " + filtered + ", ids " + string.Join(",", ids));
            // Two sheets go in; Extend.ProcessTemplateModel drops the one named Hidden, so only
            // Sheet1 prints when the call reaches Extend.
            List<ReportTemplateModelDTO> models = extend.ProcessTemplateModel(ReportSubSysDTO.EAP_Report, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { SheetName = "Sheet1" }, new ReportTemplateModelDTO { SheetName = "Hidden" } }, ref filtered);
            Console.WriteLine("ProcessTemplateModel: filtered " + filtered + ", sheets " + string.Join(",", models.ConvertAll(m => m.SheetName)));
            // Extend overwrites each ReportData in place and returns the same list, so the printed
            // data shows its stamp when the call reaches Extend.
            List<ReportDataDTO> data = extend.ProcessReportModel(ReportSubSysDTO.EAP_Report, new List<ReportDataDTO> { new ReportDataDTO { ReportID = "1" } }, ref filtered);
            Console.WriteLine("ProcessReportModel: filtered " + filtered + ", data " + string.Join(",", data.ConvertAll(d => d.ReportData)));
        }

        /// <summary>The add-on this program is to 002's extend service: it lets one template through, hides sheets named Hidden and stamps the data.</summary>
        public class Extend
        {
            /// <summary>
            /// Ignores its arguments and returns the single id T1.
            /// </summary>
            public List<string> GetTemplateId(ReportSubSysDTO subSys, ReportTypeDTO type, bool isHasFilter) { return new List<string> { "T1" }; }

            /// <summary>
            /// FindAll builds a new list without the sheets named exactly Hidden; the input list
            /// itself is not changed.
            /// </summary>
            public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO subSys, List<ReportTemplateModelDTO> models, bool isHasFilter) { return models.FindAll(m => m.SheetName != "Hidden"); }

            /// <summary>
            /// Changes the items it is given and returns the same list instance, not a copy.
            /// </summary>
            public List<ReportDataDTO> ProcessReportModel(ReportSubSysDTO subSys, List<ReportDataDTO> data, bool isHasFilter)
            {
                data.ForEach(d => d.ReportData = "<cells checked='1'/>");
                return data;
            }
        }
    }
}
