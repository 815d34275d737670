/*
 * Turns DataRow records into search-configuration DTOs (SearchItem, SearchItemCtrlInfo,
 * SearchPlanInfo, SearchPlanItem, SearchInfo), reading each cell through SqlHelper, whose static
 * readers map DBNull to an empty string, null, zero, false or Guid.Empty. OperBas offers two
 * paths. Its static readers address columns by fixed names. Its instance readers serve rows that
 * hold several records side by side: InitDictOfIndex must first split the table's columns into
 * keyed groups of caption-to-ordinal maps, and each reader then picks one group by key and
 * resolves every caption through ColOfIndex, which also tries numbered variants of the caption.
 * The groups live in one per-instance dictionary, so an instance should be initialised from the
 * table whose rows it later reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.QueryExt.DTO;



namespace Ufida.T.EAP.QueryExt.BE.Util
{
    /// <summary>
    /// Holds the column groups built by InitDictOfIndex for its instance readers; the static
    /// readers and GetCollectionList use no instance state.
    /// </summary>
    public class OperBas
    {  
        /// <summary>
        /// Maps a group key, taken from InitDictOfIndex's indexOfArray, to that group's
        /// caption-to-ordinal map; both levels compare keys ignoring case. It stays empty until
        /// InitDictOfIndex stores a group, and every instance reader checks its Count before
        /// reading.
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> dictOfIndex = new Dictionary<string, Dictionary<string, int>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Walks the columns in order and opens a new group each time a column's name equals the
        /// next unused entry of indexOfArray, so entries must be listed in the order their first
        /// columns appear. Every column, the marker included, is added to the current group under
        /// its caption with its ordinal. Example: columns A, B, C, D with indexOfArray {"A", "C"}
        /// give group A = {A→0, B→1} and group C = {C→2, D→3}.
        /// </summary>
        public void InitDictOfIndex(DataTable tb, string[] indexOfArray)
        {           
            // Position of the next indexOfArray entry still awaiting its marker column.
            int ctrIndex = 0;           
            int linect = 0;
            // The column count lets the loop return right after the last column is added, the same
            // point where the foreach would end anyway.
            int contentct = tb.Columns.Count;
            // Columns that come before the first marker go into this stand-alone map, which is
            // never stored in dictOfIndex, so no reader can reach them.
            Dictionary<string, int> currDicIndex = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            foreach (DataColumn item in tb.Columns)
            {                
                // Once every entry has been matched, all remaining columns fall into the last
                // opened group.
                if (ctrIndex < indexOfArray.Length)
                {
                    // The name test is a case-sensitive ordinal comparison, unlike the
                    // dictionaries. When indexOfArray[0] is empty the test passes for every column
                    // while entries remain, so each of the first indexOfArray.Length columns opens
                    // the group keyed by its own entry.
                    if (item.ColumnName == indexOfArray[ctrIndex]|| indexOfArray[0] == string.Empty)
                    {
                        // Assignment rather than Add, so a repeated call replaces a group with the
                        // same key and leaves groups with other keys in place.
                        dictOfIndex[indexOfArray[ctrIndex]] = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
                        currDicIndex = dictOfIndex[indexOfArray[ctrIndex]];                        
                        ctrIndex++;
                    }
                }
                // Keys come from Caption, which defaults to the column name but may have been set
                // to something else. Add throws ArgumentException if two columns in one group
                // share a caption, with case ignored.
                currDicIndex.Add(item.Caption, linect);
                linect++;
                if (contentct == linect)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Looks up caption in the given group, and on a miss tries caption followed by 1, 2, … up
        /// to dictOfIndex.Count - 1, so the number of groups caps the suffix. Example with three
        /// groups and caption "Id": it tries "Id", then "Id1", then "Id2". It returns -1 when
        /// nothing matches, and the callers pass that straight to the DataRow indexer, which
        /// rejects it with an exception.
        /// </summary>
        public int ColOfIndex(Dictionary<string, int> currDictOfIndex, string caption)
        {
            int i = 0;
            // A do-while, so the plain caption is always tried once, even when there are one or
            // zero groups and no suffix would be tried.
            do
            {
                string curCaption;
                if (i == 0)
                {
                    curCaption = caption;
                }
                else
                {
                    curCaption = caption + i.ToString();                    
                }
                if (currDictOfIndex.ContainsKey(curCaption))
                {
                    // When a suffixed key matched, its ordinal is also stored under the plain
                    // caption. Later lookups of that caption in the same group then hit on the
                    // first try; this changes the shared group map for every later row.
                    if (caption != curCaption)
                    {
                        currDictOfIndex[caption] = currDictOfIndex[curCaption];
                    }
                    return currDictOfIndex[curCaption];                    
                }
                i++;
            } while (i <= dictOfIndex.Count - 1) ;

            return -1;
        }

        /// <summary>
        /// Builds a SearchItem from one column group of dr. It throws if no group was ever stored,
        /// and KeyNotFoundException if beginColumn is not a group key. The fields in the first
        /// block call ColOfIndex twice, once for the DBNull test and once for the value; the second
        /// call can hit the alias the first one stored. Unlike the static overload, it leaves
        /// Required unset.
        /// </summary>
        public SearchItem GetSearchItemByDataRow(DataRow dr, string beginColumn)
        {
            // Count is zero only before any InitDictOfIndex call has stored a group, so the reader
            // fails early instead of at the lookup below.
            if (dictOfIndex.Count == 0)
            {
                throw new Exception("没有在之前调用InitDictOfIndex");
            }
            // The key lookup ignores case, following the comparer given to dictOfIndex.
            Dictionary<string, int> dictOfIndexCurrBegin = dictOfIndex[beginColumn];

            return new SearchItem()
            {
                ID = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "Id")]) ? 0 : (int)dr[ColOfIndex(dictOfIndexCurrBegin, "Id")],
                SearchId = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "SearchId")]) ? 0 : (int)dr[ColOfIndex(dictOfIndexCurrBegin, "SearchId")],
                FieldName = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "FieldName")]) ? string.Empty : dr[ColOfIndex(dictOfIndexCurrBegin, "FieldName")].ToString(),
                ColumnName = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "ColumnName")]) ? string.Empty : dr[ColOfIndex(dictOfIndexCurrBegin, "ColumnName")].ToString(),
                FieldTitle = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "FieldTitle")]) ? string.Empty : dr[ColOfIndex(dictOfIndexCurrBegin, "FieldTitle")].ToString(),
                FieldType = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "FieldType")]) ? string.Empty : dr[ColOfIndex(dictOfIndexCurrBegin, "FieldType")].ToString(),
                IsBetween = !Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "IsBetween")]) && Convert.ToBoolean(dr[ColOfIndex(dictOfIndexCurrBegin, "IsBetween")]),
                LinkSign = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "LinkSign")]) ? string.Empty : dr[ColOfIndex(dictOfIndexCurrBegin, "LinkSign")].ToString(),
                CompareSign = Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "CompareSign")]) ? string.Empty : dr[ColOfIndex(dictOfIndexCurrBegin, "CompareSign")].ToString(),
                CanGroupSum = !Convert.IsDBNull(dr[ColOfIndex(dictOfIndexCurrBegin, "CanGroupSum")]) && Convert.ToBoolean(dr[ColOfIndex(dictOfIndexCurrBegin, "CanGroupSum")]),
                BeginDefault = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "BeginDefault")]),
                EndDefault = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "EndDefault")]),
                OrderNum = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "OrderNum")]),
                FieldTitle2 = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "FieldTitle2")]),
                BeginDefaultText = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "BeginDefaultText")]),
                EndDefaultText = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "EndDefaultText")]),
                CanFilterSearch = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "CanFilterSearch")]),
                IsSystem = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsSystem")]),
                RepelGroup = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RepelGroup")]),
                WhereOrder = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "WhereOrder")]),
                WhereName = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "whereName")]),
                RepelItems = GetCollectionList(SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RepelItems")])),
                IsNotNullValue = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "isNotNullValue")]),
                DependItems = GetCollectionList(SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "DependItems")])),
                DTOProp = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "DTOProp")]),
                RefDtoProp = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefDtoProp")]),
                ExpressionName = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "ExpressionName")]),
                FormatString = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "FormatString")]),
                SupportItemType = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "SupportItemType")]),
                SupportMatchMode = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "SupportMatchMode")]),
                SingleSql = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "SingleSql")]),
                MultiSql = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "MultiSql")]),
                RangeSql = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RangeSql")]),

                AttachmentType = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "AttachmentType")])

            };


        }

        /// <summary>
        /// Builds a SearchItemCtrlInfo from one column group. ControlType and GroupLayoutStyle are
        /// parsed from their names, ignoring case; a DBNull there becomes an empty string, and
        /// Enum.Parse throws ArgumentException. PrefixCheckCtrlStyle is read as an int and parsed
        /// from its digits, so DBNull gives 0, and a number with no matching member still parses.
        /// </summary>
        public SearchItemCtrlInfo GetSearchCtrlInfoByDataRow(DataRow dr, string beginColumn)
        {
            // Same guard as in the other instance readers: it requires a prior InitDictOfIndex
            // call.
            if (dictOfIndex.Count == 0)
            {
                throw new Exception("没有在之前调用InitDictOfIndex");
            }
            // Throws KeyNotFoundException when beginColumn names no group.
            Dictionary<string, int> dictOfIndexCurrBegin = dictOfIndex[beginColumn];

            return new SearchItemCtrlInfo()
            {
                ID = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "Id")]),
                ItemID = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "ItemId")]),
                DtoName = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "DtoName")]),
                RefPage = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefPage")]),
                RefAddPage = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefAddPage")]),
                RefWhere = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefWhere")]),
                EnumName = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "EnumName")]),
                Status = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "Status")]),
                ValueType = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "ValueType")]),
                AllowEdit = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "AllowEdit")]),
                DropDownStyle = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "DropDownStyle")]),
                DropDownPanelID = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "DropDownPanelID")]),
                ControlType = (ControlType)(Enum.Parse(typeof(ControlType), SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "ControlType")]), true)),
                DropDownWhere = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "DropDownWhere")]),
                RefDataSource = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefDataSource")]),
                Precision = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "Precision")]),
                MaxLength = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "MaxLength")]),
                MultiSelect = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "MultiSelect")]),
                PropTitleCanChange = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "PropTitleCanChange")]),
                SelectButtonItems = SelectButtonItem.SerializaStr(SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "SelectButtonItems")])),
                OnClientClick = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "onClientClick")]),
                PrefixCheckCtrlStyle = (PrefixCheckCtrlStyle)(Enum.Parse(typeof(PrefixCheckCtrlStyle), SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "PrefixCheckCtrlStyle")]).ToString(), true)),
                GroupLayoutStyle = (ItemLayoutStyle)(Enum.Parse(typeof(ItemLayoutStyle), SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "GroupLayoutStyle")]), true)),
                RefShowField = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefShowField")]),
                RefSortField = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "RefSortField")])

            };
        }

        /// <summary>
        /// Builds a SearchPlanInfo from one column group. It reads fewer fields than the static
        /// overload: IsPublish, IsMenu, IsMobilePlan, IsMBPublish, PlanExternalType and
        /// IsExternalPublish keep their defaults. UserID is read as an int and turned into text, so
        /// DBNull becomes "0". SearchStyle and LayoutStyle are parsed from int digits, as in the
        /// static overload.
        /// </summary>
        public SearchPlanInfo GetSearchPlanInfoByDataRow(DataRow dr, string beginColumn)
        {
            // Fails early when InitDictOfIndex has stored no group.
            if (dictOfIndex.Count == 0)
            {
                throw new Exception("没有在之前调用InitDictOfIndex");
            }
            // Throws KeyNotFoundException when beginColumn names no group.
            Dictionary<string, int> dictOfIndexCurrBegin = dictOfIndex[beginColumn];

            SearchPlanInfo ret = new SearchPlanInfo()
            {
                ID = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "Id")]),
                SearchStyle = (SearchStyle)(Enum.Parse(typeof(SearchStyle), SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "SearchStyle")]).ToString(), true)),
                IsDefault = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsDefault")]),
                IsSystem = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsSystem")]),
                PlanName = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "PlanName")]),
                UserID = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "UserId")]).ToString(),
                MaxItemCount = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "MaxItemCount")]),
                IsDirectSearch = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsDirectSearch")]),
                IsPublicPlan = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsPublicPlan")]),
                LayoutStyle = (ItemLayoutStyle)(Enum.Parse(typeof(ItemLayoutStyle), SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "LayoutStyle")]).ToString(), true)),
                LayoutColumnCount = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "LayoutColumnCount")]),
                NoDelete = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "NoDelete")]),

            };
            // SearchName is read by plain column name, outside the group and its suffix lookup,
            // and is left unset when the table has no such column.
            if (dr.Table.Columns.Contains("SearchName"))
            {
                ret.SearchName = SqlHelper.GetDBStr(dr["SearchName"]);
            }
            return ret;
        }

        /// <summary>
        /// Builds a SearchPlanItem from one column group. BeginValue, EndValue, BeginText and
        /// EndText use GetDBStrOrNull, so DBNull stays null and can be told apart from an empty
        /// string; the static overload gives an empty string instead. This reader also fills
        /// ItemType, MatchMode and IsSimpleSearchItem. IsControlDataPermission is read from the
        /// column captioned IsControlPermission.
        /// </summary>
        public SearchPlanItem GetSearchPlanItemByDataRow(DataRow dr, string beginColumn)
        {
            // Fails early when InitDictOfIndex has stored no group.
            if (dictOfIndex.Count == 0)
            {
                throw new Exception("没有在之前调用InitDictOfIndex");
            }
            // Throws KeyNotFoundException when beginColumn names no group.
            Dictionary<string, int> dictOfIndexCurrBegin = dictOfIndex[beginColumn];

            return new SearchPlanItem()
            {

                ID = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "Id")]),
                PlanID = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "PlanId")]).ToString(),
                OrderNum = SqlHelper.GetDBInt(dr[ColOfIndex(dictOfIndexCurrBegin, "OrderNum")]),
                BeginValue = SqlHelper.GetDBStrOrNull(dr[ColOfIndex(dictOfIndexCurrBegin, "BeginValue")]),
                EndValue = SqlHelper.GetDBStrOrNull(dr[ColOfIndex(dictOfIndexCurrBegin, "EndValue")]),
                BeginText = SqlHelper.GetDBStrOrNull(dr[ColOfIndex(dictOfIndexCurrBegin, "BeginText")]),
                EndText = SqlHelper.GetDBStrOrNull(dr[ColOfIndex(dictOfIndexCurrBegin, "EndText")]),
                IsControlDataPermission = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsControlPermission")]),
                IsControlFieldPermission = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsControlFieldPermission")]),
                Selected = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "Selected")]),
                CompareSign = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "CompareSign")]),
                ItemType = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "ItemType")]),
                MatchMode = SqlHelper.GetDBStr(dr[ColOfIndex(dictOfIndexCurrBegin, "MatchMode")]),
                IsSimpleSearchItem = SqlHelper.GetDBBool(dr[ColOfIndex(dictOfIndexCurrBegin, "IsSimpleSearchItem")])

            };
        }

        /// <summary>
        /// Builds a SearchInfo from one column group, but it indexes the group map directly instead
        /// of calling ColOfIndex. So no numbered variant is tried, and a missing caption throws
        /// KeyNotFoundException rather than yielding -1. SearchType is parsed from the int digits
        /// of its column.
        /// </summary>
        public SearchInfo GetSearchInfoByDataRow(DataRow dr, string beginColumn)
        {
            // Fails early when InitDictOfIndex has stored no group.
            if (dictOfIndex.Count == 0)
            {
                throw new Exception("没有在之前调用InitDictOfIndex");
            }
            // Throws KeyNotFoundException when beginColumn names no group.
            Dictionary<string, int> dictOfIndexCurrBegin = dictOfIndex[beginColumn];

            return new SearchInfo()
            {

                ID = SqlHelper.GetDBInt(dr[dictOfIndexCurrBegin["Id"]]),
                Code = SqlHelper.GetDBStr(dr[dictOfIndexCurrBegin["Code"]]),
                Name = SqlHelper.GetDBStr(dr[dictOfIndexCurrBegin["Name"]]),
                Title = SqlHelper.GetDBStr(dr[dictOfIndexCurrBegin["Title"]]),
                SearchType = (SearchType)(Enum.Parse(typeof(SearchType), SqlHelper.GetDBInt(dr[dictOfIndexCurrBegin["SearchType"]]).ToString(), true))

            };
        }

        /// <summary>
        /// Builds a SearchItem from fixed column names; a name missing from the table makes the
        /// DataRow indexer throw. Id and SearchId are unboxed with (int), so those columns must
        /// hold Int32 values; a long or decimal throws InvalidCastException. Both Required and
        /// IsNotNullValue come from the same isNotNullValue column.
        /// </summary>
        public static SearchItem GetSearchItemByDataRow(DataRow dr)
        {
            return new SearchItem()
            {
                ID = Convert.IsDBNull(dr["Id"]) ? 0 : (int)dr["Id"],
                SearchId = Convert.IsDBNull(dr["SearchId"]) ? 0 : (int)dr["SearchId"],
                FieldName = Convert.IsDBNull(dr["FieldName"]) ? string.Empty : dr["FieldName"].ToString(),
                ColumnName = Convert.IsDBNull(dr["ColumnName"]) ? string.Empty : dr["ColumnName"].ToString(),
                FieldTitle = Convert.IsDBNull(dr["FieldTitle"]) ? string.Empty : dr["FieldTitle"].ToString(),
                FieldType = Convert.IsDBNull(dr["FieldType"]) ? string.Empty : dr["FieldType"].ToString(),
                IsBetween = !Convert.IsDBNull(dr["IsBetween"]) && Convert.ToBoolean(dr["IsBetween"]),
                LinkSign = Convert.IsDBNull(dr["LinkSign"]) ? string.Empty : dr["LinkSign"].ToString(),
                CompareSign = Convert.IsDBNull(dr["CompareSign"]) ? string.Empty : dr["CompareSign"].ToString(),
                CanGroupSum = !Convert.IsDBNull(dr["CanGroupSum"]) && Convert.ToBoolean(dr["CanGroupSum"]),
                BeginDefault = SqlHelper.GetDBStr(dr["BeginDefault"]),
                EndDefault = SqlHelper.GetDBStr(dr["EndDefault"]),
                OrderNum = SqlHelper.GetDBInt(dr["OrderNum"]),
                FieldTitle2 = SqlHelper.GetDBStr(dr["FieldTitle2"]),
                BeginDefaultText = SqlHelper.GetDBStr(dr["BeginDefaultText"]),
                EndDefaultText = SqlHelper.GetDBStr(dr["EndDefaultText"]),
                CanFilterSearch = SqlHelper.GetDBBool(dr["CanFilterSearch"]),
                IsSystem = SqlHelper.GetDBBool(dr["IsSystem"]),
                RepelGroup = SqlHelper.GetDBStr(dr["RepelGroup"]),
                WhereOrder = SqlHelper.GetDBInt(dr["WhereOrder"]),
                WhereName = SqlHelper.GetDBStr(dr["whereName"]),
                RepelItems = GetCollectionList(SqlHelper.GetDBStr(dr["RepelItems"])),
                IsNotNullValue = SqlHelper.GetDBBool(dr["isNotNullValue"]),
                DependItems = GetCollectionList(SqlHelper.GetDBStr(dr["DependItems"])),
                DTOProp = SqlHelper.GetDBStr(dr["DTOProp"]),
                RefDtoProp = SqlHelper.GetDBStr(dr["RefDtoProp"]),
                ExpressionName = SqlHelper.GetDBStr(dr["ExpressionName"]),
                FormatString = SqlHelper.GetDBStr(dr["FormatString"]),
                Required = SqlHelper.GetDBBool(dr["isNotNullValue"]),
                SupportItemType = SqlHelper.GetDBStr(dr["SupportItemType"]),
                SingleSql = SqlHelper.GetDBStr(dr["SingleSql"]),
                MultiSql = SqlHelper.GetDBStr(dr["MultiSql"]),
                RangeSql = SqlHelper.GetDBStr(dr["RangeSql"]),
                SupportMatchMode = SqlHelper.GetDBStr(dr["SupportMatchMode"]),

                AttachmentType = SqlHelper.GetDBStr(dr["AttachmentType"])
            };
        }

        /// <summary>
        /// Builds a SearchItemCtrlInfo from fixed column names. The enum rules match the instance
        /// overload: ControlType and GroupLayoutStyle are parsed by name ignoring case, and an
        /// empty name throws. PrefixCheckCtrlStyle is parsed from int digits, where DBNull becomes
        /// 0.
        /// </summary>
        public static SearchItemCtrlInfo GetSearchCtrlInfoByDataRow(DataRow dr)
        {
            return new SearchItemCtrlInfo()
            {
                ID = SqlHelper.GetDBInt(dr["Id"]),
                ItemID = SqlHelper.GetDBStr(dr["ItemId"]),
                DtoName = SqlHelper.GetDBStr(dr["DtoName"]),
                RefPage = SqlHelper.GetDBStr(dr["RefPage"]),
                RefAddPage = SqlHelper.GetDBStr(dr["RefAddPage"]),
                RefWhere = SqlHelper.GetDBStr(dr["RefWhere"]),
                EnumName = SqlHelper.GetDBStr(dr["EnumName"]),
                Status = SqlHelper.GetDBInt(dr["Status"]),
                ValueType = SqlHelper.GetDBStr(dr["ValueType"]),
                AllowEdit = SqlHelper.GetDBBool(dr["AllowEdit"]),
                DropDownStyle = SqlHelper.GetDBStr(dr["DropDownStyle"]),
                DropDownPanelID = SqlHelper.GetDBStr(dr["DropDownPanelID"]),
                ControlType = (ControlType)(Enum.Parse(typeof(ControlType), SqlHelper.GetDBStr(dr["ControlType"]), true)),
                DropDownWhere = SqlHelper.GetDBStr(dr["DropDownWhere"]),
                RefDataSource = SqlHelper.GetDBStr(dr["RefDataSource"]),
                Precision = SqlHelper.GetDBInt(dr["Precision"]),
                MaxLength = SqlHelper.GetDBInt(dr["MaxLength"]),
                MultiSelect = SqlHelper.GetDBInt(dr["MultiSelect"]),
                PropTitleCanChange = SqlHelper.GetDBBool(dr["PropTitleCanChange"]),
                SelectButtonItems = SelectButtonItem.SerializaStr(SqlHelper.GetDBStr(dr["SelectButtonItems"])),
                OnClientClick = SqlHelper.GetDBStr(dr["onClientClick"]),
                PrefixCheckCtrlStyle = (PrefixCheckCtrlStyle)(Enum.Parse(typeof(PrefixCheckCtrlStyle), SqlHelper.GetDBInt(dr["PrefixCheckCtrlStyle"]).ToString(), true)),
                RefShowField = SqlHelper.GetDBStr(dr["RefShowField"]),
                RefSortField = SqlHelper.GetDBStr(dr["RefSortField"]),
                GroupLayoutStyle = (ItemLayoutStyle)(Enum.Parse(typeof(ItemLayoutStyle), SqlHelper.GetDBStr(dr["GroupLayoutStyle"]), true))

            };
        }

        /// <summary>
        /// Builds a SearchPlanInfo from fixed column names, including the publishing and mobile
        /// flags the instance overload skips. PlanExternalType is a plain cast of the int, so any
        /// number is accepted whether or not ExternalType defines it. SearchStyle and LayoutStyle
        /// go through Enum.Parse on int digits, so DBNull maps to the member with value 0, or to an
        /// undefined 0.
        /// </summary>
        public static SearchPlanInfo GetSearchPlanInfoByDataRow(DataRow dr)
        {

            SearchPlanInfo ret = new SearchPlanInfo()
            {
                ID = SqlHelper.GetDBInt(dr["Id"]),
                SearchStyle = (SearchStyle)(Enum.Parse(typeof(SearchStyle), SqlHelper.GetDBInt(dr["SearchStyle"]).ToString(), true)),
                IsDefault = SqlHelper.GetDBBool(dr["IsDefault"]),
                IsSystem = SqlHelper.GetDBBool(dr["IsSystem"]),
                PlanName = SqlHelper.GetDBStr(dr["PlanName"]),
                UserID = SqlHelper.GetDBInt(dr["UserId"]).ToString(),
                MaxItemCount = SqlHelper.GetDBInt(dr["MaxItemCount"]),
                IsDirectSearch = SqlHelper.GetDBBool(dr["IsDirectSearch"]),
                IsPublicPlan = SqlHelper.GetDBBool(dr["IsPublicPlan"]),
                LayoutStyle = (ItemLayoutStyle)(Enum.Parse(typeof(ItemLayoutStyle), SqlHelper.GetDBInt(dr["LayoutStyle"]).ToString(), true)),
                LayoutColumnCount = SqlHelper.GetDBInt(dr["LayoutColumnCount"]),
                NoDelete = SqlHelper.GetDBStr(dr["NoDelete"]),

                IsPublish = SqlHelper.GetDBBool(dr["IsPublish"]),
                IsMenu = SqlHelper.GetDBBool(dr["IsMenu"]),
                IsMobilePlan = SqlHelper.GetDBBool(dr["IsMobilePlan"]),
                IsMBPublish = SqlHelper.GetDBBool(dr["IsMBPublish"]),

                PlanExternalType = (ExternalType)SqlHelper.GetDBInt(dr["PlanExternalType"]),
                IsExternalPublish = SqlHelper.GetDBBool(dr["IsExternalPublish"]),

            };

            // SearchName is optional: it is filled only when the table has that column, and
            // otherwise keeps its default.
            if (dr.Table.Columns.Contains("SearchName"))
            {
                ret.SearchName = SqlHelper.GetDBStr(dr["SearchName"]);
            }
            return ret;
        }




        /// <summary>
        /// Builds a SearchPlanItem from fixed column names. Here DBNull begin and end values become
        /// empty strings, not null, and ItemType, MatchMode and IsSimpleSearchItem are not read.
        /// </summary>
        public static SearchPlanItem GetSearchPlanItemByDataRow(DataRow dr)
        {
            return new SearchPlanItem()
            {

                ID = SqlHelper.GetDBInt(dr["Id"]),
                PlanID = SqlHelper.GetDBInt(dr["PlanId"]).ToString(),
                OrderNum = SqlHelper.GetDBInt(dr["OrderNum"]),
                BeginValue = SqlHelper.GetDBStr(dr["BeginValue"]),
                EndValue = SqlHelper.GetDBStr(dr["EndValue"]),
                BeginText = SqlHelper.GetDBStr(dr["BeginText"]),
                EndText = SqlHelper.GetDBStr(dr["EndText"]),
                IsControlDataPermission = SqlHelper.GetDBBool(dr["IsControlPermission"]),
                IsControlFieldPermission = SqlHelper.GetDBBool(dr["IsControlFieldPermission"]),
                Selected = SqlHelper.GetDBBool(dr["Selected"]),
                CompareSign = SqlHelper.GetDBStr(dr["CompareSign"])

            };
        }

        /// <summary>
        /// Builds a SearchInfo from fixed column names; SearchType is read as an int and parsed
        /// from its digits.
        /// </summary>
        public static SearchInfo GetSearchInfoByDataRow(DataRow dr)
        {
            return new SearchInfo()
            {

                ID = SqlHelper.GetDBInt(dr["Id"]),
                Code = SqlHelper.GetDBStr(dr["Code"]),
                Name = SqlHelper.GetDBStr(dr["Name"]),
                Title = SqlHelper.GetDBStr(dr["Title"]),
                SearchType = (SearchType)(Enum.Parse(typeof(SearchType), SqlHelper.GetDBInt(dr["SearchType"]).ToString(), true))

            };
        }



        /// <summary>
        /// Splits a semicolon-separated list and drops empty segments, so "a;;b;" gives [a, b] and
        /// an empty string gives an empty list. Only a null input differs: it gives a list holding
        /// one empty string.
        /// </summary>
        private static List<string> GetCollectionList(string collectionStr)
        {
            List<string> ret = new List<string>();
            if (collectionStr != null)
            {
                if (collectionStr.Length > 0)
                {
                    string[] arr = collectionStr.Split(';');
                    if (arr.Length != 0)
                    {
                        foreach (var item in arr)
                        {
                            if (item != string.Empty)
                            {
                                ret.Add(item);
                            }
                        }
                    }
                }
            }
            else
            {
                // Null input produces a one-element list containing an empty string, not an empty
                // list, so callers see Count 1.
                ret.Add(string.Empty);
            }
            return ret;
        }
    }


    /// <summary>
    /// Static readers for DataRow cell values. Only DBNull.Value counts as missing and is mapped to
    /// a default; any other value, a plain null included, goes to the conversion.
    /// </summary>
    public class SqlHelper
    {
        /// <summary>
        /// Maps DBNull to an empty string, and any other value to its ToString result; a plain null
        /// reference throws NullReferenceException here.
        /// </summary>
        public static string GetDBStr(object obj)
        {
            if (!Convert.IsDBNull(obj))
            {
                return obj.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Same as GetDBStr, except that DBNull maps to null, so callers can tell "no value" from
        /// an empty string.
        /// </summary>
        public static string GetDBStrOrNull(object obj)
        {
            if (!Convert.IsDBNull(obj))
            {
                return obj.ToString();
            }
            return null;
        }

        /// <summary>
        /// An unboxing cast, so the value must already be a boxed Guid; a string holding a Guid
        /// throws InvalidCastException. DBNull maps to Guid.Empty.
        /// </summary>
        public static Guid GetDBGuid(object obj)
        {
            if (!Convert.IsDBNull(obj))
            {
                return (Guid)obj;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Convert.ToBoolean treats a nonzero number as true and accepts the strings "True" and
        /// "False" in any case; other strings throw FormatException, and a plain null gives false.
        /// </summary>
        public static bool GetDBBool(object obj)
        {
            if (!Convert.IsDBNull(obj))
            {
                return Convert.ToBoolean(obj);
            }
            return false;
        }

        /// <summary>
        /// Convert.ToInt32 parses numeric strings, rounds fractional numbers to the nearest integer
        /// with halves going to even (2.5 gives 2, 3.5 gives 4), and throws OverflowException
        /// outside the Int32 range; a plain null gives 0.
        /// </summary>
        public static int GetDBInt(object obj)
        {

            if (!Convert.IsDBNull(obj))
            {
                return Convert.ToInt32(obj);
            }
            return 0;
        }
    }
}
