// Stand-in for Aspose.Cells handing on to NPOI: cell comments.
using System.Collections.Generic;
using NPOI.SS.UserModel;

namespace Aspose.Cells
{
    public class CommentCollection : List<Comment>
    {
        private ISheet sheet;

        internal CommentCollection(ISheet sheet)
        {
            this.sheet = sheet;
        }

        /// <summary>
        /// Adds an empty comment to the cell and returns its index.
        /// </summary>
        public int Add(int row, int column)
        {
            IDrawing drawing = sheet.DrawingPatriarch ?? sheet.CreateDrawingPatriarch();
            IClientAnchor anchor = sheet.Workbook.GetCreationHelper().CreateClientAnchor();
            anchor.Row1 = row;
            anchor.Col1 = column + 1;
            anchor.Row2 = row + 3;
            anchor.Col2 = column + 3;
            IComment comment = drawing.CreateCellComment(anchor);
            comment.Row = row;
            comment.Column = column;
            IRow r = sheet.GetRow(row) ?? sheet.CreateRow(row);
            (r.GetCell(column) ?? r.CreateCell(column)).CellComment = comment;
            base.Add(new Comment(sheet, comment));
            return Count - 1;
        }
    }

    public class Comment
    {
        private ISheet sheet;
        private IComment comment;

        internal Comment(ISheet sheet, IComment comment)
        {
            this.sheet = sheet;
            this.comment = comment;
        }

        public string Note
        {
            get { return comment.String.String; }
            set { comment.String = sheet.Workbook.GetCreationHelper().CreateRichTextString(value); }
        }
    }
}
