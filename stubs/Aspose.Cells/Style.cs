// Stand-in for Aspose.Cells handing on to NPOI: styles of a workbook.
using System.Collections.Generic;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class StyleCollection : List<Style>
    {
        private Workbook book;

        internal StyleCollection(Workbook book)
        {
            this.book = book;
        }

        /// <summary>
        /// Adds a new cell style to the workbook and returns its index.
        /// </summary>
        public int Add()
        {
            base.Add(new Style(book.Book));
            return Count - 1;
        }
    }

    public class Style
    {
        private IWorkbook book;
        internal ICellStyle CellStyle;

        public string Name;
        public Font Font { get; private set; }

        internal Style(IWorkbook book)
        {
            this.book = book;
            CellStyle = book.CreateCellStyle();
            IFont font = book.CreateFont();
            CellStyle.SetFont(font);
            Font = new Font((HSSFWorkbook)book, font);
        }

        /// <summary>
        /// Number format text such as "0.00" or "yyyy-mm-dd".
        /// </summary>
        public string Custom
        {
            get { return CellStyle.GetDataFormatString(); }
            set { CellStyle.DataFormat = book.CreateDataFormat().GetFormat(value); }
        }
    }

    public class Font
    {
        private HSSFWorkbook book;
        private IFont font;

        internal Font(HSSFWorkbook book, IFont font)
        {
            this.book = book;
            this.font = font;
        }

        /// <summary>
        /// Set as the nearest colour of the workbook's palette.
        /// </summary>
        public System.Drawing.Color Color
        {
            set { font.Color = book.GetCustomPalette().FindSimilarColor(value.R, value.G, value.B).Indexed; }
        }
    }
}
