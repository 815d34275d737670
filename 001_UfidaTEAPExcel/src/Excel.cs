/*
 * Builds Excel workbooks in two ways behind a small ExcelLibrary base whose own Open, Save and
 * AddSheet do nothing. AspExcel wraps one Aspose.Cells workbook. It adds sheets, styles and cell
 * comments, attaches per-column data validation rules (text length, time, bool, list, whole
 * number, decimal, date), converts between 1-based column numbers and letter names, and exports a
 * DataTable to a file. XmlExcel keeps its own lists of sheets and XmlStyle objects. Open fills
 * those lists from a SpreadsheetML 2003 file, and GetXml turns them back into that XML text, which
 * Save writes to disk. XmlStyle reads and writes a single Style element, and the validation
 * message texts come from ResourceHelper under the "Account" group.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Ufida.T.EAP.ErrorInfo;
namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// Base type with empty virtual bodies; AspExcel and XmlExcel override Open and Save with real
    /// work.
    /// </summary>
    public class ExcelLibrary
    {
        public virtual void AddSheet(String sheetName)
        {
        }

        public virtual void Open(string fileName)
        {
        }

        public virtual void Save(string fileName)
        {
        }
    }

    // 2013-11-22 添加 Aspose 控件处理 
    public class AspExcel : ExcelLibrary
    {
        /// <summary>
        /// The one workbook every member of AspExcel works on. Sheets and Styles hand out its live
        /// collections, so changes made through them are part of what Save writes.
        /// </summary>
        private Aspose.Cells.Workbook book = null;

        public Aspose.Cells.WorksheetCollection Sheets
        {
            get { return this.book.Worksheets; }
        }

        public Aspose.Cells.StyleCollection Styles
        {
            get { return this.book.Styles; }
        }

        //宏指令起始行
        private int startRow = 1;
        //宏指令结束行
        private int endRow = 65536;


        /// <summary>
        /// Loads the license from a file named Aspose.Cells.lic before creating the workbook. It
        /// then empties the new workbook's worksheet list, so a fresh AspExcel has no sheets until
        /// AddSheet or Open supplies them.
        /// </summary>
        public AspExcel()
        {
            Aspose.Cells.License license = new Aspose.Cells.License();
            license.SetLicense(@"Aspose.Cells.lic");

            this.book = new Aspose.Cells.Workbook();
            this.book.Worksheets.Clear();
        }

        /// <summary>
        /// 添加注释
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="note"></param>
        public void AddCommont(Aspose.Cells.Worksheet ws, int row, int column, string note)
        {
            // Comments.Add returns the index of the new comment, which is used to fetch it and set
            // its text; row and column are zero-based cell positions.
            int commentCount = ws.Comments.Add(row, column);
            Aspose.Cells.Comment comt = ws.Comments[commentCount];
            comt.Note = note;
        }

        /// <summary>
        /// 添加样式
        /// </summary>
        /// <param name="styleName"></param>
        /// <returns></returns>
        public Aspose.Cells.Style AddStyle(String styleName)
        {
            // Each call appends a new style even when one with the same name already exists; only
            // the precision overload further down reuses styles by name.
            int styleIndex = this.book.Styles.Add();
            Aspose.Cells.Style stySt = this.book.Styles[styleIndex];
            stySt.Name = styleName;
            return stySt;
        }
        public Aspose.Cells.Style AddRedStyle(String styleName)
        {
            int styleIndex = this.book.Styles.Add();
            Aspose.Cells.Style stySt = this.book.Styles[styleIndex];
            stySt.Name = styleName;
            // Same pattern as AddStyle, with the font color set to red.
            stySt.Font.Color = System.Drawing.Color.Red;

            return stySt;
        }
        public Aspose.Cells.Style AddStringStyle(String styleName)
        {
            // The custom format "@" is Excel's text format, so values typed into cells with this
            // style are kept as text instead of being converted to numbers.
            int styleIndex = this.book.Styles.Add();
            Aspose.Cells.Style stySt = this.book.Styles[styleIndex];
            stySt.Name = styleName;

            //配置字符串格式
            stySt.Custom = "@";

            return stySt;
        }

        public Aspose.Cells.Style AddDateStyle(String styleName)
        {
            // In Excel format codes, mm between yyyy and dd means month, so a date shows as
            // four-digit year, month and day joined by dashes.
            int styleIndex = this.book.Styles.Add();
            Aspose.Cells.Style stySt = this.book.Styles[styleIndex];
            stySt.Name = styleName;

            //配置日期格式
            stySt.Custom = @"yyyy-mm-dd";

            return stySt;
        }

        public Aspose.Cells.Style AddPercentStyle(String styleName)
        {
            // With the format 0.00%, a cell value of 0.125 is shown as 12.50%.
            int styleIndex = this.book.Styles.Add();
            Aspose.Cells.Style stySt = this.book.Styles[styleIndex];
            stySt.Name = styleName;

            //配置百分比格式
            stySt.Custom = @"0.00%";

            return stySt;
        }

        public Aspose.Cells.Style AddStyle(int precision)
        {
            // Styles here are cached by name: precision 2 gives the name Decimal2, and the loop
            // returns an existing style with that name, so repeated calls for one precision share
            // a single style.
            string styleName=@"Decimal"+precision;
            for (int i = 0; i < this.book.Styles.Count; i++)
            {
                if (this.book.Styles[i].Name == styleName)
                {
                    return this.book.Styles[i];
                }
            }
            int styleIndex = this.book.Styles.Add();
            Aspose.Cells.Style stySt = this.book.Styles[styleIndex];
            stySt.Name = styleName;
            string decimalFormat = GetNumberFormat(precision);
            // GetNumberFormat(2) returns "0.00", so the stored format is "0.00_ ". In Excel format
            // codes, "_ " leaves a gap the width of a space after the number.
            stySt.Custom = decimalFormat + "_ ";
            return stySt;
        }

        private string GetNumberFormat(int precision)
        {
            // Precision 0 gives "0", and precision 3 appends three zeros to give "0.000". A
            // negative precision matches neither branch and returns the initial "0." unchanged.
            string precisionFormat = "0.";
            if (precision == 0)
            {
                precisionFormat = "0";
            }
            else if (precision > 0)
            {
                for (int i = 0; i < precision; i++)
                {
                    precisionFormat += "0";
                }
            }
            return precisionFormat;
        }

        /// <summary>
        /// Turns a 1-based column number into its letter name (1 → A, 26 → Z, 27 → AA). Letters are
        /// built right to left, and after the first one the index is decremented because this
        /// naming has no zero digit. Trace for 28: index becomes 27, and 27 % 26 = 1 gives B,
        /// leaving index 1. The next pass decrements that to 0, which gives A, and the result is
        /// AB. Zero or negative input throws.
        /// </summary>
        public string ToName(int index)
        {
            if (index <= 0)
                throw new Exception("invaild parameter");

            index--;
            List<string> chars = new List<string>();

            do
            {
                if (chars.Count > 0) index--;

                chars.Insert(0, ((char)(index % 26 + 'A')).ToString());
                index = (index - index % 26) / 26;
            } while (index > 0);

            return String.Join(String.Empty, chars.ToArray());
        }

        /// <summary>
        /// Reverses ToName by reading the letters as base-26 digits with A = 1, so "AB" gives 1 ×
        /// 26 + 2 = 28. Input is upper-cased first, and a null name makes ToUpper throw before the
        /// pattern is checked.
        /// </summary>
        public int ToIndex(string columnName)
        {
            if (!new Regex("[A-Z]+").IsMatch(columnName.ToUpper()))
            {
                throw new Exception("Invalid parameter");
            }
            int index = 0;
            char[] chars = columnName.ToUpper().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                index += (chars[i] - 'A' + 1) * ((int)Math.Pow(26, chars.Length - i-1));
            }
            return index;
        }

        //2013-11-27 添加字符串宏定义
        public void AddStringMacro(Aspose.Cells.Worksheet ws, int columnNumber, int maxLength)
        {
            // Adds a text-length rule to one column, with Formula1 and Formula2 bounding the
            // length between 0 and maxLength. maxLength is also passed through string.Format into
            // the error and input messages.
            int i;

            Aspose.Cells.ValidationCollection valids = ws.Validations;
            i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Type = Aspose.Cells.ValidationType.TextLength;

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = string.Format(ResourceHelper.GetResourceValue("Account", "Account1080"), maxLength);
            valid.InputMessage =string.Format( ResourceHelper.GetResourceValue("Account", "Account1081"), maxLength);
            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");
            valid.Operator = Aspose.Cells.OperatorType.Between;
            valid.Formula1 = "0";
            valid.Formula2 = maxLength.ToString();
            // Every column rule in this class that uses startRow and endRow covers those
            // zero-based rows of one column. Starting at 1 leaves row 0, where ExportData writes
            // column names, outside the rule.
            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        //2013-11-27 添加时间宏定义
        public void AddTimeTextBoxMacro(Aspose.Cells.Worksheet ws, int columnNumber)
        {
            // The Time rule with these two bounds admits any time of day. Text that is not a time,
            // or a value outside the bounds, brings up the error message.
            int i;

            // 此处为数据验证,校验输入的数据是否在合理范围之内,如输入出纳计划执行时间时选择 时,分，秒之间
            Aspose.Cells.ValidationCollection valids = ws.Validations;
            i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];
            //// 设置格式类型为时间型
            valid.Type = Aspose.Cells.ValidationType.Time;

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account4003")//"The value of this cell must be time which the format is HH:mm:ss!"
                ;
            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account4002");// "Input time which the format is HH:mm:ss";
            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");
            valid.Operator = Aspose.Cells.OperatorType.Between;
            // 设置数据验证的合理范围的起始时间,
            valid.Formula1 = "0:00:00";
            // 设置数据验证的合理范围的结束时间
            valid.Formula2 = "23:59:59";
            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加bool宏定义
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnNumber"></param>
        public void AddBoolMacro(Aspose.Cells.Worksheet ws, int columnNumber)
        {
            int i;
            // The list rule makes 0 and 1 the only accepted entries and offers them in the cell's
            // dropdown.
            Aspose.Cells.ValidationCollection valids = ws.Validations;
            i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];
            valid.Formula1 = @"0,1";
            valid.Type = Aspose.Cells.ValidationType.List;
            valid.Operator = Aspose.Cells.OperatorType.Between;
            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please input bool value";

            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1084"); //"You can use the dropdown list or input directly";
            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");
            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加枚举型数据宏定义
        /// 2008-7-11【已经解决】 此方法有问题.  如果sourceList 字符串比较长 会出现Msg:  列表字串必须少于 255 个字元 的错误.
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnNumber"></param>
        /// <param name="sourceList"></param>
        public void AddEnumMacro(Aspose.Cells.Worksheet ws, int columnNumber, string sourceList)
        {
            // Uses the comma-separated sourceList itself as the list formula. Trailing commas are
            // stripped first so no empty item follows the last real one.
            Aspose.Cells.Validation valid = ws.Validations[ws.Validations.Add()];

            #region 2008-7-11 【已经解决】 限制公式长度. 这个用法只支持有限长度,不能在此基础上进行修改.

            //2008-7-11 添加如果公式长度太长, 会出错. 但是 将公式截短 又可能在 DataValidation.Formula1 里放不下
            sourceList = sourceList.TrimEnd(',');

            int index;
            // Lists longer than 255 characters are shortened. LastIndexOf searches backward from
            // position 256 across 128 characters for a comma, and the list is cut just before it
            // so no item is split. For example, a 300-character list whose last comma in that span
            // sits at 250 keeps characters 0 to 249. With no comma in the span, the list is cut at
            // 255 characters, and items after the cut are no longer offered.
            if (sourceList.Length > 255)
            {
                index = sourceList.LastIndexOf(",", 256, 128);
                if (index > 0)
                    sourceList = sourceList.Substring(0, index);
                else
                    sourceList = sourceList.Substring(0, 255); ;
                // Only a shortened list gets the Stop alert style set here; a list under the limit
                // keeps whatever alert style the new validation starts with.
                valid.AlertStyle = Aspose.Cells.ValidationAlertType.Stop;
            }

            #endregion

            valid.Formula1 = sourceList;
            valid.Type = Aspose.Cells.ValidationType.List;
            valid.Operator = Aspose.Cells.OperatorType.Between;
            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please make sure the data you entered is right!";

            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1085"); //"You can use the dropdown list";

            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");
            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加枚举型数据宏定义（取值来源：sourceList）
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnNumber">列数</param>
        /// <param name="sourceList">列表数据源</param>
        /// <param name="columnCount">存储列表数据源的列数</param>
        public void AddEnumMacro(Aspose.Cells.Worksheet ws, int columnNumber, string sourceList, int columnCount)
        {

            // This overload does not put the items into the formula. It writes them down a helper
            // column on the same sheet and points the list rule at that cell range.
            Aspose.Cells.Validation valid = ws.Validations[ws.Validations.Add()];

            sourceList = sourceList.TrimEnd(',');

            //2013-11-27 add 获取下拉列表数据源 begin
            #region Excel宏作为列表源，获取不到数据的解决办法，将数据写入某区域
            //1、将数据写入某区域  如: 母公司在第50 列, 名称子公司在52列
            //2、Formula1 = "=$BA$1:$BA$2" 引用该区域
            string[] sourceArray = sourceList.Split(',');   //获取的数据存储以逗号分割

            for (int i = 0; i < sourceArray.Length; i++)
            { //写入数据源列 
                // Items go into zero-based rows 0 to n-1 of column index columnNumber +
                // columnCount; with columnNumber 2 and columnCount 50, that is column index 52.
                ws.Cells[i, columnNumber + columnCount].PutValue(sourceArray[i]);
            }

            //此处为excel宏列表源两端的行数 如$BA$1, 表示首行
            string firstRow = "1";
            // An empty sourceList still splits into one blank item, so the range then covers a
            // single cell.
            string lastRow = sourceArray.Length.ToString();

            //列偏移
            //此处为excel宏列表源两端的列数处理, 表示起始列 $BA
            string firstColumn = ToName(columnNumber + 1 + columnCount);

            // ToName takes a 1-based number, hence the + 1, so index 52 becomes ToName(53) = "BA".
            // With three items the formula reads =$BA$1:$BA$3, and its absolute references do not
            // shift across the rule's rows. Sheet rows 1 to n are the same cells as the zero-based
            // rows 0 to n-1 written above.
            string source = "=$" + firstColumn + "$" + firstRow + ":$" + firstColumn + "$" + lastRow;

            valid.Formula1 = source;
            #endregion

            valid.AlertStyle = Aspose.Cells.ValidationAlertType.Stop;
            valid.Type = Aspose.Cells.ValidationType.List;
            valid.Operator = Aspose.Cells.OperatorType.Between;
            //ErrorTitle, ErrorMessage, InputMessage, InputTitle

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please make sure the data you entered is right!";

            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1085");// "You can use the dropdown list";
            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加枚举型数据宏定义（存储数据源的工作表为wsEnum）
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnNumber"></param>
        /// <param name="sourceList"></param>
        /// <param name="wsEnum"></param>
        public void AddEnumMacro(Aspose.Cells.Worksheet ws, int columnNumber, string sourceList, int columnCount, Aspose.Cells.Worksheet wsEnum)
        {

            // Same steps as the overload above, except that the items are written to the separate
            // sheet wsEnum in column index columnNumber, the same index as the validated column.
            Aspose.Cells.Validation valid = ws.Validations[ws.Validations.Add()];

            sourceList = sourceList.TrimEnd(',');

            //2013-11-27 add 获取下拉列表数据源 begin
            #region Excel宏作为列表源，获取不到数据的解决办法，将数据写入某区域
            //1、将数据写入某区域  如: 母公司在第50 列, 名称子公司在52列
            //2、Formula1 = "=Sheet!$BA$1:$BA$2" 引用该区域
            string[] sourceArray = sourceList.Split(',');   //获取的数据存储以逗号分割

            for (int i = 0; i < sourceArray.Length; i++)
            { //写入数据源列 
                wsEnum.Cells[i, columnNumber].PutValue(sourceArray[i]);
            }

            //此处为excel宏列表源两端的行数 如$BA$1, 表示首行
            string firstRow = "1";
            string lastRow = sourceArray.Length.ToString();

            //列偏移
            //此处为excel宏列表源两端的列数处理, 表示起始列 $BA
            string firstColumn = ToName(columnNumber + 1);

            // The formula names the other sheet before the range; for a sheet named Enum,
            // columnNumber 2 and four items it reads =Enum!$C$1:$C$4, since ToName(3) is C.
            string source = "=" + wsEnum.Name + "!$" + firstColumn + "$" + firstRow + ":$" + firstColumn + "$" + lastRow;

            valid.Formula1 = source;
            #endregion

            valid.AlertStyle = Aspose.Cells.ValidationAlertType.Stop;
            valid.Type = Aspose.Cells.ValidationType.List;
            valid.Operator = Aspose.Cells.OperatorType.Between;
            //ErrorTitle, ErrorMessage, InputMessage, InputTitle

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please make sure the data you entered is right!";

            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1085");//  "You can use the dropdown list";
            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加枚举型数据宏定义（取值来源：sourceList）
        /// </summary>
        /// <param name="vaType">控制关闭提示LOV的图标</param>
        public void AddEnumMacro(Aspose.Cells.Worksheet ws, int columnNumber, string sourceList, Aspose.Cells.ValidationAlertType vaType)
        {
            #region Excel宏作为列表源

            // Like the first list overload, this puts the comma list directly into the formula. It
            // does no shortening of long lists, takes the alert style from the caller, and uses
            // its own input-message resource.
            sourceList = sourceList.TrimEnd(',');

            Aspose.Cells.Validation valid = ws.Validations[ws.Validations.Add()];
            valid.Formula1 = sourceList;
            #endregion

            valid.Type = Aspose.Cells.ValidationType.List;
            //验证条件 OperatorType.Between, 平台中固定这么用, 不必修改
            valid.Operator = Aspose.Cells.OperatorType.Between;
            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please make sure the data you entered is right!";
            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1086");
            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");
            valid.AlertStyle = vaType;
            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加Excel种隐藏列的类型配置
        /// </summary>
        /// <param name="columnNumber">列数</param>
        /// <param name="value">值类型配置字符串</param>
        public void AddTitleMacro(Aspose.Cells.Worksheet ws, int columnNumber, string value)
        {
            // Stores a configuration string as the list formula of a rule on the column's header
            // cell (row 0), with the dropdown hidden and blanks not ignored. A null, empty or
            // all-whitespace value returns without adding a rule.
            if (value == null || value.Trim() == "")
                return;
            Aspose.Cells.ValidationCollection valids = ws.Validations;
            int i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Formula1 = value;
            valid.Type = Aspose.Cells.ValidationType.List;

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1087"); //"Please do not change configure!"
            
            valid.InCellDropDown = false;
            //设置是否忽略空值
            valid.IgnoreBlank = false;

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = 0;
            area.EndRow = 0;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加Excel种隐藏列的类型配置（指定行）
        /// </summary>
        /// <param name="rowNumber">行数</param>
        /// <param name="columnNumber">列数</param>
        /// <param name="value">参照</param>
        public void AddTitleMacro(Aspose.Cells.Worksheet ws, int rowNumber, int columnNumber, string value)
        {
            // Same as the overload above, but for the single cell at rowNumber and columnNumber
            // instead of row 0.
            if (value == null || value.Trim() == "")
                return;
            Aspose.Cells.ValidationCollection valids = ws.Validations;
            int i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Formula1 = value;
            valid.Type = Aspose.Cells.ValidationType.List;
            valid.Operator = Aspose.Cells.OperatorType.Between;

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1087"); //"Please do not change configure!" 
            valid.InCellDropDown = false;
            //设置是否忽略空值
            valid.IgnoreBlank = false;

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = rowNumber;
            area.EndRow = rowNumber;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        #region Excel宏没有Decimal类型, 因此不存在 Excel 宏形如 System.Int64   System.Double

        //PUB 添加数值类型控制
        public void AddNumberMacro(Aspose.Cells.Worksheet ws, int columnNumber, int MaxLength)
        {
            // MaxLength is a digit count: 3 gives a bound of 999, so the whole-number rule allows
            // -999 to 999.
            int MinMaxValue = GetMinMaxValue(MaxLength);
            AddNumberMacro(ws, columnNumber, -MinMaxValue, MinMaxValue);
        }

        private int GetMinMaxValue(int maxLength)
        {
            string MinMaxValue = "9";

            // Builds a string of maxLength nines, at least one since the loop starts at 1, and
            // parses it. Ten or more nines exceed Int32, so Convert.ToInt32 throws an
            // OverflowException, the empty catch swallows it, and int.MaxValue is returned.
            for (int i = 1; i < maxLength; i++)
            {
                MinMaxValue += "9";
            }
            try
            {
                return Convert.ToInt32(MinMaxValue);
            }
            catch
            {

            }
            return int.MaxValue;
        }


        //2008-7-14 添加对Decimal的支持,  以免超出界限而出错
        private decimal GetDecimalMinMaxValue(int maxLength, int precision)
        {
            // Puts maxLength nines before the point and precision nines after it, so (5, 2) gives
            // 99999.99, and a precision of 0 or less adds no fraction. A string with too many
            // digits to parse falls back to decimal.MaxValue through the empty catch.
            string MinMaxValue = "9";

            for (int i = 1; i < maxLength; i++)
            {
                MinMaxValue += "9";
            }
            if (precision > 0)
            {
                MinMaxValue += ".";
                for (int i = 1; i <= precision; i++)
                {
                    MinMaxValue += "9";
                }
            }

            try
            {
                return Convert.ToDecimal(MinMaxValue);
            }
            catch { }

            return decimal.MaxValue;
        }

        public void AddDecimalMacro(Aspose.Cells.Worksheet ws, int columnNumber, int MaxLength, int Precision)
        {
            Aspose.Cells.ValidationCollection valids = ws.Validations;

            int i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Type = Aspose.Cells.ValidationType.Decimal; //数据类型 numeric
            valid.Operator = Aspose.Cells.OperatorType.Between;

            // The bounds are symmetric, so (5, 2) allows -99999.99 to 99999.99; both bounds are
            // also passed into the input message.
            decimal MinMaxValue = GetDecimalMinMaxValue(MaxLength, Precision);
            decimal minValue = -MinMaxValue;
            decimal maxValue = MinMaxValue;

            valid.Formula1 = minValue.ToString();
            valid.Formula2 = maxValue.ToString();
            valid.InputMessage = string.Format(ResourceHelper.GetResourceValue("Account", "Account1088"), minValue, maxValue);

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please make sure the data you entered is right!";

            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        #endregion
        /// <summary>
        /// Whole-number rule between the bounds given; each bound is written as text into a formula
        /// and also passed to string.Format for the input message.
        /// </summary>
        public void AddNumberMacro(Aspose.Cells.Worksheet ws, int columnNumber, int minValue, int maxValue)
        {
            Aspose.Cells.ValidationCollection valids = ws.Validations;

            int i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Type = Aspose.Cells.ValidationType.WholeNumber; //数据类型 numeric
            valid.Operator = Aspose.Cells.OperatorType.Between;

            valid.Formula1 = minValue.ToString();
            valid.Formula2 = maxValue.ToString();
            valid.InputMessage = string.Format(ResourceHelper.GetResourceValue("Account", "Account1088"), minValue, maxValue);

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083"); //"Please make sure the data you entered is right!";

            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }


        //添加对默认 int 类型的支持，按范围控制从 -2147483648 ~ 2147483647

        /// <summary>
        /// 添加数值类型型数据宏定义
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnNumber">列数</param>
        public void AddNumberMacro(Aspose.Cells.Worksheet ws, int columnNumber)
        {
            // The fixed bounds equal int.MinValue and int.MaxValue, so any 32-bit whole number
            // passes, while fractions and text do not.
            Aspose.Cells.ValidationCollection valids = ws.Validations;

            int i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Type = Aspose.Cells.ValidationType.WholeNumber; //数据类型 numeric
            valid.Operator = Aspose.Cells.OperatorType.Between;

            valid.Formula1 = "-2147483648";
            valid.Formula2 = "2147483647";
            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1089");// "Please enter of an integer value!";

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");//"Please make sure the data you entered is right!";

            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }

        /// <summary>
        /// 添加日期类型数据宏定义 
        /// </summary>
        /// <param name="ws"></param>
        /// <param name="columnNumber"></param>
        public void AddDateMacro(Aspose.Cells.Worksheet ws, int columnNumber)
        {
            // The Date rule accepts dates from the first day of 1900 to the last day of 3000.
            Aspose.Cells.ValidationCollection valids = ws.Validations;

            int i = valids.Add();
            Aspose.Cells.Validation valid = valids[i];

            valid.Type = Aspose.Cells.ValidationType.Date; //数据类型 日期
            valid.Operator = Aspose.Cells.OperatorType.Between;

            //日期界限
            valid.Formula1 = "1900-1-1";
            valid.Formula2 = "3000-12-31";
            valid.InputMessage = ResourceHelper.GetResourceValue("Account", "Account1090");// "Please enter of an date value!";

            valid.ErrorTitle = ResourceHelper.GetResourceValue("Account", "Account1079");
            valid.ErrorMessage = ResourceHelper.GetResourceValue("Account", "Account1083");// "Please make sure the data you entered is right!";

            valid.InputTitle = ResourceHelper.GetResourceValue("Account", "Account1082");

            Aspose.Cells.CellArea area = new Aspose.Cells.CellArea();
            area.StartRow = startRow;
            area.EndRow = endRow;
            area.StartColumn = columnNumber;
            area.EndColumn = columnNumber;
            valid.AreaList.Add(area);
        }


        /// <summary>
        /// 向Excel工作簿增加一个工作表
        /// </summary>
        /// <param name="sheetName">工作表的名称</param>
        public Aspose.Cells.Worksheet AddSheet(String sheetName)
        {
            // Returns the new sheet so callers can fill its cells and attach rules to it.
            return this.book.Worksheets.Add(sheetName);
        }

        public override void Open(string fileName)
        {
            // Both Open overloads load into the same workbook object that Sheets, Styles and the
            // rule methods use.
            this.book.Open(fileName);
        }

        public void Open(Stream stream)
        {
            this.book.Open(stream);
        }

        public override void Save(string fileName)
        {
            this.book.Save(fileName);
        }

        /// <summary>
        /// Writes one DataTable to a new sheet named after its TableName, then saves the whole
        /// workbook to fileName, including sheets added earlier. Columns are filled one at a time:
        /// the column name goes into row 0, and the values from every row go below it starting at
        /// row 1.
        /// </summary>
        public void ExportData(DataTable dt, String fileName)
        {
            //增加一个WorkSheet对象
            Aspose.Cells.Worksheet ws = this.AddSheet(dt.TableName);

            int i = 0;
            //取得数据表中的列
            System.Data.DataColumn dc;
            foreach (System.Data.DataColumn column in dt.Columns)
            {
                dc = column;
                ws.Cells[0, i].PutValue(dc.ColumnName);
                //将数据行也获取过来
                System.Int32 j = 1; //数据起始行号
                foreach (DataRow dr in dt.Rows)
                {
                    // DateTime values are written as text produced by ToString in the current
                    // culture, and DBNull dates leave the cell empty; every other value is passed
                    // to PutValue as it is.
                    if (dc.DataType == typeof(DateTime))
                    {
                        //判断空
                        if (dr[dc] != DBNull.Value)
                            ws.Cells[j, i].PutValue(Convert.ToDateTime(dr[dc]).ToString());
                    }
                    else
                        ws.Cells[j, i].PutValue(dr[dc]);
                    // j advances even when a null date is skipped, so each DataRow stays on the
                    // same sheet row in every column.
                    j++;
                }
                i++;
            }

            this.Save(fileName);
        }

    }

    #region Aspose依赖的样式定义类
    /// <summary>
    /// Horizontal alignment choices, held in Alignment.Horizontal.
    /// </summary>
    public enum HorizontalType
    {
        Left,
        Center,
        Right
    }

    /// <summary>
    /// Vertical alignment choices, held in Alignment.Vertical.
    /// </summary>
    public enum VerticalType
    {
        Top,
        Center,
        Bottom
    }

    #endregion

    /// <summary>
    /// Keeps the workbook as object lists. AddSheet, InsertSheet and Open fill Sheets and Styles,
    /// and GetXml writes the styles first and then the sheets, each in list order.
    /// </summary>
    public class XmlExcel : ExcelLibrary
    {
        public CollectionSheet Sheets;
        public XmlStyle DefaultStyle;
        /// <summary>
        /// The constructor puts DefaultStyle, whose ID is "Default", into this list, and
        /// Initialization does the same. Open replaces the list with only the styles found in the
        /// file.
        /// </summary>
        public XmlStyles Styles = new XmlStyles();

        /// <summary>
        /// 文档属性中的作者和公司
        /// </summary>
        public string Author = "Alex Sample";
        /// <summary>
        /// Author and Company are copied as they are into the DocumentProperties block by GetXml.
        /// </summary>
        public string Company = "Ufida";

        public XmlExcel()
        {
            this.Sheets = new CollectionSheet();
            this.DefaultStyle = new XmlStyle();
            this.Styles.Add(this.DefaultStyle);
        }

        /// <summary>
        /// Returns to the constructor's state but keeps the same DefaultStyle object, so changes
        /// made to that style survive the reset.
        /// </summary>
        public void Initialization()
        {
            this.Sheets.Clear();
            this.Styles.Clear();
            this.Styles.Add(this.DefaultStyle);
        }
        /// <summary>
        /// 向Excel工作簿增加一个工作表
        /// </summary>
        /// <param name="sheetName">工作表的名称</param>
        public void AddSheet(String sheetName)
        {
            XmlSheet sheet = new XmlSheet(sheetName);
            this.Sheets.Add(sheet);
        }

        /// <summary>
        /// Sheets are written in list order, so index decides where the new sheet falls among the
        /// worksheets in the output.
        /// </summary>
        public void InsertSheet(int index, String sheetName)
        {
            XmlSheet sheet = new XmlSheet(sheetName);
            this.Sheets.Insert(index, sheet);
        }

        public override void Open(string fileName)
        {
            // A missing file raises an Exception whose message is the Account1091 resource text
            // formatted with the file name.
            if (!System.IO.File.Exists(fileName))
            {
                string err = string.Format(ResourceHelper.GetResourceValue("Account", "Account1091"), fileName);

                throw new Exception(err);
            }

            XmlDocument xmldoc = new XmlDocument();
            // With XmlResolver set to null, loading does not fetch external resources such as DTDs
            // or entities that the file refers to.
            xmldoc.XmlResolver = null;
            try
            {
                xmldoc.Load(fileName);
            }
            catch (Exception e)
            {
                // Malformed XML becomes a PlatformException with key Account1092, and any other
                // load failure is thrown again.
                if (e is XmlException)
                {
                    throw new Ufida.T.EAP.ErrorInfo.PlatformException("Account1092");
                }
                throw e;
            }

            // GetElementsByTagName matches elements at any depth, in document order, so every
            // Style and Worksheet element in the file is picked up.
            XmlNodeList worksheetList = xmldoc.GetElementsByTagName("Worksheet");
            XmlNodeList styleList = xmldoc.GetElementsByTagName("Style");

            // The lists are cleared only after the load has succeeded, so a file that fails to
            // load leaves the earlier Styles and Sheets untouched.
            this.Styles.Clear();
            foreach (XmlNode style in styleList)
            {
                this.Styles.Add(new XmlStyle(style));
            }

            this.Sheets.Clear();
            foreach (XmlNode worksheet in worksheetList)
            {
                // The ss:Name attribute is looked up by its qualified name; a Worksheet element
                // without it leaves name null, and the next line throws a NullReferenceException.
                XmlAttribute name = worksheet.Attributes["ss:Name"];

                XmlSheet sheet = new XmlSheet(name.Value);

                sheet.Read(worksheet);

                this.Sheets.Add(sheet);
            }
        }
        public override void Save(string fileName)
        {
            // Overwrites any existing file, since append is false, with the text from GetXml;
            // StreamWriter writes it in its default UTF-8 encoding.
            StreamWriter Sw = new StreamWriter(fileName, false);
            string xml = this.GetXml();
            Sw.Write(xml);
            Sw.Close();
        }

        public void GetXmlDocumnet(XmlDocument document)
        {
        }
        /// <summary>
        /// Builds the 2003 XML spreadsheet text by plain string joining. Author, Company, style IDs,
        /// fonts and sheet names are written as they are; number formats, cell values and comment
        /// text are escaped.
        /// </summary>
        public string GetXml()
        {
            string xml = "<?xml version=\"1.0\"?>";
            xml += "<?mso-application progid=\"Excel.Sheet\"?>";

            // The default namespace and the ss prefix map to the same spreadsheet namespace, so
            // attributes written as ss:ID or ss:Name belong to it.
            xml += "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\""
                + " xmlns:o=\"urn:schemas-microsoft-com:office:office\""
                + " xmlns:x=\"urn:schemas-microsoft-com:office:excel\""
                + " xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\""
                + " xmlns:html=\"http://www.w3.org/TR/REC-html40/\""
                + " xmlns:u1=\"http://www.w3.org/TR/REC-html40/\">";

            //2008-7-10  添加转换Date 和Company 功能
            xml += " <DocumentProperties xmlns=\"urn:schemas-microsoft-com:office:office\">"
                + "  <Author>" + this.Author + "</Author>";


            // Created is built from the local clock, with the date and time parts joined by T.
            xml += string.Format("  <Created>{0}T{1}Z</Created>",
                                        DateTime.Now.ToString("yyyy-MM-dd"),
                                        DateTime.Now.ToString("HH:mm:ss"));

            xml += "  <Company>" + this.Company + "</Company>";

            xml += "  <Version>11.6408</Version>"
                + " </DocumentProperties>";

            // The window size, position and protection flags are the same fixed values for every
            // workbook written.
            xml += " <ExcelWorkbook xmlns=\"urn:schemas-microsoft-com:office:excel\">";
            xml += "  <WindowHeight>8955</WindowHeight>";
            xml += "  <WindowWidth>11355</WindowWidth>";
            xml += "  <WindowTopX>480</WindowTopX>";
            xml += "  <WindowTopY>15</WindowTopY>";
            xml += "  <ProtectStructure>False</ProtectStructure>";
            xml += "  <ProtectWindows>False</ProtectWindows>";
            xml += " </ExcelWorkbook>";

            xml += " <Styles>";

            // Each XmlStyle.ToString yields one Style element, so the styles appear in the same
            // order as in the list.
            foreach (XmlStyle item in this.Styles)
            {
                xml += item.ToString();
            }
            xml += " </Styles>";

            //2008-7-10  添加判断Sheets个数
            if (this.Sheets.Count > 0)
            {
                foreach (XmlSheet item in this.Sheets)
                {
                    xml += item.ToString();
                }
            }
            else
            {
                // With no sheets, an empty Sheet1 is written so the output always holds at least
                // one Worksheet element.
                xml += "<Worksheet ss:Name=\"Sheet1\"></Worksheet>";
            }


            xml += "</Workbook>";
            return xml;
        }
    }

    /// <summary>
    /// Holds alignment settings; XmlStyle has a field of this type, but neither its XmlNode
    /// constructor nor its ToString reads or writes it.
    /// </summary>
    public class Alignment
    {
        public HorizontalType Horizontal;
        public VerticalType Vertical;
        public Boolean WrapText;

    }

    /// <summary>
    /// 样式设置
    /// </summary>
    public class XmlStyle
    {
        /// <summary>
        /// Defaults are black text in the font named by the Account1093 resource at size 12, with
        /// no number format.
        /// </summary>
        public System.Drawing.Color FontColor = System.Drawing.Color.Black;
        public System.Drawing.Font Font = new System.Drawing.Font(ResourceHelper.GetResourceValue("Account", "Account1093"), 12);
        public Alignment Alignment;
        public string NumberFormat;

        /// <summary>
        /// strID starts as "Default", the ID that DefaultStyle keeps. The other constructors set
        /// it, and ToString writes it as ss:ID.
        /// </summary>
        private string strID = "Default";
        public string ID { get { return strID; } }


        public XmlStyle()
        {
        }
        /// <summary>
        /// Reads one Style element: first ss:ID, then the Font and NumberFormat children. Alignment
        /// and any other children are passed over, so their settings keep the field defaults.
        /// </summary>
        public XmlStyle(XmlNode styleNode)
        {
            //将styleNode 节点的内容转换为XmlStyle类的样式

            XmlAttribute xmlAttribute = styleNode.Attributes["ss:ID"];
            if (xmlAttribute != null)
            {
                this.strID = xmlAttribute.Value;
            }

            foreach (XmlNode node in styleNode.ChildNodes)
            {
                if (node.Name == "Font")
                {
                    //读取字体和颜色设置
                    XmlAttribute xmlNode = node.Attributes["ss:FontName"];
                    XmlAttribute size = node.Attributes["ss:Size"];
                    // The font is replaced only when both name and size are present. The size goes
                    // through Convert.ToInt32, so a fractional size such as 10.5 throws a
                    // FormatException.
                    if (xmlNode != null && size != null)
                    {
                        this.Font = new System.Drawing.Font(xmlNode.Value, Convert.ToInt32(size.Value));
                    }

                    xmlNode = node.Attributes["ss:Color"];
                    if (xmlNode != null)
                    {
                        // ss:Color is parsed with ColorTranslator.FromHtml, which accepts forms
                        // such as #FF0000 or a color name.
                        this.FontColor = System.Drawing.ColorTranslator.FromHtml(xmlNode.Value);
                    }
                }
                else if (node.Name == "Alignment")
                {
                    //对齐设置不读取
                }
                else if (node.Name == "NumberFormat")
                {
                    //读取格式
                    XmlAttribute xmlNode = node.Attributes["ss:Format"];
                    if (xmlNode != null)
                    {
                        this.NumberFormat = xmlNode.Value;
                    }
                }
            }
        }


        public XmlStyle(string id)
        {
            this.strID = id;
        }

        /// <summary>
        /// Keeps the default font's name and changes only its size.
        /// </summary>
        public XmlStyle(string id, int fontSize)
        {
            this.strID = id;
            this.Font = new System.Drawing.Font(this.Font.Name, fontSize);
        }

        public XmlStyle(string id, string fontName, int fontSize)
        {
            this.strID = id;
            this.Font = new System.Drawing.Font(fontName, fontSize);
        }

        /// <summary>
        /// colorName is parsed with ColorTranslator.FromHtml, so it takes the same forms as
        /// ss:Color in a file.
        /// </summary>
        public XmlStyle(string id, string colorName)
        {
            this.strID = id;
            this.FontColor = System.Drawing.ColorTranslator.FromHtml(colorName);

        }


        public XmlStyle(string id, string fontName, int fontSize, string colorName)
        {
            this.strID = id;
            this.Font = new System.Drawing.Font(fontName, fontSize);
            this.FontColor = System.Drawing.ColorTranslator.FromHtml(colorName);
        }
        /// <summary>
        /// Writes the style as one Style element holding its Font name, size and HTML color, plus a
        /// NumberFormat when one is set. The format text is escaped with SecurityElement.Escape so
        /// quotes, ampersands and angle brackets stay inside the attribute.
        /// </summary>
        public override string ToString()
        {

            //xml文档序列化
            string xml = "<Style ss:ID=\"" + this.strID + "\" >";
            xml += "<Font ss:FontName=\"" + this.Font.Name + "\" ss:Size=\"" + this.Font.Size + "\" ss:Color = \"" + this.GetColorCode(this.FontColor) + "\"/>";
            if (this.NumberFormat != null)
            {
                xml += "<NumberFormat ss:Format=\"" + System.Security.SecurityElement.Escape(this.NumberFormat) + "\"/>";
            }
            xml += "</Style>";

            return xml;

        }

        /// <summary>
        /// ColorTranslator.ToHtml gives the color's HTML text, which ToString writes as ss:Color.
        /// </summary>
        public string GetColorCode(System.Drawing.Color color)
        {
            return System.Drawing.ColorTranslator.ToHtml(color).ToString();
        }

    }

}
