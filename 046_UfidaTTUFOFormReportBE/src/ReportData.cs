/*
 * Reads, writes, caches, merges and checks the per-sheet XML cell data of form reports stored in
 * TUFO_ReportData, and answers related lookups for report lists, keyword periods, finance keys and
 * navigation trees. Update upserts each sheet DTO in one transaction and then replaces the cached
 * list for the report, while GetReportDataByReportId reads through the same cache, held by
 * FormReportCacheManager under cacheKey. ConvertToDataTable flattens sheet XML into row, col and
 * cell_Text rows; SumReportData groups these by report and sheet number and folds them pairwise
 * through Merger, and a private string path sums ReadFromXml structures into a new XML document.
 * CheckReportData keys cells spreadsheet-style, such as b3, substitutes them into the template's
 * check formulas and compares both sides. The rest builds SQL text, some parameterized and some
 * with literal values, and runs it through base class helpers such as GetData, Reader and Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Text;
using System.Web;
using System.Xml;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.Interface;
using Ufida.T.TUFO.FormReport.DTO;
using System.Text.RegularExpressions;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// ReportData的摘要说明
    /// </summary>
    [Serializable]
    public class ReportData : ReportBusinessEntity
    {
        /// <summary>
        /// Serves both as the key under which FormReportCacheManager keeps the Hashtable that maps
        /// a report ID to its list of sheet DTOs, and as the table name spliced into the generated
        /// SELECT, INSERT and UPDATE statements, so changing it changes both at once.
        /// </summary>
        public const string cacheKey = "TUFO_ReportData";

        private bool Create(ReportDataDTO _ReportDataDTO)
        {
            string _ID = string.Empty;
            return false;
        }

        /// <summary>
        /// Doubles every single quote so the value can sit between quotes in a SQL literal, e.g.
        /// O'Brien becomes O''Brien. No other character is altered. Null comes back as null, which
        /// string concatenation renders as nothing, giving an empty literal.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Builds the shared column list for reading TUFO_ReportData rows, with a leading space and
        /// no WHERE clause; the static SqlStringHelper and SumReportData append their own filter
        /// after it.
        /// </summary>
        private static string GetSelectSqlMain()
        {
            string strSql= string.Empty;

            System.Text.StringBuilder _StringBuider = new System.Text.StringBuilder();
            _StringBuider.Append(" Select ");
            _StringBuider.Append("ReportID");
            _StringBuider.Append(",");
            _StringBuider.Append("TemplateId");
            _StringBuider.Append(",");
            _StringBuider.Append("ReportData");
            _StringBuider.Append(",");
			_StringBuider.Append("TemplateChanged");
			_StringBuider.Append(",");
			_StringBuider.Append("UpdateID");
			_StringBuider.Append(",");
			_StringBuider.Append("Sheet");
			_StringBuider.Append(",");
            _StringBuider.Append("Cols");
            _StringBuider.Append(",");
            _StringBuider.Append("Rows");
            _StringBuider.Append(",");
            _StringBuider.Append("SheetName");
            _StringBuider.Append(" From ");
            _StringBuider.Append(cacheKey);
            return _StringBuider.ToString();
        }

        /// <summary>
        /// Flattens one sheet's XML into a table of row, col and cell_Text by letting
        /// DataSet.ReadXml infer a schema and then copying only those three columns into a fresh
        /// typed table. Returns null when the XML holds no cell elements. The input must not be
        /// null, and malformed XML surfaces as an exception from ReadXml, which the dictionary
        /// CombineData catches and logs.
        /// </summary>
        public DataTable ConvertToDataTable(string reportData)
        {
            DataSet _DataSet = new DataSet();
            DataTable _DataTable = new DataTable();
            XmlTextReader _XmlTextReader = null;
            // Ampersands are escaped before parsing so a bare & in cell text doesn't stop the
            // parser; an entity already present, such as &lt;, becomes &amp;lt; and so reads back
            // as literal text.
            reportData = reportData.Replace("&", "&amp;");
            // The whole document is lowercased, so element and attribute names are matched as
            // cell, row and col, and all cell text, headers included, comes back in lower case;
            // the label lookups in CreateDataDict and the formula keys in ToCheckThisFormula rely
            // on that.
            _XmlTextReader = new XmlTextReader(new System.IO.StringReader(reportData.ToLower()));
            // Clearing the resolver stops the reader from fetching external DTDs or entities that
            // the XML refers to.
            _XmlTextReader.XmlResolver = null;
            // Schema inference maps each cell element to a table named cell, its row and col
            // attributes to columns, and its text content to a column named cell_Text, which is
            // why that name is read below.
            _DataSet.ReadXml(_XmlTextReader);
            if (_DataSet.Tables.Contains("cell"))
            {
                _DataTable = new DataTable("cell");
                // Typed Int32 columns make row and col numeric, so the Compute and Select
                // expressions in Merger, GetReportDataByCode and CreateDataDict compare them as
                // integers; copying a non-numeric attribute into them throws.
                _DataTable.Columns.Add("row", System.Type.GetType("System.Int32"));
                _DataTable.Columns.Add("col", System.Type.GetType("System.Int32"));
                _DataTable.Columns.Add("cell_Text", System.Type.GetType("System.String"));
                foreach (DataRow dr in _DataSet.Tables["cell"].Rows)
                {
                    DataRow _Row = _DataTable.NewRow();
                    _Row["row"] = dr["row"];
                    _Row["col"] = dr["col"];
                    _Row["cell_Text"] = dr["cell_Text"];
                    _DataTable.Rows.Add(_Row);
                }
                _DataSet.Clear();
                return _DataTable;
            }
            else
            {
                return null;
            }

        }

        /// <summary>
        /// 合并
        /// </summary>
        /// <param name="_UFTable"></param>
        /// <returns>两两的三维hashtable</returns>
        private Dictionary<int, DataTable> CombineData(UFTable _UFTable, string[] reportID)
        {
            // Loads each sheet of every requested report into a sheet-number keyed dictionary,
            // picks the report with the most sheets holding data as the base, and folds the others
            // into it with ToCombineData, giving one merged table per sheet number shared by all
            // reports. Returns null when the input is null, when the query returned exactly one
            // row, when any sheet fails to parse, or when the base is missing; a null DataTable or
            // an empty ID array gives an empty dictionary.
            if (_UFTable == null)
            {
                return null;
            }
            Dictionary<string, System.Collections.Generic.Dictionary<int, System.Data.DataTable>> _TwoArrayHashTable =
                new Dictionary<string, System.Collections.Generic.Dictionary<int, System.Data.DataTable>>();
            string _MaximalOrderedId = string.Empty;
            Dictionary<int, DataTable> _ThreeArray;
            if (_UFTable.DataTable != null)
            {
                // A single row means one sheet of one report, so there is nothing to add together
                // and null is returned.
                if (_UFTable.DataTable.Rows.Count == 1)
                {
                    //只有一份表时，直接输出
                    return null;
                }
                else
                {
                    DataSet _dataSet = new DataSet();
                    Dictionary<int, DataTable> _innerHashTable = new Dictionary<int, DataTable>();
                    DataTable reportTable = new DataTable();
                    string innerReportID = string.Empty;
                    int maxRowCount = 0;
                    int curRowCount = 0;
                    DataSet dsData = new DataSet();
                    // The full result is walked once per requested ID, and IDs are compared
                    // case-insensitively; an ID listed twice makes the Add at the end of this loop
                    // throw, since the outer dictionary is keyed by ID.
                    for (int i = 0; i < reportID.Length; i++)
                    {
                        innerReportID = reportID[i];
                        _innerHashTable = new Dictionary<int, DataTable>();
                        curRowCount = 0;
                        foreach (DataRow dataRow in _UFTable.DataTable.Rows)
                        {
                            // Only rows whose ReportData is longer than one character are parsed;
                            // shorter values count as empty sheets and are neither stored nor
                            // counted.
                            if (string.Compare(dataRow["ReportID"].ToString(), innerReportID, StringComparison.OrdinalIgnoreCase) == 0
                                && dataRow["ReportData"].ToString().Length>1)
                            {
                                try
                                {
                                    reportTable = ConvertToDataTable(dataRow["ReportData"].ToString());
                                    if (reportTable != null)
                                    {
                                        // Each sheet number may appear once per report; a
                                        // duplicate makes Add throw, which the catch below turns
                                        // into a logged null result for the whole call.
                                        _innerHashTable.Add(Convert.ToInt32(dataRow["Sheet"]), reportTable);
                                    }
                                    // The counter grows even when the XML had no cell elements and
                                    // nothing was stored, so it counts sheets with data rather
                                    // than stored tables.
                                    curRowCount++;
                                }
                                catch (Exception ex)
                                {
                                    _dataSet.Clear();
                                    WiteLog(ex.ToString() + "\r\n At BE.ReportData.CombineData ");
                                    return null;
                                }
                                finally
                                {
                                    _dataSet.Clear();
                                }
                            }
                        }
                        // The greater-or-equal test sends ties to the later ID: with IDs r1 and r2
                        // each having two sheets, r2 becomes the base. When every report has zero
                        // sheets the last ID is chosen, so the base can be an empty dictionary.
                        if (curRowCount >= maxRowCount)//考虑到第一行不一定是合计行
                        {
                            maxRowCount = curRowCount;
                            _MaximalOrderedId = innerReportID;
                        }
                        _TwoArrayHashTable.Add(innerReportID, _innerHashTable);
                    }
                }
            }
            _ThreeArray = new Dictionary<int, DataTable>();
            Dictionary<int, DataSet> _CombineThreeArray = new Dictionary<int, DataSet>();
            if (_TwoArrayHashTable.Count > 0)
            {
                if (_TwoArrayHashTable.ContainsKey(_MaximalOrderedId))
                {
                    _ThreeArray = _TwoArrayHashTable[_MaximalOrderedId];
                }
                else
                {
                    return null;
                }
                // The other reports are merged into the running result in dictionary enumeration
                // order; because ToCombineData keeps only sheet numbers present on both sides, a
                // sheet missing from any one report drops out of the final result.
                foreach (KeyValuePair<string, Dictionary<int, DataTable>> kvp in _TwoArrayHashTable)
                {
                    if (string.Compare(kvp.Key, _MaximalOrderedId, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        _ThreeArray = ToCombineData(_ThreeArray, kvp.Value);
                    }
                }
            }
            return _ThreeArray;
        }

        /// <summary>
        /// Pairs the two reports' sheets by sheet number and merges each pair with Merger into a
        /// new dictionary. Sheets found on one side only are left out, and a null from a failed
        /// Merger is stored as that sheet's value.
        /// </summary>
        private Dictionary<int, DataTable> ToCombineData(Dictionary<int, DataTable> baseDict,
            Dictionary<int, DataTable> curDict)
        {
            DataTable _TempCombine = new DataTable();
            Dictionary<int, DataTable> _DictTempCombine = new Dictionary<int, DataTable>();
            foreach (KeyValuePair<int, DataTable> kvpBaseData in baseDict)
            {
                if (curDict.ContainsKey(kvpBaseData.Key))
                {
                    //结合数据
                    _TempCombine = Merger(kvpBaseData.Value, curDict[kvpBaseData.Key]);
                    _DictTempCombine.Add(kvpBaseData.Key, _TempCombine);
                }
            }
            return _DictTempCombine;
        }

        private DataTable Merger(DataTable firstTable, DataTable secondTable)
        {
            // Each extent stays 0 when a table has no rows, because Compute then returns DBNull,
            // whose string form is empty.
            int baseMaxRow = 0;
            int baseMaxCol = 0;
            int curMaxRow = 0;
            int curMaxCol = 0;
            if (firstTable.Compute("max(row)", string.Empty).ToString().Length > 0)
            {
                baseMaxRow = Convert.ToInt32(firstTable.Compute("max(row)", string.Empty));
            }
            if (firstTable.Compute("max(col)", string.Empty).ToString().Length > 0)
            {
                baseMaxCol = Convert.ToInt32(firstTable.Compute("max(col)", string.Empty));
            }
            if (secondTable.Compute("max(row)", string.Empty).ToString().Length > 0)
            {
                curMaxRow = Convert.ToInt32(secondTable.Compute("max(row)", string.Empty));
            }
            if (secondTable.Compute("max(col)", string.Empty).ToString().Length > 0)
            {
                curMaxCol = Convert.ToInt32(secondTable.Compute("max(col)", string.Empty));
            }
            int MaxRow = 0;
            int MaxCol = 0;
            // The merged grid covers the larger extent of the two tables in each direction, e.g. a
            // table reaching row 10, column 4 and one reaching row 12, column 3 give rows 1 to 12
            // and columns 1 to 4.
            MaxRow = baseMaxRow >= curMaxRow ? baseMaxRow : curMaxRow;
            MaxCol = baseMaxCol >= curMaxCol ? baseMaxCol : curMaxCol;
            // When either extent is zero the first table is returned as it is, so the result can
            // be the very instance that was passed in.
            if (MaxRow == 0 || MaxCol == 0) //无数据时直接返回首表
            {
                return firstTable;
            }
            // Clone copies only the schema, so the result starts empty and receives one row for
            // each position that either input fills.
            DataTable combineTable = firstTable.Clone();
            string tempCombineText = string.Empty;
            bool CombineEnabled = false;
            string firstText = string.Empty;
            string secondText = string.Empty;
            string StringOfFirstText = string.Empty;
            string StringOfSecondText = string.Empty;
            for (int row = 0; row <= MaxRow; row++)
            {
                for (int col = 0; col <= MaxCol; col++)
                {
                    tempCombineText = string.Empty;
                    // Row 0 and column 0 are skipped, so header cells are not carried into the
                    // merged table; only positions from 1,1 upward are combined.
                    if (row>0 && col>0)
                    {
                        StringOfFirstText = string.Empty;
                        StringOfSecondText = string.Empty;
                        try
                        {
                            DataRow _DataRow = combineTable.NewRow();
                            // Each position is looked up with a Select filter on both tables, so
                            // the cost is one pair of filter scans per grid position; only the
                            // first match is used, and index 2 is the cell_Text column.
                            DataRow[] tempBase = firstTable.Select(" row=" + row.ToString() + " and col=" + col.ToString() +
                                                                   string.Empty);
                            DataRow[] tempCur = secondTable.Select(" row=" + row.ToString() + " and col=" + col.ToString() +
                                                                   string.Empty);
                            if (tempBase.Length != 0 || tempCur.Length != 0)
                            {
                                if (tempBase.Length != 0)
                                {
                                    StringOfFirstText = tempBase[0][2].ToString();
                                }
                                if (tempCur.Length != 0)
                                {
                                    StringOfSecondText = tempCur[0][2].ToString();
                                }
                                CombineEnabled = false;
                                _DataRow["row"] = row;
                                _DataRow["col"] = col;
                                // This branch is taken when either side converts to a number other
                                // than zero. Both sides present: the numbers are added, text
                                // counting as 0. One side present: it is copied. Examples: 12 and
                                // 30 give 42; 12 and abc give 12; 0 and 5 give 5; a lone 7 stays
                                // 7.
                                if (this.IsCombineEnabled(StringOfFirstText,StringOfSecondText))
                                {
                                    if (StringOfFirstText.Length > 0 && StringOfSecondText.Length > 0)
                                    {
                                        //判断两边是否为公式，当是数据的情况下
                                        firstText = StringOfFirstText;
                                        secondText = StringOfSecondText;
                                        if (DataConvert(firstText) != 0 || DataConvert(secondText) != 0)
                                        {
                                            tempCombineText = (DataConvert(firstText) + DataConvert(secondText)).ToString();
                                        }
                                        else if (string.Compare(firstText, secondText, StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            tempCombineText = firstText;
                                        }
                                        else
                                        {
                                            tempCombineText = string.Empty;
                                        }
                                        CombineEnabled = true;
                                    }
                                    else if (StringOfFirstText.Length > 0)
                                    {
                                        tempCombineText = StringOfFirstText;
                                        CombineEnabled = true;
                                    }
                                    else if (StringOfSecondText.Length > 0)
                                    {
                                        tempCombineText = StringOfSecondText;
                                        CombineEnabled = true;
                                    }
                                    if (CombineEnabled)
                                    {
                                        _DataRow["cell_Text"] = Convert.ToString(tempCombineText);
                                        combineTable.Rows.Add(_DataRow);
                                    }
                                }
                                else
                                {
                                    // Neither side is a nonzero number: the {ufo} marker is
                                    // stripped and whitespace trimmed on both, then the first side
                                    // is kept with the marker put back, e.g. '{ufo} sum(a1)'
                                    // becomes '{ufo}sum(a1)'. The second side is used, without the
                                    // marker, only when the first is empty. Two zeros, 0 and 0,
                                    // land here and give {ufo}0, and two empty texts give the bare
                                    // marker.
                                    StringOfFirstText =StringOfFirstText.Replace("{ufo}",string.Empty).Trim();
                                    StringOfSecondText= StringOfSecondText.Replace("{ufo}", string.Empty).Trim();
                                    tempCombineText = "{ufo}" + StringOfFirstText;
                                    if (StringOfFirstText.Length == 0 && StringOfSecondText.Length > 0)
                                    {
                                        tempCombineText = StringOfSecondText;
                                    }
                                    _DataRow["cell_Text"] = tempCombineText;
                                    combineTable.Rows.Add(_DataRow);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // Any exception while building a position abandons the whole sheet:
                            // the message is logged and null returned, which ToCombineData then
                            // stores as that sheet's value.
                            BE.ReportBusinessEntity.WiteLog(e.Message + "\r\nBE.ReportData.Merger");
                            return null;
                        }
                    }
                }
            }
            return combineTable;
        }

        /// <summary>
        /// True when either text converts through DataConvert to a number other than zero; empty,
        /// non-numeric and zero-valued texts all count as zero here.
        /// </summary>
        private bool IsCombineEnabled(string first, string second)
        {
            if (DataConvert(first) != 0 || DataConvert(second) != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private double DataConvert(string val)
        {
            if (val.Length > 0)
            {
                if (IsNumber(val))
                {
                    return Convert.ToDouble(val);
                }
                else
                {
                    return 0.0;
                }
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Collects the ReportData XML of every row longer than one character, parses each through
        /// ConvertReportData, and sums them with the list-based ToCombineData into one new XML
        /// document. Returns an empty string for a null input, a result with exactly one row, or
        /// when nothing parsed. Unlike the dictionary overload it ignores report IDs and sheet
        /// numbers, and each row's document is read as a single set of cells.
        /// </summary>
        private string CombineData(UFTable _UFTable)
        {
            if (_UFTable == null)
            {
                return string.Empty;
            }
            List<string> _Collection = new List<string>();
            if (_UFTable.DataTable != null)
            {
                if (_UFTable.DataTable.Rows.Count == 1)
                {
                    //只有一份表时，直接输出
                    return string.Empty;
                }
                else
                {
                    foreach (DataRow dataRow in _UFTable.DataTable.Rows)
                    {
                        if (dataRow["ReportData"].ToString().Length > 1)
                        {
                            _Collection.Add(dataRow["ReportData"].ToString());
                        }
                    }
                }
            }
            List<CollectionStruct> _List = new List<CollectionStruct>();
            if (_Collection.Count > 0)
            {
               _List= ConvertReportData(_Collection);
            }
            if (_List.Count > 0)
            {
                return ToCombineData(_List);
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Folds every parsed table after the first into a running accumulator with PlusData,
        /// passing whichever holds more cells as the receiving side, so cells present only in the
        /// smaller one are lost at that step. Names are Table1, Table2 and so on, so only the first
        /// entry matches baseStructName and serves as the starting value.
        /// </summary>
        private string ToCombineData(List<CollectionStruct> List)
        {
            CollectionStruct _CollectionStruct = new CollectionStruct();
            _CollectionStruct = List[0];
            string baseStructName = _CollectionStruct.StructName;
            foreach (CollectionStruct _CollectionStructTemp in List)
            {
                if (_CollectionStructTemp.StructName != baseStructName)
                {
                    if (_CollectionStruct.StructList.Count < _CollectionStructTemp.StructList.Count)
                    {
                        _CollectionStruct = this.PlusData(_CollectionStructTemp, _CollectionStruct);
                    }
                    else
                    {
                        _CollectionStruct = this.PlusData(_CollectionStruct, _CollectionStructTemp);
                    }
                }
            }
            System.Text.StringBuilder _StringBuilder = new StringBuilder();
            _StringBuilder.Append("<?xml version=\"1.0\" encoding=\"gb2312\"?>").Append("\r\n");
            _StringBuilder.Append("<ReportModel>").Append("\r\n");
            _StringBuilder.Append("<Sheet Index=\"0\" >").Append("\r\n");
            // The extent is known only after the cells are walked, so placeholders are written now
            // and substituted in the returned text.
            _StringBuilder.Append("<Total rows=\"$rows$\" cols=\"$cols$\"  ></Total>").Append("\r\n");
            // maxRow and maxCol cover every cell of the accumulator, including those left out of
            // the output below, so the declared extent can exceed the cells written.
            int maxRow = 0;
            int maxCol = 0;
            foreach (KeyValuePair<string, ReportDataStruct> data in _CollectionStruct.StructList)
            {
                if (maxCol < data.Value.col)
                {
                    maxCol = data.Value.col;
                }
                if (maxRow < data.Value.row)
                {
                    maxRow = data.Value.row;
                }
                if (data.Value.value.Length > 0)
                {
                    // Only non-empty numeric values are written; text cells and cells cleared by
                    // PlusData are left out of the output.
                    if (this.IsNumber(data.Value.value))
                    {
                        _StringBuilder.Append("<cell row=\"" + data.Value.row.ToString() + "\" col=\"" + data.Value.col.ToString() + "\">"
                            + data.Value.value + "</cell>").Append("\r\n");
                    }
                }
            }

            _StringBuilder.Append("</Sheet>").Append("\r\n");
            _StringBuilder.Append("</ReportModel>").Append("\r\n");
            return _StringBuilder.ToString().Replace("$rows$",maxRow.ToString()).Replace("$cols$",maxCol.ToString());
        }

        /// <summary>
        /// Adds second into first cell by cell and returns first, whose cell objects are rewritten
        /// in place. Cells are paired by their R{row},{col} key, and only cells with row and column
        /// above 0 and non-empty text are touched; header cells keep their text.
        /// </summary>
        private CollectionStruct PlusData(CollectionStruct first, CollectionStruct second)
        {
            foreach (KeyValuePair<string, ReportDataStruct> dataBase in first.StructList)
            {
                if (dataBase.Value.value.Length > 0 && dataBase.Value.row > 0 && dataBase.Value.col > 0)
                {
                    // Numeric cell: a numeric partner is added, e.g. 10 and 5.5 give 15.5; a
                    // partner that IsNumber rejects clears the cell only when it has text; a
                    // missing partner leaves the value unchanged. A cell whose own text is not
                    // numeric ends up cleared.
                    if (this.IsNumber(dataBase.Value.value))
                    {
                        if (second.StructList.ContainsKey(dataBase.Key))
                        {
                            if (this.IsNumber(second.StructList[dataBase.Key].value))
                            {
                                first.StructList[dataBase.Key].value = Convert.ToString(
                                    Convert.ToDouble(dataBase.Value.value)
                                    + Convert.ToDouble(second.StructList[dataBase.Key].value));
                            }
                            else
                            {
                                if (second.StructList[dataBase.Key].value.Length > 0)
                                {
                                    first.StructList[dataBase.Key].value = string.Empty;
                                }
                            }
                        }
                    }
                    else
                    {
                        if (dataBase.Value.value.Length == 0)
                        {
                            if (second.StructList.ContainsKey(dataBase.Key))
                            {
                                if (this.IsNumber(second.StructList[dataBase.Key].value))
                                {
                                    first.StructList[dataBase.Key].value = second.StructList[dataBase.Key].value;
                                }
                                else
                                {
                                    first.StructList[dataBase.Key].value = string.Empty;
                                }
                            }
                        }
                        else
                        {
                            first.StructList[dataBase.Key].value = string.Empty;
                        }
                    }
                }
            }
            return first;
        }

        

        /// <summary>
        /// Parses each XML string with ReadFromXml and names the successes Table1, Table2 and so on
        /// in input order; a string that fails is skipped without using up a number, so names stay
        /// consecutive.
        /// </summary>
        private List<CollectionStruct> ConvertReportData(List<string> dataList)
        {
            CollectionStruct _CollectionStruct = null;
            List<CollectionStruct> _List = new List<CollectionStruct>();
            int i = 1;
            foreach (string s in dataList)
            {
                _CollectionStruct = new CollectionStruct();
                _CollectionStruct = this.ReadFromXml(s);
                if (_CollectionStruct != null)
                {
                    _CollectionStruct.StructName = "Table" + i.ToString();
                    _List.Add(_CollectionStruct);
                    i++;
                }
            }
            return _List;
        }

        /// <summary>
        /// Reads every cell element under any sheet element of the root into one CollectionStruct
        /// after lowercasing the whole text. Cells lacking a row or col attribute are skipped. A
        /// non-integer coordinate, or two cells at the same position across sheets, makes the inner
        /// catch log and return null, as does malformed XML. A root with no children gives an
        /// empty, non-null struct that still counts as a table.
        /// </summary>
        private CollectionStruct ReadFromXml(string xmlData)
        {
            CollectionStruct _CollectionStruct = new CollectionStruct();
            try
            {
                ReportDataStruct _ReportDataStruct = null;
                xmlData = xmlData.ToLower();
                XmlDocument _XmlDocument = new XmlDocument();
                _XmlDocument.XmlResolver = null;
                _XmlDocument.LoadXml(xmlData);

                XmlElement _RootElement = _XmlDocument.DocumentElement;
                if (_RootElement.ChildNodes.Count > 0)
                {
                    Dictionary<int, string> rows = new Dictionary<int, string>();

                    foreach (XmlNode subNode in _RootElement.SelectNodes("sheet/cell"))
                    {
                        if ((subNode.Attributes["row"]) != null && (subNode.Attributes["col"]) != null)
                        {
                            try
                            {
                                _ReportDataStruct = new ReportDataStruct();
                                _ReportDataStruct.row = Convert.ToInt32(subNode.Attributes["row"].Value);
                                _ReportDataStruct.col = Convert.ToInt32(subNode.Attributes["col"].Value);
                                // InnerText is already lowercased and may be any text; PlusData
                                // and ToCombineData decide later whether it is numeric.
                                _ReportDataStruct.value = subNode.InnerText;
                                _CollectionStruct.Add(_ReportDataStruct);
                            }
                            catch (Exception e)
                            {
                                WiteLog(e.ToString() + " at BE.ReportData.ReadFromXml");
                                return null;
                            }
                        }
                    }
                }
            }
            catch (XmlException xe)
            {
                WiteLog(xe.ToString() + " at BE.ReportData.ReadFromXml");
                return null;
            }
            return _CollectionStruct;
        }

        /// <summary>
        /// Maps each child's Index attribute to the text of its first child when that child is
        /// named data, or to an empty string otherwise. Children without an Index attribute are
        /// skipped and a null node gives an empty map. The attribute name is matched
        /// case-sensitively, each indexed child must have at least one child node, and a repeated
        /// Index makes Add throw.
        /// </summary>
        private Dictionary<int, string> GetSubData(XmlNode subNode)
        {
            if (subNode == null)
            {
                return new Dictionary<int, string>();
            }
            Dictionary<int, string> returnDict = new Dictionary<int, string>(subNode.ChildNodes.Count);
            foreach (XmlNode node in subNode)
            {
                string tempName = string.Empty;
                int tempIndex = 0;
                if ((node.Attributes["Index"]) != null)
                {
                    tempIndex = Convert.ToInt32(node.Attributes["Index"].Value);
                    if (node.ChildNodes[0].Name.ToLower() == "data")
                    {
                        tempName = node.ChildNodes[0].InnerText;
                    }
                    returnDict.Add(tempIndex, tempName);
                }
            }
            return returnDict;
        }

        /// <summary>
        /// Replaces or inserts the list for one report ID in the given table; the table is changed
        /// in place and nothing is written back to the cache here.
        /// </summary>
        private void Updater(Hashtable _HashTable, List<ReportDataDTO> reportDataDTOList, string reportID)
        {
            if (_HashTable.Contains(reportID))
            {
                _HashTable[reportID] = reportDataDTOList;
            }
            else
            {
                _HashTable.Add(reportID, reportDataDTOList);
            }
        }

        /// <summary>
        /// Reads the cached table, updates the entry for reportID through Updater, then hands the
        /// table back to FormReportCacheManager.Update under cacheKey. The whole list goes under
        /// one ID, so callers pass the sheets of a single report.
        /// </summary>
        internal void UpdateCahce(List<ReportDataDTO> _List, string reportID)
        {
            Hashtable _HashTable = FormReportCacheManager.GetData(ReportData.cacheKey);
            Updater(_HashTable, _List, reportID);
            FormReportCacheManager.Update(ReportData.cacheKey, _HashTable);
        }

        /// <summary>
        /// Writes each DTO as an upsert keyed by ReportID and Sheet inside one transaction, then
        /// refreshes the cache with the whole list under the first DTO's ReportID. A null or empty
        /// list returns false without touching the database. A statement that affects fewer than
        /// one row, or any exception, rolls back all earlier statements and returns false; on
        /// success the return value reflects the row count of the last statement.
        /// </summary>
        public bool Update(List<Ufida.T.TUFO.FormReport.DTO.ReportDataDTO> reportDataDTOList)
        {
            if (reportDataDTOList == null)
            {
                return false;
            }
            if (reportDataDTOList.Count < 1)
            {
                return false;
            }
            int Result = -1;
            string strSql = string.Empty;
            StringBuilder _StringBuilder = new StringBuilder();
            if (reportDataDTOList.Count > 0)
            {
                DBSession command = ReportBusinessEntity.Command;
                try
                {
                    command.beginTransaction();
                    foreach (ReportDataDTO _ReportDataDTO in reportDataDTOList)
                    {
                        // The builder is reset for each DTO so one upsert batch is sent per sheet;
                        // its IF NOT EXISTS test and the WHERE clause of the UPDATE both use the
                        // @ReportID and @Sheet parameters built below.
                        _StringBuilder.Length = 0;
                        _StringBuilder.Append(
                           " If Not Exists(Select ReportID From TUFO_ReportData Where ReportID= @ReportID And Sheet= @Sheet)\r\n  Begin \r\n")
.Append(this.SqlStringHelper(ReportBusinessEntity.BEOperateType.Create, _ReportDataDTO)).Append("\r\n")
.Append("End \r\n Else \r\n Begin\r\n")
.Append(this.SqlStringHelper(ReportBusinessEntity.BEOperateType.Update, _ReportDataDTO)).Append("\r\n")
.Append("End \r\n");
                        strSql = _StringBuilder.ToString();
                        {
                            // A fresh parameter array is built for each DTO; its nine names match
                            // the nine placeholders in the INSERT and UPDATE texts from
                            // SqlStringHelper.
                            SqlParameter[] _SqlParameter = CreateSqlParameter(_ReportDataDTO);
                            Result = command.executeNonQuery(strSql, _SqlParameter);
                            // The batch runs either the INSERT or the UPDATE, so a sheet written
                            // normally reports one row; fewer abandons the whole transaction,
                            // including sheets already written in it.
                            if (Result < 1)
                            {
                                command.rollback();
                                WiteLog("update ReportData error at BE.ReportData.Update");
                                command.Command.Parameters.Clear();
                                Result = -1;
                                command.close();
                                return false;
                            }
                        }
                    }
                    // The cache is refreshed only after the commit, so a rolled-back write never
                    // reaches it.
                    command.commit();
                    UpdateCahce(reportDataDTOList, reportDataDTOList[0].ReportID);
                }
                catch
                {
                    command.rollback();
                    WiteLog("update ReportData error at BE.ReportData.Update");
                    command.Command.Parameters.Clear();
                    Result = -1;
                    command.close();
                    return false;
                }
                finally
                {
                    // The finally block runs on every exit, including the early returns, so
                    // parameters are cleared and the session closed on each path.
                    command.Command.Parameters.Clear();
                    command.close();
                }
            }
            if (Result > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the nine named parameters shared by the INSERT and UPDATE texts. SqlClient binds
        /// them by name, so their order in the array doesn't matter. TemplateChanged, Cols and Rows
        /// go through Convert.ToInt32, and TemplateId and UpdateID through Convert.ToString.
        /// </summary>
        public SqlParameter[] CreateSqlParameter(ReportDataDTO _ReportDataDTO)
        {
            int i = 9;//为特定语句参数的个数
            SqlParameter[] _SqlParameter = new SqlParameter[i];
            _SqlParameter[0] = new SqlParameter("@ReportData", SqlDbType.NText);
            _SqlParameter[0].Value = _ReportDataDTO.ReportData;
            _SqlParameter[1] = new SqlParameter("@ReportID", SqlDbType.NVarChar);
            _SqlParameter[1].Value = _ReportDataDTO.ReportID;
            _SqlParameter[2] = new SqlParameter("@Sheet", SqlDbType.Int);
            _SqlParameter[2].Value = _ReportDataDTO.Sheet;
            _SqlParameter[3] = new SqlParameter("@SheetName", SqlDbType.NVarChar);
            _SqlParameter[3].Value = _ReportDataDTO.SheetName;
            _SqlParameter[4] = new SqlParameter("@TemplateChanged", SqlDbType.Int);
            _SqlParameter[4].Value = Convert.ToInt32(_ReportDataDTO.TemplateChanged);
            _SqlParameter[5] = new SqlParameter("@TemplateId", SqlDbType.NVarChar);
            _SqlParameter[5].Value = Convert.ToString(_ReportDataDTO.TemplateId);
            _SqlParameter[6] = new SqlParameter("@UpdateID", SqlDbType.NVarChar);
            _SqlParameter[6].Value = Convert.ToString(_ReportDataDTO.UpdateID);
            _SqlParameter[7] = new SqlParameter("@Cols", SqlDbType.Int);
            _SqlParameter[7].Value = Convert.ToInt32(_ReportDataDTO.Cols);
            _SqlParameter[8] = new SqlParameter("@Rows", SqlDbType.Int);
            _SqlParameter[8].Value = Convert.ToInt32(_ReportDataDTO.Rows);
            return _SqlParameter;
        }

        public bool onCreate(ReportDataDTO _ReportDataDTO)
        {
            if (this.BeChanged(_ReportDataDTO))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public bool BeChanged(ReportDataDTO _ReportDataDTO)
        {
            return false;
        }

        /// <summary>
        /// Reads TemplateChanged from the first TUFO_ReportData row returned for the report, which
        /// may be any of its sheets, and casts the integer to TemplateChangeFlagDTO. When no row
        /// exists or the query fails, the error is logged and the value stays 0, so callers receive
        /// the enum value 0. The reader is closed in finally on every path.
        /// </summary>
        public TemplateChangeFlagDTO GetTemplateChangeFlag(object reportID)
        {
            int rtnValue = 0;
            string strSql = " Select TemplateChanged From TUFO_ReportData Where ReportID=N'" + EscapeSqlValue(reportID.ToString()) + "'";
            DbDataReader _DbDataReader = null;
            try
            {
                _DbDataReader = this.Reader(strSql);
                if (_DbDataReader != null && _DbDataReader.Read())
                {
                    rtnValue = Convert.ToInt32(_DbDataReader["TemplateChanged"]);
                }
            }
            catch (Exception ex)
            {
                WiteLog("BE.ReportData.etTemplateChangeFlag Has Exception :" + ex.Message);
            }
            finally
            {
                if (_DbDataReader != null)
                {
                    _DbDataReader.Close();
                }
            }
            return (TemplateChangeFlagDTO)rtnValue;
        }

        /// <summary>
        /// Sets the flag on every sheet row of the report at once, writing the enum's integer value
        /// into the SQL text, and reports success when the base Update helper returns a count above
        /// 0; a report with no rows gives false.
        /// </summary>
        public bool ChangeTemplateFlag(object reportID, TemplateChangeFlagDTO _TemplateFlagDTO)
        {
            string strSql = " Update TUFO_ReportData Set TemplateChanged=" + Convert.ToInt32(_TemplateFlagDTO) + " Where ReportID=N'" + EscapeSqlValue(reportID != null ? reportID.ToString() : null) + "'";
            int value = this.Update(strSql);
            if (value <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Read-through cache: a hit returns the stored list without copying it here; a miss
        /// queries all sheets of the report, caches a non-empty result and returns it. Empty
        /// results are not cached, so a report without rows is queried again on every call and
        /// receives a new empty list.
        /// </summary>
        public List<ReportDataDTO> GetReportDataByReportId(object reportID)
        {
            Hashtable hashTable = FormReportCacheManager.GetData(ReportData.cacheKey);
            // The cache key is the ID's ToString form and Hashtable keys compare case-sensitively,
            // so IDs differing only in case address separate entries.
            string key = reportID.ToString();
            if (hashTable.Contains(key))
            {
                List<ReportDataDTO> rtn1 = new List<ReportDataDTO>();            
                return (List<ReportDataDTO>)hashTable[key];
            }
            else
            {
                List<ReportDataDTO> _List= FormReportAdapter<ReportDataDTO>.AdaptToList(GetData(SqlStringHelper(reportID,ReportBusinessEntity.BEOperateType.Select)));
                if (_List.Count > 0)
                {
                    hashTable.Add(key, _List);
                    FormReportCacheManager.Update(ReportData.cacheKey, hashTable);
                    return _List;
                }
                else
                {
                    return new List<ReportDataDTO>();
                }
            }
        }

        /// <summary>
        /// Builds a DELETE or a SELECT of all sheets of one report, with the ID quoted as a Unicode
        /// literal through EscapeSqlValue; any other operation type yields an empty string.
        /// </summary>
        public static string SqlStringHelper(object reportID,BEOperateType _BEOperateType)
        {
            string rtn = string.Empty;
            switch (_BEOperateType)
            {
				case BEOperateType.Delete: rtn =  "Delete From TUFO_ReportData Where ReportID=N'" + EscapeSqlValue(Convert.ToString(reportID)) + "'"; break;
                case BEOperateType.Select: rtn = ReportData.GetSelectSqlMain() + " Where ReportID=N'" + EscapeSqlValue(Convert.ToString(reportID)) + "'"; break;
             }
            return rtn;
        }

        /// <summary>
        /// Produces the parameterized INSERT or UPDATE text used inside Update's upsert batch. The
        /// UPDATE sets all nine columns, including the ReportID and Sheet it filters on, to the
        /// same parameter values. Delete and any other type yield an empty string.
        /// </summary>
        public string SqlStringHelper(BEOperateType _BEOperateType, ReportDataDTO _ReportDataDTO)
        {
            string rtn = string.Empty;
            System.Text.StringBuilder _StringBuider = new StringBuilder();
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    _StringBuider.Append("Insert Into ");
                    _StringBuider.Append(ReportData.cacheKey);
                    _StringBuider.Append(" ( ");
                    _StringBuider.Append("ReportID");
                    _StringBuider.Append(",");
                    _StringBuider.Append("TemplateId");
                    _StringBuider.Append(",");
                    _StringBuider.Append("ReportData");
                    _StringBuider.Append(",");
                    _StringBuider.Append("TemplateChanged");
                    _StringBuider.Append(",");
                    _StringBuider.Append("UpdateID");
                    _StringBuider.Append(",");
                    _StringBuider.Append("Sheet");
                    _StringBuider.Append(",");
                    _StringBuider.Append("SheetName");
                    _StringBuider.Append(",");
                    _StringBuider.Append("Cols");
                    _StringBuider.Append(",");
                    _StringBuider.Append("Rows");
                    _StringBuider.Append(" ) ");
                    _StringBuider.Append(" Values( ");
                    _StringBuider.Append("@ReportID");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@TemplateId");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@ReportData");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@TemplateChanged");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@UpdateID");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@Sheet");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@SheetName");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@Cols");
                    _StringBuider.Append(",");
                    _StringBuider.Append("@Rows");
                    _StringBuider.Append(") ");
                    rtn = _StringBuider.ToString(); break;
                case BEOperateType.Update:
                    _StringBuider.Append("Update ");
                    _StringBuider.Append(ReportData.cacheKey);
                    _StringBuider.Append(" Set ");
                    _StringBuider.Append("ReportID");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@ReportID");
                    _StringBuider.Append(",");
                    _StringBuider.Append("TemplateId");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@TemplateId");
                    _StringBuider.Append(",");
                    _StringBuider.Append("ReportData");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@ReportData");
                    _StringBuider.Append(",");
                    _StringBuider.Append("TemplateChanged");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@TemplateChanged");
                    _StringBuider.Append(",");
                    _StringBuider.Append("UpdateID");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@UpdateID");
                    _StringBuider.Append(",");
                    _StringBuider.Append("Sheet");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@Sheet");
                    _StringBuider.Append(",");
                    _StringBuider.Append("SheetName");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@SheetName");
                    _StringBuider.Append(",");
                    _StringBuider.Append("Cols");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@Cols");
                    _StringBuider.Append(",");
                    _StringBuider.Append("Rows");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@Rows");
                    _StringBuider.Append(" Where ");
                    _StringBuider.Append("ReportID");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@ReportID");
                    _StringBuider.Append(" And ");
                    _StringBuider.Append("Sheet");
                    _StringBuider.Append("=");
                    _StringBuider.Append("@Sheet");
                    rtn = _StringBuider.ToString(); break;
                case BEOperateType.Delete: break;
            }
            return rtn;
        }

        /// <summary>
        /// Returns one cell's text from the first sheet of the report with the given code,
        /// addressed spreadsheet-style. The code must match exactly one report. The letters are
        /// matched against the header texts in row 0 to find the column number: C5 finds the row-0
        /// cell whose text is c, say at column 3, then returns the text at row 5, column 3. Any
        /// miss along the way returns an empty string.
        /// </summary>
        public string GetReportDataByCode(string reportCode, string cell)
        {
            ReportBasic _ReportBasic = new ReportBasic();
            List<ReportBasicDTO> _List = _ReportBasic.GetReportBasicByCode(reportCode);
            if (_List.Count > 1 || _List.Count < 1)
            {
                return string.Empty;
            }
            string reportID = _List[0].ReportID;
            List<ReportDataDTO> innerList = this.GetReportDataByReportId(reportID);
            string reportDataStr = string.Empty;
            string Row = string.Empty;
            string Col = string.Empty;
            if (innerList.Count > 0)
            {
                DataTable dt = ConvertToDataTable(innerList[0].ReportData);
                if (dt == null)
                {
                    return string.Empty;
                }
                Analyse(cell, ref Row, ref Col);
                // Header text was lowercased by ConvertToDataTable while Col keeps the caller's
                // case; the match still holds because DataTable string comparisons ignore case
                // unless CaseSensitive is set. Index 1 of the matched row is its col value.
                DataRow[] rows = dt.Select(" row='0' and cell_Text='"+Col+"'");
                if (rows.Length != 0)
                {
                    Col = rows[0][1].ToString();
                }
                else
                {
                    return string.Empty;
                }
                DataRow[] cols = dt.Select(" row='" + Row + "' and col='"+Col+"'");
                if (cols.Length != 0)
                {
                    return cols[0][2].ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
            else
            { 
                return string.Empty ; 
            }
        }

        /// <summary>
        /// Splits a reference such as AB12 into col AB and row 12 by appending to the ref
        /// arguments, which callers start empty. Letters count only before the first digit; a
        /// letter after a digit, as in A1B, empties both and stops. Any other character is ignored,
        /// so $B$7 gives B and 7.
        /// </summary>
        private void Analyse(string parameter, ref string row, ref string col)
        {
            char tempChar;
            int TempIntOne = 1;
            for (int i = 0, iCount = parameter.Length; i < iCount; i++)
            {
                tempChar = parameter[i];
                if (char.IsLetter(tempChar))
                {
                    if (TempIntOne == 1)
                    {
                        col = col + tempChar.ToString();
                    }
                    else
                    {
                        row = string.Empty;
                        col = string.Empty;
                        return;
                    }
                }
                else if (char.IsDigit(tempChar))
                {
                    row = row + tempChar.ToString();
                    TempIntOne = 2;
                }
            }
        }

        /// <summary>
        /// 根据模板编码和关键字信息取得报表数据
        /// </summary>
        /// <param name="templateCode"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <param name="cell"></param>
        /// <returns></returns>
        public string GetReportDataByTemplateCode(string templateCode, string year,string month,string cell,string deptName,string Acc_Num="")
        {
            // Wraps year, month and department name as keyword values under KeyYear, KeyMonth and
            // KeyDeptName and delegates to the dictionary overload.
            Dictionary<string, ReportKeyWordsDataDTO> dict = new Dictionary<string, ReportKeyWordsDataDTO>();
            ReportKeyWordsDataDTO _ReportKeyWordsDataDTO = new ReportKeyWordsDataDTO();
            _ReportKeyWordsDataDTO.KeyValue = year;
            dict.Add("KeyYear", _ReportKeyWordsDataDTO);
            _ReportKeyWordsDataDTO = new ReportKeyWordsDataDTO();
            _ReportKeyWordsDataDTO.KeyValue = month;
            dict.Add("KeyMonth",_ReportKeyWordsDataDTO);
            _ReportKeyWordsDataDTO = new ReportKeyWordsDataDTO();
            _ReportKeyWordsDataDTO.KeyValue = deptName;
            dict.Add("KeyDeptName",_ReportKeyWordsDataDTO);
            return GetReportDataByTemplateCode(templateCode, cell, dict);
        }

        /// <summary>
        /// Resolves the template by code, selects reports of that template whose IDs fall in the
        /// keyword query from CreateKeyQueryContainEmpty, and reads the requested cell from the
        /// first such report through GetReportDataByCode. Returns an empty string when the template
        /// or a report is missing. The text from CreateKeyQueryContainEmpty is placed inside an IN
        /// list, so it must form a valid subquery or value list.
        /// </summary>
        public string GetReportDataByTemplateCode(string templateCode, string cell,Dictionary<string,ReportKeyWordsDataDTO> dict)
        {
            ReportTemplateBasicDTO _ReportTemplateBasicDTO = new ReportTemplateBasic().GetTemplateBasicByCode(templateCode);
            if (_ReportTemplateBasicDTO == null)
            {
                return string.Empty;
            }
            string templateId = _ReportTemplateBasicDTO.TemplateID;
            string rptID = new ReportKeyWordsData().CreateKeyQueryContainEmpty(dict);
            string strSql = ReportBasic.GetSelectSqlMain() + " where  TemplateId=N'" + templateId + "' and ID in( " + rptID + " ) ";
            ReportBasicDTO _ReportBasicDTO = new ReportBasicDTO();
            List<ReportBasicDTO> arr = FormReportAdapter<ReportBasicDTO>.AdaptToList(GetData(strSql));
            if (arr.Count > 0)
            {
                _ReportBasicDTO = arr[0];
                //根据报表编号得到相应单元格的值即可
                return this.GetReportDataByCode(_ReportBasicDTO.ReportCode, cell);
            }
            else
            {
                return string.Empty;
            }
        }


        /// <summary>
        /// 根据多个报表ID汇总相应的报表数据
        /// </summary>
        /// <param name="reportID"></param>
        /// <returns></returns>
        public Dictionary<int, DataTable> SumReportData(string[] reportID)
        {
            // Builds a quoted, comma-separated ID list from the non-empty entries, e.g. a, empty,
            // b gives 'a','b' once the trailing comma is cut, loads all their sheets in one query
            // and merges them per sheet number through CombineData. Returns null when every entry
            // is empty. CombineData receives the original array, and groups rows by its entries.
            string reportIDStr = string.Empty;
            foreach (string strID in reportID)
            {
                if (strID.Length > 0)
                {
                    reportIDStr = reportIDStr + "'" + EscapeSqlValue(strID) + "'";
                    reportIDStr = reportIDStr + ((reportIDStr.Length > 0 ) ? "," : string.Empty);
                }
            }
            if (reportIDStr.Length == 0)
            {
                return null;
            }
            // Each appended ID is followed by a comma, so the last one is removed here.
            if (reportIDStr.LastIndexOf(",") == reportIDStr.Length - 1)
            {
                reportIDStr = reportIDStr.Substring(0,reportIDStr.LastIndexOf(","));
            }
            UFTable _UFTable = GetData(ReportData.GetSelectSqlMain() + " Where ReportID in(" + reportIDStr + ")");
            Dictionary<int, DataTable> dict = CombineData(_UFTable,reportID);
            return dict;
        }

        /// <summary>
        /// 取得报表数据错误信息
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public List<string> CheckReportData(object reportId)
        {
            // Validates the first sheet of a report against the check formulas stored for its
            // template and returns the ErrDescript of each formula that doesn't hold, so an empty
            // list means every check passed or none exist. A report with no sheet rows yields a
            // list with a single fixed error message instead.
            List<string> errList = new List<string>();
            List<ReportDataDTO> dataList = this.GetReportDataByReportId(reportId);
            if (dataList.Count < 1)
            {
                errList.Add("数据错误！");
                return errList;
            }
            ReportFormulaCheck reportFormulaCheck = new ReportFormulaCheck();
            // Formulas are looked up by the first sheet's TemplateId, and only that sheet's data
            // is checked against them.
            List<ReportFormulaCheckDTO> lst = reportFormulaCheck.GetBaseFormulaCheck(dataList[0].TemplateId);
            ReportDataDTO dto = dataList[0];
            DataTable dataTable = this.ConvertToDataTable(dto.ReportData);
            // Values are keyed by header label plus row number, e.g. b3, then padded so each label
            // from a to iu has an entry for rows 1 to the sheet's Rows, letting formulas refer to
            // blank cells.
            Dictionary<string, string> tempDataDict = this.CreateDataDict(dataTable);
            ReStructDataDict(ref tempDataDict, dto.Rows, dto.Cols);
            foreach (ReportFormulaCheckDTO item in lst)
            {
                if (this.ToCheckThisFormula(tempDataDict, item) == false)
                {
                    errList.Add(item.ErrDescript);
                }
            }
            return errList;
        }

        /// <summary>
        /// Lowercased spreadsheet column labels from A to IU separated by semicolons, 255 in all:
        /// 26 single letters followed by 229 two-letter labels. ReStructDataDict and QuickDict both
        /// depend on the single letters coming first.
        /// </summary>
        private static string colsTitle = "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q;R;S;T;U;V;W;X;Y;Z;AA;AB;AC;AD;AE;AF;AG;AH;AI;AJ;AK;AL;AM;AN;AO;AP;AQ;AR;AS;AT;AU;AV;AW;AX;AY;AZ;BA;BB;BC;BD;BE;BF;BG;BH;BI;BJ;BK;BL;BM;BN;BO;BP;BQ;BR;BS;BT;BU;BV;BW;BX;BY;BZ;CA;CB;CC;CD;CE;CF;CG;CH;CI;CJ;CK;CL;CM;CN;CO;CP;CQ;CR;CS;CT;CU;CV;CW;CX;CY;CZ;DA;DB;DC;DD;DE;DF;DG;DH;DI;DJ;DK;DL;DM;DN;DO;DP;DQ;DR;DS;DT;DU;DV;DW;DX;DY;DZ;EA;EB;EC;ED;EE;EF;EG;EH;EI;EJ;EK;EL;EM;EN;EO;EP;EQ;ER;ES;ET;EU;EV;EW;EX;EY;EZ;FA;FB;FC;FD;FE;FF;FG;FH;FI;FJ;FK;FL;FM;FN;FO;FP;FQ;FR;FS;FT;FU;FV;FW;FX;FY;FZ;GA;GB;GC;GD;GE;GF;GG;GH;GI;GJ;GK;GL;GM;GN;GO;GP;GQ;GR;GS;GT;GU;GV;GW;GX;GY;GZ;HA;HB;HC;HD;HE;HF;HG;HH;HI;HJ;HK;HL;HM;HN;HO;HP;HQ;HR;HS;HT;HU;HV;HW;HX;HY;HZ;IA;IB;IC;ID;IE;IF;IG;IH;II;IJ;IK;IL;IM;IN;IO;IP;IQ;IR;IS;IT;IU".ToLower();

        /// <summary>
        /// Adds an empty value for each label and each row from 1 to rows that the dictionary
        /// lacks, keeping existing values. With rows of 3 it ensures 765 keys, a1 through iu3; the
        /// labels always run to iu.
        /// </summary>
        private void ReStructDataDict(ref Dictionary<string, string> dataDict, int rows, int cols)
        {
            string[] cs = colsTitle.Split(';');
            for (int i = 0; i < cs.Length; i++)
            {
                for (int j = 1; j < rows + 1; j++)
                {
                    if (!dataDict.ContainsKey(cs[i] + j.ToString()))
                    {
                        dataDict.Add(cs[i] + j.ToString(), string.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Builds label-plus-row keys from the flattened sheet: row 0 supplies the labels, and the
        /// number of cells in column 0 bounds the data rows. Positions in the row-0 selection are
        /// taken as column numbers, so the header row must list its cells from column 0 in order
        /// without gaps. Example: header texts at columns 0 to 3 of blank, a, b, c with column 0
        /// holding rows 0 to 5 give keys a1 through c5.
        /// </summary>
        private Dictionary<string, string> CreateDataDict(DataTable table)
        {
            Dictionary<string, string> tempDict = new Dictionary<string, string>();
            string cellKey = string.Empty;
            string cellValue = string.Empty;
            DataRow[] rows = table.Select(" row='0' ");
            int maxRow = 0;
            try
            {
                // Select converts the quoted literal to the Int32 column type, so '0' matches
                // column 0; the catch leaves maxRow at 0 on failure, which makes the loops produce
                // an empty dictionary.
                maxRow = table.Select(" col='0' ").Length;
            }
            catch
            {
                maxRow = 0;
            }
            for (int j = 1; j < maxRow; j++)
            {
                for (int i = 1; i < rows.Length; i++)
                {
                    // Columns with blank header text are skipped, and for a repeated label-and-row
                    // key the first value found is kept.
                    if (rows[i][2].ToString().Length > 0)
                    {
                        cellKey = rows[i][2].ToString() + j.ToString();
                        DataRow[] cols = table.Select(" row='" + j.ToString() + "' and col='" + i.ToString() + "'");
                        if (cols.Length != 0)
                        {
                            cellValue = cols[0][2].ToString();
                            if (!tempDict.ContainsKey(cellKey))
                            {
                                tempDict.Add(cellKey, cellValue);
                            }
                        }
                    }
                }
            }
            return tempDict;
        }

        /// <summary>
        /// Same walk as CreateDataDict but keyed by row and column numbers, e.g. 3,2; the header
        /// text only decides whether a column is included.
        /// </summary>
        private Dictionary<string, string> CreateDataDict_SZ(DataTable table)
        {
            Dictionary<string, string> tempDict = new Dictionary<string, string>();
            string cellKey = string.Empty;
            string cellValue = string.Empty;
            DataRow[] rows = table.Select(" row='0' ");
            int maxRow = 0;
            try
            {
                maxRow = table.Select(" col='0' ").Length;
            }
            catch
            {
                maxRow = 0;
            }
            for (int j = 1; j < maxRow; j++)
            {
                for (int i = 1; i < rows.Length; i++)
                {
                    if (rows[i][2].ToString().Length > 0)
                    {
                        cellKey = j.ToString() + "," + i.ToString();
                        DataRow[] cols = table.Select(" row='" + j.ToString() + "' and col='" + i.ToString() + "'");
                        if (cols.Length != 0)
                        {
                            cellValue = cols[0][2].ToString();
                            if (!tempDict.ContainsKey(cellKey))
                            {
                                tempDict.Add(cellKey, cellValue);
                            }
                        }
                    }
                }
            }
            return tempDict;
        }

        /// <summary>
        /// 的数据按照a1-a^n-b1-b^n..z1-z^n排列
        /// </summary>
        /// <param name="keys"></param>
        /// <returns></returns>
        private string[] SortDict(string[] keys)
        {
            // Returns the array QuickDict builds, which replaces the contents rather than
            // reordering them; an empty array comes back unchanged.
            if (keys.Length < 1)
            {
                return keys;
            }
            this.QuickDict(ref keys);
            return keys;
        }

        /// <summary>
        /// Finds the largest number following any column label among the keys, then generates each
        /// label with each number from 1 to that maximum, grouped first by label length and then by
        /// the digit count of the number. The generated names go into a new array of keys.Length
        /// that replaces the caller's variable, so keys must hold at least as many entries as are
        /// generated.
        /// </summary>
        private void QuickDict(ref string[] keys)
        {
            string[] d = new string[keys.Length];
            int index = 0;
            int maxNum = 0;
            string[] strABCs = colsTitle.Split(';');
            for (int i = strABCs.Length - 1; i >= 0; i--)
            {
                string str = strABCs[i];
                foreach (string s in keys)
                {
                    // A key such as ab12 also starts with a; its remainder b12 fails TryParse and
                    // counts as 0, so prefixes never raise maxNum with a wrong suffix.
                    if (s.IndexOf(str, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        string numberPart = s.Substring(str.Length);
                        int tempIter = 0;
                        int.TryParse(numberPart, out tempIter);
                        if (tempIter > maxNum)
                        {
                            maxNum = tempIter;
                        }
                    }
                }
            }
            // len runs 1 to 4, but colsTitle has only one- and two-character labels, so the third
            // pass finds no run, start reaches the end and the loop stops.
            for (int len = 1; len < 5; len++)
            {
                int start = 0;
                int ilen = 0;
                for (int i = 0; i < strABCs.Length; i++)
                {
                    if (strABCs[i].Length == len)
                    {
                        ilen++;
                    }
                    else
                    {
                        if (ilen > 0)
                        {
                            break;
                        }
                        start++;
                    }
                }
                if (start >= strABCs.Length)
                {
                    break;
                }
                string[] cs = new string[ilen];
                for (int i = 0; i < ilen; i++)
                {
                    cs[i] = strABCs[i + start];
                }
                int innerI = 1;
                bool InnerBreaked = false;
                string innerS = string.Empty;
                for (int i = 0; i < cs.Length; i++)
                {
                    string col = cs[i];
                    // ic starts at 1, then 10, 100 and so on as innerS gains zeros. A number with
                    // more digits than innerI ends the current label, and after the last label of
                    // the group the group restarts at the next digit count while output space
                    // remains. With maxNum 12: a1 to a9, up to z1 to z9, then a10 to a12, up to
                    // z10 to z12, before aa1.
                    for (int ic = Convert.ToInt32("1" + innerS); ic <= maxNum; ic++)
                    {
                        string colic = col + ic.ToString();
                        if (ic.ToString().Length > innerI)
                        {
                            InnerBreaked = true;
                            break;
                        }
                        d[index] = colic;
                        index++;
                    }
                    if (InnerBreaked == true)
                    {
                        InnerBreaked = false;
                        if (index < keys.Length - 1)
                        {
                            if (i == cs.Length - 1)
                            {
                                i = -1;
                                innerI++;
                                innerS = innerS + "0";
                            }
                        }
                    }
                }
            }
            keys = d;
        }

        /// <summary>
        /// Recursively sorts keys[s..e] in place by string length, using keys[s] as the pivot and
        /// moving shorter strings to its left and longer ones to its right, so a1 lands before a10;
        /// strings of equal length keep no particular order.
        /// </summary>
        private void Quick(int s, int e, string[] keys)
        {
            int i = 0;
            int j = 0;
            string tempS = keys[s];
            i = s;
            j = e;
            if (i >= j)
            {
                return;
            }
            while (i < j)
            {
                while (i < j && keys[j].Length >= tempS.Length)
                {
                    j--;
                }
                keys[i] = keys[j];
                while (i < j && keys[i].Length <= tempS.Length)
                {
                    i++;
                }
                keys[j] = keys[i];
            };
            keys[j] = tempS;
            Quick(s, j - 1, keys);
            Quick(j + 1, e, keys);
        }

        /// <summary>
        /// Finds the next occurrence of strKey in the window of nCount characters from nStartIndex
        /// that stands alone, with no letter or digit directly before or after it, and returns its
        /// index or -1; a rejected match restarts the search just past itself. Example: for key a1
        /// in a11+ba1+a1, the match at 0 is followed by 1 and the one in ba1 follows b, so 8 is
        /// returned.
        /// </summary>
        private int IndexOfValidKeyInFormula(string strFormulas, string strKey, int nStartIndex, int nCount)
        {
            string strBefore = string.Empty;
            string strAfter = string.Empty;
            int nIndex = strFormulas.IndexOf(strKey, nStartIndex, nCount);
            if (nIndex >= 0)
            {
                if (nIndex == 0)
                {
                    strAfter = strFormulas.Substring(nIndex + strKey.Length, 1);
                    if (char.IsLetter(strAfter[0]) || char.IsDigit(strAfter[0]))
                    {
                        nIndex = IndexOfValidKeyInFormula(strFormulas, strKey, nIndex + strKey.Length, strFormulas.Length - (nIndex + strKey.Length));
                    }
                }
                if (nIndex > 0 && nIndex + strKey.Length < strFormulas.Length)
                {
                    strBefore = strFormulas.Substring(nIndex - 1, 1);
                    strAfter = strFormulas.Substring(nIndex + strKey.Length, 1);
                    if (char.IsLetter(strAfter[0]) || char.IsDigit(strAfter[0]) || char.IsLetter(strBefore[0]) || char.IsDigit(strBefore[0]))
                    {
                        nIndex = IndexOfValidKeyInFormula(strFormulas, strKey, nIndex + strKey.Length, strFormulas.Length - (nIndex + strKey.Length));
                    }
                }
                if (nIndex + strKey.Length == strFormulas.Length)
                {
                    strBefore = strFormulas.Substring(nIndex - 1, 1);
                    if (char.IsLetter(strBefore[0]) || char.IsDigit(strBefore[0]))
                    {
                        nIndex = IndexOfValidKeyInFormula(strFormulas, strKey, nIndex + strKey.Length, strFormulas.Length - (nIndex + strKey.Length));
                    }
                }
            }
            else
            {
                nIndex = -1;
            }
            return nIndex;
        }

        /// <summary>
        /// Substitutes the sheet's values into one check formula and compares its two sides. The
        /// formula is lowercased and stripped of spaces, and each key found as a standalone token
        /// is replaced by its value, blanks becoming 0. Both sides go through the formula engine's
        /// CalculateFormula and must pass IsNumber; a missing operator, an engine exception or a
        /// non-numeric result fails the check. Example: a1+b1=c1 with 2, 3 and 5 becomes 2+3=5 and
        /// passes.
        /// </summary>
        private bool ToCheckThisFormula(Dictionary<string, string> dataDict, ReportFormulaCheckDTO checkDTO)
        {
            string valueOne = string.Empty;
            string valueTwo = string.Empty;
            string operOne = string.Empty;
            string formulaStr = checkDTO.Formulas.ToLower();
            formulaStr = Regex.Replace(formulaStr, " ", string.Empty);
            string tempKey = string.Empty;
            string tempValue = string.Empty;
            string[] keys = new string[dataDict.Keys.Count];
            dataDict.Keys.CopyTo(keys, 0);
            this.SortDict(keys);
            for (int i = keys.Length - 1; i >= 0; i--)
            {
                tempKey = keys[i].ToString();
                tempValue = dataDict[tempKey].ToString();
                if (tempValue.Length < 1)
                {
                    tempValue = "0";
                }
                // The standalone test keeps a1 from matching inside a10 or ba1, so the order in
                // which keys are taken cannot cause partial replacements.
                int index = this.IndexOfValidKeyInFormula(formulaStr, tempKey, 0, formulaStr.Length);
                while (index >= 0)
                {
                    formulaStr = formulaStr.Substring(0, index) +
                        tempValue +
                        formulaStr.Substring(index + tempKey.Length, formulaStr.Length - (index + tempKey.Length));
                    // Searching resumes after the inserted value, so text inside a substituted
                    // value is never taken for another occurrence of the same key; a value such as
                    // -a1 for key a1 would otherwise be replaced over and over.
                    int nextStart = index + tempValue.Length;
                    index = nextStart < formulaStr.Length
                        ? this.IndexOfValidKeyInFormula(formulaStr, tempKey, nextStart, formulaStr.Length - nextStart)
                        : -1;
                }
            }
            if (formulaStr.Length > 0)
            {
                int tempI = 0;
                // Operators are tried in the order =, > and <, each splitting at its first
                // occurrence and overriding the previous one, so < wins over > and > over =. An
                // operator at position 0 is ignored.
                if ((tempI = formulaStr.IndexOf("=")) > 0)
                {
                    operOne = "=";
                    valueOne = formulaStr.Substring(0, tempI);
                    valueTwo = formulaStr.Substring(tempI + 1, formulaStr.Length - tempI - 1);
                }
                if ((tempI = formulaStr.IndexOf(">")) > 0)
                {
                    operOne = ">";
                    valueOne = formulaStr.Substring(0, tempI);
                    valueTwo = formulaStr.Substring(tempI + 1, formulaStr.Length - tempI - 1);
                }
                if ((tempI = formulaStr.IndexOf("<")) > 0)
                {
                    operOne = "<";
                    valueOne = formulaStr.Substring(0, tempI);
                    valueTwo = formulaStr.Substring(tempI + 1, formulaStr.Length - tempI - 1);
                }
            }
            if (operOne.Length < 1)
            {
                return false;
            }
            Ufida.T.TUFO.FormReport.FormulaEngine.EngineManager _EngineManager = new Ufida.T.TUFO.FormReport.FormulaEngine.EngineManager();
            try
            {
                valueOne = _EngineManager.CalculateFormula(valueOne, string.Empty);
                valueTwo = _EngineManager.CalculateFormula(valueTwo, string.Empty);
            }
            catch
            {
                return false;
            }
            if (IsNumber(valueOne) && IsNumber(valueTwo))
            {
                switch (operOne)
                {
                    case ">":
                        {
                            if (Convert.ToDouble(valueOne) > Convert.ToDouble(valueTwo))
                            {
                                return true;
                            }
                            break;
                        }
                    case "<":
                        {
                            if (Convert.ToDouble(valueOne) < Convert.ToDouble(valueTwo))
                            {
                                return true;
                            }
                            break;
                        }
                    case "=":
                        {
                            // Equality compares the two doubles exactly, so sides that differ only
                            // by rounding in the engine's results fail the check.
                            if (Convert.ToDouble(valueOne) == Convert.ToDouble(valueTwo))
                            {
                                return true;
                            }
                            break;
                        }
                    default: { return false; }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads CompanyTax from the first EAP_Account row through the named data source passed to
        /// GetData, returning an empty string when no table came back.
        /// </summary>
        public string GetCompanyTax()
        {
            string companyTax = string.Empty;
            string strSql = "select CompanyTax from EAP_Account";
            UFTable _UFTable = GetData(strSql, "CALVERIXSystem");
            if (_UFTable.DataTable != null)
            {
                companyTax = _UFTable.DataTable.Rows[0][0].ToString(); 
            }
            return companyTax;
        }

        /// <summary>
        /// 获取企业所属行业类型
        /// </summary>
        /// <returns></returns>
        public string GetIndustryType(string dsName="")
        {
            // Returns the value stored under the name TradeKind in EAP_AccInformation, from the
            // data source named by dsName or from the default one when dsName is null or empty; an
            // empty string when no table came back.
            string value = string.Empty;
            string strSql = " select value from EAP_AccInformation where Name='TradeKind'";
            UFTable _UFTable=new UFTable();
            if (!String.IsNullOrEmpty(dsName))
            {
                 _UFTable = GetData(strSql,dsName);
            }
            else
            {
                _UFTable = GetData(strSql);
            }
            if (_UFTable.DataTable != null)
            {
                value = _UFTable.DataTable.Rows[0][0].ToString();  
            }
            return value;
        }

        /// <summary>
        /// 获取指定年月下的报表名称，表达信息
        /// </summary>
        /// <param name="Year"></param>
        /// <param name="Month"></param>
        /// <returns></returns>
        public UFTable GetRptDataNameList(string Year, string Month)
        {
            // Lists ID, code and name of reports tagged with the given year and, when Month is
            // non-empty, also with that month after leading zeros are trimmed, so 03 matches a
            // stored 3. Only an exact empty string selects the year-only query.
            string strSql = string.Empty;
            if (Month == String.Empty)
            {
                strSql = "select id,ReportCode,ReportName from TUFO_ReportBasic where ID in (select ReportID from TUFO_ReportKeyWordsData where KeyName='KeyYear' and KeyValue='" + EscapeSqlValue(Year) + "')";
            }
            else
            {
                strSql = "select id,ReportCode,ReportName from TUFO_ReportBasic where ID in (select ReportID from TUFO_ReportKeyWordsData where KeyName='KeyYear' and KeyValue='" + EscapeSqlValue(Year) + "'and ReportID in (select ReportID from TUFO_ReportKeyWordsData where KeyName='keyMonth' and KeyValue='" + EscapeSqlValue(Month.TrimStart(new char[] { '0' })) + "'))";
            }
            UFTable _UFTable = GetData(strSql);
            return _UFTable;
        }

        /// <summary>
        /// 获取年月下的指定报表数据
        /// </summary>
        /// <param name="RptName"></param>
        /// <param name="Year"></param>
        /// <param name="Month"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetRptDataByRptNameYearMonth(string RptName, int Year, int Month, string dsName = "")
        {
            // Loads the ReportData of the report named exactly RptName that carries the given year
            // and month keywords, and converts the first row found into a row,col keyed dictionary
            // through CreateDataDict_SZ. Year and Month are integers, so month 3 is written as 3,
            // as in the trimmed month of GetRptDataNameList. No row or empty data gives an empty
            // dictionary.
            string reportData = string.Empty;
            Dictionary<string,string> _Dictionary = new Dictionary<string,string>();
            string strSql = string.Empty;
            strSql = "select reportdata from TUFO_reportdata where ReportID in (select id from TUFO_ReportBasic where ID in (select ReportID from TUFO_ReportKeyWordsData where KeyName='KeyYear' and KeyValue='" + Year.ToString() + "'and ReportID in (select ReportID from TUFO_ReportKeyWordsData where KeyName='keyMonth' and KeyValue='" + Month.ToString() + "')) and ReportName='" + EscapeSqlValue(RptName) + "')";

            UFTable _UFTable = new UFTable();
            if (!String.IsNullOrEmpty(dsName))
            {
                _UFTable = GetData(strSql, dsName);
            }
            else
            {
                _UFTable = GetData(strSql);
            }

            if (_UFTable.DataTable.Rows.Count>0)
            {
                reportData = _UFTable.DataTable.Rows[0][0].ToString();
                if (reportData!=string.Empty)
                {
                    DataTable _dt = ConvertToDataTable(reportData);
                    _Dictionary=CreateDataDict_SZ(_dt);
                }
            }
            return _Dictionary;
        }

        /// <summary>
        /// 获取需要匹配的项目内容
        /// </summary>
        /// <param name="DataType"></param>
        /// <returns></returns>
        public Dictionary<string, string[]> GetFinanceKeyValue(string DataType, string dsName = "")
        {
            // Parses the datakey text of the first config row for DataType into a map: entries are
            // split at semicolons, each at its colon into a key and a bar-separated list, e.g.
            // k1:a|b;k2:c gives k1 to a, b and k2 to c. Each entry, including an empty trailing
            // one, must contain a colon, or indexing the split result throws; a repeated key keeps
            // its last list.
            Dictionary<string, string[]> _keyarray = new Dictionary<string, string[]>();

            string strSql = string.Empty;
            strSql = "select datakey from TUFO_FinanceDataKeyConfig where dataType='" + EscapeSqlValue(DataType) + "'";

            UFTable _UFTable = new UFTable();
            if (!String.IsNullOrEmpty(dsName))
            {
                _UFTable = GetData(strSql, dsName);
            }
            else
            {
                _UFTable = GetData(strSql);
            }

            if (_UFTable.DataTable != null && _UFTable.DataTable.Rows.Count > 0)
            {
                string[] _key;
                _key = _UFTable.DataTable.Rows[0][0].ToString().Split(';');
                for (int i = 0; i < _key.Length; i++)
                {
                    _keyarray[_key[i].ToString().Split(':')[0].ToString()] = _key[i].ToString().Split(':')[1].ToString().Split('|');
                }
            }
            return _keyarray;
        }

        /// <summary>
        /// 获取年月下的指定报表数据，返回报表名称和xml数据
        /// </summary>
        /// <param name="RptName"></param>
        /// <param name="Year"></param>
        /// <param name="Month"></param>
        /// <returns></returns>
        public Dictionary<string, string> GetRptXmlDataByRptNameYearMonth(string RptName, int Year, int Month, string dsName = "")
        {
            // Finds reports whose name contains RptName and that carry the year and month
            // keywords, and returns at most one pair, the first row's report name mapped to its
            // non-empty ReportData XML; an empty dictionary means nothing usable matched.
            string reportData = string.Empty;
            Dictionary<string, string> _Dictionary = new Dictionary<string, string>();
            string strSql = string.Empty;
            strSql = "select a.ReportName,b.ReportData from TUFO_ReportBasic a,TUFO_reportdata b "
                + " where a.id=b.ReportID and a.id in "
                + " (select ReportID from TUFO_ReportKeyWordsData where KeyName='KeyYear' and KeyValue='" + Year.ToString()
                + "' and ReportID in (select ReportID from TUFO_ReportKeyWordsData where KeyName='keyMonth' and KeyValue='" + Month.ToString()
                + "'))  and a.ReportName like '%" + EscapeSqlValue(RptName) + "%'";

            UFTable _UFTable = new UFTable();
            if (!String.IsNullOrEmpty(dsName))
            {
                _UFTable = GetData(strSql,dsName);
            }
            else
            {
                _UFTable = GetData(strSql);
            }
            if (_UFTable.DataTable.Rows.Count > 0)
            {
                reportData = _UFTable.DataTable.Rows[0][1].ToString();
                string reportName = _UFTable.DataTable.Rows[0][0].ToString();
                if (reportData != string.Empty && !_Dictionary.ContainsKey(reportName))
                {
                    _Dictionary.Add(reportName, reportData);
                }
            }
            return _Dictionary;
        }

        /// <summary>
        /// 获取表计节点的树形数据，valueType为Type表示以类型ID为ValueMember，为Template表示以模板ID为ValueMember
        /// </summary>
        /// <param name="node">当前节点</param>
        /// <param name="valueType">当前节点类型</param>
        /// <param name="CurrentOperatorType">操作类型，模板管理或报表数据</param>
        /// <returns></returns>
        public UFTable GetRefTreeTable(string node,string valueType,string CurrentOperatorType)
        {
            // Builds the navigation tree rows below a node: report types, the templates under them
            // and, when CurrentOperatorType is ReportData, the reports created from each template.
            // node is a type ID when valueType is Type, the default, or a template ID when it is
            // Template, and its InId prefix limits rows to its descendants; an unknown node
            // returns the whole tree. Rows are limited to the sub-systems from ModulesOfTufoHelper
            // and ordered by ordernum.
            valueType = string.IsNullOrEmpty(valueType) ? "Type" : valueType;
            // ordernum is a type's InId, or InId_ShowIndex for a template, with _ReportCode
            // appended for a report, so a child's ordernum begins with its parent's plus an
            // underscore; [_] in LIKE matches a literal underscore. value carries id#parent#kind,
            // with kind Type, Template or Report.
            string strSql = string.Format(@"
                     declare @nodeinid  nvarchar(256),@TypeLevel int
                     declare @valType varchar(256)
                     set @valType='{1}'
	                     if @valType='Type'
	                     begin
                                        select @nodeinid=inid,@TypeLevel=TypeLevel+1 from TUFO_ReportType where id={0}
	                     end
	                     if @valType='Template'
	                     begin
	                       select @nodeinid=b.InId+'_'+cast(a.ShowIndex as nvarchar(30)),@TypeLevel=  b.TypeLevel+2  
                                        from v_TUFO_ReportTemplateBasic a left join TUFO_ReportType b on a.TypeID=b.id 
                           where a.TemplateID ={0}
	                     end
                    set @TypeLevel=isnull(@TypeLevel,0)+1

                    select * from 
                    (select inid,Name,cast(id as nvarchar(30))+ '#' +cast(isnull(IdParent,'') as nvarchar(30)) +'#Type' as value,InId as ordernum,IsEndNode ,cast(1 as tinyint) isType,cast('' as nvarchar(256)) as MenuCode,TypeLevel+1 TypeLevel,{2}  from TUFO_ReportType 
                   union
                    select b.InId, a.Name,
                    cast(a.TemplateID as nvarchar(30))+ '#' +cast(a.TypeID as nvarchar(30)) +'#Template' as value,b.InId+'_'+cast(a.ShowIndex as nvarchar(30)) as ordernum,
                    b.IsEndNode,cast(0 as tinyint) isType,a.MenuCode ,b.TypeLevel+2 TypeLevel,a.{2}
                    from v_TUFO_ReportTemplateBasic a left join TUFO_ReportType b on a.TypeID=b.id 
 
				   
 
                    ) c  
                    where    ( (@nodeinid is not null and c.ordernum like   @nodeinid+'[_]%') or (@nodeinid is null and 1=1) ) and c.{2} in ({3})
                    order by c.ordernum
            ", "N'" + EscapeSqlValue(node) + "'", EscapeSqlValue(valueType),"SubSysId",new ModulesOfTufoHelper().GetModulesStringByFunctionEnabled());

            // This variant adds the report rows and gives template rows isType 1, so the pass
            // below treats templates as parents that can have report children.
            if (CurrentOperatorType=="ReportData")
            {
                 strSql = string.Format(@"
                     declare @nodeinid  nvarchar(256),@TypeLevel int
                     declare @valType varchar(256)
                     set @valType='{1}'
	                     if @valType='Type'
	                     begin
                                        select @nodeinid=inid,@TypeLevel=TypeLevel+1 from TUFO_ReportType where id={0}
	                     end
	                     if @valType='Template'
	                     begin
	                       select @nodeinid=b.InId+'_'+cast(a.ShowIndex as nvarchar(30)),@TypeLevel=  b.TypeLevel+2  
                                        from v_TUFO_ReportTemplateBasic a left join TUFO_ReportType b on a.TypeID=b.id 
                           where a.TemplateID ={0}
	                     end
                    set @TypeLevel=isnull(@TypeLevel,0)+1

                    select * from 
                    (select inid,Name,cast(id as nvarchar(30))+ '#' +cast(isnull(IdParent,'') as nvarchar(30)) +'#Type' as value,InId as ordernum,IsEndNode ,cast(1 as tinyint) isType,cast('' as nvarchar(256)) as MenuCode,TypeLevel+1 TypeLevel,{2}  from TUFO_ReportType 
                   union
                    select b.InId, a.Name,
                    cast(a.TemplateID as nvarchar(30))+ '#' +cast(a.TypeID as nvarchar(30)) +'#Template' as value,b.InId+'_'+cast(a.ShowIndex as nvarchar(30)) as ordernum,
                    b.IsEndNode,cast(1 as tinyint) isType,a.MenuCode ,b.TypeLevel+2 TypeLevel,a.{2}
                    from v_TUFO_ReportTemplateBasic a left join TUFO_ReportType b on a.TypeID=b.id 
 
				    union
                     select b.InId, a.Name,
                    cast(case when d.ReportCode is null then a.id else d.id end as nvarchar(30))+ '#' +cast(a.TypeID as nvarchar(30)) +case when d.ReportCode is null then '#Template' else '#Report'end as value,b.InId+'_'+cast(a.ShowIndex as nvarchar(30))+case when d.ReportCode is null then '' else '_'+d.ReportCode end as ordernum,
                    b.IsEndNode,cast(0 as tinyint) isType,a.MenuCode ,b.TypeLevel+case when d.ReportCode is null then 2 else 3 end TypeLevel,a.{2}
                    from  v_TUFO_ReportTemplateBasic a left join TUFO_ReportType b on a.TypeID=b.id 
					inner join TUFO_ReportBasic d on a.TemplateID=d.TemplateID

 
                    ) c  
                    where    ( (@nodeinid is not null and c.ordernum like   @nodeinid+'[_]%') or (@nodeinid is null and 1=1) ) and c.{2} in ({3})
                    order by c.ordernum
            ", "N'" + EscapeSqlValue(node) + "'", EscapeSqlValue(valueType), "SubSysId",new ModulesOfTufoHelper().GetModulesStringByFunctionEnabled());
            }
            UFTable _UFTable = GetData(strSql);
            DataRow temptRow = null;
            int tempLevel = -1;
             // The pass relies on ordernum ordering putting parents before children: the last row
             // with isType 1 is remembered with its level, and when a row exactly one level deeper
             // appears before the next such row, the remembered row gets IsEndNode 0, marking it
             // as having children. Levels are the type's TypeLevel plus 1 for types, 2 for
             // templates and 3 for reports.
             for (int i = 0; i < _UFTable.DataTable.Rows.Count; i++)
            {
                if (Convert.ToInt32(_UFTable.DataTable.Rows[i]["TypeLevel"]) - 1 == tempLevel && temptRow!=null)
                {
                    temptRow["IsEndNode"] = 0;
                    temptRow = null;
                }
                if (_UFTable.DataTable.Rows[i]["isType"].ToString() == "1")
                {
                    temptRow = _UFTable.DataTable.Rows[i];
                    tempLevel = Convert.ToInt32(_UFTable.DataTable.Rows[i]["TypeLevel"]);
                }
             }
            return _UFTable;
        }

        /// <summary>
        /// 获取某节点下所有模板的树
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        public UFTable GetTemplateTreeTable(string node)
        {
            // Returns the type rows and visible template rows below a type node, ordered by
            // ordernum; types carry their plain ID as value and templates
            // templateId#typeId#nodeFont. The pass afterwards clears IsEndNode on an end-node type
            // row when a template row whose type is an end node follows it before the next
            // end-node type row.
            UFTable _UFTable = GetData(string.Format(@"
                    declare @nodeinid  nvarchar(256),@TypeLevel int
                    select @nodeinid=inid,@TypeLevel=TypeLevel+1 from TUFO_ReportType where id={0}
                    set @TypeLevel=isnull(@TypeLevel,0)+1

                    select * from 
                    (select inid,Name,cast(id as nvarchar(30)) as value,InId as ordernum,IsEndNode ,cast(1 as tinyint) isType,cast('' as nvarchar(256)) as MenuCode,TypeLevel+1 TypeLevel,{1},NumbID as ShowIndex  from TUFO_ReportType 
                    union
                    select b.InId, a.Name,
                    cast(a.TemplateID as nvarchar(30))+ '#' +cast(a.TypeID as nvarchar(30)) +'#nodeFont' as value,b.InId+'_'+cast(a.ShowIndex as nvarchar(30)) as ordernum,
                    b.IsEndNode,cast(0 as tinyint) isType,a.MenuCode ,b.TypeLevel+2 TypeLevel,a.{1},a.ShowIndex
                    from v_TUFO_ReportTemplateBasic a left join TUFO_ReportType b on a.TypeID=b.id where a.IsVisible=1
 
                    ) c  
                    where    ( (@nodeinid is not null and c.ordernum like   @nodeinid+'[_]%') or (@nodeinid is null and 1=1) ) and c.{1} in ({2})
                    order by c.ordernum 
            ", "N'" + EscapeSqlValue(node) + "'", "SubSysId", new ModulesOfTufoHelper().GetModulesStringByFunctionEnabled()));
            DataRow temptRow = null;
            foreach (DataRow dr in _UFTable.DataTable.Rows)
            {
                if (temptRow != null && dr["isType"].ToString() == "0" && dr["IsEndNode"].ToString() == "1")
                {
                    temptRow["IsEndNode"] = 0;
                    temptRow = null;
                }
                if (dr["isType"].ToString() == "1" && dr["IsEndNode"].ToString() == "1")
                {
                    temptRow = dr;
                }
            }
            return _UFTable;
        }

        #region private struct
        /// <summary>
        /// One cell read by ReadFromXml: its coordinates and lowercased text, which PlusData
        /// rewrites in place.
        /// </summary>
        class ReportDataStruct
        {
            public int row = 0;
            public int col = 0;
            public string value = string.Empty;
        }

        /// <summary>
        /// Cells of one parsed document keyed by the position text R{row},{col}, e.g. row 3, column
        /// 2 gives R3,2, which PlusData uses to pair cells across documents. A null cell is
        /// ignored, and a second cell at the same position makes Add throw ArgumentException.
        /// </summary>
        class CollectionStruct
        {
            Dictionary<string, ReportDataStruct> dict = new Dictionary<string, ReportDataStruct>();
            private string dataStructName = string.Empty;

            public string StructName
            {
                get { return dataStructName; }
                set { dataStructName = value; }
            }

            public void Add(ReportDataStruct dataStruct)
            {
                if (dataStruct != null)
                {
                    string keyName = "R" + Convert.ToString(dataStruct.row) + "," + Convert.ToString(dataStruct.col);
                    dict.Add(keyName, dataStruct);
                }
            }

            public Dictionary<string, ReportDataStruct> StructList
            {
                get { return dict; }
            }

        }
        #endregion
    }
}
