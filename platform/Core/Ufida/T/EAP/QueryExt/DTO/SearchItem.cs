/*
 * Models one search condition item, its control settings and its selectable buttons as
 * serializable DTOs. SearchItem carries the field, its titles, its defaults and its SQL pieces,
 * and owns a SearchItemCtrlInfo. SearchItemCollection finds an item by field name.
 * SelectButtonItem turns a list of buttons into a "text,value;text,value" string and back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.QueryExt.DTO
{
    /// <summary>查询条件项 (EAP_SearchItem_Ext)</summary>
    [Serializable]
    public class SearchItem : Domains.DTO
    {
        public object SearchId { get; set; }
        public string FieldName { get; set; }
        public string ColumnName { get; set; }
        public string FieldTitle { get; set; }
        public string FieldTitle2 { get; set; }
        public string FieldType { get; set; }
        public bool IsBetween { get; set; }
        public string LinkSign { get; set; }
        public string CompareSign { get; set; }
        public bool CanGroupSum { get; set; }
        public string BeginDefault { get; set; }
        public string EndDefault { get; set; }
        public string BeginDefaultText { get; set; }
        public string EndDefaultText { get; set; }
        public int OrderNum { get; set; }
        public bool CanFilterSearch { get; set; }
        public bool IsSystem { get; set; }
        public string RepelGroup { get; set; }
        public int WhereOrder { get; set; }
        public string WhereName { get; set; }
        /// <summary>
        /// RepelItems and DependItems start as empty lists, so a new item can be added to without a
        /// null check. A setter can still put null there.
        /// </summary>
        public List<string> RepelItems { get; set; } = new List<string>();
        public List<string> DependItems { get; set; } = new List<string>();
        public bool IsNotNullValue { get; set; }
        public bool Required { get; set; }
        public string DTOProp { get; set; }
        public string RefDtoProp { get; set; }
        public string ExpressionName { get; set; }
        public string FormatString { get; set; }
        public string SupportItemType { get; set; }
        public string SupportMatchMode { get; set; }
        public string SingleSql { get; set; }
        public string MultiSql { get; set; }
        public string RangeSql { get; set; }
        public string AttachmentType { get; set; }
        /// <summary>
        /// Each new item gets its own SearchItemCtrlInfo, with ShowEmptyRow already set to true.
        /// </summary>
        public SearchItemCtrlInfo CtrlInfo { get; set; } = new SearchItemCtrlInfo();
    }

    [Serializable]
    public class SearchItemCollection : DTOCollection<SearchItem>
    {
        /// <summary>The item of a field name, null when none has it.</summary>
        public SearchItem this[string fieldName]
        {
            // The match uses ==, which is ordinal and case-sensitive, so "code" does not find
            // "Code". When two items share a name, the earlier one is returned.
            get { return this.FirstOrDefault(i => i.FieldName == fieldName); }
        }
    }

    /// <summary>查询条件项的控件信息 (EAP_SearchItemCtrlInfo_Ext)</summary>
    [Serializable]
    public class SearchItemCtrlInfo : Domains.DTO
    {
        public string ItemID { get; set; }
        public bool CanSQL { get; set; }
        public string DtoName { get; set; }
        public string RefPage { get; set; }
        public string RefAddPage { get; set; }
        public string RefWhere { get; set; }
        public string EnumName { get; set; }
        public EnumItem[] EnumItems { get; set; }
        public new int Status { get; set; }
        public string ValueType { get; set; }
        public bool AllowEdit { get; set; }
        public string DropDownStyle { get; set; }
        public string DropDownPanelID { get; set; }
        public ControlType ControlType { get; set; }
        public string DropDownWhere { get; set; }
        public string RefDataSource { get; set; }
        /// <summary>
        /// Precision and MaxLength are nullable, so null can stand for "not set", unlike the other
        /// numeric settings.
        /// </summary>
        public int? Precision { get; set; }
        public int? MaxLength { get; set; }
        public int MultiSelect { get; set; }
        public bool PropTitleCanChange { get; set; }
        /// <summary>
        /// Unlike the list properties of SearchItem, this list starts as null.
        /// </summary>
        public List<SelectButtonItem> SelectButtonItems { get; set; }
        public string OnClientClick { get; set; }
        public PrefixCheckCtrlStyle PrefixCheckCtrlStyle { get; set; }
        public ItemLayoutStyle GroupLayoutStyle { get; set; }
        public string RefShowField { get; set; }
        public string RefSortField { get; set; }
        public bool RefCategoryTree { get; set; }
        public bool FilterReadOnly { get; set; }
        public bool AllowAdd { get; set; }
        public bool HideIncludeStop { get; set; }
        public bool Percent { get; set; }
        public bool PrefixCheckCtrlDefaultValue { get; set; }
        public bool RefContinuumSelect { get; set; }
        public bool RefMultiMode { get; set; }
        public bool ShowComboButton { get; set; }
        /// <summary>A list offers an empty choice first (no column of its own: a search item's list always does, so that its condition can be taken out).</summary>
        public bool ShowEmptyRow { get; set; } = true;
        public bool ShowRefButton { get; set; }
    }

    /// <summary>A button beside a condition, stored as "text,value;text,value".</summary>
    [Serializable]
    public class SelectButtonItem
    {
        public string Text { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// DisplayText reads and writes the same storage as Text.
        /// </summary>
        public string DisplayText { get { return Text; } set { Text = value; } }
        /// <summary>
        /// IsSelected is not written by DeSerializaStr, so it is lost on a round trip through the
        /// string.
        /// </summary>
        public bool IsSelected { get; set; }

        public static List<SelectButtonItem> SerializaStr(string str)
        {
            // Splits on ';', dropping empty entries, then splits each part on ','. The first piece
            // is the text and the second is the value, and a part without a comma uses its text as
            // its value. "Today,0;Week" gives (Today, 0) and (Week, Week). "a,b,c" gives text a
            // and value b, and c is dropped. A null string gives an empty list.
            return (str ?? string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Split(',')).Select(p => new SelectButtonItem { Text = p[0], Value = p.Length > 1 ? p[1] : p[0] }).ToList();
        }

        public static string DeSerializaStr(List<SelectButtonItem> items)
        {
            // Joins as text,value with ';' between items. (Today, 0) and (Week, Week) give
            // "Today,0;Week,Week", which parses back to the same two items. A null list gives an
            // empty string, and a null Text or Value is written as nothing.
            return items == null ? string.Empty : string.Join(";", items.Select(i => i.Text + "," + i.Value));
        }
    }
}
