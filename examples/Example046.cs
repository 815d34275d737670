/*
 * Exercises the TUFO report business entities after Example002.Login, choosing one job by the
 * first argument and a template or formula name by the second. Most jobs start from
 * CreateTemplate, which takes a fresh template id and makes a new root report type. CreateReport
 * fills one sheet of cell XML and three keyword values. The later calls read, update, sum, check,
 * import or file what these made. The extend job registers the nested Extend class as an add-on
 * row and calls the extend service. The tax job seeds account, tax-area and cell-map rows before
 * the quick-tax calls.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.TUFO.FormReport.BE;
using Ufida.T.TUFO.FormReport.BE.QuickTax;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.DTO.QuickTax;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 046 TUFO 报表实体：`046 template|export|report|formula|extend|tax [name]` runs J160..J165 on the account "Demo".
    /// The extend job loads this program itself as the add-on assembly (class Example046+Extend).
    /// </summary>
    public static class Example046
    {
        public static void Run(string[] input)
        {
            // With no arguments the job is template and the name is the default given here. An
            // unknown job only prints the list of jobs.
            string job = input.Length > 0 ? input[0] : "template";
            string name = input.Length > 1 ? input[1] : "利润表";
            Example002.Login();
            if (job == "template") Template(name);
            else if (job == "export") Console.WriteLine("ExportNewTUFO: " + new ReportTemplateEntity().ExportNewTUFO(CreateTemplate(name).TemplateID));
            else if (job == "report") Report(name);
            else if (job == "formula") Formula(name);
            else if (job == "extend") ExtendJob(name);
            else if (job == "tax") Tax(name);
            else Console.WriteLine("jobs: template, export, report, formula, extend, tax");
        }

        /// <summary>A report category (root when parentId is "").</summary>
        public static ReportTypeDTO CreateType(string name, string code, string parentId)
        {
            // TypeLevel is 1 when parentId is empty and 2 for any other parent, so a child of a
            // child is still given level 2. SubSysId is always GL. TypeID is printed after Create,
            // so it shows whatever id Create left on the DTO.
            ReportTypeDTO type = new ReportTypeDTO { TypeName = name, TypeCode = code, ParentID = parentId, SubSysId = "GL", TypeLevel = parentId == "" ? 1 : 2, CreateDate = DateTime.Now };
            Console.WriteLine("ReportType.Create " + name + ": " + new ReportType().Create(type) + ", id " + type.TypeID);
            return type;
        }

        public static ReportTemplateBasicDTO CreateTemplate(string name)
        {
            // The new id drives the template code, the root type's name and code, and the format's
            // UpdateID. For example, id 7 gives code T7 and type code GL0007.
            string id = new ReportTemplateBasic().GetTemplateId().ToString();
            // Each CreateTemplate call also creates a new root type through CreateType, so every
            // template made here gets its own type.
            ReportTemplateBasicDTO basic = new ReportTemplateBasicDTO { TemplateID = id, Name = name, Code = "T" + id, TypeID = CreateType("财务报表" + id, "GL000" + id, "").TypeID, SubSysId = "GL", InSubSys = 1, Creator = "demo", CreateTime = DateTime.Now, UpdateDate = DateTime.Now };
            // One sheet of 3 rows by 3 columns. The format's TemplateData is a fixed three-byte
            // array.
            List<ReportTemplateModelDTO> models = new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { Sheet = 0, SheetName = "Sheet1", Rows = 3, Cols = 3 } };
            bool ok = new ReportTemplateEntity().CreateTemplate(basic, models, new ReportTemplateFormatDTO { UpdateID = id, TemplateData = new byte[] { 1, 2, 3 } });
            // MenuCode is read back from the DTO after CreateTemplate, so it shows what that call
            // set on it.
            Console.WriteLine("CreateTemplate " + name + ": " + ok + ", id " + id + ", menu " + basic.MenuCode);
            return basic;
        }

        private static void Template(string name)
        {
            // Makes and renames a template and updates it. It then writes a system template with
            // the fixed id 900 straight into the TUFO_SYS tables, imports and restores it, and
            // lists all templates.
            DBSession db = DBSessionFactory.getDBSession();
            ReportTemplateBasicDTO basic = CreateTemplate(name);
            basic.Name = name + "(改)";
            // The update passes empty formula and model lists and a one-byte format keyed by the
            // template id.
            Example002.Show("UpdateTemplate", () => new ReportTemplateEntity().UpdateTemplate(basic, new ReportTemplateFormatDTO { TemplateID = basic.TemplateID, UpdateID = basic.TemplateID, TemplateData = new byte[] { 4 } }, new List<ReportTemplateFormulasDTO>(), new List<ReportTemplateModelDTO>()));
            CreateType("系统报表", "GL0002", "");
            // The system row's TypeID is read from the record GetTemplateBasicByTemplateID returns
            // for id 1. Its id 900 is the one RestoreTemplate is given below.
            db.executeNonQuery("insert into TUFO_SYSReportTemplateBasic (TemplateID, TypeID, TemplateName, Code, SubSysId, IDIndustryType, TaxArea, TaxCatelog, TemplateFlag, InSubSys, IsVisible) values (900, @type, @name, 'S900', 'GL', '1', '', '', 0, 1, 1)",
                new System.Data.SqlClient.SqlParameter("@type", new ReportTemplateBasic().GetTemplateBasicByTemplateID("1").TypeID), new System.Data.SqlClient.SqlParameter("@name", name + "(系统)"));
            // These two rows give template 900 one 3-by-3 sheet and an empty formulas element,
            // matching its basic row.
            db.executeNonQuery("insert into TUFO_SYSReportTemplateModel (TemplateID, Sheet, SheetName, Rows, Cols) values (900, 0, 'Sheet1', 3, 3)");
            db.executeNonQuery("insert into TUFO_SYSReportTemplateFormulas (TemplateID, Sheet, SheetName, FormulaText) values (900, 0, 'Sheet1', '<formulas/>')");
            // The import uses industry 1, GL and empty tax area and catalog, the same values the
            // system row above was inserted with.
            Example002.Show("ImportReportTemplate industry 1", () => new ReportTemplateEntity().ImportReportTemplate("Demo", "1", ReportSubSysDTO.GL, "", ""));
            Example002.Show("RestoreTemplate 900", () => new ReportTemplateEntity().RestoreTemplate("900"));
            // The query uses SQLite's two-argument group_concat and || concatenation.
            Console.WriteLine("templates now: " + db.findValue("select group_concat(Name || '/' || MenuCode, ', ') from TUFO_ReportTemplateBasic"));
        }

        /// <summary>A report of the template with the cells a1..c2 (row 0 and column 0 hold the titles).</summary>
        public static ReportBasicDTO CreateReport(ReportTemplateBasicDTO template, string a1, string b1, string c1, string dept = "")
        {
            // The cell XML puts titles in row 0 and column 0. Row 1, columns 1 to 3, take a1, b1
            // and c1, concatenated into the attribute text as given.
            string id = new ReportEntity().GetReportId().ToString();
            string cells = "<cells><cell row='0' col='0' cell_text=''/><cell row='0' col='1' cell_text='a'/><cell row='0' col='2' cell_text='b'/><cell row='0' col='3' cell_text='c'/>"
                + "<cell row='1' col='0' cell_text='1'/><cell row='1' col='1' cell_text='" + a1 + "'/><cell row='1' col='2' cell_text='" + b1 + "'/><cell row='1' col='3' cell_text='" + c1 + "'/></cells>";
            // Name, type and template id come from the template. ReportCode is printed later from
            // the DTO after CreateReport.
            ReportBasicDTO basic = new ReportBasicDTO { ReportID = id, TemplateId = template.TemplateID, ReportName = template.Name, TypeID = template.TypeID, SubSysId = "GL", ReportFlag = ReportFlagDTO.Report, CreateDate = DateTime.Now, UpdateDate = DateTime.Now, Createor = "demo" };
            // Rows 1 and Cols 3 match the one data row and three data columns of the XML; the
            // title row and column are not counted.
            List<ReportDataDTO> data = new List<ReportDataDTO> { new ReportDataDTO { ReportID = id, TemplateId = template.TemplateID, ReportData = cells, Sheet = 0, SheetName = "Sheet1", Rows = 1, Cols = 3 } };
            List<ReportKeyWordsDataDTO> keys = new List<ReportKeyWordsDataDTO>();
            // Each report gets three keywords: a fixed year, a fixed month and the department
            // name. The department is empty by default, and the tax job passes the company name.
            foreach (string[] k in new[] { new[] { "KeyYear", "2026" }, new[] { "KeyMonth", "11" }, new[] { "KeyDeptName", dept } })
                keys.Add(new ReportKeyWordsDataDTO { ID = id, KeyName = k[0], KeyValue = k[1], KeyDataType = ReportKeyWordsDataTypeDTO.ReportKeyWordsData });
            // ok is only printed, so the DTO is returned even when CreateReport fails.
            bool ok = new ReportEntity().CreateReport(basic, new ReportFormatDTO { ReportID = id, FormatData = new byte[] { 1 } }, data, keys);
            Console.WriteLine("CreateReport " + basic.ReportName + ": " + ok + ", id " + id + ", code " + basic.ReportCode);
            return basic;
        }

        private static void Report(string name)
        {
            // The base check a1+b1=c1 is added to the template before the reports are made. The
            // first report meets it (100+200=300), and the second does not (1+2 is 3, not 4).
            ReportTemplateBasicDTO template = CreateTemplate(name);
            new ReportFormulaCheck().CreateBaseFormulaCheck(new ReportFormulaCheckDTO { ID = Guid.NewGuid().ToString(), TemplateID = template.TemplateID, CheckName = "a1+b1=c1", Formulas = "a1+b1=c1", ErrDescript = "a1+b1 不等于 c1", CheckType = FormulaCheckTypeDTO.Base });
            ReportBasicDTO good = CreateReport(template, "100", "200", "300"), bad = CreateReport(template, "1", "2", "4");
            // SumReportData gets both report ids and returns one DataTable per sheet key. Each row
            // is printed with its cells separated by spaces.
            foreach (KeyValuePair<int, DataTable> sheet in new ReportData().SumReportData(new[] { good.ReportID, bad.ReportID }))
                foreach (DataRow row in sheet.Value.Rows) Console.WriteLine("SumReportData sheet " + sheet.Key + ": " + string.Join(" ", row.ItemArray));
            // Checking both reports lets the answer for a report that meets the check be compared
            // with one that breaks it.
            Console.WriteLine("CheckReportData " + good.ReportID + ": [" + string.Join("; ", new ReportData().CheckReportData(good.ReportID)) + "]");
            Console.WriteLine("CheckReportData " + bad.ReportID + ": [" + string.Join("; ", new ReportData().CheckReportData(bad.ReportID)) + "]");
        }

        private static void Formula(string name)
        {
            // The type id is a GUID in the N format, 32 hex digits without hyphens. The formula id
            // below uses the default hyphenated form.
            ReportFormulaTypeDTO type = new ReportFormulaTypeDTO { TypeID = Guid.NewGuid().ToString("N"), TypeName = "账务函数", SubSysId = ReportSubSysDTO.GL, IsVisible = true };
            Console.WriteLine("ReportFormulaType.Create: " + new ReportFormulaType().Create(type, FormulaTypeFlag.BusinessTemp));
            ReportFormulaDTO formula = new ReportFormulaDTO { FormulaId = Guid.NewGuid().ToString(), FormulaCode = "QM", FormulaName = name, FormulaTitle = name, TypeID = type.TypeID, ShowIndex = 1 };
            Console.WriteLine("ReportFormula.Create " + name + ": " + new ReportFormula().Create(formula));
            // The second Create is given the very same DTO, with the same id and code as the
            // first.
            Example002.Show("ReportFormula.Create again", () => new ReportFormula().Create(formula));
            // The formula is read back by name, so the update and delete work on the stored record
            // rather than the DTO built here.
            formula = new ReportFormula().GetFormulaByName(name);
            Console.WriteLine("ReportFormula.GetFormulaByName: " + formula.FormulaCode + " " + formula.FormulaId);
            formula.FormulaTitle = name + "（期末）";
            Example002.Show("ReportFormula.Update", () => new ReportFormula().Update(formula));
            Console.WriteLine("ReportFormula.Delete: " + new ReportFormula().Delete(formula.FormulaId) + ", formulas left " + DBSessionFactory.getDBSession().findValue("select count(*) from TUFO_ReportFormula"));
            // The child's parent id is the TypeID that Create left on the parent's DTO, so the
            // child gets TypeLevel 2. GetReportTypeByParentID then lists it with its InId.
            ReportTypeDTO parent = CreateType("资产类", "01", ""), child = CreateType("流动资产", "0101", parent.TypeID);
            foreach (ReportTypeDTO t in new ReportType().GetReportTypeByParentID(parent.TypeID)) Console.WriteLine("ReportType child of " + parent.TypeName + ": " + t.TypeName + " level " + t.TypeLevel + " inid " + t.InId);
            // The keyword is created with the fixed id 1 before all keywords are listed.
            Console.WriteLine("ReportKeyWords.Create KeyYear: " + new ReportKeyWords().Create(new ReportKeyWordsDTO { ID = "1", KeyName = "KeyYear", KeyText = "年", KeyType = "1", SubSysId = "GL" }));
            foreach (ReportKeyWordsDTO k in new ReportKeyWords().GetAllReportKeyWords()) Console.WriteLine("ReportKeyWords: " + k.KeyName + " " + k.KeyText);
        }

        private static void ExtendJob(string name)
        {
            ReportServiceExtend extend = new ReportServiceExtend();
            // The extend record has id 0 and names this program's executable. RegisterExtend then
            // adds the nested Extend class for extend types 2 and 3.
            Console.WriteLine("ReportServiceExtend.Create: " + extend.Create(new ReportServiceExtendDTO { ExtendId = "0", SubSysId = "GL", Assembly = "Ufida.T.Examples.exe" }));
            RegisterExtend("EAP_ReportServiceExtend", typeof(Extend), 2, 3);
            // filtered goes by ref into both calls and is printed after each, so the output shows
            // what the service leaves in it.
            bool filtered = false;
            // Two sheets are passed, one named Hidden. The printed sheet names and data show
            // whether Extend ran, since Extend drops that sheet and overwrites the data.
            List<ReportTemplateModelDTO> models = extend.ProcessTemplateModel(ReportSubSysDTO.GL, new List<ReportTemplateModelDTO> { new ReportTemplateModelDTO { Sheet = 0, SheetName = "Sheet1" }, new ReportTemplateModelDTO { Sheet = 1, SheetName = "Hidden" } }, ref filtered);
            Console.WriteLine("ProcessTemplateModel: filtered " + filtered + ", sheets " + string.Join(",", models.ConvertAll(m => m.SheetName)));
            List<ReportDataDTO> data = extend.ProcessReportModel(ReportSubSysDTO.GL, new List<ReportDataDTO> { new ReportDataDTO { ReportID = "1", ReportData = "<cells/>" } }, ref filtered);
            Console.WriteLine("ProcessReportModel: filtered " + filtered + ", data " + string.Join(",", data.ConvertAll(d => d.ReportData)));
            // A client extend with script ext.js is created for GL and then counted through
            // GetClientExtendByModel.
            Console.WriteLine("Report_ClientExtend.Create: " + new Report_ClientExtend().Create(new Report_ClientExtendDTO { ExtendId = "1", SubSysId = "GL", ScriptPath = "ext.js" }));
            Console.WriteLine("Report_ClientExtend.GetClientExtendByModel: " + new Report_ClientExtend().GetClientExtendByModel(ReportSubSysDTO.GL).Count);
        }

        /// <summary>Registers the add-on (this program) for the sub-system GL, one row per extend type (the install does it: the BE's Create refuses).</summary>
        public static void RegisterExtend(string table, Type addOn, params int[] extendTypes)
        {
            // Writes one row per extend type, each with a new GUID id. SubSysId is GL only when
            // addOn is Extend, and EAP_Report for any other type. ClassName is the full type name,
            // which for the nested class is Ufida.T.Examples.Example046+Extend.
            foreach (int t in extendTypes)
                DBSessionFactory.getDBSession().executeNonQuery("insert into " + table + " (ExtendId, SubSysId, ServiceName, Assembly, ClassName, ExtendType) values (@id, @sys, 'demo', 'Ufida.T.Examples.exe', @cls, @t)",
                    new System.Data.SqlClient.SqlParameter("@id", Guid.NewGuid().ToString()), new System.Data.SqlClient.SqlParameter("@sys", addOn == typeof(Extend) ? "GL" : "EAP_Report"), new System.Data.SqlClient.SqlParameter("@cls", addOn.FullName), new System.Data.SqlClient.SqlParameter("@t", t));
        }

        /// <summary>The add-on this program is to the report extend service: it hides sheets named Hidden and stamps the report data.</summary>
        public class Extend
        {
            public List<ReportTemplateModelDTO> ProcessTemplateModel(ReportSubSysDTO subSys, List<ReportTemplateModelDTO> models, bool isHasFilter)
            {
                // Keeps every model whose SheetName is not Hidden; FindAll returns a new list.
                // subSys and isHasFilter are not read.
                return models.FindAll(m => m.SheetName != "Hidden");
            }

            public List<ReportDataDTO> ProcessReportModel(ReportSubSysDTO subSys, List<ReportDataDTO> data, bool isHasFilter)
            {
                // Overwrites every row's ReportData in place and returns the same list, so the
                // caller's list changes too.
                data.ForEach(d => d.ReportData = "<cells checked='1'/>");
                return data;
            }
        }

        /// <summary>
        /// Quick tax filing for November 2026 (as on 1 December): the account's tax area 11 (北京, robot client mode 110000),
        /// the tax template map of the template (monthly; cells a1..c1 of row 1 to one tax line), then a report with the company's keywords.
        /// The tax robot's address is only handed back in the result (checkUrl); nothing calls it.
        /// </summary>
        private static void Tax(string name)
        {
            // The tax day is fixed in code. Every QuickTaxBE call below takes it together with
            // industry type 1.
            DateTime day = new DateTime(2026, 12, 1);
            // Account Demo goes to the system database with tax area 11 and catalog 1, and
            // industry type 1 goes to the center database. The tax setting then ties area code 11
            // to the area name that tufo_taxAreaMap uses.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into EAP_Account (DsName, CompanyName, CompanyTax, CompanyTaxCatelog, TaxArea, cAcc_Num, cAcc_Name) values ('Demo', @name, '911100000000000000', '1', '11', '001', @name)", new System.Data.SqlClient.SqlParameter("@name", name));
            DBSessionFactory.getDBSession("CALVERIXCenter").executeNonQuery("insert into Eap_IndustryType (Code, Name, StepLength, IndexOrder, Description, Disabled) values ('1', '小企业会计准则', '4', 1, '', 0)");
            DBSession db = DBSessionFactory.getDBSession();
            db.executeNonQuery("insert into tufo_taxSetting (code, name, taxArea, robotDownloadUrl, periodType, robotCheckType, ratifyType) values ('11', '北京', '11', '', '月报', '110000', '月报')");
            ReportTemplateBasicDTO template = CreateTemplate("利润表");
            System.Data.SqlClient.SqlParameter id = new System.Data.SqlClient.SqlParameter("@t", template.TemplateID);
            // The area map links the new template to that area name for industry 1, with
            // TaxCatelog -1.
            db.executeNonQuery("insert into tufo_taxAreaMap (name, taxArea, IDIndustryType, TaxCatelog, TemplateId, showindex) values ('利润表', '北京', '1', '-1', @t, 1)", id);
            db.executeNonQuery("insert into tufo_taxTemplateMap (id, TemplateId, Name, periodType, toUpdate, YbqyzcfzbVO, NsrxxForm, GridAttr, RowAttr, RowIndexAttr, Nsrsbh, Nsrmc, Skssqq, Skssqz, Zcfzbr, Xmmc1Attr, Je1Attr, Je2Attr)"
                + " values (1, @t, '利润表', '月报', 0, 'xqyklrb', 'nsrxxForm', 'xqyklrbGrid', 'xqyklrbGridlb', 'ewbhxh', 'nsrsbh', 'nsrmc', 'skssqq', 'skssqz', 'tbrq', 'xmmc', 'bqje', 'bnljje')", id);
            // Cell map row 1 of template map 1 reads the item name from row 1, column 1, and the
            // two amounts from row 1, columns 2 and 3. Those are the cells a1, b1 and c1, so the
            // report made below gives 1200 and 13200 as the amounts.
            db.executeNonQuery("insert into tufo_taxTemplateCellMap (idTaxTemplateMapDTO, Rownum, Hxmxh, Xmrow, Xmcol, Je1row, Je1col, Je2row, Je2col) values (1, 1, 1, 1, 1, 1, 2, 1, 3)");
            QuickTaxBE tax = new QuickTaxBE();
            // The first check runs before any report of the template exists and the second after
            // one is made, so the two printed answers can be compared.
            Example002.Show("QuickTaxBE.CheckBeforeTax (no report yet)", () => Describe(tax.CheckBeforeTax(day, "1")));
            CreateReport(template, "营业收入", "1200", "13200", name);
            Example002.Show("QuickTaxBE.CheckBeforeTax", () => Describe(new QuickTaxBE().CheckBeforeTax(day, "1")));
            TaxSubmitInfo info = new QuickTaxBE().CreateLastMonthTaxData(day, "1");
            Console.WriteLine("QuickTaxBE.CreateLastMonthTaxData: " + Describe(info));
            // The ids and period come from CreateLastMonthTaxData's result. UpdateTaxInfo is given
            // 10 for those reports, then UpdateTaxStatus is given 20 for the period, and the query
            // prints each report's taxPeriod and taxState.
            tax.UpdateTaxInfo(info.TaxReportIDS, "10", info.period);
            tax.UpdateTaxStatus(info.period, "20");
            Console.WriteLine("UpdateTaxInfo, UpdateTaxStatus: " + db.findValue("select group_concat(ReportName || ' ' || taxPeriod || ' ' || taxState, ', ') from TUFO_ReportBasic"));
        }

        private static string Describe(object info)
        {
            // Serializes any result with Json.NET's default settings, so a null result prints as
            // null.
            return Newtonsoft.Json.JsonConvert.SerializeObject(info);
        }
    }
}
