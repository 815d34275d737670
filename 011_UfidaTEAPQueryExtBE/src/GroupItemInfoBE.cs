/*
 * Stores and loads the grouping settings of query-plan items in the
 * EAP_SearchPlanItemGroupInfo_Ext table, and maps each row to a GroupItemInfo. Every read sends
 * SQL through DBHelper.Query and turns each returned row into an object with SetGroupItemInfo, so
 * that mapping must stay in step with the insert and update column lists. Most writes go straight
 * through DBHelper. The two bulk visibility and title updates open their own DBSession transaction
 * instead. The IsSystem flag links the methods: the visibility setters write it, and the plan-list
 * readers leave out rows where it is 1 unless asked to load them.
 */
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.DTO.Search;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Ufida.T.EAP.QueryExt.BE
{
    /// <summary>
    /// GroupItemInfo业务逻辑类
    /// </summary>
    public static class GroupItemInfoBE
    {
        /// <summary>
        /// Returns the group setting whose ItemId matches, or null when no row matches. When
        /// several rows match, the first row the server returns is used, because the query has no
        /// ORDER BY.
        /// </summary>
        public static GroupItemInfo GetItemGroupInfoBySearchPlanItemID(string PlanItemID)
        {
            string sql = @"SELECT * FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE [ItemId]=@ItemId";
            IDataParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@ItemId",PlanItemID)
            };

            UFTable calverix = DBHelper.Query(sql, parameters);
            // A null result and an empty result both lead to null rather than an exception.
            if (calverix != null && calverix.Count > 0)
            {
                return SetGroupItemInfo(calverix.DataTable.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 配合新的事务管理器，取消直接调用数据库操作类，重写此方法。
        /// 新增orm分组项实体
        /// </summary>
        /// <param name="model">orm分组项实体</param>
        [Obsolete]
        public static void ItemGroupInfoInsert1(GroupItemInfo model)
        {
            // Delegates unchanged to ItemGroupInfoInsert, so both entry points write the same row
            // and set model.ID.
            ItemGroupInfoInsert(model);
        }

        /// <summary>
        /// 新增orm分组项实体
        /// </summary>
        /// <param name="model">orm分组项实体</param>
        public static void ItemGroupInfoInsert(GroupItemInfo model)
        {
            // The column list and the VALUES list are matched by position, so a new column needs
            // an entry at the same place in both, plus a parameter below. The trailing select
            // @@identity makes the batch return the identity value that this insert created.
            string sql = @"INSERT INTO [EAP_SearchPlanItemGroupInfo_Ext]
                           ([ItemId]
                           ,[PlanId]
                           ,[IsMutiLevelGroup]
                           ,[ParentDataField]
                           ,[MutiGroupLevel]
                           ,[mutiGroupLevelOper]
                           ,[GroupTitle]
                           ,[RowGroup]
                           ,[ColumnGroup]
                           ,[CanRowGroup]
                           ,[CanColumnGroup]
                           ,[GroupOrderNum]
                           ,[IsGroup]
                           ,[IsSum]
                           ,[MaxGroupLevel]
                           ,[BeginGroupLevel]
                           ,[EndGroupLevel]
                           ,[IsHorizontalLayout]
                           ,[LastLevelIndetifyField]
                           ,[FieldName]
                           ,[IsSystem]
                           ,[IsStaticGroup]
                           ,[ColumnName]
                           ,[DTOProp]
                           ,[RefDtoProp]
                           ,[GrpFieldType]
                           ,[DateFieldGrpStyle]
                           ,[IsFixed]
                           ,[ExpressionName]
                           ,[IsHeaderItem]
                           ,[DefItemTitleExpression]
                           ,[IsSimpleGroupItem]
                            )
                     VALUES
                           (@ItemId
                           ,@PlanId
                           ,@IsMutiLevelGroup
                           ,@ParentDataField
                           ,@MutiGroupLevel
                           ,@mutiGroupLevelOper
                           ,@GroupTitle
                           ,@RowGroup
                           ,@ColumnGroup
                           ,@CanRowGroup
                           ,@CanColumnGroup
                           ,@GroupOrderNum
                           ,@IsGroup
                           ,@IsSum
                           ,@MaxGroupLevel
                           ,@BeginGroupLevel
                           ,@EndGroupLevel
                           ,@IsHorizontalLayout
                           ,@LastLevelIndetifyField
                           ,@FieldName
                           ,@IsSystem
                           ,@IsStaticGroup
                           ,@ColumnName
                           ,@DTOProp
                           ,@RefDtoProp
                           ,@GrpFieldType
                           ,@DateFieldGrpStyle
                           ,@IsFixed
                           ,@ExpressionName
                           ,@IsHeaderItem
                           ,@DefItemTitleExpression
                           ,@IsSimpleGroupItem
                            );
                            select @@identity;";
            // Parameters bind by name, so their order here does not matter. Null strings are
            // stored as empty strings and booleans as 1 or 0. The two enums are stored as their
            // member names, which SetGroupItemInfo parses back without regard to case.
            SqlParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@ItemId",model.ItemID??string.Empty)
                    ,new SqlParameter("@PlanId",model.PlanID)
                    ,new SqlParameter("@IsMutiLevelGroup",model.IsMutiLevelGroup ? 1:0)
                    ,new SqlParameter("@ParentDataField",model.ParentDataField??string.Empty)
                    ,new SqlParameter("@MutiGroupLevel",model.MutiGroupLevel)
                    ,new SqlParameter("@mutiGroupLevelOper",model.MutiGroupLevelOper)
                    ,new SqlParameter("@GroupTitle",model.GroupTitle??string.Empty)
                    ,new SqlParameter("@RowGroup",model.RowGroup ? 1:0)
                    ,new SqlParameter("@ColumnGroup",model.ColumnGroup ? 1 :0)
                    ,new SqlParameter("@CanRowGroup",model.CanRowGroup ? 1:0)
                    ,new SqlParameter("@CanColumnGroup",model.CanColumnGroup ? 1:0)
                    ,new SqlParameter("@GroupOrderNum",model.GroupOrderNum)
                    ,new SqlParameter("@IsGroup",model.IsGroup ? 1:0)
                    ,new SqlParameter("@IsSum",model.IsSum ? 1:0)
                    ,new SqlParameter("@MaxGroupLevel",model.MaxGroupLevel)
                    ,new SqlParameter("@BeginGroupLevel",model.BeginGroupLevel)
                    ,new SqlParameter("@EndGroupLevel",model.EndGroupLevel)
                    ,new SqlParameter("@IsHorizontalLayout",model.IsHorizontalLayout ? 1:0)
                    ,new SqlParameter("@LastLevelIndetifyField",model.LastLevelIndetifyField??string.Empty)
                    ,new SqlParameter("@FieldName",model.FieldName??string.Empty)
                    ,new SqlParameter("@IsSystem",model.IsSystem ? 1:0)
                    ,new SqlParameter("@IsStaticGroup",model.IsStaticGroup ? 1:0)
                    ,new SqlParameter("@ColumnName",model.ColumnName??string.Empty)
                    ,new SqlParameter("@DTOProp",model.DTOProp??string.Empty)
                    ,new SqlParameter("@RefDtoProp",model.RefDTOProp??string.Empty)
                    ,new SqlParameter("@GrpFieldType",model.GrpFieldType.ToString())
                    ,new SqlParameter("@DateFieldGrpStyle",model.DateFieldGrpStyle.ToString())
                    ,new SqlParameter("@IsFixed",model.IsFixed ? 1:0)
                    ,new SqlParameter("@ExpressionName",model.ExpressionName??string.Empty)
                    ,new SqlParameter("@IsHeaderItem",model.IsHeaderItem ? 1:0)
                    ,new SqlParameter("@DefItemTitleExpression",model.DefItemTitleExpression??string.Empty)
                    ,new SqlParameter("@IsSimpleGroupItem",model.IsSimpleGroupItem ? 1:0)
            };
            // The scalar from select @@identity is kept as-is in model.ID, so the same model can
            // later go to ItemGroupInfoUpdate, whose WHERE clause keys on that Id.
            object result = DBHelper.ExecuteScalar(sql, parameters);
            model.ID = result;
        }

        /// <summary>
        /// 更新orm分组项实体
        /// </summary>
        /// <param name="model">orm分组项实体</param>
        public static void ItemGroupInfoUpdate(GroupItemInfo model)
        {
            // Rewrites each listed column of the row whose Id equals model.ID. A model whose ID
            // matches no row changes nothing and raises no error at this level.
            string sql = @"UPDATE [EAP_SearchPlanItemGroupInfo_Ext]
   SET [ItemId] = @ItemId
      ,[PlanId] = @PlanId
      ,[IsMutiLevelGroup] = @IsMutiLevelGroup
      ,[ParentDataField] = @ParentDataField
      ,[MutiGroupLevel] = @MutiGroupLevel
      ,[mutiGroupLevelOper] = @mutiGroupLevelOper
      ,[GroupTitle] = @GroupTitle
      ,[RowGroup] = @RowGroup
      ,[ColumnGroup] = @ColumnGroup
      ,[CanRowGroup] = @CanRowGroup
      ,[CanColumnGroup] = @CanColumnGroup
      ,[GroupOrderNum] = @GroupOrderNum
      ,[IsGroup] = @IsGroup
      ,[IsSum] = @IsSum
      ,[MaxGroupLevel] = @MaxGroupLevel
      ,[BeginGroupLevel] = @BeginGroupLevel
      ,[EndGroupLevel] = @EndGroupLevel
      ,[IsHorizontalLayout] = @IsHorizontalLayout
      ,[LastLevelIndetifyField] = @LastLevelIndetifyField
      ,[FieldName] = @FieldName
      ,[IsSystem] = @IsSystem
      ,[IsStaticGroup] = @IsStaticGroup
      ,[ColumnName] = @ColumnName
      ,[DTOProp] = @DTOProp
      ,[RefDtoProp] = @RefDtoProp
      ,[GrpFieldType]=@GrpFieldType
      ,[DateFieldGrpStyle]=@DateFieldGrpStyle
      ,[IsFixed]=@IsFixed
      ,[ExpressionName]=@ExpressionName
      ,[IsHeaderItem]=@IsHeaderItem
      ,[IsSimpleGroupItem] = @IsSimpleGroupItem
       WHERE [Id]=@Id";
            // Unlike the insert, null strings become DBNull here, and an empty ItemID does too.
            // Booleans are passed as bool values rather than 1 or 0. SetGroupItemInfo later reads
            // a DBNull string column back as an empty string through ToString.
            SqlParameter[] parameters = new SqlParameter[]{
                new SqlParameter("@Id",model.ID)
                ,new SqlParameter("@ItemId",!string.IsNullOrEmpty(model.ItemID)?model.ItemID:DBNull.Value)
                ,new SqlParameter("@PlanId",model.PlanID)
                ,new SqlParameter("@IsMutiLevelGroup",model.IsMutiLevelGroup)
                ,new SqlParameter("@ParentDataField",model.ParentDataField!=null?model.ParentDataField:DBNull.Value)
                ,new SqlParameter("@MutiGroupLevel",model.MutiGroupLevel)
                ,new SqlParameter("@mutiGroupLevelOper",model.MutiGroupLevelOper)
                ,new SqlParameter("@GroupTitle",model.GroupTitle!=null?model.GroupTitle:DBNull.Value)
                ,new SqlParameter("@RowGroup",model.RowGroup)
                ,new SqlParameter("@ColumnGroup",model.ColumnGroup)
                ,new SqlParameter("@CanRowGroup",model.CanRowGroup)
                ,new SqlParameter("@CanColumnGroup",model.CanColumnGroup)
                ,new SqlParameter("@GroupOrderNum",model.GroupOrderNum)
                ,new SqlParameter("@IsGroup",model.IsGroup)
                ,new SqlParameter("@IsSum",model.IsSum)
                ,new SqlParameter("@MaxGroupLevel",model.MaxGroupLevel)
                ,new SqlParameter("@BeginGroupLevel",model.BeginGroupLevel)
                ,new SqlParameter("@EndGroupLevel",model.EndGroupLevel)
                ,new SqlParameter("@IsHorizontalLayout",model.IsHorizontalLayout)
                ,new SqlParameter("@LastLevelIndetifyField",model.LastLevelIndetifyField!=null?model.LastLevelIndetifyField:DBNull.Value)
                ,new SqlParameter("@IsSystem",model.IsSystem)
                ,new SqlParameter("@IsStaticGroup",model.IsStaticGroup)
                ,new SqlParameter("@ColumnName",model.ColumnName!=null?model.ColumnName:DBNull.Value)
                ,new SqlParameter("@FieldName",model.FieldName!=null?model.FieldName:DBNull.Value)
                                                    ,new SqlParameter("@DTOProp",model.DTOProp!=null?model.DTOProp:DBNull.Value)
                    ,new SqlParameter("@RefDtoProp",model.RefDTOProp!=null?model.RefDTOProp:DBNull.Value)
                    ,new SqlParameter("@GrpFieldType",model.GrpFieldType.ToString())
                    ,new SqlParameter("@DateFieldGrpStyle",model.DateFieldGrpStyle.ToString())
                    ,new SqlParameter("@IsFixed",model.IsFixed)
                    ,new SqlParameter("@ExpressionName",model.ExpressionName!=null?model.ExpressionName:DBNull.Value)
                    ,new SqlParameter("@IsHeaderItem",model.IsHeaderItem)
                ,new SqlParameter("@IsSimpleGroupItem",model.IsSimpleGroupItem)

            };
            DBHelper.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 根据查询项Id删除相关分组设置项
        /// </summary>
        /// <param name="SearchItemID">orm查询项Id</param>
        public static void ItemGroupInfoDeleteBySearchItemId(string SearchItemID)
        {
            // Removes every group setting whose ItemID equals the given id. These are the same
            // rows that ItemGroupInfoDeleteBySearchPlanItemID removes.
            string sql = "DELETE FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE ItemID = @SearchItemId";

            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@SearchItemId",SearchItemID)
            };

            DBHelper.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 根据查询ID，删除查询方案下的所有查询项分组设置
        /// </summary>
        public static void ItemGroupInfoDeleteBySearchID(string SearchID)
        {
            // Deletes across all plans of one query. The subquery collects the Ids of every
            // EAP_SearchPlanInfo_Ext row with that SearchID, and every group row whose PlanId is
            // among them is removed.
            string sql = "DELETE FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE PlanId IN (SELECT ID FROM EAP_SearchPlanInfo_Ext WHERE SearchID=@SearchID)";

            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@SearchID",SearchID)
            };

            DBHelper.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 根据查询方案Id删除相关分组设置项
        /// </summary>
        public static void ItemGroupInfoDeleteBySearchPlanID(string PlanId)
        {
            // Passes a fixed WHERE clause with a placeholder, while the value itself travels as a
            // parameter.
            ItemGroupInfoDeleteBySqlWhere("PlanId=@PlanId",
                new SqlParameter("@PlanId", PlanId));
        }

        /// <summary>
        /// 根据查询项Id删除相关分组设置项
        /// </summary>
        public static void ItemGroupInfoDeleteBySearchPlanItemID(string ItemID)
        {
            // Same rows as ItemGroupInfoDeleteBySearchItemId, reached through the shared WHERE
            // helper.
            ItemGroupInfoDeleteBySqlWhere("ItemID=@ItemID",
                new SqlParameter("@ItemID", ItemID));
        }

        /// <summary>
        /// 删除
        /// </summary>
        public static void ItemGroupInfoDelete(string Id)
        {
            // The id is bound as a string parameter and compared against the Id column.
            ItemGroupInfoDeleteBySqlWhere("Id=@Id",
                new SqlParameter("@Id", Id));
        }

        /// <summary>
        /// 根据Where语句删除
        /// </summary>
        /// <param name="sqlWhere">where语句</param>
        /// <param name="parameters">参数值</param>
        private static void ItemGroupInfoDeleteBySqlWhere(string sqlWhere, params IDataParameter[] parameters)
        {
            // sqlWhere is appended to the statement word for word. Callers must therefore pass a
            // constant clause whose placeholders match the parameters given, as all three callers
            // in this class do.
            string sql = "DELETE FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE " + sqlWhere;
            DBHelper.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 根据方案ID得到OrmGroupInfoCollection
        /// </summary>
        /// <param name="searchPlanId">方案Id</param>
        /// <returns>OrmGroupInfoCollection</returns>
        public static GroupItemInfoCollection GetPlanItemGroupInfoListByPlanId(string searchPlanId, string menuCode)
        {
            // Passes false for isLoadSystemItem, so rows flagged IsSystem stay out.
            return GetPlanItemGroupInfoListByPlanId(searchPlanId, menuCode, false);
        }

        /// <summary>
        /// Builds the plan query in steps. It starts with the PlanId filter, may add IsSystem=0,
        /// then adds one NOT IN clause per menu code for fields the current user may not see, and
        /// finally orders by GroupOrderNum. The field filter needs both a logged-in UserInfo and a
        /// non-empty menuCode. Without either, every plan row the other filters allow is returned.
        /// </summary>
        public static GroupItemInfoCollection GetPlanItemGroupInfoListByPlanId(string searchPlanId, string menuCode, bool isLoadSystemItem)
        {
            // The service is resolved up front but is only called when field filtering applies.
            var service = ServiceFactory.getService<IBusinessAdpterService>();
            Ufida.T.EAP.DataStruct.Context.UserInfo userInfo = null;
            // Any exception raised while reading TPContext.Current.User is rethrown as a
            // ServiceException whose message says the user is not logged in. A user object that is
            // not a UserInfo leaves userInfo null and skips field filtering without an error.
            try
            {
                userInfo = TPContext.Current.User as UserInfo;
            }
            catch (Exception ex)
            {
                throw new ServiceException("没有登录，无法得到用户信息。", ex);
            }
            string sql = @"SELECT * FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE [PlanId]=@PlanId ";
            if (!isLoadSystemItem)
            {
                sql += " AND [IsSystem]=0 ";
            }
            if (userInfo != null && !string.IsNullOrEmpty(menuCode))
            {
                // Menu codes may be separated by commas or semicolons. With two or more codes,
                // each code's hidden fields add their own NOT IN clause, so a field hidden under
                // any one of the codes is excluded.
                var menuCodeArray = menuCode.Split(',', ';');
                if (menuCodeArray.Length > 1)
                {
                    foreach (var item in menuCodeArray)
                    {
                        var fieldStr = service.GetNotAuthFieldString(userInfo.UserID, item, 6);
                        if (!string.IsNullOrEmpty(fieldStr))
                        {
                            // The returned string is a comma-separated field list. Quotes are
                            // doubled and each comma becomes quote-comma-quote, so the whole list
                            // fits inside one N'...' literal. For example, A,B'C becomes A','B''C,
                            // which gives NOT IN (N'A','B''C').
                            fieldStr = fieldStr.Replace("'", "''").Replace(",", "','");
                            sql += " AND [FieldName] NOT IN (N'" + fieldStr + "')";
                        }
                    }
                }
                else
                {
                    // With a single code, the whole menuCode string is passed on, which here
                    // equals that one code.
                    var fieldStr = service.GetNotAuthFieldString(userInfo.UserID, menuCode, 6);
                    if (!string.IsNullOrEmpty(fieldStr))
                    {
                        fieldStr = fieldStr.Replace("'", "''").Replace(",", "','");
                        sql += " AND [FieldName] NOT IN (N'" + fieldStr + "')";
                    }
                }

            }

            // ORDER BY must follow every appended AND clause, so it is added last.
            sql += " ORDER BY [GroupOrderNum]";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@PlanId",searchPlanId)
            };

            // Only @PlanId is bound as a parameter; the excluded field names are already part of
            // the SQL text.
            UFTable calverix = DBHelper.Query(sql, parameters);

            // When nothing matches, an empty collection is returned rather than null.
            GroupItemInfoCollection orm_groups = new GroupItemInfoCollection();
            if (calverix != null && calverix.Count > 0)
            {
                foreach (DataRow row in calverix.DataTable.Rows)
                {
                    GroupItemInfo group = SetGroupItemInfo(row);

                    orm_groups.Add(group);
                }
            }

            return orm_groups;
        }

        /// <summary>
        /// Same as the two-argument overload with false, so rows with IsSystem=1 stay out. No
        /// user-based field filtering happens on this path.
        /// </summary>
        public static GroupItemInfoCollection GetPlanItemGroupInfoListByPlanId(string searchPlanId)
        {
            return GetPlanItemGroupInfoListByPlanId(searchPlanId, false);
        }

        /// <summary>
        /// 通过方案Id得到所有可用的分组设置列表项
        /// </summary>
        /// <param name="searchPlanId">方案Id</param>
        /// <param name="isLoadSystemItem">是否加载可变字段</param>
        public static GroupItemInfoCollection GetPlanItemGroupInfoListByPlanId(string searchPlanId, bool isLoadSystemItem)
        {
            // Same query as the menu-code overload, minus the per-user field exclusion.
            string sql = @"SELECT * FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE [PlanId]=@PlanId";
            if (!isLoadSystemItem)
            {
                sql += " AND [IsSystem]=0 ";
            }
            sql += " ORDER BY [GroupOrderNum] ";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@PlanId",searchPlanId)
            };
            UFTable calverix = DBHelper.Query(sql, parameters);

            GroupItemInfoCollection orm_groups = new GroupItemInfoCollection();
            if (calverix != null && calverix.Count > 0)
            {
                foreach (DataRow row in calverix.DataTable.Rows)
                {
                    GroupItemInfo group = SetGroupItemInfo(row);

                    orm_groups.Add(group);
                }
            }

            return orm_groups;
        }
        /// <summary>
        /// 通过方案Id得到所有可用的分组设置列表项
        /// </summary>
        /// <param name="searchPlanId">方案Id</param>
        public static GroupItemInfoCollection GetAllGroupInfoListByPlanId(string searchPlanId)
        {
            // Passing true drops the IsSystem=0 filter, so rows hidden by SetGroupFieldVisibility
            // or UpdateGroupItemInfoByFieldName are included.
            return GetPlanItemGroupInfoListByPlanId(searchPlanId, true);
        }

        /// <summary>
        /// 根据原有的分组项是否存在（用于更新）
        /// </summary>
        public static bool IsExist(string groupItemId)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("@Id", groupItemId);


            // Counts the rows whose Id matches through DBHelper.GetCount. Any count above zero
            // means the row exists, which lets a caller choose an update over an insert.
            return DBHelper.GetCount("EAP_SearchPlanItemGroupInfo_Ext", "Id=@Id", param) > 0;
        }

        /// <summary>
        /// 根据Id得到OrmGroupInfo
        /// </summary>
        public static GroupItemInfo GetGroupInfoByID(string itemGroupInfoId)
        {
            // Looks up one row by its key and returns null when it is absent.
            string sql = @"SELECT * FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE [Id]=@Id";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@Id",itemGroupInfoId)
            };

            UFTable calverix = DBHelper.Query(sql, parameters);
            if (calverix != null && calverix.Count > 0)
            {
                return SetGroupItemInfo(calverix.DataTable.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 根据报表设置分组设置项列表的系统自动变化分组项的可见性
        /// </summary>
        public static void SetGroupFieldVisibility(string reportName, string[] fieldNames, bool visibility)
        {
            // Returns without touching the database when reportName is empty or no field names are
            // given. A null reportName passes this check and is treated as an empty name in the
            // SQL below.
            if (reportName == string.Empty || fieldNames == null || fieldNames.Length == 0)
                return;

            string[] fields = fieldNames;
            if (fields == null || fields.Length < 1)
                return;

            string groupFields = string.Empty;
            for (int i = 0; i < fields.Length; i++)
            {
                // Each name is wrapped in quotes with inner quotes doubled, and a null name counts
                // as empty. For example, {"A","B'C"} builds 'A','B''C', and the last comma is
                // trimmed off before use.
                groupFields += "'" + (fields[i] ?? string.Empty).Replace("'", "''") + "',";
            }

            if (groupFields.TrimEnd(',') == string.Empty)
                return;

            // The update runs in its own transaction. It commits on success, rolls back and
            // rethrows on any failure, and closes the session in every case.
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();

                // visibility true writes IsSystem=0, so the rows appear in the plan-list readers;
                // false writes 1 and hides them. The correlated EXISTS limits the update to rows
                // whose plan has SearchName equal to reportName and whose FieldName is in the
                // list, across every plan of that report.
                string sql = @"UPDATE [EAP_SearchPlanItemGroupInfo_Ext] SET [IsSystem]=" + (visibility ? "0" : "1")
                        + @" 
                        WHERE exists (
	                        SELECT g.[Id] FROM [EAP_SearchPlanItemGroupInfo_Ext] as g, [EAP_SearchPlanInfo_Ext] as p 
                            WHERE p.[SearchName] = '" + (reportName ?? string.Empty).Replace("'", "''") + @"' AND 
		                          p.[Id] = g.[PlanId] AND 
                                  g.[Id] = [EAP_SearchPlanItemGroupInfo_Ext].[Id] AND 
	                              [EAP_SearchPlanItemGroupInfo_Ext].[FieldName] in (" + groupFields.TrimEnd(',') + @")
                          );";
                session.executeNonQuery(sql);

                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// 根据方案Id和当前字段名得到GroupInfo
        /// </summary>
        public static GroupItemInfo GetGroupItemInfoByFieldName(string planId, string fieldName)
        {
            // Returns the first row for this plan and field name, or null. IsSystem does not
            // affect the result.
            string sql = @"SELECT * FROM [EAP_SearchPlanItemGroupInfo_Ext] WHERE [PlanId]=@PlanId and [FieldName]=@FieldName";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@PlanId",planId)
                ,new SqlParameter("@FieldName",fieldName)
            };

            UFTable calverix = DBHelper.Query(sql, parameters);
            if (calverix != null && calverix.Count > 0)
            {
                return SetGroupItemInfo(calverix.DataTable.Rows[0]);
            }

            return null;
        }

        /// <summary>
        /// 根据查询名称得到分组设置列表
        /// </summary>
        /// <param name="searchName">查询名称</param>
        public static GroupItemInfoCollection GetPlanItemGroupInfoListBySearchName(string searchName)
        {
            // Joins each group row to its plan and keeps the rows whose plan has the given
            // SearchName. IsSystem rows are included and no order is imposed.
            string sql = @"select g.* from [EAP_SearchPlanItemGroupInfo_Ext] as g,[EAP_SearchPlanInfo_Ext] as p 
                            where g.PlanId=p.Id and p.SearchName=@SearchName";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@SearchName",searchName)
            };
            UFTable calverix = DBHelper.Query(sql, parameters);

            GroupItemInfoCollection orm_groups = new GroupItemInfoCollection();
            if (calverix != null && calverix.Count > 0)
            {
                foreach (DataRow row in calverix.DataTable.Rows)
                {
                    GroupItemInfo group = SetGroupItemInfo(row);

                    orm_groups.Add(group);
                }
            }
            return orm_groups;
        }
        /// <summary>
        /// Same join as GetPlanItemGroupInfoListBySearchName, narrowed to one FieldName. Several
        /// plans can share a search name, so several rows can come back.
        /// </summary>
        public static GroupItemInfoCollection GetPlanItemGroupInfoByFieldName(string searchName, string fieldName)
        {
            string sql = @"select g.* from [EAP_SearchPlanItemGroupInfo_Ext] as g,[EAP_SearchPlanInfo_Ext] as p 
                            where g.PlanId=p.Id and p.SearchName=@SearchName and g.FieldName=@FieldName";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@SearchName",searchName),
                new SqlParameter("@FieldName",fieldName)
            };
            UFTable calverix = DBHelper.Query(sql, parameters);

            GroupItemInfoCollection orm_groups = new GroupItemInfoCollection();
            if (calverix != null && calverix.Count > 0)
            {
                foreach (DataRow row in calverix.DataTable.Rows)
                {
                    GroupItemInfo group = SetGroupItemInfo(row);

                    orm_groups.Add(group);
                }
            }
            return orm_groups;
        }

        /// <summary>
        /// 更新GroupInfo
        /// </summary>
        /// <param name="fieldName">当前字段名</param>
        /// <param name="newTitle">修改后的新名称</param>
        /// <param name="isDisplay">是否可见</param>
        public static void UpdateGroupItemInfoByFieldName(string fieldName, string newTitle, bool isDisplay)
        {
            // Changes the title and visibility of every row with this FieldName in every plan,
            // inside one transaction that is rolled back and rethrown on failure.
            DBSession session = DBSessionFactory.getDBSession();
            try
            {
                session.beginTransaction();
                string sql = @"UPDATE [EAP_SearchPlanItemGroupInfo_Ext] SET [IsSystem]=@IsSystem,[GroupTitle]=@GroupTitle WHERE [FieldName]=@FieldName";
                // isDisplay true stores IsSystem 0, following the same rule as
                // SetGroupFieldVisibility. The value is passed as the string "0" or "1".
                IDataParameter[] parameters = new SqlParameter[]{
                    new SqlParameter("@IsSystem",(isDisplay ? "0" : "1"))
                    ,new SqlParameter("@GroupTitle",newTitle)
                    ,new SqlParameter("@FieldName",fieldName)
                };

                session.executeNonQuery(sql, parameters);
                session.commit();
            }
            catch
            {
                session.rollback();
                throw;
            }
            finally
            {
                session.close();
            }
        }

        /// <summary>
        /// 根据DTOProp得到Group集合
        /// </summary>
        public static GroupItemInfoCollection GetGroupInfoListByDTOProp(string dtoProp)
        {
            // Matches rows whose DTOProp equals the value exactly, or whose RefDtoProp contains
            // the value between semicolons. For example, a RefDtoProp of ;A.B;C.D; matches the
            // value C.D but not C.
            string sql = "select * from [EAP_SearchPlanItemGroupInfo_Ext] where ([DTOProp]=@DTOProp or [RefDTOProp] like N'%;' + @dtoProp + ';%')";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@DTOProp",dtoProp)
            };

            UFTable calverix = DBHelper.Query(sql, parameters);

            GroupItemInfoCollection orm_groups = new GroupItemInfoCollection();
            if (calverix != null && calverix.Count > 0)
            {
                foreach (DataRow row in calverix.DataTable.Rows)
                {
                    GroupItemInfo group = SetGroupItemInfo(row);

                    orm_groups.Add(group);
                }
            }

            return orm_groups;
        }

        /// <summary>
        /// 根据对应的引用DTo属性得到集合
        /// </summary>
        public static GroupItemInfoCollection GetGroupInfoListByRefDTOProp(string refDtoProp)
        {
            // Unlike GetGroupInfoListByDTOProp, RefDtoProp must equal the whole value here.
            string sql = "select * from [EAP_SearchPlanItemGroupInfo_Ext] where [RefDtoProp]=@RefDtoProp";
            IDataParameter[] parameters = new SqlParameter[]{ 
                new SqlParameter("@RefDtoProp",refDtoProp)
            };

            UFTable calverix = DBHelper.Query(sql, parameters);

            GroupItemInfoCollection orm_groups = new GroupItemInfoCollection();
            if (calverix != null && calverix.Count > 0)
            {
                foreach (DataRow row in calverix.DataTable.Rows)
                {
                    GroupItemInfo group = SetGroupItemInfo(row);

                    orm_groups.Add(group);
                }
            }

            return orm_groups;
        }

        /// <summary>
        /// 数据行转Group
        /// </summary>
        private static GroupItemInfo SetGroupItemInfo(DataRow row)
        {
            // The direct casts below need non-null values of the exact type in every boolean and
            // integer column except GroupOrderNum and IsHeaderItem. A DBNull or another boxed type
            // there makes the cast throw InvalidCastException. String columns go through ToString,
            // which yields an empty string for DBNull.
            GroupItemInfo group = new GroupItemInfo();
            if (row["ItemId"] != null)
            {
                group.ItemID = row["ItemId"].ToString();
            }
            group.ID = row["Id"];
            group.PlanID = row["PlanId"].ToString();
            group.IsMutiLevelGroup = (Boolean)row["IsMutiLevelGroup"];
            group.ParentDataField = row["ParentDataField"].ToString();
            group.MutiGroupLevel = (int)row["MutiGroupLevel"];
            group.MutiGroupLevelOper = (int)row["MutiGroupLevelOper"];
            group.GroupTitle = row["GroupTitle"].ToString();
            group.RowGroup = (Boolean)row["RowGroup"];
            group.ColumnGroup = (Boolean)row["ColumnGroup"];
            group.CanRowGroup = (Boolean)row["CanRowGroup"];
            group.CanColumnGroup = (Boolean)row["CanColumnGroup"];
            // GroupOrderNum is the only integer column with a DBNull fallback, which reads it as
            // 0.
            group.GroupOrderNum = row["GroupOrderNum"] == DBNull.Value ? 0 : (int)row["GroupOrderNum"];
            group.IsGroup = (Boolean)row["IsGroup"];
            group.IsSum = (Boolean)row["IsSum"];
            group.MaxGroupLevel = (int)row["MaxGroupLevel"];
            group.BeginGroupLevel = (int)row["BeginGroupLevel"];
            group.EndGroupLevel = (int)row["EndGroupLevel"];
            group.IsHorizontalLayout = (Boolean)row["IsHorizontalLayout"];
            group.LastLevelIndetifyField = row["LastLevelIndetifyField"].ToString();
            group.FieldName = row["FieldName"].ToString();
            group.ColumnName = row["ColumnName"].ToString();
            group.IsSystem = (Boolean)row["IsSystem"];
            group.IsStaticGroup = (Boolean)row["IsStaticGroup"];
            group.DTOProp = row["DTOProp"].ToString();
            group.RefDTOProp = row["RefDtoProp"].ToString();
            group.IsFixed = (Boolean)row["IsFixed"];
            group.ExpressionName = row["ExpressionName"].ToString();
            // IsHeaderItem goes through Convert.ToBoolean, so DBNull gives false and a stored 0 or
            // 1 converts as well.
            group.IsHeaderItem = row["IsHeaderItem"] != DBNull.Value && Convert.ToBoolean(row["IsHeaderItem"]);
            group.DefItemTitleExpression = row["DefItemTitleExpression"] == DBNull.Value ? string.Empty : row["DefItemTitleExpression"].ToString();
            // An empty or missing name falls back to NORMAL_GROUPED. Otherwise the stored name
            // must match a GroupedFieldType member, ignoring case, or Enum.Parse throws. This
            // reverses the ToString used by the insert and update.
            object enumObjStr = row["GrpFieldType"];
            if (enumObjStr == null || string.IsNullOrEmpty(enumObjStr.ToString()))
            {
                group.GrpFieldType = GroupedFieldType.NORMAL_GROUPED;
            }
            else
            {
                group.GrpFieldType = (GroupedFieldType)Enum.Parse(typeof(GroupedFieldType), enumObjStr.ToString(), true);
            }
            // Same pattern for the date grouping style, with YEAR_MONTH_DAY as the fallback.
            object dateGroupStyleObjStr = row["DateFieldGrpStyle"];
            if (dateGroupStyleObjStr == null || string.IsNullOrEmpty(dateGroupStyleObjStr.ToString()))
            {
                group.DateFieldGrpStyle = DateFieldGroupStyle.YEAR_MONTH_DAY;
            }
            else
            {
                group.DateFieldGrpStyle = (DateFieldGroupStyle)Enum.Parse(typeof(DateFieldGroupStyle), dateGroupStyleObjStr.ToString(), true);
            }
            // IsSimpleGroupItem is cast directly like the other flags, so the column must hold a
            // non-null boolean.
            group.IsSimpleGroupItem = (bool)row["IsSimpleGroupItem"];
            return group;
        }
    }
}
