/*
 * Builds and parses the Excel XML spreadsheet (SpreadsheetML) markup for a single worksheet.
 * XmlSheet owns an XmlTable of columns and rows of cells, plus a list of data validations.
 * ToString writes them out in nesting order: Worksheet, then Table with its Column and Row/Cell
 * elements, then one DataValidation element per validator. Read takes the reverse path: a Table
 * that is the sheet's first child fills Data, and every DataValidation child becomes a plain
 * XmlValidation. The XmlValidation subclasses preset a type, messages and an R1C1 Range, covering
 * either one column from row 2 to 65536 or a single title cell.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Excel;

namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// XmlSheet 工作表对象
    /// </summary>
    public class XmlSheet
    {
        /// <summary>
        /// Set only by the constructor; Name returns it and ToString writes it into the ss:Name
        /// attribute.
        /// </summary>
        private string strName;
        /// <summary>
        /// Working buffer for the Table markup; ToString assigns it afresh on each call, and it
        /// keeps the last rendered table afterwards.
        /// </summary>
        private string xmlTable;

        /// <summary>
        /// 数据录入验证器
        /// </summary>
        public List<XmlValidation> Validations;

        /// <summary>
        /// 数据表
        /// </summary>
        public XmlTable Data;

        /// <summary>
        /// 工作表名称
        /// </summary>
        public string Name
        {
            get
            {
                // Returns the name given to the constructor.
                return strName;
            }
            set
            { }
        }

        /// <summary>
        /// 转化为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // The ss and x prefixes used here and below are not declared in this output, so the
            // fragment only parses as XML inside an enclosing element that declares them.
            string strResult = " <Worksheet ss:Name=\"" + strName +  "\">";


            // Plain assignment, not +=, so repeated ToString calls give the same Table text
            // instead of growing it.
            xmlTable = "  <Table x:FullColumns=\"1\"";
            xmlTable += "   x:FullRows=\"1\">";
            // Columns are written before any row.
            foreach (XmlColumn xmlCol in Data.Columns)
            {
                xmlTable += xmlCol.ToString();
            }
            // Each row writes its own cells, so a row's width in the output is its Cells count.
            foreach (XmlRow xmlRow in Data.Rows)
            {
                xmlTable += xmlRow.ToString();
            }
            // Validations are appended after the closing Table tag but inside Worksheet, the same
            // place ReadValidation looks for DataValidation children.
            xmlTable += "</Table>";

            strResult += xmlTable;

            // Validations are written in the order they were added, whether they came from the Add
            // methods or from Read.
            foreach (XmlValidation xmlValidation in Validations)
            {
                strResult += xmlValidation.ToString();
            }
            strResult += "</Worksheet>";

            // For a sheet named "A" with no columns, rows or validations the result is `
            // <Worksheet ss:Name="A">  <Table x:FullColumns="1"
            // x:FullRows="1"></Table></Worksheet>`.
            return strResult;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name"></param>
        public XmlSheet(string name)
        {
            // The constructor is the only place where the name is stored.
            strName = name;
            // Both collections are created here, so ToString, Read and the Add methods work on a
            // new sheet without further setup.
            Validations = new List<XmlValidation>();
            Data = new XmlTable();
        }

        #region 增加验证

        /// <summary>
        /// 增加字符串型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <param name="maxLength"></param>
        public void AddStringMacro(int columnNumber, int maxLength)
        {
            // Each Add method only appends a validator; nothing checks for an existing validator
            // on the same column, so two calls give two DataValidation elements.
            XmlValidation Validation = new StringValidation(columnNumber, maxLength);
            Validations.Add(Validation);
        }

        /// <summary>
        /// 增加布尔型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        public void AddBoolMacro(int columnNumber)
        {
            // Appends a list validator whose only allowed values are 0 and 1.
            XmlValidation Validation = new BoolValidation(columnNumber);
            Validations.Add(Validation);
        }

        /// <summary>
        /// 增加枚举型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <param name="sourceList"></param>
        public void AddEnumMacro(int columnNumber, string sourceList)
        {
            // sourceList becomes the validator's Value, written inside quotes as the list source.
            XmlValidation Validation = new EnumValidation(columnNumber, sourceList);
            Validations.Add(Validation);
        }

        /// <summary>
        /// 增加枚举型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <param name="sourceList"></param>
        public void AddEnumMacro(int columnNumber, string sourceList, ErrorStyleEnum errorStyle)
        {
            // The same as the two-argument overload, except that errorStyle may add an ErrorStyle
            // element and change the messages.
            XmlValidation Validation = new EnumValidation(columnNumber, sourceList, errorStyle);
            Validations.Add(Validation);
        }

        /// <summary>
        /// 增加标题
        /// </summary>
        /// <param name="value"></param>
        public void AddTitleMacro(int columnNumber, string value)
        {
            // A null, empty or whitespace-only title such as "  " adds nothing, because the value
            // is trimmed before it is compared with "".
            if (value != null && value.Trim() != "")
            {
                // This overload always targets row 1, for example "R1C3" for column 3.
                XmlValidation Validation = new TitleValidation(columnNumber, value);
                Validations.Add(Validation);
            }
        }

        /// <summary>
        /// 增加标题
        /// </summary>
        /// <param name="value"></param>
        public void AddTitleMacro(int rowNumber, int columnNumber, string value)
        {
            // Same blank check as the two-argument overload; only the row is taken from the
            // caller.
            if (value != null && value.Trim() != "")
            {
                // With rowNumber 2 and columnNumber 5 the Range becomes "R2C5".
                XmlValidation Validation = new TitleValidation(rowNumber, columnNumber, value);
                Validations.Add(Validation);
            }
        }

        /// <summary>
        /// 增加数字型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        public void AddNumberMacro(int columnNumber, int minValue, int maxValue)
        {
            // Min and Max are written only when they are greater than -65536, so a minValue of
            // -65536 or lower gives no Min element.
            XmlValidation Validation = new NumberValidation(columnNumber, minValue, maxValue);
            Validations.Add(Validation);
        }

        /// <summary>
        /// 增加数字型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        public void AddNumberMacro(int columnNumber)
        {
            // Uses the fixed bounds -65535 and 65535 set by the one-argument NumberValidation
            // constructor.
            XmlValidation Validation = new NumberValidation(columnNumber);
            Validations.Add(Validation);
        }

        /// <summary>
        /// 增加日期型验证器
        /// </summary>
        /// <param name="columnNumber"></param>
        public void AddDateMacro(int columnNumber)
        {
            // Only the column number is passed; the rest of the validator's settings come from the
            // DateValidation constructor.
            XmlValidation Validation = new DateValidation(columnNumber);
            Validations.Add(Validation);
        }
        #endregion


        /// <summary>
        /// 从XmlNode中读取数据
        /// </summary>
        /// <param name="sheetNode"></param>
        public void Read(XmlNode sheetNode)
        {
            // A sheet node without children leaves Data and Validations exactly as they were.
            if (sheetNode.ChildNodes.Count > 0)
            {
                // Only the first child is checked, so a Table that is preceded by any other node
                // is not read.
                XmlNode xmlNode = sheetNode.ChildNodes[0];
                if (xmlNode.Name == "Table")
                {
                    // XmlTable.Read appends to the existing Columns and Rows, so reading into a
                    // sheet that already has data adds to that data.
                    Data.Read(xmlNode);
                }

                // Runs whether or not a Table was found, as long as the sheet has at least one
                // child.
                ReadValidation(sheetNode);
            }
        }

        /// <summary>
        /// Scans all direct children of the sheet. Each DataValidation becomes a base
        /// XmlValidation, so subclass fields such as ColumnNumber are not filled, and the element
        /// is written back through XmlValidation.ToString.
        /// </summary>
        private void ReadValidation(XmlNode sheetNode)
        { 
            foreach (XmlNode child in sheetNode.ChildNodes)
            {
                if (child.Name == "DataValidation")
                {
                    // Read validators are appended after any that the Add methods already put in
                    // the list.
                    Validations.Add(new XmlValidation(child));
                }
            }
        }
    }

    /// <summary>
    /// XmlTable
    /// </summary>
    public class XmlTable
    {
        /// <summary>
        /// 列集合
        /// </summary>
        public List<XmlColumn> Columns;

        /// <summary>
        /// 行集合
        /// </summary>
        public XmlRows Rows;

        /// <summary>
        ///获取第一行
        /// </summary>
        public XmlRow Column
        {
            get
            {
                // Returns the first row, which Read treats as the header, or null when there are
                // no rows.
                if (Rows.Count > 0)
                {
                    return Rows[0];
                }

                return null;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public XmlTable()
        {
            // Both collections start empty, so Column returns null until a row is added.
            Columns = new List<XmlColumn>();
            Rows = new XmlRows();
        }

        /// <summary>
        /// 从XmlNode中读取数据
        /// </summary>
        /// <param name="tableNode"></param>
        public void Read(XmlNode tableNode)
        {
            // Children other than Column and Row are ignored, and their order among each other
            // does not matter.
            foreach (XmlNode child in tableNode.ChildNodes)
            {
                if (child.Name == "Column")
                {
                    // Each Column element is kept as its own XmlColumn, even when it has no
                    // ss:Index.
                    Columns.Add(new XmlColumn(child));
                }
                else if (child.Name == "Row")
                {
                    // The first Row is read without padding or positioning. Its cell count becomes
                    // the minimum width of every later row: a header of 3 cells makes each later
                    // row start with 3 empty cells.
                    if (Rows.Count == 0)
                    {
                        // This uses the constructor that appends cells in document order and does
                        // not use ss:Index to place them.
                        Rows.Add(new XmlRow(child));
                    }
                    else
                    {
                        // 按第一行（标题行）的单元格数创建后续行
                        Rows.Add(new XmlRow(Column.Cells.Count, child));
                    }
                }
            }
        }
    }

    /// <summary>
    /// 表格列
    /// </summary>
    public class XmlColumn
    {
        /// <summary>
        /// 列号
        /// </summary>
        public int Index
        {
            get
            {
                // -1 means no index was set.
                return iIndex;
            }
            set
            {
                // Only the setter enforces the 1-based rule; the constructors assign iIndex
                // directly.
                if (value < 1)
                {
                    // The argument is a resource key passed to PlatformException.
                    throw new PlatformException("Account1094");
                }

                iIndex = value;
            }
        }

        /// <summary>
        /// 样式
        /// </summary>
        public string StyleID = "style";

        /// <summary>
        /// -1 marks an unset index; ToString writes ss:Index only for values above 0.
        /// </summary>
        private int iIndex = -1;

        /// <summary>
        /// 构造方法
        /// </summary>
        public XmlColumn()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="index"></param>
        /// <param name="styleID"></param>
        public XmlColumn(int index, string styleID)
        {
            // Bypasses the Index setter check, so 0 or a negative index is accepted here and
            // simply gives no ss:Index in the output.
            iIndex = index;
            StyleID = styleID;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNode"></param>
        public XmlColumn(XmlNode columnNode)
        {
            // A missing attribute leaves iIndex at -1; text that is not an integer makes
            // Convert.ToInt32 throw a FormatException.
            XmlAttribute attribIndex = columnNode.Attributes["ss:Index"];
            if (attribIndex != null)
            {
                iIndex = Convert.ToInt32(attribIndex.Value);
            }

            // The same local is reused for the style attribute; without the attribute StyleID
            // keeps its initializer value "style".
            attribIndex = columnNode.Attributes["ss:StyleID"];
            if (attribIndex != null)
            {
                // The attribute text is stored as is, including a value of "Default", which
                // ToString then leaves out again.
                StyleID = attribIndex.Value;
            }
        }

        /// <summary>
        /// 转化为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds a self-closing Column element from the index and the style.
            string strResult = "";
            string strIndex = "";
            if (iIndex > 0)
            {
                strIndex = " ss:Index=\"" + iIndex + "\"";
            }

            // Only the exact text "Default" drops the style attribute. The field's own default is
            // "style", so new XmlColumn() renders `<Column ss:StyleID="style"/>`.
            if (StyleID == "Default")
            {
                strResult = "<Column" + strIndex + "/>";
            }
            else
            {
                // strResult is still "" here, so this amounts to a plain assignment.
                strResult = strResult + "<Column" + strIndex + " ss:StyleID=\"" + StyleID + "\"/>";
            }

            return strResult;
        }
    }

    /// <summary>
    /// 表格中的行。无法继承System.Data.DataRow，因为其没有公开的构造方法。
    /// </summary>
    public class XmlRow
    {
        /// <summary>
        /// 行单元格
        /// </summary>
        public XmlCells Cells;

        /// <summary>
        ///宽度
        /// </summary>
        public float Width = -1;

        /// <summary>
        /// 高度
        /// </summary>
        public float Height = -1;

        /// <summary>
        /// 转化为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Width and Height start at -1; only values above 0 are written, so 0 also leaves the
            // attribute out.
            string strResult = "<Row";

            if (Width > 0)
            {
                strResult = strResult + " ss:Width=\"" + Width + "\"";
            }

            if (Height > 0)
            {
                strResult = strResult + " ss:Height=\"" + Height + "\"";
            }
            strResult = strResult + ">";

            // Cells are written in list order, including padding cells added by the positioning
            // constructor.
            foreach (XmlCell cell in Cells)
            {
                strResult += cell.ToString();
            }

            // Padding cells are not marked as such, so each one renders as its own Cell element
            // with an empty Data element.
            strResult = strResult + "</Row>";
            return strResult;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        public XmlRow()
        {
            // A row made this way starts with no cells.
            Cells = new XmlCells();
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="colNum">列数</param>
        public XmlRow(int colNum)
        {
            // colNum empty cells are added; 0 or a negative count leaves Cells empty.
            Cells = new XmlCells();

            for (int i = 0; i < colNum; i++)
            {
                XmlCell cell = new XmlCell();
                Cells.Add(cell);
            }
        }                

        /// <summary>
        /// 从XmlNode中读取数据
        /// </summary>
        /// <param name="rowNode"></param>
        public XmlRow(XmlNode rowNode)
        {
            // Both attributes go through float.Parse, which throws when the text is not a number.
            XmlAttribute attribRowHeight = rowNode.Attributes["ss:Width"];
            if (attribRowHeight != null)
            {
                Width = float.Parse(attribRowHeight.Value);
            }
            attribRowHeight = rowNode.Attributes["ss:Height"];
            if (attribRowHeight != null)
            {
                Height = float.Parse(attribRowHeight.Value);
            }

            // Cells
            Cells = new XmlCells();
            // Every child node becomes a cell whatever its name, and cells are appended in
            // document order; an ss:Index on a cell is stored in that cell but does not move it.
            foreach (XmlNode cell in rowNode.ChildNodes)
            {
                Cells.Add(new XmlCell(cell));
            }
        }

        /// <summary>
        /// 从XmlNode中读取数据
        /// </summary>
        /// <param name="rowNode"></param>
        public XmlRow(int colNum, XmlNode rowNode)
        {
            // Parses width and height in the same way as the constructor without colNum.
            XmlAttribute attribRowHeight = rowNode.Attributes["ss:Width"];
            if (attribRowHeight != null)
            {
                Width = float.Parse(attribRowHeight.Value);
            }
            attribRowHeight = rowNode.Attributes["ss:Height"];
            if (attribRowHeight != null)
            {
                Height = float.Parse(attribRowHeight.Value);
            }

            // Cells
            Cells = new XmlCells();

            // Pre-fills colNum empty cells so that gaps left by skipped ss:Index columns still
            // hold a cell. This keeps every row at least as wide as the first row.
            for (int i = 0; i < colNum; i++)
            {
                XmlCell cell = new XmlCell();
                Cells.Add(cell);
            }

            // Starting at -1 puts the first cell that has no ss:Index at slot 0.
            int column = -1;
            foreach (XmlNode cell in rowNode.ChildNodes)
            {
                // Each child node is turned into a cell first, so the position can be taken from
                // its Index.
                XmlCell xmlCell = new XmlCell(cell);

                // ss:Index is 1-based, while the Cells slots are 0-based.
                if (xmlCell.Index > 0)
                {
                    // An index of 4 puts the cell at slot 3, and a following cell without an index
                    // goes to slot 4.
                    column = xmlCell.Index - 1;
                }
                else
                {
                    // A cell without an ss:Index takes the slot after the previous cell's slot.
                    column = column + 1;
                }

                // Cells are placed by position, not appended. A cell with ss:Index jumps to that
                // column, and each cell without one goes to the column after the previous cell.
                // For example, cells with Index 3 and then no index land at slots 2 and 3, and
                // slots 0 and 1 keep the empty cells made above. A cell beyond the first row's
                // width widens this row with empty cells up to its column.
                while (Cells.Count <= column)
                {
                    Cells.Add(new XmlCell());
                }
                // This replaces the cell already in that slot, so a later cell with the same
                // ss:Index overwrites an earlier one: two cells that both carry Index 2 leave only
                // the second in slot 1.
                Cells[column] = xmlCell;
            }
        }
    }

    /// <summary>
    /// 单元格
    /// </summary>
    public class XmlCell
    {
        /// <summary>
        /// Holds the default value of CellType until Type or SetType sets it.
        /// </summary>
        private CellType cType;
        /// <summary>
        /// Written only through the Value setter, so the Number check applies to it.
        /// </summary>
        private string strValue;

        /// <summary>
        /// 行列标识
        /// </summary>
        public int Index
        {
            get
            {
                // -1 means the cell had no ss:Index.
                return iIndex;
            }
            set
            {
                // Same 1-based rule as XmlColumn.Index; the XmlNode constructor assigns iIndex
                // directly and skips this check.
                if (value < 1)
                {
                    throw new PlatformException("Account1094");
                }

                iIndex = value;
            }
        }

        /// <summary>
        ///类型
        /// </summary>
        public CellType Type
        {
            get
            {
                return cType;
            }
            set
            {
                // Switching to Number is checked only when the cell already holds text; setting
                // any other type, or setting Number on an empty cell, always succeeds.
                if (value == CellType.Number && !string.IsNullOrEmpty(strValue))
                {
                    try
                    {
                        // Changing Type to Number is refused with an exception when the cell already
                        // holds a non-empty value that does not parse as Int32.
                        Convert.ToInt32(strValue);
                        // The type changes only after the existing value has parsed.
                        cType = value;
                    }
                    catch
                    {
                        // cType here is still the old type, because the assignment above did not
                        // run.
                        string strMsg = string.Format(ResourceHelper.GetResourceValue("Account", "Account1095"), cType);
                        throw new System.Exception(strMsg);
                    }
                }
                else
                {
                    // No value check here, so a cell can go from Number back to String at any
                    // time.
                    cType = value;
                }
            }
        }

        /// <summary>
        /// 值
        /// </summary>
        public string Value
        {
            get
            {
                // Returns the raw text, which ToString escapes when it writes the Data element.
                return strValue;
            }
            set
            {
                // For Number cells the value must parse as an Int32: "12" is stored, while "1.5"
                // or "abc" throws. Convert.ToInt32 turns null into 0, so null is accepted.
                if (cType == CellType.Number)
                {
                    try
                    {
                        Convert.ToInt32(value); //是否可以转化为数值型
                        strValue = value;
                    }
                    catch
                    {
                        // The type passed to the message is always Number here.
                        string strMsg = string.Format(ResourceHelper.GetResourceValue("Account", "Account1096"), cType);
                        throw new System.Exception(strMsg);
                    }
                }
                else
                {
                    // Any non-Number type stores the text unchecked.
                    strValue = value;
                }
            }
        }

        /// <summary>
        /// 样式
        /// </summary>
        public string StyleID = "Default";

        /// <summary>
        /// 标签
        /// </summary>
        public string Tag = "";

        /// <summary>
        /// 作者
        /// </summary>
        public string Author = "Operator";

        /// <summary>
        /// 标签字体颜色
        /// </summary>
        public System.Drawing.Color TagFontColor = System.Drawing.Color.Black;

        /// <summary>
        /// 标签字体大小
        /// </summary>
        public int TagFontSize = 9;

        /// <summary>
        /// -1 marks an unset index; ToString writes ss:Index only for values above 0.
        /// </summary>
        private int iIndex = -1;

        /// <summary>
        /// 构造方法
        /// </summary>
        public XmlCell()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="value"></param>
        public XmlCell(string value)
        {
            // Goes through the Value setter, so the value is checked against the type the cell has
            // at this point.
            Value = value;
        }

        /// <summary>
        /// 从XmlNode中读取数据
        /// </summary>
        /// <param name="cellNode"></param>
        public XmlCell(XmlNode cellNode)
        {
            // Attributes are read only when the Cell element has child nodes. An empty element
            // such as `<Cell ss:Index="3"/>` gives a default cell with Index -1, which XmlRow then
            // places at the next position.
            if (cellNode.ChildNodes.Count > 0)
            {
                XmlAttribute attribValueType = cellNode.Attributes["ss:StyleID"];
                if (attribValueType != null)
                {
                    StyleID = attribValueType.Value;
                }
                attribValueType = cellNode.Attributes["ss:Index"];
                if (attribValueType != null)
                {
                    // A non-integer ss:Index makes Convert.ToInt32 throw; the Index setter's check
                    // is not applied.
                    iIndex = Convert.ToInt32(attribValueType.Value);
                }

                foreach (XmlNode child in cellNode.ChildNodes)
                {
                    if (child.Name == "Data")
                    {
                        // The Data element's ss:Type decides the cell type; without it, the type
                        // stays as it was.
                        XmlAttribute attribValueType2 = child.Attributes["ss:Type"];

                        // Value is set before SetType, so the Value setter checks the text against
                        // the type held before this element's ss:Type is applied.
                        Value = child.InnerText;
                        if (attribValueType2 != null)
                        {
                            // SetType writes cType directly and so skips the Type setter's parse
                            // check.
                            SetType(attribValueType2.Value);
                        }
                    }
                    else if (child.Name == "Comment")
                    {
                        // Without ss:Author the field keeps its initializer "Operator".
                        XmlAttribute attribValueType2 = child.Attributes["ss:Author"];
                        if (attribValueType2 != null)
                        {
                            Author = attribValueType2.Value;
                        }

                        // Follows the first child down to three levels. For the shape ToString
                        // writes (Comment, ss:Data, B, Font) node3 is the Font element, so Tag
                        // gets back just the comment text; shallower comments use the deepest
                        // first child that is found.
                        if (child.ChildNodes.Count > 0)
                        {
                            XmlNode node1 = child.ChildNodes[0];
                            if (node1.ChildNodes.Count > 0)
                            {
                                XmlNode node2 = node1.ChildNodes[0];
                                if (node2.ChildNodes.Count > 0)
                                {
                                    XmlNode node3 = node2.ChildNodes[0];
                                    // InnerText joins all text below node3.
                                    Tag = node3.InnerText;
                                }
                                else
                                {
                                    // Used when node2 has no children, for example when it is
                                    // itself a text node.
                                    Tag = node2.InnerText;
                                }
                            }
                            else
                            {
                                // Used when node1 has no children, for example when the Comment
                                // contains plain text directly.
                                Tag = node1.InnerText;
                            }
                        }

                    }
                }
            }
        }

        /// <summary>
        /// 设置类型
        /// </summary>
        /// <param name="type"></param>
        public void SetType(string type)
        {
            // The match is case-sensitive: "String" and "Number" map directly, and any other text,
            // such as "DateTime" or "number", becomes String.
            switch (type)
            {
                case "String":
                    cType = CellType.String;
                    break;
                case "Number":
                    cType = CellType.Number;
                    break;
                default:
                    cType = CellType.String;
                    break;
            }
        }

        /// <summary>
        /// 转化为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Builds one Cell element: the opening tag with optional index and style, a Data
            // element, then an optional Comment.
            string strResult = "";
            string strIndex = "";
            if (iIndex > 0)
            {
                strIndex = " ss:Index=\"" + iIndex + "\"";
            }

            // Unlike XmlColumn, a new cell's StyleID is already "Default", so a plain cell is
            // written as `<Cell>`.
            if (StyleID == "Default")
            {
                strResult = "<Cell" + strIndex + ">";
            }
            else
            {
                strResult = strResult + "<Cell" + strIndex + " ss:StyleID=\"" + StyleID + "\">";
            }
            // ss:Type is the CellType member name. SecurityElement.Escape replaces &, <, >, " and
            // ' in the value with entities.
            strResult = strResult + "<Data ss:Type=\"" + cType + "\">" + System.Security.SecurityElement.Escape(strValue) + "</Data>";

            // Tag starts as "", so new cells write no Comment; a whitespace-only tag writes none
            // either.
            if (Tag.Trim().Length > 0)
            {
                // Author is inserted as is inside the attribute.
                strResult = strResult + "<Comment ss:Author=\"" + Author + "\">";
                // Inside ss:Data the default namespace is switched to HTML 4.0, so B and Font are
                // read as HTML formatting; the html: prefix has to be declared on an enclosing
                // element.
                strResult = strResult + "<ss:Data xmlns=\"http://www.w3.org/TR/REC-html40\">";
                strResult = strResult + "<B>";
                // ColorTranslator.ToHtml turns TagFontColor into an HTML color string, and the tag
                // text is escaped the same way as the cell value.
                strResult = strResult + "<Font html:Size=\"" + TagFontSize + "\" html:Color=\"" + System.Drawing.ColorTranslator.ToHtml(TagFontColor) + "\">" + System.Security.SecurityElement.Escape(Tag) + "</Font>";
                strResult = strResult + "</B>";
                strResult = strResult + "</ss:Data>";
                strResult = strResult + "</Comment>";
            }

            // Every cell, even an empty one, gets a Data element before it is closed.
            strResult = strResult + "</Cell>";

            return strResult;
        }
    }

    /// <summary>
    /// 单元格定位
    /// </summary>
    public struct Location
    {
        /// <summary>
        /// 行号
        /// </summary>
        public int Row;

        /// <summary>
        /// 列号
        /// </summary>
        public int Column;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        public Location(int row, int column)
        {
            // Holds the 1-based row and column numbers as they appear in an R1C1 range such as
            // "R2C5".
            Row = row;
            Column = column;
        }
    }

    /// <summary>
    /// Excel录入值验证
    /// </summary>
    public class XmlValidation
    {
        /// <summary>
        /// Holds the XML character reference for a line feed. Subclasses put it into messages as
        /// text; ToString does not escape messages, so it reaches the output unchanged and becomes
        /// a line break when the XML is parsed.
        /// </summary>
        protected string enter = "&#10;";

        /// <summary>
        /// 验证类型
        /// </summary>
        public ValidationType Type;

        /// <summary>
        /// 范围
        /// </summary>
        public string Range = "";

        /// <summary>
        /// 值
        /// </summary>
        public string Value;

        /// <summary>
        /// 错误样式
        /// </summary>
        public string ErrorStyle;

        /// <summary>
        /// InputTitle
        /// </summary>
        public string InputTitle;

        /// <summary>
        /// 录入信息
        /// </summary>
        public string InputMessage;

        /// <summary>
        /// 错误标题
        /// </summary>
        public string ErrorTitle;

        /// <summary>
        /// 错误信息
        /// </summary>
        public string ErrorMessage;

        /// <summary>
        /// 是否允许空值
        /// </summary>
        public string UseBlank;

        /// <summary>
        /// 单元格的范围
        /// </summary>
        public string CellRangeList;

        /// <summary>
        /// 要隐藏的列表
        /// </summary>
        public string ComboHide;

        /// <summary>
        ///最小值
        /// </summary>
        public int MinValue
        {
            get
            {
                // The property and the public field share the same value.
                return iMinValue;
            }
            set
            {
                iMinValue = value;
            }
        }
        /// <summary>
        /// -65536 marks "no minimum": ToString writes Min only when the value is greater.
        /// </summary>
        public int iMinValue = -65536;

        /// <summary>
        /// 最大值
        /// </summary>
        public int MaxValue
        {
            get
            {
                // The property and the public field share the same value.
                return iMaxValue;
            }
            set
            {
                iMaxValue = value;
            }
        }

        /// <summary>
        /// -65536 marks "no maximum", in the same way as iMinValue.
        /// </summary>
        public int iMaxValue = -65536;

        /// <summary>
        /// 构造方法
        /// </summary>
        public XmlValidation()
        { }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="validationNode"></param>
        public XmlValidation(XmlNode validationNode)
        {
            // Fills the fields from the element's children; anything not present keeps its
            // initializer value or null.
            Initialization(validationNode);
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="validationNode"></param>
        protected void Initialization(XmlNode validationNode)
        {
            // Unknown child names are ignored, and a repeated child overwrites the earlier value.
            foreach (XmlNode child in validationNode.ChildNodes)
            {
                switch (child.Name)
                {
                    case "Range":
                        Range = child.InnerText;
                        break;
                    case "Type":
                        // Text that GetType does not recognise falls back to List.
                        Type = GetType(child.InnerText);
                        break;
                    case "UseBlank":
                        UseBlank = child.InnerText;
                        break;
                    case "CellRangeList":
                        CellRangeList = child.InnerText;
                        break;
                    case "ComboHide":
                        ComboHide = child.InnerText;
                        break;
                    case "Min":
                        // Min and Max must be integers or Convert.ToInt32 throws; a read value of
                        // -65536 or lower is not written again by ToString.
                        iMinValue = Convert.ToInt32(child.InnerText);
                        break;
                    case "Max":
                        iMaxValue = Convert.ToInt32(child.InnerText);
                        break;
                    case "Value":
                        // The quotes are stripped because ToString puts them back around Value:
                        // reading `"0,1"` stores 0,1, which writes back as `"0,1"`. Every quote in
                        // the text is removed, not only the outer pair.
                        Value = child.InnerText.Replace("\"", "");
                        break;
                    case "ErrorStyle":
                        ErrorStyle = child.InnerText;
                        break;
                    case "InputTitle":
                        InputTitle = child.InnerText;
                        break;
                    case "InputMessage":
                        InputMessage = child.InnerText;
                        break;
                    case "ErrorTitle":
                        ErrorTitle = child.InnerText;
                        break;
                    case "ErrorMessage":
                        ErrorMessage = child.InnerText;
                        break;
                }
            }
        }

        /// <summary>
        /// 解析Xml的Range属性
        /// </summary>
        /// <param name="strRange"></param>
        /// <returns></returns>
        protected Location GetLocation(string strRange)
        {
            // Expects the absolute form "R<row>C<col>" with one cell and no colon. For "R2C5":
            // IndexOf("C") is 2, so "R2" becomes row 2 and "5" becomes column 5. Relative forms
            // such as "R[1]C" do not parse as integers and throw.
            string strRow = strRange.Substring(0, strRange.IndexOf("C"));
            strRow = strRow.Substring(1);
            int iRow = Convert.ToInt32(strRow);
            string strColumn = strRange.Substring(strRange.IndexOf("C") + 1);
            int iColumn = Convert.ToInt32(strColumn);

            return new Location(iRow, iColumn);
        }

        /// <summary>
        /// GetType
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        protected ValidationType GetType(string type)
        {
            // Exact, case-sensitive match on the four names.
            switch (type)
            {
                case "TextLength":
                    return ValidationType.TextLength;
                case "List":
                    return ValidationType.List;
                case "Whole":
                    return ValidationType.Whole;
                case "Date":
                    return ValidationType.Date;
            }

            // Any other text, including an empty string, maps to List.
            return ValidationType.List;
        }

        /// <summary>
        /// 转化为字符串
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            string resultString = "";

            // Each element declares the excel namespace itself, so its children do not depend on
            // an outer declaration.
            resultString = "<DataValidation xmlns=\"urn:schemas-microsoft-com:office:excel\">";
            resultString = resultString + "<Range>" + Range + "</Range>";
            // Type is written as the ValidationType member name.
            resultString = resultString + "<Type>" + Type + "</Type>";

            // Three states: null writes nothing, "" writes the empty flag element `<UseBlank/>`,
            // and any other text becomes the element's content. The subclasses set "" when they
            // want the flag.
            if (UseBlank != null)
            {
                if (UseBlank.Length == 0)
                {
                    resultString += "<UseBlank/>";
                }
                else
                {
                    resultString = resultString + "<UseBlank>" + UseBlank + "</UseBlank>";
                }
            }

            // Same null / empty / text rule as UseBlank.
            if (CellRangeList != null)
            {
                if (CellRangeList.Length == 0)
                {
                    resultString += "<CellRangeList/>";
                }
                else
                {
                    resultString = resultString + "<CellRangeList>" + CellRangeList + "</CellRangeList>";
                }
            }

            // Same null / empty / text rule; no constructor in this file sets ComboHide, so it is
            // written only when it was read from XML.
            if (ComboHide != null)
            {
                if (ComboHide.Length == 0)
                {
                    resultString += "<ComboHide/>";
                }
                else
                {
                    resultString = resultString + "<ComboHide>" + ComboHide + "</ComboHide>";
                }
            }

            // Appending string.Empty makes null and "" compare the same way, so both skip the
            // element.
            if (Value + string.Empty != string.Empty)
            {
                // The value is wrapped in quotes, so "0,1" is written as `<Value>"0,1"</Value>`;
                // Initialization strips them again on reading.
                resultString = resultString + "<Value>\"" + Value + "\"</Value>";
            }

            if (ErrorStyle + string.Empty != string.Empty)
            {
                resultString = resultString + "<ErrorStyle>" + ErrorStyle + "</ErrorStyle>";
            }

            // The validators in this file that set a minimum use 1 (text length), -65535 or a
            // caller's value, all of which pass this check unless the caller passes -65536 or
            // lower.
            if (iMinValue > -65536)
            {
                resultString = resultString + "<Min>" + iMinValue + "</Min>";
            }

            if (iMaxValue > -65536)
            {
                resultString = resultString + "<Max>" + iMaxValue + "</Max>";
            }

            if (InputTitle + string.Empty != string.Empty)
            {
                // Newlines are turned into the same &#10; reference that "enter" holds, so
                // messages built with either form render line breaks alike.
                resultString = resultString + "<InputTitle>" + InputTitle.Replace("\n", "&#10;") + "</InputTitle>";
            }

            if (InputMessage + string.Empty != string.Empty)
            {
                // Same newline replacement as InputTitle.
                resultString = resultString + "<InputMessage>" + InputMessage.Replace("\n", "&#10;") + "</InputMessage>";
            }

            if (ErrorMessage + string.Empty != string.Empty)
            {
                // ErrorMessage is written before ErrorTitle.
                resultString = resultString + "<ErrorMessage>" + ErrorMessage.Replace("\n", "&#10;") + "</ErrorMessage>";
            }

            if (ErrorTitle + string.Empty != string.Empty)
            {
                // Same newline replacement as InputTitle.
                resultString = resultString + "<ErrorTitle>" + ErrorTitle.Replace("\n", "&#10;") + "</ErrorTitle>";
            }

            resultString += "</DataValidation>";

            return resultString;
        }
    }

    /// <summary>
    /// 标题验证器，允许为空且不能修改
    /// </summary>
    public class TitleValidation : XmlValidation
    {
        /// <summary>
        /// 列号
        /// </summary>
        public int ColumnNumber;

        /// <summary>
        /// 行号
        /// </summary>
        public int RowNumber = 1;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        /// <param name="value"></param>
        public TitleValidation(int columnNumber, string value)
        {
            // Builds a List validator whose only list entry is the title text, for row 1 of the
            // given column.
            ColumnNumber = columnNumber;
            Value = value;
            ErrorTitle = "录入错误";
            ErrorMessage = "您不能修改标题";
            Type = ValidationType.List;
            // "" makes ToString write the empty `<UseBlank/>` flag element.
            UseBlank = "";//允许空
            CellRangeList = "";
            ComboHide = "";
            // RowNumber still holds its initializer 1 here, so column 3 gives "R1C3".
            Range = "R" + RowNumber + "C" + ColumnNumber;
        }
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="rowNumber"></param>
        /// <param name="columnNumber"></param>
        /// <param name="value"></param>
        public TitleValidation(int rowNumber, int columnNumber, string value)
        {
            // Same setup as the two-argument constructor, except that the row comes from the
            // caller.
            RowNumber = rowNumber;
            ColumnNumber = columnNumber;
            Value = value;
            ErrorTitle = "录入错误";
            ErrorMessage = "您不能修改标题";
            Type = ValidationType.List;
            UseBlank = "";//允许空
            CellRangeList = "";
            ComboHide = "";
            // Row 4 and column 2 give "R4C2".
            Range = "R" + RowNumber + "C" + ColumnNumber;

        }

        /// <summary>
        /// Reads a single-cell range back into the row and column fields: "R3C4" sets RowNumber 3
        /// and ColumnNumber 4. A blank range changes nothing.
        /// </summary>
        private void SetRange(string range)
        {
            if (range.Trim().Length > 0)
            {
                Location location = GetLocation(range);
                RowNumber = location.Row;
                ColumnNumber = location.Column;
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="validationNode"></param>
        public TitleValidation(XmlNode validationNode)
        {
            // Only the base fields are filled; ColumnNumber keeps 0 and RowNumber keeps 1.
            Initialization(validationNode);
        }
    }

    /// <summary>
    /// 字符串验证器
    /// </summary>
    public class StringValidation : XmlValidation
    {
        /// <summary>
        /// 验证列号
        /// </summary>
        public int ColumnNumber;

        /// <summary>
        ///验证起初行号
        /// </summary>
        public int StartRowNumber = 2;

        /// <summary>
        /// 验证结束行号
        /// </summary>
        public int EndRowNumber = 65536;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        public StringValidation(int columnNumber, int maxLength)
        {
            // A TextLength rule with Min 1 and Max maxLength, so ToString writes both bounds.
            ColumnNumber = columnNumber;
            MinValue = 1;
            MaxValue = maxLength;
            ErrorTitle = "录入错误";
            // enter splits the message into two lines once the XML is parsed.
            ErrorMessage = "您录入为空," + enter + "或长度超过了" + maxLength;
            InputMessage = "必输项" + enter + maxLength + "个字符";
            InputTitle = "录入说明";
            Type = ValidationType.TextLength;
            // "" writes the `<UseBlank/>` flag element.
            UseBlank = "";//允许空
            // Covers one column from row 2, leaving row 1 for titles: column 4 gives
            // "R2C4:R65536C4".
            Range = "R" + StartRowNumber + "C" + ColumnNumber + ":R" + EndRowNumber + "C" + ColumnNumber;
        }

        /// <summary>
        /// Reads a two-part range back into the fields. The column comes from the first part only,
        /// and a range without exactly one colon changes nothing.
        /// </summary>
        private void SetRange(string range)
        {
            if (range.Trim().Length > 0)
            {
                string[] strLocations = range.Split(':');
                Location location;
                if (strLocations.Length == 2)
                {
                    location = GetLocation(strLocations[0]);
                    StartRowNumber = location.Row;
                    ColumnNumber = location.Column;

                    location = GetLocation(strLocations[1]);
                    EndRowNumber = location.Row;
                }
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="validationNode"></param>
        public StringValidation(XmlNode validationNode)
        {
            // Only the base fields are filled; ColumnNumber keeps 0 and the row span keeps 2 to
            // 65536.
            Initialization(validationNode);
        }
    }

    /// <summary>
    /// 布尔型验证器
    /// </summary>
    public class BoolValidation : XmlValidation
    {
        /// <summary>
        ///验证列号
        /// </summary>
        public int ColumnNumber;

        /// <summary>
        /// 验证起初行号
        /// </summary>
        public int StartRowNumber = 2;

        /// <summary>
        /// 验证结束行号
        /// </summary>
        public int EndRowNumber = 65536;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        public BoolValidation(int columnNumber)
        {
            // A List rule with the source "0,1", written as `<Value>"0,1"</Value>`.
            ColumnNumber = columnNumber;
            Type = ValidationType.List;
            InputMessage = "0-否" + enter + "1-是";
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            // UseBlank stays null here, so unlike StringValidation no `<UseBlank/>` element is
            // written, while CellRangeList "" writes `<CellRangeList/>`.
            CellRangeList = "";
            Value = "0,1";
            // Same column span as StringValidation, for example "R2C4:R65536C4" for column 4.
            Range = "R" + StartRowNumber + "C" + ColumnNumber + ":R" + EndRowNumber + "C" + ColumnNumber;

        }

        /// <summary>
        /// Reads a two-part range back into the fields, in the same way as
        /// StringValidation.SetRange.
        /// </summary>
        private void SetRange(string range)
        {
            if (range.Trim().Length > 0)
            {
                string[] strLocations = range.Split(':');
                Location location;
                if (strLocations.Length == 2)
                {
                    location = GetLocation(strLocations[0]);
                    StartRowNumber = location.Row;
                    ColumnNumber = location.Column;

                    location = GetLocation(strLocations[1]);
                    EndRowNumber = location.Row;
                }
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="validationNode"></param>
        public BoolValidation(XmlNode validationNode)
        {
            // Only the base fields are filled; ColumnNumber keeps 0 and the row span keeps 2 to
            // 65536.
            Initialization(validationNode);
        }
    }

    /// <summary>
    /// 枚举型验证器
    /// </summary>
    public class EnumValidation : XmlValidation
    {
        /// <summary>
        /// 验证列号
        /// </summary>
        public int ColumnNumber;

        /// <summary>
        ///验证起初行号
        /// </summary>
        public int StartRowNumber = 2;

        /// <summary>
        /// 验证结束行号
        /// </summary>
        public int EndRowNumber = 65536;


        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        public EnumValidation(int columnNumber, string sourceList)
        {
            // sourceList is used as the list source; without an error style no ErrorStyle element
            // is written.
            ColumnNumber = columnNumber;
            Value = sourceList;
            Type = ValidationType.List;
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            InputMessage = "必输项" + enter + "选择枚举";
            CellRangeList = "";
            // Same column span as the other column validators, starting at row 2.
            Range = "R" + StartRowNumber + "C" + ColumnNumber + ":R" + EndRowNumber + "C" + ColumnNumber;

        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        public EnumValidation(int columnNumber, string sourceList, ErrorStyleEnum errorStyle)
        {
            // The same setup as the two-argument constructor, with an optional error style.
            ColumnNumber = columnNumber;
            Value = sourceList;
            Type = ValidationType.List;
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            InputMessage = "必输项" + enter + "选择枚举";
            // Undefined leaves ErrorStyle null, so no ErrorStyle element is written.
            if (errorStyle != ErrorStyleEnum.Undefined)
            {
                // The enum member name is written as the element text.
                ErrorStyle = errorStyle.ToString();
                // For Info only the error message text changes; the input title and message are
                // set to the same text they already hold.
                if (errorStyle == ErrorStyleEnum.Info)
                {
                    ErrorTitle = "录入说明";
                    ErrorMessage = "录入为枚举中没有的项";
                    InputTitle = "录入说明";
                    InputMessage = "必输项" + enter + "选择枚举";
                }
            }
            CellRangeList = "";
            // Range is built after the style handling and does not depend on it.
            Range = "R" + StartRowNumber + "C" + ColumnNumber + ":R" + EndRowNumber + "C" + ColumnNumber;

        }

        /// <summary>
        /// Reads a two-part range back into the fields, in the same way as
        /// StringValidation.SetRange.
        /// </summary>
        private void SetRange(string range)
        {
            if (range.Trim().Length > 0)
            {
                string[] strLocations = range.Split(':');
                Location location;
                if (strLocations.Length == 2)
                {
                    location = GetLocation(strLocations[0]);
                    StartRowNumber = location.Row;
                    ColumnNumber = location.Column;

                    location = GetLocation(strLocations[1]);
                    EndRowNumber = location.Row;
                }
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="validationNode"></param>
        public EnumValidation(XmlNode validationNode)
        {
            // Only the base fields are filled; ColumnNumber keeps 0 and the row span keeps 2 to
            // 65536.
            Initialization(validationNode);
        }
    }

    /// <summary>
    /// 数字型验证器
    /// </summary>
    public class NumberValidation : XmlValidation
    {
        /// <summary>
        /// 验证列号
        /// </summary>
        public int ColumnNumber;


        /// <summary>
        /// 验证起初行号
        /// </summary>
        public int StartRowNumber = 2;


        /// <summary>
        /// 验证结束行号
        /// </summary>
        public int EndRowNumber = 65536;

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        public NumberValidation(int columnNumber, int minValue, int maxValue)
        {
            // A Whole rule with the caller's bounds; with (1, 100) the input message ends in
            // "1-100".
            ColumnNumber = columnNumber;
            MinValue = minValue;
            MaxValue = maxValue;
            Type = ValidationType.Whole;
            InputMessage = "数字项" + enter + "范围:" + minValue + "-" + maxValue;
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            // Same column span as the other column validators, starting at row 2.
            Range = "R" + StartRowNumber + "C" + ColumnNumber + ":R" + EndRowNumber + "C" + ColumnNumber;

        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="columnNumber"></param>
        public NumberValidation(int columnNumber)
        {
            // Bounds of -65535 and 65535 lie above the -65536 marker, so ToString writes both Min
            // and Max.
            ColumnNumber = columnNumber;
            MinValue = -65535;
            MaxValue = 65535;
            Type = ValidationType.Whole;
            InputMessage = "录入数值型";
            ErrorTitle = "录入错误";
            ErrorMessage = "录入不符合要求";
            InputTitle = "录入说明";
            Range = "R" + StartRowNumber + "C" + ColumnNumber + ":R" + EndRowNumber + "C" + ColumnNumber;

        }


        /// <summary>
        /// Reads a two-part range back into the fields, in the same way as
        /// StringValidation.SetRange.
        /// </summary>
        private void SetRange(string range)
        {
            if (range.Trim().Length > 0)
            {
                string[] strLocations = range.Split(':');
                Location location;
                if (strLocations.Length == 2)
                {
                    location = GetLocation(strLocations[0]);
                    StartRowNumber = location.Row;
                    ColumnNumber = location.Column;

                    location = GetLocation(strLocations[1]);
                    EndRowNumber = location.Row;
                }
            }
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="validationNode"></param>
        public NumberValidation(XmlNode validationNode)
        {
            // Only the base fields are filled; ColumnNumber keeps 0 and the row span keeps 2 to
            // 65536.
            Initialization(validationNode);
        }
    }
}
