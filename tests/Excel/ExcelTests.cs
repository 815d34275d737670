/*
 * Exercises two spreadsheet writers. AspExcel builds .xls workbooks through Aspose.Cells, and each
 * result is reopened with NPOI to inspect sheet names, cells and data validations. XmlExcel opens
 * and saves SpreadsheetML and is checked by saving to a file and opening that file again. The
 * aliases make CellType and ValidationType mean the EAP types and Dv the NPOI validation type,
 * because both namespaces define those names. Each test writes to its own GUID-named temporary
 * file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Ufida.T.EAP.Excel;
using Xunit;
using CellType = Ufida.T.EAP.Excel.CellType;
using ValidationType = Ufida.T.EAP.Excel.ValidationType;
using Dv = NPOI.SS.UserModel.ValidationType;

namespace Ufida.T.Tests.Excel
{
    public class ExcelTests
    {
        /// <summary>
        /// A GUID without hyphens keeps file names unique across tests.
        /// </summary>
        static string Temp(string ext) { return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ext); }

        /// <summary>
        /// The workbook is constructed from the stream inside the using block, and the file is
        /// closed once the constructor returns.
        /// </summary>
        static HSSFWorkbook Read(string file) { using (FileStream fs = File.OpenRead(file)) return new HSSFWorkbook(fs); }

        static IDataValidation Find(ISheet sheet, string range)
        {
            // Matches a validation by the text of its first region, such as "A2:A65536"; First
            // throws when no validation has exactly that range, which fails the test.
            return sheet.GetDataValidations().First(v => v.Regions.CellRangeAddresses[0].FormatAsString() == range);
        }

        // J002: template with a locked title and an enum list, then a DataTable exported beside it.
        [Fact]
        public void TemplateAndExportData()
        {
            AspExcel excel = new AspExcel();
            Aspose.Cells.Worksheet ws = excel.AddSheet("Template");
            ws.Cells[0, 0].PutValue("类别");
            excel.AddTitleMacro(ws, 0, "类别");
            excel.AddEnumMacro(ws, 0, "原料,成品,");
            DataTable dt = new DataTable("Data");
            dt.Columns.Add("名称");
            dt.Columns.Add("数量", typeof(int));
            dt.Columns.Add("日期", typeof(DateTime));
            dt.Rows.Add("螺丝", 100, DBNull.Value);
            string file = Temp(".xls");
            // The DataTable lands on a sheet named after the table, after the Template sheet
            // already added.
            excel.ExportData(dt, file);

            HSSFWorkbook wb = Read(file);
            // Three sheets are expected in this order: the two the code adds, then a sheet named
            // Evaluation Warning that the saved file also carries.
            Assert.Equal(new[] { "Template", "Data", "Evaluation Warning" }, Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetName(i)));
            IDataValidation title = Find(wb.GetSheet("Template"), "A1");
            // The title macro puts a one-item list holding the header text on A1 alone, with the
            // drop-down flag set and empty input refused.
            Assert.Equal(new[] { "类别" }, title.ValidationConstraint.ExplicitListValues);
            Assert.True(title.SuppressDropDownArrow);
            Assert.False(title.EmptyCellAllowed);
            // The enum text "原料,成品," ends with a comma, yet the list holds two items, so the
            // trailing empty entry is dropped. The range runs from row 2 to row 65536, the last
            // row of an .xls sheet.
            Assert.Equal(new[] { "原料", "成品" }, Find(wb.GetSheet("Template"), "A2:A65536").ValidationConstraint.ExplicitListValues);
            // Row 0 carries the column names and data starts at row 1. The DBNull date is written
            // as no cell at all, so GetCell returns null.
            IRow row = wb.GetSheet("Data").GetRow(1);
            Assert.Equal("日期", wb.GetSheet("Data").GetRow(0).GetCell(2).StringCellValue);
            Assert.Equal("螺丝", row.GetCell(0).StringCellValue);
            Assert.Equal(100, row.GetCell(1).NumericCellValue);
            Assert.Null(row.GetCell(2));
        }

        [Fact]
        public void MacrosGiveTypedBounds()
        {
            AspExcel excel = new AspExcel();
            Aspose.Cells.Worksheet ws = excel.AddSheet("S");
            // The bounds asserted below follow from these arguments: 3 gives -999 to 999, 4 and 2
            // give -9999.99 to 9999.99, the date column gets a fixed DATE range, and 20 gives a
            // text length of 0 to 20.
            excel.AddNumberMacro(ws, 0, 3);
            excel.AddDecimalMacro(ws, 1, 4, 2);
            excel.AddDateMacro(ws, 2);
            excel.AddStringMacro(ws, 3, 20);
            string file = Temp(".xls");
            excel.Save(file);

            ISheet sheet = Read(file).GetSheet("S");
            // The cast to DVConstraint reaches the validation type and both bounds, which read
            // back as doubles even for the integer rule.
            Func<string, DVConstraint> c = r => (DVConstraint)Find(sheet, r).ValidationConstraint;
            Assert.Equal(new object[] { Dv.INTEGER, -999.0, 999.0 }, new object[] { c("A2:A65536").GetValidationType(), c("A2:A65536").Value1, c("A2:A65536").Value2 });
            Assert.Equal(new object[] { Dv.DECIMAL, -9999.99, 9999.99 }, new object[] { c("B2:B65536").GetValidationType(), c("B2:B65536").Value1, c("B2:B65536").Value2 });
            Assert.Equal(new object[] { Dv.DATE, 1.0, 402133.0 }, new object[] { c("C2:C65536").GetValidationType(), c("C2:C65536").Value1, c("C2:C65536").Value2 });
            Assert.Equal(new object[] { Dv.TEXT_LENGTH, 0.0, 20.0 }, new object[] { c("D2:D65536").GetValidationType(), c("D2:D65536").Value1, c("D2:D65536").Value2 });
        }

        [Fact]
        public void LongEnumListIsCutAtAComma()
        {
            AspExcel excel = new AspExcel();
            Aspose.Cells.Worksheet ws = excel.AddSheet("S");
            string list = string.Join(",", Enumerable.Range(1000, 100));
            // The first list gets the Warning alert type and the second none, so their ErrorStyle
            // values below are NPOI's warning (1) and stop (0) styles.
            excel.AddEnumMacro(ws, 0, "甲,乙", Aspose.Cells.ValidationAlertType.Warning);
            excel.AddEnumMacro(ws, 1, list);
            string file = Temp(".xls");
            excel.Save(file);

            ISheet sheet = Read(file).GetSheet("S");
            Assert.Equal(1, Find(sheet, "A2:A65536").ErrorStyle);
            IDataValidation cut = Find(sheet, "B2:B65536");
            Assert.Equal(0, cut.ErrorStyle);
            // The hundred values 1000 to 1099 are cut to 1000 through 1050. That is 51 four-digit
            // values and 50 commas, 254 characters; one more value would make 259. The cut falls
            // on a comma, so no value is split.
            Assert.Equal(string.Join(",", Enumerable.Range(1000, 51)), string.Join(",", cut.ValidationConstraint.ExplicitListValues));
        }

        // J003: SpreadsheetML read and written back; a TextLength check keeps its type.
        [Fact]
        public void XmlWorkbookRoundTrip()
        {
            XmlExcel book = new XmlExcel();
            book.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data/001/book.xml"));
            string file = Temp(".xml");
            book.Save(file);
            XmlExcel again = new XmlExcel();
            // The saved file is reopened, not the first workbook, so what was read must survive a
            // write.
            again.Open(file);

            XmlSheet sheet = again.Sheets[0];
            Assert.Equal("存货", sheet.Name);
            XmlRow row = sheet.Data.Rows[1];
            // Row 1 still has three cells, and its third is a Number holding "12".
            Assert.Equal(3, row.Cells.Count);
            Assert.Equal("12", row.Cells[2].Value);
            Assert.Equal(CellType.Number, row.Cells[2].Type);
            Assert.Equal(new[] { ValidationType.List, ValidationType.TextLength }, sheet.Validations.Select(v => v.Type).ToArray());
            Assert.Equal("编码", sheet.Validations[0].Value);
            // GetXml renders the reopened workbook as text, and the number format keeps its
            // trailing space inside the attribute.
            Assert.Contains("<NumberFormat ss:Format=\"0.00_ \"/>", again.GetXml());
        }

        [Fact]
        public void QuotedNumberFormatIsSavedAsReadableXml()
        {
            string file = Temp(".xml");
            File.WriteAllText(file, "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\">"
                + "<Styles><Style ss:ID=\"Money\"><NumberFormat ss:Format=\"&quot;¥&quot;#,##0.00\"/></Style></Styles>"
                + "<Worksheet ss:Name=\"S\"><Table><Row><Cell ss:StyleID=\"Money\"><Data ss:Type=\"Number\">12</Data></Cell></Row></Table></Worksheet></Workbook>");
            XmlExcel book = new XmlExcel();
            book.Open(file);
            string saved = Temp(".xml");
            book.Save(saved);
            XmlExcel again = new XmlExcel();
            again.Open(saved);

            // The source stores the quotes as &quot; entities. After a save and a reopen, the
            // single style must still read as the quote characters themselves.
            Assert.Equal("\"¥\"#,##0.00", again.Styles.Cast<XmlStyle>().Single().NumberFormat);
        }

        [Fact]
        public void CellTextAndCommentWithAmpersandSaveAsReadableXml()
        {
            XmlExcel book = new XmlExcel();
            book.AddSheet("S");
            XmlRow row = new XmlRow();
            XmlCell cell = new XmlCell("R&D <新>");
            cell.Tag = "A & B";
            row.Cells.Add(cell);
            book.Sheets[0].Data.Rows.Add(row);
            string file = Temp(".xml");
            book.Save(file);
            XmlExcel again = new XmlExcel();
            again.Open(file);

            XmlCell read = again.Sheets[0].Data.Rows[0].Cells[0];
            // An ampersand and an angle bracket in both the value and the Tag must come back
            // unchanged after a save and a reopen.
            Assert.Equal(new[] { "R&D <新>", "A & B" }, new[] { read.Value, read.Tag });
        }

        [Fact]
        public void TextCellTakesTypeStringButNotNumber()
        {
            XmlCell cell = new XmlCell("编码");
            cell.Type = CellType.String;
            // On this text cell, switching the type to Number throws exactly System.Exception, as
            // Assert.Throws requires, and the String type is kept.
            Assert.Throws<Exception>(() => cell.Type = CellType.Number);
            Assert.Equal(CellType.String, cell.Type);
        }

        [Fact]
        public void RowWiderThanFirstRowIsRead()
        {
            string file = Temp(".xml");
            File.WriteAllText(file, "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet ss:Name=\"S\"><Table>"
                + "<Row><Cell><Data ss:Type=\"String\">编码</Data></Cell></Row>"
                + "<Row><Cell><Data ss:Type=\"String\">A01</Data></Cell><Cell ss:Index=\"3\"><Data ss:Type=\"Number\">12</Data></Cell></Row>"
                + "</Table></Worksheet></Workbook>");
            XmlExcel book = new XmlExcel();
            book.Open(file);

            XmlRow row = book.Sheets[0].Data.Rows[1];
            // The second cell carries ss:Index 3, so column 2 is skipped and filled in. The row
            // holds three cells although the first row has only one, and the third holds 12.
            Assert.Equal(3, row.Cells.Count);
            Assert.Equal("12", row.Cells[2].Value);
        }

        [Fact]
        public void MalformedXmlIsAPlatformError()
        {
            string file = Temp(".xml");
            File.WriteAllText(file, "<Workbook><Worksheet>");
            // The unclosed elements make the XML unreadable, and Open reports this as exactly
            // PlatformException.
            Assert.Throws<Ufida.T.EAP.ErrorInfo.PlatformException>(() => new XmlExcel().Open(file));
        }
    }
}
