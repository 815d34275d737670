// Stand-in for Aspose.Cells handing on to NPOI: data validations. They are held as set and written
// into the sheet when the workbook is saved.
using System.Collections.Generic;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Aspose.Cells
{
    public enum ValidationType { WholeNumber, Decimal, List, Date, Time, TextLength }

    /// <summary>
    /// Values as NPOI's OperatorType.
    /// </summary>
    public enum OperatorType { Between = 0 }

    /// <summary>
    /// Values as NPOI's ERRORSTYLE.
    /// </summary>
    public enum ValidationAlertType { Stop = 0, Warning = 1, Information = 2 }

    public struct CellArea
    {
        public int StartRow;
        public int EndRow;
        public int StartColumn;
        public int EndColumn;
    }

    public class ValidationCollection : List<Validation>
    {
        /// <summary>
        /// Adds an empty validation and returns its index.
        /// </summary>
        public int Add()
        {
            base.Add(new Validation());
            return Count - 1;
        }

        internal void Apply(ISheet sheet)
        {
            foreach (Validation valid in this)
            {
                valid.Apply(sheet);
            }
        }
    }

    public class Validation
    {
        public ValidationType Type;
        public OperatorType Operator;
        public string Formula1;
        public string Formula2;
        public string InputTitle;
        public string InputMessage;
        public string ErrorTitle;
        public string ErrorMessage;
        public ValidationAlertType AlertStyle = ValidationAlertType.Stop;
        public bool InCellDropDown = true;
        public bool IgnoreBlank = true;
        public List<CellArea> AreaList = new List<CellArea>();
        private bool applied;

        /// <summary>
        /// Writes the validation into the sheet once. A list starting with "=" refers to cells,
        /// otherwise its items are separated by commas.
        /// </summary>
        internal void Apply(ISheet sheet)
        {
            if (applied)
                return;
            applied = true;
            IDataValidationHelper helper = sheet.GetDataValidationHelper();
            int op = (int)Operator;
            IDataValidationConstraint constraint;
            switch (Type)
            {
                case ValidationType.List:
                    constraint = Formula1.StartsWith("=") ? helper.CreateFormulaListConstraint(Formula1.Substring(1)) : helper.CreateExplicitListConstraint(Formula1.Split(','));
                    break;
                case ValidationType.WholeNumber:
                    constraint = helper.CreateintConstraint(op, Formula1, Formula2);
                    break;
                case ValidationType.Decimal:
                    constraint = helper.CreateDecimalConstraint(op, Formula1, Formula2);
                    break;
                case ValidationType.Date:
                    constraint = helper.CreateDateConstraint(op, Formula1, Formula2, "yyyy-M-d");
                    break;
                case ValidationType.Time:
                    constraint = helper.CreateTimeConstraint(op, Formula1, Formula2);
                    break;
                default:
                    constraint = helper.CreateTextLengthConstraint(op, Formula1, Formula2);
                    break;
            }
            // An area past the last row of the file format (65536 rows in .xls) ends at that row.
            int lastRow = sheet.Workbook.SpreadsheetVersion.LastRowIndex;
            CellRangeAddressList regions = new CellRangeAddressList();
            foreach (CellArea area in AreaList)
            {
                regions.AddCellRangeAddress(area.StartRow, area.StartColumn, System.Math.Min(area.EndRow, lastRow), area.EndColumn);
            }
            IDataValidation dv = helper.CreateValidation(constraint, regions);
            dv.ErrorStyle = (int)AlertStyle;
            dv.CreateErrorBox(ErrorTitle, ErrorMessage);
            dv.CreatePromptBox(InputTitle, InputMessage);
            dv.ShowErrorBox = true;
            dv.ShowPromptBox = true;
            dv.EmptyCellAllowed = IgnoreBlank;
            dv.SuppressDropDownArrow = !InCellDropDown;
            sheet.AddValidationData(dv);
        }
    }
}
