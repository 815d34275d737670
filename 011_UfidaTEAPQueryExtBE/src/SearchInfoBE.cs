/*
 * Reads and writes query-scheme records in the EAP_SearchInfo_Ext table through DBHelper, mapping
 * rows to SearchInfo objects and offering lookups by ID, name and code, plus list, insert, update
 * and delete. The single-record lookups share one private query that appends a fixed WHERE
 * fragment and maps only the first matching row. CopySearchInfo builds on these and on the sibling
 * SearchItemBE, SearchPlanInfoBE, SearchPlanItemBE and GroupItemInfoBE classes to duplicate a
 * whole scheme under a new name. Two further helpers read a search name and a menu name by menu
 * code.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.BE.Util;

using System;

namespace Ufida.T.EAP.QueryExt.BE
{
    /// <summary>
    /// 查询条件信息业务逻辑
    /// </summary>
    public static class SearchInfoBE
    {
       
        /// <summary>
        /// 根据ID获得查询方案信息
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static SearchInfo GetSearchInfoByID(string id)
        {
            return GetSearchInfoBySqlWhere("Id=@ID", new SqlParameter("@ID", id));
        }
        /// <summary>
        /// 根据sql语句获得查询方案信息
        /// </summary>
        /// <param name="sqlWhere"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        private static SearchInfo GetSearchInfoBySqlWhere(string sqlWhere, params IDataParameter[] parameters)
        {
            // The caller's fragment is concatenated after WHERE, and values arrive only through
            // the parameters; every caller here passes a fixed fragment such as "Id=@ID".
            UFTable uFTable = DBHelper.Query(@"SELECT [Id],[Code],[Name],[Title],[SearchType] FROM [EAP_SearchInfo_Ext] WHERE " + sqlWhere, parameters);
            // Only the first row is mapped through OperBas; when there are no rows or the table is
            // null, the result is null rather than an empty object.
            if (uFTable != null && uFTable.Count > 0)
            {
                return OperBas.GetSearchInfoByDataRow(uFTable.DataTable.Rows[0]);
            }
            return null;
        }
        /// <summary>
        /// 根据方案名获取编码
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetSearchCodeByName(string name)
        {
            // A null name is sent as an empty string, so GetSearchCodeByName(null) searches for
            // rows whose Name is ''.
            UFTable uFTable = DBHelper.Query(@"SELECT [Code] FROM [EAP_SearchInfo_Ext] WHERE [Name]=@name", new SqlParameter("@name", (object)name ?? string.Empty));
           
            if (uFTable != null && uFTable.Count > 0 && uFTable.DataTable.Rows.Count > 0)
            {
                var code = uFTable.DataTable.Rows[0]["Code"];
                // The null check covers a missing value; a SQL NULL in a DataRow comes back as
                // DBNull, whose ToString gives an empty string, so both cases yield "".
                return code == null ? string.Empty : code.ToString();
            }
            return string.Empty;

        }
        /// <summary>
        /// 根据名称获得查询方案信息
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static SearchInfo GetSearchInfoByName(string name)
        {
            return GetSearchInfoBySqlWhere("Name=@name", new SqlParameter("@name", name));
        }

        /// <summary>
        /// 根据编码获得查询方案信息
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static SearchInfo GetSearchInfoByCode(string code)
        {
            return GetSearchInfoBySqlWhere("Code=@Code", new SqlParameter("@Code", code));
        }

        /// <summary>
        /// 获取方案信息集
        /// </summary>
        /// <returns></returns>
        public static IList<SearchInfo> GetSearchInfoList()
        {
            // Unlike the single-record lookups, each row here is mapped with SearchInfo.SetDataRow
            // rather than OperBas, and an empty or null result gives an empty list, never null.
            UFTable uFTable = DBHelper.Query(@"SELECT [Id],[Code],[Name],[Title],[SearchType]  FROM [EAP_SearchInfo_Ext]");

            IList<SearchInfo> searchInfoCollection = new List<SearchInfo>();
            if (uFTable != null && uFTable.Count > 0 && uFTable.DataTable.Rows.Count > 0)
            {
                for (int i = 0; i < uFTable.DataTable.Rows.Count; i++)
                {
                    SearchInfo SearchInfo = new SearchInfo();
                    SearchInfo.SetDataRow(uFTable.DataTable.Rows[i]);
                    searchInfoCollection.Add(SearchInfo);
                }
            }
            return searchInfoCollection;
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="model"></param>
        public static void SearchInsert(SearchInfo model)
        {
            // Values are placed directly into the SQL text after EscapeSql, SearchType goes in as
            // an unquoted integer, and the trailing select @@identity returns the identity value
            // produced by this insert.
            object newId=DBHelper.ExecuteScalar(string.Format(@"INSERT INTO [EAP_SearchInfo_Ext]
           ([Code]
           ,[Name]
           ,[Title]
           ,[SearchType])
     VALUES
           ('{0}'
           ,'{1}'
           ,'{2}'
           ,{3});select @@identity;", EscapeSql(model.Code), EscapeSql(model.Name), EscapeSql(model.Title), (int)model.SearchType));
            // When a value comes back it is written into model.ID as a string, so the caller's
            // object carries the new row's ID after the call.
            if (newId != null)
            {
                model.ID = newId.ToString();
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(object value)
        {
            // Null becomes an empty string and each single quote is doubled, so O'Brien becomes
            // O''Brien inside the quoted literal.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// 更新
        /// </summary>
        /// <param name="model"></param>
        public static void SearchUpdate(SearchInfo model)
        {
            // All four columns are overwritten from the model, keyed by its ID, so fields left
            // unset on the model replace the stored values.
            string sql = @"UPDATE [EAP_SearchInfo_Ext]
   SET [Code] = @Code
      ,[Name] = @Name
      ,[Title] = @Title
      ,[SearchType] = @SearchType
 WHERE Id=@Id";

            var parameters = new SqlParameter[]{
                  new SqlParameter("@Id", model.ID),
            new SqlParameter("@Code", model.Code),
                new SqlParameter("@Name", model.Name),
                new SqlParameter("@Title", model.Title),
                new SqlParameter("@SearchType", (int)model.SearchType)
            };
            DBHelper.ExecuteNonQuery(sql, parameters);
        }
        /// <summary>
        /// 根据ID删除查询方案
        /// </summary>
        /// <param name="Id"></param>
        public static void SearchDeleteByID(string Id)
        {
            // The statement removes only the row in EAP_SearchInfo_Ext; rows that reference it are
            // not touched by this method.
            string sql = @"DELETE FROM [EAP_SearchInfo_Ext]
      WHERE Id=@Id";

            var parameters = new SqlParameter[]{
                new SqlParameter("@Id", Id)
            };
            DBHelper.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 向导复制查询方案信息
        /// </summary>
        /// <param name="oldSearchName">原方案查询名称</param>
        /// <param name="newSearchName">新方案查询名称</param>
        public static void CopySearchInfo(string oldSearchName, string newSearchName)
        {
            // The scheme is read twice on purpose: this instance keeps the old ID for looking up
            // the children, while the second is renamed and inserted, which replaces its ID with
            // the new one.
            SearchInfo Oldsearchmodel = SearchInfoBE.GetSearchInfoByName(oldSearchName);
            // Plans are fetched by the old ID before the new scheme is inserted.
            IList<SearchPlanInfo> searchplanInfoCollection = SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(Oldsearchmodel.ID.ToString());
            SearchInfo searchInfo = SearchInfoBE.GetSearchInfoByName(oldSearchName);
            searchInfo.Name = newSearchName;
            SearchInfoBE.SearchInsert(searchInfo);
            
            //保存查询条件项
            SearchItemCollection oldSearchItemList =SearchItemBE.GetSearchItems(Oldsearchmodel.ID.ToString());
            foreach (SearchItem oldSearchitem in oldSearchItemList)
            {
                // Each old search item is re-pointed to the new scheme, its LinkSign has single
                // quotes doubled, and it is inserted; its control info is then tied to the ID the
                // item holds once SearchItemInsert returns.
                oldSearchitem.SearchId=  searchInfo.ID;
                if (oldSearchitem.LinkSign.Contains("'"))
                {
                    oldSearchitem.LinkSign = oldSearchitem.LinkSign.Replace("'","''");
                }
                SearchItemBE.SearchItemInsert(oldSearchitem);
                oldSearchitem.CtrlInfo.ItemID = oldSearchitem.ID.ToString();
                SearchItemCtrlInfoBE.SearchItemCtrlInfoInsert(oldSearchitem.CtrlInfo);
            }
            foreach (SearchPlanInfo searchplanInfo in searchplanInfoCollection)
            {
                // The old plan ID is captured first because searchPlanInfotmp names the same
                // object, which is reassigned to the new scheme and inserted, after which its ID
                // is read as the new plan's ID.
                var oldPlanid = searchplanInfo.ID.ToString();
                var searchPlanInfotmp = searchplanInfo;
                searchPlanInfotmp.SearchInfo = searchInfo;
                SearchPlanInfoBE.SearchPlanInfoInsert(searchPlanInfotmp);
                // Plan items and group info are loaded with the captured old plan ID, after the
                // new plan has already been inserted.
                SearchPlanItemCollection oldSearchPlanItemList = SearchPlanItemBE.GetSearchPlanItems(oldPlanid, true, searchplanInfo.SearchStyle);
                GroupItemInfoCollection groupInfos = GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(oldPlanid);
                foreach (SearchPlanItem  oldSearchPlanItem in oldSearchPlanItemList)
                {                        
                    //保存查询方案项
                    oldSearchPlanItem.PlanID = searchPlanInfotmp.ID.ToString();
                    if (oldSearchPlanItem.SearchItem != null)
                    {
                        // The plan item's search item is swapped for the matching copied item,
                        // found by FieldName in oldSearchItemList; if that lookup gives null, the
                        // plan item is skipped and not inserted.
                        oldSearchPlanItem.SearchItem = oldSearchItemList[oldSearchPlanItem.SearchItem.FieldName];
                    }
                    if (oldSearchPlanItem.SearchItem != null)
                    {
                        SearchPlanItemBE.SearchPlanItemInsert(oldSearchPlanItem);
                    }
                    
                }
                foreach (GroupItemInfo groupItem in groupInfos)
                {
                    // Every group item is inserted under the new plan; a non-empty ItemID is
                    // remapped by FieldName to the copied item's ID, and it is kept unchanged when
                    // no match is found.
                    groupItem.PlanID = searchPlanInfotmp.ID.ToString();
                    if (!string.IsNullOrEmpty(groupItem.ItemID))
                    {
                        SearchItem tmpItem = oldSearchItemList[groupItem.FieldName];
                        if (tmpItem != null)
                        {
                            groupItem.ItemID = tmpItem.ID.ToString();                           
                        }
                        
                    }
                    GroupItemInfoBE.ItemGroupInfoInsert(groupItem);
                }

            }
        }
        /// <summary>
        /// 根据菜单编码获的对应的查询名称
        /// </summary>
        /// <param name="MenuCode"></param>
        /// <returns></returns>
        public static string GetVoucherListSearchInfoName(string MenuCode)
        {
            // The query joins view-set items to view sets and modules, keeps only the module whose
            // ID is 2, and passes a null MenuCode as an empty string.
            UFTable uFTable = DBHelper.Query(@"select ParameterValue from Eap_ViewSetItem i left join Eap_viewset v on i.IDViewSet = v.ID left join Eap_ViewModule m on v.IDViewModule = m.ID where v.MenuCode =@MenuCode and m.ID =2 ", new SqlParameter("@MenuCode", (object)MenuCode ?? string.Empty));
            
            if (uFTable != null && uFTable.Count > 0 && uFTable.DataTable.Rows.Count > 0)
            {
            // Only the first column of the first row is used; with no rows the result is an empty
            // string.
            var searchName= uFTable.DataTable.Rows[0][0];
                return searchName == null ? string.Empty : searchName.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// 根据菜单编码获的对应的菜单名称
        /// </summary>
        /// <param name="menuCode"></param>
        /// <returns></returns>
        public static string GetMenuNameByCode(string menuCode)
        {
            // A null menuCode is queried as an empty string, and the first row's Name is returned,
            // or an empty string when nothing matches.
            UFTable uFTable = DBHelper.Query(@"select Name from EAP_Menu where Code=@Code", new SqlParameter("@Code", (object)menuCode ?? string.Empty));

            if (uFTable != null && uFTable.Count > 0 && uFTable.DataTable.Rows.Count > 0)
            {
                var menuName = uFTable.DataTable.Rows[0][0];
                return menuName == null ? string.Empty : menuName.ToString();
            }
            return string.Empty;
        }

        

    }
}
