// Stand-in for Aspose.Cells handing on to NPOI: workbook, worksheets and cells (HSSF, .xls).
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class Workbook
    {
        internal IWorkbook Book = new HSSFWorkbook();
        private WorksheetCollection worksheets;
        private StyleCollection styles;

        public WorksheetCollection Worksheets { get { return worksheets; } }
        public StyleCollection Styles { get { return styles; } }

        /// <summary>
        /// A new workbook holds one empty sheet, "Sheet1".
        /// </summary>
        public Workbook()
        {
            Load();
            worksheets.Add("Sheet1");
        }

        private void Load()
        {
            worksheets = new WorksheetCollection(this);
            styles = new StyleCollection(this);
        }

        public void Open(string fileName)
        {
            using (FileStream fs = File.OpenRead(fileName))
            {
                Open(fs);
            }
        }

        public void Open(Stream stream)
        {
            Book = new HSSFWorkbook(stream);
            Load();
        }

        /// <summary>
        /// Writes the validations into their sheets, then the file. In evaluation mode the file gets
        /// one more sheet, "Evaluation Warning", that says so.
        /// </summary>
        public void Save(string fileName)
        {
            foreach (Worksheet ws in worksheets)
            {
                ws.Validations.Apply(ws.Sheet);
            }
            ISheet warning = null;
            if (!License.Licensed)
            {
                warning = Book.CreateSheet("Evaluation Warning");
                warning.CreateRow(0).CreateCell(0).SetCellValue("Evaluation only: no Aspose.Cells licence is loaded.");
            }
            using (FileStream fs = File.Create(fileName))
            {
                Book.Write(fs, false);
            }
            if (warning != null)
            {
                Book.RemoveSheetAt(Book.GetSheetIndex(warning));
            }
        }
    }

    public class WorksheetCollection : List<Worksheet>
    {
        private Workbook book;

        internal WorksheetCollection(Workbook book)
        {
            this.book = book;
            for (int i = 0; i < book.Book.NumberOfSheets; i++)
            {
                base.Add(new Worksheet(book.Book.GetSheetAt(i)));
            }
        }

        public Worksheet Add(string sheetName)
        {
            Worksheet ws = new Worksheet(book.Book.CreateSheet(sheetName));
            base.Add(ws);
            return ws;
        }

        public new void Clear()
        {
            while (book.Book.NumberOfSheets > 0)
            {
                book.Book.RemoveSheetAt(0);
            }
            base.Clear();
        }
    }

    public class Worksheet
    {
        internal ISheet Sheet;

        public Cells Cells { get; private set; }
        public ValidationCollection Validations { get; private set; }
        public CommentCollection Comments { get; private set; }
        public string Name { get { return Sheet.SheetName; } }

        internal Worksheet(ISheet sheet)
        {
            Sheet = sheet;
            Cells = new Cells(sheet);
            Validations = new ValidationCollection();
            Comments = new CommentCollection(sheet);
        }
    }

    public class Cells
    {
        private ISheet sheet;

        internal Cells(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public Cell this[int row, int column]
        {
            get
            {
                IRow r = sheet.GetRow(row) ?? sheet.CreateRow(row);
                return new Cell(r.GetCell(column) ?? r.CreateCell(column));
            }
        }

        /// <summary>
        /// Index of the last row that holds a cell, -1 on an empty sheet.
        /// </summary>
        public int MaxDataRow
        {
            get { return sheet.PhysicalNumberOfRows == 0 ? -1 : sheet.LastRowNum; }
        }

        /// <summary>
        /// Index of the last column that holds a cell in any row, -1 on an empty sheet.
        /// </summary>
        public int MaxDataColumn
        {
            get
            {
                int max = -1;
                foreach (IRow r in sheet)
                {
                    max = Math.Max(max, r.LastCellNum - 1);
                }
                return max;
            }
        }
    }

    public class Cell
    {
        private ICell cell;

        internal Cell(ICell cell)
        {
            this.cell = cell;
        }

        /// <summary>
        /// The cell's text as shown.
        /// </summary>
        public string StringValue
        {
            get { return new DataFormatter().FormatCellValue(cell); }
        }

        /// <summary>
        /// Strings, booleans and dates keep their kind, numbers are stored as numbers, null and
        /// DBNull empty the cell, anything else is stored as its text.
        /// </summary>
        public void PutValue(object value)
        {
            if (value == null || value is DBNull)
                cell.SetBlank();
            else if (value is string)
                cell.SetCellValue((string)value);
            else if (value is bool)
                cell.SetCellValue((bool)value);
            else if (value is DateTime)
                cell.SetCellValue((DateTime)value);
            else if (value is IConvertible && Type.GetTypeCode(value.GetType()) >= TypeCode.SByte && Type.GetTypeCode(value.GetType()) <= TypeCode.Decimal)
                cell.SetCellValue(Convert.ToDouble(value));
            else
                cell.SetCellValue(value.ToString());
        }
    }
}
