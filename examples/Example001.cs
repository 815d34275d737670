/*
 * Console example with two modes, chosen by the first argument. "xml" opens an XML workbook,
 * prints each sheet's row and validation counts, and saves it to the third path. Otherwise the CSV
 * at the second path is used: its header builds the template columns, and its remaining lines
 * become typed rows exported to the third path.
 */
using System;
using System.Data;
using System.IO;
using Aspose.Cells;
using Ufida.T.EAP.Excel;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 001 export in.csv out.xls: an import template sheet from the CSV header, each title cell
    /// "title|type[|arg]" (string|len, number|len, decimal|len.precision, date, bool, enum|a;b),
    /// then the CSV rows exported as sheet "Data".
    /// 001 xml in.xml out.xml: reads an Excel 2003 XML workbook, lists it and writes it back.
    /// </summary>
    public static class Example001
    {
        public static void Run(string[] input)
        {
            // Any first argument other than "xml" takes the CSV path, not only "export".
            if (input[0] == "xml")
            {
                XmlExcel book = new XmlExcel();
                book.Open(input[1]);
                foreach (XmlSheet sheet in book.Sheets)
                {
                    Console.WriteLine(sheet.Name + ": " + sheet.Data.Rows.Count + " rows, " + sheet.Validations.Count + " validations");
                }
                book.Save(input[2]);
                Console.WriteLine("saved " + input[2]);
                return;
            }
            string[] lines = File.ReadAllLines(input[1]);
            string[] heads = lines[0].Split(',');
            AspExcel excel = new AspExcel();
            Worksheet ws = excel.AddSheet("Template");
            DataTable dt = new DataTable("Data");
            for (int i = 0; i < heads.Length; i++)
            {
                string[] h = heads[i].Split('|');
                ws.Cells[0, i].PutValue(h[0]);
                excel.AddTitleMacro(ws, i, h[0]);
                excel.AddCommont(ws, 0, i, h[1]);
                // The column type defaults to string; bool and enum columns keep it, so their
                // values are stored as text.
                Type type = typeof(string);
                switch (h[1])
                {
                    case "string": excel.AddStringMacro(ws, i, int.Parse(h[2])); break;
                    case "number": excel.AddNumberMacro(ws, i, int.Parse(h[2])); type = typeof(int); break;
                    case "decimal":
                        // The decimal argument is "length.precision": "12.2" passes 12 and 2 to
                        // AddDecimalMacro and gives the column a decimal type.
                        string[] p = h[2].Split('.');
                        excel.AddDecimalMacro(ws, i, int.Parse(p[0]), int.Parse(p[1])); type = typeof(decimal); break;
                    case "date": excel.AddDateMacro(ws, i); type = typeof(DateTime); break;
                    case "bool": excel.AddBoolMacro(ws, i); break;
                    // Enum choices are separated by ';' because ',' already separates header
                    // columns; they are turned back into a comma list for the macro.
                    case "enum": excel.AddEnumMacro(ws, i, h[2].Replace(';', ',')); break;
                }
                dt.Columns.Add(h[0], type);
            }
            for (int r = 1; r < lines.Length; r++)
            {
                string[] v = lines[r].Split(',');
                DataRow row = dt.NewRow();
                for (int i = 0; i < v.Length; i++)
                {
                    // Empty cells become DBNull; other cells are converted to the column type, so
                    // "42" in a number column becomes int 42, and text that does not parse throws
                    // FormatException.
                    row[i] = v[i] == "" ? DBNull.Value : Convert.ChangeType(v[i], dt.Columns[i].DataType);
                }
                dt.Rows.Add(row);
            }
            excel.ExportData(dt, input[2]);
            Console.WriteLine("saved " + input[2] + ": " + heads.Length + " columns, " + dt.Rows.Count + " rows");
        }
    }
}
