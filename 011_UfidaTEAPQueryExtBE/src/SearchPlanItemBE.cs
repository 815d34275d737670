/*
 * Reads and writes the rows of table EAP_SearchPlanItem_Ext, one row per condition item of a query
 * plan. GetSearchPlanItems maps each row of a plan to a SearchPlanItem through OperBas. It then
 * fills the ItemType, MatchMode and IsSimpleSearchItem columns itself and attaches the referenced
 * SearchItem loaded through SearchItemBE. Insert and full update share the parameter list built by
 * Parameters, so the column lists of both statements and that method must stay in step. Order-only
 * updates and deletes take their own parameters.
 */
using System.Data.SqlClient;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.BE.Util;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.BE
{
    /// <summary>
    /// 查询方案项业务逻辑 (EAP_SearchPlanItem_Ext)
    /// </summary>
    public static class SearchPlanItemBE
    {
        /// <summary>
        /// 获得方案的方案项(含条件项),按OrderNum排序;isLoadSystemItem为false时不含系统条件项
        /// </summary>
        public static SearchPlanItemCollection GetSearchPlanItems(string planId, bool isLoadSystemItem, SearchStyle searchStyle)
        {
            SearchPlanItemCollection items = new SearchPlanItemCollection();
            // Rows come back sorted by OrderNum and the loop keeps that order, so the collection
            // is already in display order.
            UFTable uFTable = DBHelper.Query("SELECT * FROM [EAP_SearchPlanItem_Ext] WHERE PlanId=@PlanId ORDER BY OrderNum", new SqlParameter("@PlanId", planId));
            // A null table from the query ends the loop at once, and the method returns an empty
            // collection.
            for (int i = 0; uFTable != null && i < uFTable.DataTable.Rows.Count; i++)
            {
                SearchPlanItem item = OperBas.GetSearchPlanItemByDataRow(uFTable.DataTable.Rows[i]);
                // These three columns are set here after the shared row mapping, so a new column
                // of this table must be read here as well as bound in Parameters.
                item.ItemType = SqlHelper.GetDBStr(uFTable.DataTable.Rows[i]["ItemType"]);
                item.MatchMode = SqlHelper.GetDBStr(uFTable.DataTable.Rows[i]["MatchMode"]);
                item.IsSimpleSearchItem = SqlHelper.GetDBBool(uFTable.DataTable.Rows[i]["IsSimpleSearchItem"]);
                // Each row looks up its search item by ID, one lookup per row.
                item.SearchItem = SearchItemBE.GetSearchItemByID(SqlHelper.GetDBStr(uFTable.DataTable.Rows[i]["SearchItemId"]));
                // A row whose item is not found is dropped, and a system item is dropped unless
                // isLoadSystemItem is true; rows for item A (system) and item B with
                // isLoadSystemItem false give a collection holding only B.
                if (item.SearchItem != null && (isLoadSystemItem || !item.SearchItem.IsSystem))
                {
                    items.Add(item);
                }
            }
            return items;
        }

        /// <summary>
        /// 插入方案项,新ID写回model.ID
        /// </summary>
        public static void SearchPlanItemInsert(SearchPlanItem model)
        {
            // The batch inserts the row and then selects @@identity, so ExecuteScalar returns the
            // identity value just generated on this connection.
            object newId = DBHelper.ExecuteScalar(@"INSERT INTO [EAP_SearchPlanItem_Ext] ([PlanId],[SearchItemId],[OrderNum],[BeginValue],[EndValue],[BeginText],[EndText],[IsControlPermission],[IsControlFieldPermission],[Selected],[CompareSign],[ItemType],[MatchMode],[IsSimpleSearchItem])
 VALUES (@PlanId,@SearchItemId,@OrderNum,@BeginValue,@EndValue,@BeginText,@EndText,@IsControlPermission,@IsControlFieldPermission,@Selected,@CompareSign,@ItemType,@MatchMode,@IsSimpleSearchItem);select @@identity;", Parameters(model));
            // When no value comes back, model.ID keeps its previous value.
            if (newId != null)
            {
                model.ID = newId.ToString();
            }
        }

        /// <summary>
        /// 新的方案项总是整项插入;isUpdateExistPlanItem只影响已有的方案项
        /// </summary>
        public static void SearchPlanItemInsert(SearchPlanItem model, bool isUpdateExistPlanItem)
        {
            // Delegates to the one-argument insert, which writes the new ID into model.ID.
            SearchPlanItemInsert(model);
        }

        public static void SearchPlanItemUpdate(SearchPlanItem model)
        {
            // Overwrites every column, PlanId and SearchItemId included, of the row whose Id
            // equals model.ID, so model.ID must already hold the identity from an insert or a
            // load.
            DBHelper.ExecuteNonQuery(@"UPDATE [EAP_SearchPlanItem_Ext] SET [PlanId]=@PlanId,[SearchItemId]=@SearchItemId,[OrderNum]=@OrderNum,[BeginValue]=@BeginValue,[EndValue]=@EndValue,[BeginText]=@BeginText,[EndText]=@EndText,[IsControlPermission]=@IsControlPermission,[IsControlFieldPermission]=@IsControlFieldPermission,[Selected]=@Selected,[CompareSign]=@CompareSign,[ItemType]=@ItemType,[MatchMode]=@MatchMode,[IsSimpleSearchItem]=@IsSimpleSearchItem WHERE Id=@Id", Parameters(model));
        }

        /// <summary>
        /// 只更新顺序
        /// </summary>
        public static void SearchPlanItemUpdateForOrder(SearchPlanItem model)
        {
            // Changes only OrderNum, so items can be renumbered without rewriting their values or
            // conditions.
            DBHelper.ExecuteNonQuery("UPDATE [EAP_SearchPlanItem_Ext] SET [OrderNum]=@OrderNum WHERE Id=@Id", new SqlParameter("@OrderNum", model.OrderNum), new SqlParameter("@Id", model.ID));
        }

        public static void SearchPlanItemDelete(string id)
        {
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchPlanItem_Ext] WHERE Id=@Id", new SqlParameter("@Id", id));
        }

        public static void SearchPlanItemDeleteBySearchPlanID(string planId)
        {
            // Removes every item of the plan in one statement; only this table is changed.
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchPlanItem_Ext] WHERE PlanId=@PlanId", new SqlParameter("@PlanId", planId));
        }

        private static SqlParameter[] Parameters(SearchPlanItem model)
        {
            return new SqlParameter[] {
                new SqlParameter("@Id", model.ID), new SqlParameter("@PlanId", model.PlanID), new SqlParameter("@SearchItemId", model.SearchItem == null ? null : model.SearchItem.ID),
                new SqlParameter("@OrderNum", model.OrderNum), new SqlParameter("@BeginValue", model.BeginValue), new SqlParameter("@EndValue", model.EndValue),
                new SqlParameter("@BeginText", model.BeginText), new SqlParameter("@EndText", model.EndText), new SqlParameter("@IsControlPermission", model.IsControlDataPermission),
                new SqlParameter("@IsControlFieldPermission", model.IsControlFieldPermission), new SqlParameter("@Selected", model.Selected), new SqlParameter("@CompareSign", model.CompareSign),
                new SqlParameter("@ItemType", model.ItemType), new SqlParameter("@MatchMode", model.MatchMode), new SqlParameter("@IsSimpleSearchItem", model.IsSimpleSearchItem) };
        }
    }
}
