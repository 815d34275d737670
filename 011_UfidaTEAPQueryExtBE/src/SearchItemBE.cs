/*
 * Reads and inserts query-condition items in EAP_SearchItem_Ext and their control settings in
 * EAP_SearchItemCtrlInfo_Ext. Both item lookups go through one helper that appends caller-supplied
 * text after WHERE. The helper maps each row with OperBas, then loads that item's control info
 * with a separate query. Inserts send every column as a parameter and read the new identity back
 * into the model's ID. A control-info row therefore needs its item inserted first, with the new ID
 * copied to ItemID.
 */
using System.Data.SqlClient;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.BE.Util;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.BE
{
    /// <summary>
    /// 查询条件项业务逻辑 (EAP_SearchItem_Ext)
    /// </summary>
    public static class SearchItemBE
    {
        /// <summary>
        /// 获得查询条件的全部条件项(含控件信息),按OrderNum排序
        /// </summary>
        public static SearchItemCollection GetSearchItems(string searchId)
        {
            // ORDER BY is passed inside the WHERE text because the helper appends it unchanged, so
            // items come back sorted by OrderNum.
            return GetSearchItemsBySqlWhere("SearchId=@SearchId ORDER BY OrderNum", new SqlParameter("@SearchId", searchId));
        }

        /// <summary>
        /// 根据ID获得条件项,没有时为null
        /// </summary>
        public static SearchItem GetSearchItemByID(string id)
        {
            SearchItemCollection items = GetSearchItemsBySqlWhere("Id=@Id", new SqlParameter("@Id", id));
            // Only the first matching row is used. No row gives null rather than an empty item.
            return items.Count > 0 ? items[0] : null;
        }

        private static SearchItemCollection GetSearchItemsBySqlWhere(string sqlWhere, SqlParameter parameter)
        {
            // A collection is always returned. It is empty when the query gives null or no rows,
            // because the null check sits in the loop condition.
            SearchItemCollection items = new SearchItemCollection();
            UFTable uFTable = DBHelper.Query("SELECT * FROM [EAP_SearchItem_Ext] WHERE " + sqlWhere, parameter);
            for (int i = 0; uFTable != null && i < uFTable.DataTable.Rows.Count; i++)
            {
                SearchItem item = OperBas.GetSearchItemByDataRow(uFTable.DataTable.Rows[i]);
                // This costs one extra query per item, keyed by the item's ID string. When no
                // control-info row exists, the CtrlInfo set by the row mapper is kept.
                item.CtrlInfo = SearchItemCtrlInfoBE.GetCtrlInfoByItemID(item.ID.ToString()) ?? item.CtrlInfo;
                items.Add(item);
            }
            return items;
        }

        /// <summary>
        /// 插入条件项,新ID写回model.ID
        /// </summary>
        public static void SearchItemInsert(SearchItem model)
        {
            // RepelItems and DependItems are each stored as one text joined with semicolons: items
            // a and b become a;b. The trailing select @@identity makes ExecuteScalar return the
            // identity of the inserted row.
            object newId = DBHelper.ExecuteScalar(@"INSERT INTO [EAP_SearchItem_Ext] ([SearchId],[FieldName],[ColumnName],[FieldTitle],[FieldTitle2],[FieldType],[IsBetween],[LinkSign],[CompareSign],[CanGroupSum],[BeginDefault],[EndDefault],[BeginDefaultText],[EndDefaultText],[OrderNum],[CanFilterSearch],[IsSystem],[RepelGroup],[WhereOrder],[whereName],[RepelItems],[isNotNullValue],[DependItems],[DTOProp],[RefDtoProp],[ExpressionName],[FormatString],[SupportItemType],[SupportMatchMode],[SingleSql],[MultiSql],[RangeSql],[AttachmentType])
 VALUES (@SearchId,@FieldName,@ColumnName,@FieldTitle,@FieldTitle2,@FieldType,@IsBetween,@LinkSign,@CompareSign,@CanGroupSum,@BeginDefault,@EndDefault,@BeginDefaultText,@EndDefaultText,@OrderNum,@CanFilterSearch,@IsSystem,@RepelGroup,@WhereOrder,@whereName,@RepelItems,@isNotNullValue,@DependItems,@DTOProp,@RefDtoProp,@ExpressionName,@FormatString,@SupportItemType,@SupportMatchMode,@SingleSql,@MultiSql,@RangeSql,@AttachmentType);select @@identity;",
                new SqlParameter("@SearchId", model.SearchId), new SqlParameter("@FieldName", model.FieldName), new SqlParameter("@ColumnName", model.ColumnName),
                new SqlParameter("@FieldTitle", model.FieldTitle), new SqlParameter("@FieldTitle2", model.FieldTitle2), new SqlParameter("@FieldType", model.FieldType),
                new SqlParameter("@IsBetween", model.IsBetween), new SqlParameter("@LinkSign", model.LinkSign), new SqlParameter("@CompareSign", model.CompareSign),
                new SqlParameter("@CanGroupSum", model.CanGroupSum), new SqlParameter("@BeginDefault", model.BeginDefault), new SqlParameter("@EndDefault", model.EndDefault),
                new SqlParameter("@BeginDefaultText", model.BeginDefaultText), new SqlParameter("@EndDefaultText", model.EndDefaultText), new SqlParameter("@OrderNum", model.OrderNum),
                new SqlParameter("@CanFilterSearch", model.CanFilterSearch), new SqlParameter("@IsSystem", model.IsSystem), new SqlParameter("@RepelGroup", model.RepelGroup),
                new SqlParameter("@WhereOrder", model.WhereOrder), new SqlParameter("@whereName", model.WhereName), new SqlParameter("@RepelItems", string.Join(";", model.RepelItems)),
                new SqlParameter("@isNotNullValue", model.IsNotNullValue), new SqlParameter("@DependItems", string.Join(";", model.DependItems)), new SqlParameter("@DTOProp", model.DTOProp),
                new SqlParameter("@RefDtoProp", model.RefDtoProp), new SqlParameter("@ExpressionName", model.ExpressionName), new SqlParameter("@FormatString", model.FormatString),
                new SqlParameter("@SupportItemType", model.SupportItemType), new SqlParameter("@SupportMatchMode", model.SupportMatchMode), new SqlParameter("@SingleSql", model.SingleSql),
                new SqlParameter("@MultiSql", model.MultiSql), new SqlParameter("@RangeSql", model.RangeSql), new SqlParameter("@AttachmentType", model.AttachmentType));
            // A null scalar leaves model.ID unchanged. Otherwise the identity is kept in its
            // string form.
            if (newId != null)
            {
                model.ID = newId.ToString();
            }
        }
    }

    /// <summary>
    /// 条件项控件信息业务逻辑 (EAP_SearchItemCtrlInfo_Ext)
    /// </summary>
    public static class SearchItemCtrlInfoBE
    {
        public static SearchItemCtrlInfo GetCtrlInfoByItemID(string itemId)
        {
            UFTable uFTable = DBHelper.Query("SELECT * FROM [EAP_SearchItemCtrlInfo_Ext] WHERE ItemId=@ItemId", new SqlParameter("@ItemId", itemId));
            // Only the first control-info row of the item is mapped. No row gives null, and
            // GetSearchItemsBySqlWhere then keeps the item's existing CtrlInfo.
            return uFTable != null && uFTable.Count > 0 ? OperBas.GetSearchCtrlInfoByDataRow(uFTable.DataTable.Rows[0]) : null;
        }

        /// <summary>
        /// 插入控件信息,ItemID须已是条件项的新ID
        /// </summary>
        public static void SearchItemCtrlInfoInsert(SearchItemCtrlInfo model)
        {
            // Enum-like fields are stored differently: ControlType and GroupLayoutStyle as their
            // names via ToString, and PrefixCheckCtrlStyle as its integer value. SelectButtonItems
            // goes through SelectButtonItem.DeSerializaStr to become a single column value.
            object newId = DBHelper.ExecuteScalar(@"INSERT INTO [EAP_SearchItemCtrlInfo_Ext] ([ItemId],[DtoName],[RefPage],[RefAddPage],[RefWhere],[EnumName],[Status],[ValueType],[AllowEdit],[DropDownStyle],[DropDownPanelID],[ControlType],[DropDownWhere],[RefDataSource],[Precision],[MaxLength],[MultiSelect],[PropTitleCanChange],[SelectButtonItems],[onClientClick],[PrefixCheckCtrlStyle],[GroupLayoutStyle],[RefShowField],[RefSortField])
 VALUES (@ItemId,@DtoName,@RefPage,@RefAddPage,@RefWhere,@EnumName,@Status,@ValueType,@AllowEdit,@DropDownStyle,@DropDownPanelID,@ControlType,@DropDownWhere,@RefDataSource,@Precision,@MaxLength,@MultiSelect,@PropTitleCanChange,@SelectButtonItems,@onClientClick,@PrefixCheckCtrlStyle,@GroupLayoutStyle,@RefShowField,@RefSortField);select @@identity;",
                new SqlParameter("@ItemId", model.ItemID), new SqlParameter("@DtoName", model.DtoName), new SqlParameter("@RefPage", model.RefPage),
                new SqlParameter("@RefAddPage", model.RefAddPage), new SqlParameter("@RefWhere", model.RefWhere), new SqlParameter("@EnumName", model.EnumName),
                new SqlParameter("@Status", model.Status), new SqlParameter("@ValueType", model.ValueType), new SqlParameter("@AllowEdit", model.AllowEdit),
                new SqlParameter("@DropDownStyle", model.DropDownStyle), new SqlParameter("@DropDownPanelID", model.DropDownPanelID), new SqlParameter("@ControlType", model.ControlType.ToString()),
                new SqlParameter("@DropDownWhere", model.DropDownWhere), new SqlParameter("@RefDataSource", model.RefDataSource), new SqlParameter("@Precision", model.Precision),
                new SqlParameter("@MaxLength", model.MaxLength), new SqlParameter("@MultiSelect", model.MultiSelect), new SqlParameter("@PropTitleCanChange", model.PropTitleCanChange),
                new SqlParameter("@SelectButtonItems", SelectButtonItem.DeSerializaStr(model.SelectButtonItems)), new SqlParameter("@onClientClick", model.OnClientClick),
                new SqlParameter("@PrefixCheckCtrlStyle", (int)model.PrefixCheckCtrlStyle), new SqlParameter("@GroupLayoutStyle", model.GroupLayoutStyle.ToString()),
                new SqlParameter("@RefShowField", model.RefShowField), new SqlParameter("@RefSortField", model.RefSortField));
            // The new identity is written back the same way as for items, so the control-info
            // model also learns its stored key.
            if (newId != null)
            {
                model.ID = newId.ToString();
            }
        }
    }
}
