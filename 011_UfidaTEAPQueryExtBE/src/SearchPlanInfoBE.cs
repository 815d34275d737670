/*
 * Reads and writes query plans in EAP_SearchPlanInfo_Ext. Single-plan lookups share GetPlan, which
 * takes the first matching row and fills in the plan's SearchInfo, plan items and group items
 * through the other BE classes. The list lookup returns bare rows. Name lookups share NameWhere
 * and NameParameters, so user and public plans differ only in the final condition. Insert and
 * update share Parameters, and deletion removes a plan's items and group items before the plan
 * row.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.BE.Util;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.BE
{
    /// <summary>
    /// 查询方案业务逻辑 (EAP_SearchPlanInfo_Ext)
    /// </summary>
    public static class SearchPlanInfoBE
    {
        /// <summary>
        /// 查询条件的全部方案(不含方案项)
        /// </summary>
        public static IList<SearchPlanInfo> GetSearchPlanInfoListBySearchId(string searchId)
        {
            // Plans here carry only their own columns. SearchInfo, plan items and group items stay
            // unloaded.
            IList<SearchPlanInfo> plans = new List<SearchPlanInfo>();
            UFTable uFTable = DBHelper.Query("SELECT * FROM [EAP_SearchPlanInfo_Ext] WHERE SearchId=@SearchId", new SqlParameter("@SearchId", searchId));
            for (int i = 0; uFTable != null && i < uFTable.DataTable.Rows.Count; i++)
            {
                plans.Add(OperBas.GetSearchPlanInfoByDataRow(uFTable.DataTable.Rows[i]));
            }
            return plans;
        }

        /// <summary>
        /// 根据ID获得方案(含查询条件、方案项和分组项);isLoadSystemItem为false时不含系统项
        /// </summary>
        public static SearchPlanInfo GetSearchPlanInfoByID(string id, bool isLoadSystemItem)
        {
            // isLoadSystemItem is passed to both the plan-item loader and the group-item loader.
            return GetPlan("Id=@Id", isLoadSystemItem, new SqlParameter("@Id", id));
        }

        public static SearchPlanInfo GetUserSearchPlanInfoByName(string planName, string userId, string searchName, bool isMobilePlan, ExternalType externalType)
        {
            // Private lookup: the plan must belong to userId and must not be public.
            return GetSearchPlanInfoByName(planName, userId, searchName, false, isMobilePlan, externalType);
        }

        public static SearchPlanInfo GetPublicSearchPlanByName(string planName, string searchName, bool isMobilePlan, ExternalType externalType)
        {
            // Public lookup: userId is empty, and the generated SQL does not use it.
            return GetSearchPlanInfoByName(planName, string.Empty, searchName, true, isMobilePlan, externalType);
        }

        /// <summary>
        /// 公共方案不看用户
        /// </summary>
        public static SearchPlanInfo GetSearchPlanInfoByName(string planName, string userId, string searchName, bool isPublicPlan, bool isMobilePlan, ExternalType externalType)
        {
            // Name lookups always load system items.
            return GetPlan(NameWhere(isPublicPlan), true, NameParameters(planName, userId, searchName, isMobilePlan, externalType));
        }

        public static SearchPlanInfo GetPublishSearchPlanInfoByName(string searchName)
        {
            // A published plan is found by search name alone. If several rows match, the first one
            // returned is used.
            return GetPlan("SearchName=@SearchName AND IsPublish=1", true, new SqlParameter("@SearchName", searchName));
        }

        /// <summary>
        /// 用户已有同名方案时返回其ID,否则为空串
        /// </summary>
        public static string IsExistUserPlan(string planName, string searchName, string userId, bool isMobilePlan, ExternalType externalType)
        {
            return IsExistUserPlan(planName, searchName, userId, false, isMobilePlan, externalType);
        }

        public static string IsExistUserPlan(string planName, string searchName, string userId, bool isPublicPlan, bool isMobilePlan, ExternalType externalType)
        {
            // Uses the same conditions as GetSearchPlanInfoByName but reads only Id. No match
            // gives an empty string.
            UFTable uFTable = DBHelper.Query("SELECT Id FROM [EAP_SearchPlanInfo_Ext] WHERE " + NameWhere(isPublicPlan), NameParameters(planName, userId, searchName, isMobilePlan, externalType));
            object id = uFTable.Count > 0 ? uFTable.DataTable.Rows[0][0] : null;
            return id == null ? string.Empty : id.ToString();
        }

        public static string IsExistPublishPlan(string planName, string searchName)
        {
            UFTable uFTable = DBHelper.Query("SELECT Id FROM [EAP_SearchPlanInfo_Ext] WHERE PlanName=@PlanName AND SearchName=@SearchName AND IsPublish=1", new SqlParameter("@PlanName", planName), new SqlParameter("@SearchName", searchName));
            // Returns the first published plan's Id for this plan name and search name, or an
            // empty string when there is none.
            return uFTable.Count > 0 ? uFTable.DataTable.Rows[0][0].ToString() : string.Empty;
        }

        /// <summary>
        /// 插入方案,查询条件取自SearchInfo,新ID写回model.ID
        /// </summary>
        public static void SearchPlanInfoInsert(SearchPlanInfo model)
        {
            // SearchId comes from the attached SearchInfo and is null when none is attached.
            // SearchName prefers that SearchInfo's name.
            object newId = DBHelper.ExecuteScalar(@"INSERT INTO [EAP_SearchPlanInfo_Ext] ([SearchId],[SearchName],[PlanName],[SearchStyle],[IsDefault],[IsSystem],[UserId],[MaxItemCount],[IsDirectSearch],[IsPublicPlan],[LayoutStyle],[LayoutColumnCount],[NoDelete],[IsPublish],[IsMenu],[IsDisplay],[IsMobilePlan],[IsMBPublish],[PlanExternalType],[IsExternalPublish])
 VALUES (@SearchId,@SearchName,@PlanName,@SearchStyle,@IsDefault,@IsSystem,@UserId,@MaxItemCount,@IsDirectSearch,@IsPublicPlan,@LayoutStyle,@LayoutColumnCount,@NoDelete,@IsPublish,@IsMenu,@IsDisplay,@IsMobilePlan,@IsMBPublish,@PlanExternalType,@IsExternalPublish);select @@identity;", Parameters(model));
            if (newId != null)
            {
                model.ID = newId.ToString();
            }
        }

        public static void SearchPlanInfoUpdate(SearchPlanInfo model)
        {
            // Overwrites every listed column of the row with this Id from the model, including
            // IsDefault. Nothing changes when no Id matches.
            DBHelper.ExecuteNonQuery(@"UPDATE [EAP_SearchPlanInfo_Ext] SET [SearchId]=@SearchId,[SearchName]=@SearchName,[PlanName]=@PlanName,[SearchStyle]=@SearchStyle,[IsDefault]=@IsDefault,[IsSystem]=@IsSystem,[UserId]=@UserId,[MaxItemCount]=@MaxItemCount,[IsDirectSearch]=@IsDirectSearch,[IsPublicPlan]=@IsPublicPlan,[LayoutStyle]=@LayoutStyle,[LayoutColumnCount]=@LayoutColumnCount,[NoDelete]=@NoDelete,[IsPublish]=@IsPublish,[IsMenu]=@IsMenu,[IsDisplay]=@IsDisplay,[IsMobilePlan]=@IsMobilePlan,[IsMBPublish]=@IsMBPublish,[PlanExternalType]=@PlanExternalType,[IsExternalPublish]=@IsExternalPublish WHERE Id=@Id", Parameters(model));
        }

        /// <summary>
        /// 删除方案及其方案项、分组项
        /// </summary>
        public static void SearchPlanInfoDeleteByID(string id)
        {
            SearchPlanItemBE.SearchPlanItemDeleteBySearchPlanID(id);
            GroupItemInfoBE.ItemGroupInfoDeleteBySearchPlanID(id);
            DBHelper.ExecuteNonQuery("DELETE FROM [EAP_SearchPlanInfo_Ext] WHERE Id=@Id", new SqlParameter("@Id", id));
        }

        /// <summary>
        /// 设为同一查询条件、同一用户、同一样式下唯一的默认方案
        /// </summary>
        public static void SetDefaultSearchPlan(SearchPlanInfo model)
        {
            // One statement sets IsDefault to 1 on this plan and to 0 on every other plan with the
            // same search name, style and user. Example: plans 5, 6 and 7 share those values, so
            // setting plan 6 leaves 6 at 1 and 5 and 7 at 0. A NULL user ID is compared as 0 on
            // both sides, so plans without a user form one group.
            DBHelper.ExecuteNonQuery("UPDATE [EAP_SearchPlanInfo_Ext] SET IsDefault=CASE WHEN Id=@Id THEN 1 ELSE 0 END WHERE SearchName=@SearchName AND SearchStyle=@SearchStyle AND IFNULL(UserId,0)=IFNULL(@UserId,0)",
                new SqlParameter("@Id", model.ID), new SqlParameter("@SearchName", SearchName(model)), new SqlParameter("@SearchStyle", (int)model.SearchStyle), new SqlParameter("@UserId", UserId(model)));
        }

        private static SearchPlanInfo GetPlan(string sqlWhere, bool isLoadSystemItem, params SqlParameter[] parameters)
        {
            UFTable uFTable = DBHelper.Query("SELECT * FROM [EAP_SearchPlanInfo_Ext] WHERE " + sqlWhere, parameters);
            // A null result or no row gives null.
            if (uFTable == null || uFTable.Count == 0)
            {
                return null;
            }
            SearchPlanInfo plan = OperBas.GetSearchPlanInfoByDataRow(uFTable.DataTable.Rows[0]);
            // IsDisplay is read from the row again and set explicitly after mapping.
            plan.IsDisplay = SqlHelper.GetDBBool(uFTable.DataTable.Rows[0]["IsDisplay"]);
            // SearchInfo is loaded by the row's SearchId. Plan items are loaded with the plan's
            // SearchStyle.
            plan.SearchInfo = SearchInfoBE.GetSearchInfoByID(SqlHelper.GetDBStr(uFTable.DataTable.Rows[0]["SearchId"]));
            plan.SearchPlanItems = SearchPlanItemBE.GetSearchPlanItems(plan.ID.ToString(), isLoadSystemItem, plan.SearchStyle);
            plan.GroupItemInfos = GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(plan.ID.ToString(), isLoadSystemItem);
            return plan;
        }

        private static string NameWhere(bool isPublicPlan)
        {
            // IFNULL turns a NULL IsMobilePlan or PlanExternalType into 0, so such rows match a
            // non-mobile request with external type 0. Public lookups need IsPublicPlan=1 and
            // ignore the user. Private ones need the exact UserId, with IsPublicPlan NULL or 0.
            return "PlanName=@PlanName AND SearchName=@SearchName AND IFNULL(IsMobilePlan,0)=@IsMobilePlan AND IFNULL(PlanExternalType,0)=@PlanExternalType AND "
                + (isPublicPlan ? "IsPublicPlan=1" : "UserId=@UserId AND IFNULL(IsPublicPlan,0)=0");
        }

        private static SqlParameter[] NameParameters(string planName, string userId, string searchName, bool isMobilePlan, ExternalType externalType)
        {
            // The external type is bound as its integer value. @UserId is always included, even
            // when the public WHERE text does not reference it.
            return new SqlParameter[] { new SqlParameter("@PlanName", planName), new SqlParameter("@SearchName", searchName), new SqlParameter("@IsMobilePlan", isMobilePlan),
                new SqlParameter("@PlanExternalType", (int)externalType), new SqlParameter("@UserId", userId) };
        }

        private static string SearchName(SearchPlanInfo model)
        {
            // The attached SearchInfo's name takes precedence over the plan's own SearchName.
            return model.SearchInfo != null ? model.SearchInfo.Name : model.SearchName;
        }

        private static object UserId(SearchPlanInfo model)
        {
            // An empty or null user ID becomes null so the column is stored without a user.
            return string.IsNullOrEmpty(model.UserID) ? null : model.UserID;
        }

        private static SqlParameter[] Parameters(SearchPlanInfo model)
        {
            // SearchStyle, LayoutStyle and PlanExternalType are bound as integers. The SearchId
            // and SearchName rules match those used when reading.
            return new SqlParameter[] {
                new SqlParameter("@Id", model.ID), new SqlParameter("@SearchId", model.SearchInfo == null ? null : model.SearchInfo.ID), new SqlParameter("@SearchName", SearchName(model)),
                new SqlParameter("@PlanName", model.PlanName), new SqlParameter("@SearchStyle", (int)model.SearchStyle), new SqlParameter("@IsDefault", model.IsDefault),
                new SqlParameter("@IsSystem", model.IsSystem), new SqlParameter("@UserId", UserId(model)), new SqlParameter("@MaxItemCount", model.MaxItemCount),
                new SqlParameter("@IsDirectSearch", model.IsDirectSearch), new SqlParameter("@IsPublicPlan", model.IsPublicPlan), new SqlParameter("@LayoutStyle", (int)model.LayoutStyle),
                new SqlParameter("@LayoutColumnCount", model.LayoutColumnCount), new SqlParameter("@NoDelete", model.NoDelete), new SqlParameter("@IsPublish", model.IsPublish),
                new SqlParameter("@IsMenu", model.IsMenu), new SqlParameter("@IsDisplay", model.IsDisplay), new SqlParameter("@IsMobilePlan", model.IsMobilePlan),
                new SqlParameter("@IsMBPublish", model.IsMBPublish), new SqlParameter("@PlanExternalType", (int)model.PlanExternalType), new SqlParameter("@IsExternalPublish", model.IsExternalPublish) };
        }
    }
}
