/*
 * Serves the search control's AjaxPro calls. These return the current plan's SQL where clause or
 * XML, build the public and personal plan tree for the plan picker, and turn client-posted plan
 * data into where clauses. They also set or save the current plan and edit plan items. Most calls
 * turn the client data into a SearchPlanInfo through Utility.GetSearchPlan and hand it to
 * ISearchService. Where SQL is produced, it is built from the plan before that plan is made
 * current. GetSqlWhere returns only a memory-cache key under which the SQL is stored, so the
 * caller must read the SQL from that cache. Report searches also record the direct-search flag
 * through IReportService.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.ColumnSet.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using AjaxPro;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.DataStruct.Context;
using System.Data;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Report.Interface;
using System.Text;

[AjaxNamespace("AjaxSearchHelp")]
public class AjaxSearchHelp : Page
{
    #region 查询方案
    [AjaxMethod]
    public static string GetCurrentSearchPlanSQLWhere(string SearchName, string sStyle, string UserID)
    {
        // Enum.Parse is case-sensitive here, so sStyle must be a SearchStyle member name or
        // numeric value, or an ArgumentException is thrown.
        SearchStyle searchStyle = (SearchStyle)Enum.Parse(typeof(SearchStyle), sStyle);
        ISearchService domainService = ServiceFactory.getService<ISearchService>();
        return domainService.GetCurrentSearchPlanSQLWhere(SearchName, searchStyle);
    }

    [AjaxMethod]
    public static string GetCurrentSearchPlanXml(string SearchName, string sStyle, string UserID)
    {
        SearchStyle searchStyle = (SearchStyle)Enum.Parse(typeof(SearchStyle), sStyle);
        ISearchService domainService = ServiceFactory.getService<ISearchService>();
        // The current plan for this search, style and user is serialized with GetXmlData.
        return domainService.GetCurrentSearchPlan(SearchName, searchStyle, UserID).GetXmlData();
    }

    [AjaxMethod]
    public static void Update(string strID, string BeginText, string EndText, string BeginValue, string EndValue)
    {
        ServiceFactory.getService<ISearchService>();
    }

    [AjaxMethod]
    public static void UpdateBeginValue(string strID, string BeginText, string BeginValue)
    {

    }

    [AjaxMethod]
    public static void UpdateEndValue(string strID, string EndText, string EndValue)
    {


    }

    #endregion

    #region 组合项设置
    [AjaxMethod]
    public static GroupItemInfo CreateGroupItemInfo()
    {
        // Returns a newly constructed GroupItemInfo with its default values. Nothing is stored.
        GroupItemInfo GroupInfo = new GroupItemInfo();
        return GroupInfo;
    }
    [AjaxMethod]
    public static GroupItemInfo GetGroupItemInfo(string giId)
    {
        ISearchService domainService = ServiceFactory.getService<ISearchService>();
        // Looks up one group item by its id through the search service.
        return domainService.GetGroupInfoByID(giId);
    }
    #endregion

    [AjaxMethod]
    public static List<TreeNodeInfo> LoadPlanTreeNodes(string searchName, string sStyle)
    {
        var result = new List<TreeNodeInfo>();

        // Unlike the other calls, this parse ignores case, so "advancesearch" is accepted.
        SearchStyle searchStyle = (SearchStyle)Enum.Parse(typeof(SearchStyle), sStyle, true);
        ISearchService searchService = ServiceFactory.getService<ISearchService>();

        // The two root nodes are added in a fixed order, public first and personal second, before
        // any plans are attached. Their Value strings "PublicPlan" and "PersonPlan" identify them,
        // and their text comes from resources.
        TreeNodeInfo publicNode = new TreeNodeInfo();
        result.Add(publicNode);
        publicNode.Text = ResourceHelper.GetResourceValue("SearchControl", "Search4");
        publicNode.Value = "PublicPlan";
        TreeNodeInfo personalNode = new TreeNodeInfo();
        result.Add(personalNode);
        personalNode.Text = ResourceHelper.GetResourceValue("SearchControl", "Search8");
        personalNode.Value = "PersonPlan";
        //编辑查询方案时，若不登录，报错。要求登录。
        if (string.IsNullOrWhiteSpace(TPContext.Current.User?.UserID))
        {
            throw new Exception("获取登录用户信息失败。");
        }
     
        IList<SearchPlanInfo> searchPlanList = searchService.GetSearchPlanInfoListLevel0(searchName, searchStyle, TPContext.Current.User.UserID);
        List<SearchPlanInfo> publicPlanList = new List<SearchPlanInfo>();
        List<SearchPlanInfo> personalPlanList = new List<SearchPlanInfo>();
        // Each plan goes to exactly one list, chosen by IsPublicPlan.
        foreach (SearchPlanInfo spi in searchPlanList)
        {
            if (spi.IsPublicPlan)
            {
                publicPlanList.Add(spi);
            }
            else
            {
                personalPlanList.Add(spi);
            }
        }

        if (publicPlanList != null && publicPlanList.Count > 0)
        {
            // System plans sort before non-system plans, and each group is ordered by PlanName
            // ignoring case. For example, system "Z", user "A" and system "B" sort as B, Z, A.
            publicPlanList.Sort((x, y) =>
            {
                if (x.IsSystem && y.IsSystem)
                {
                    return string.Compare(x.PlanName, y.PlanName, true);
                }
                else if (!x.IsSystem && y.IsSystem)
                {
                    return 1;
                }
                else if (x.IsSystem && !y.IsSystem)
                {
                    return -1;
                }
                else if (!x.IsSystem && !y.IsSystem)
                {
                    return string.Compare(x.PlanName, y.PlanName, true);
                }
                else
                {
                    return string.Compare(x.PlanName, y.PlanName, true);
                }
            });
            // The public root gets children only when there is at least one public plan. For the
            // personal root, an empty list simply adds nothing.
            InitiTreeNode(publicNode, publicPlanList);
        }
        if (personalPlanList != null)
        {
            // Personal plans are ordered by name alone, ignoring case.
            personalPlanList.Sort((x, y) =>
            {
                return string.Compare(x.PlanName, y.PlanName, true);
            });
            InitiTreeNode(personalNode, personalPlanList);
        }

        return result;
    }

    /// <summary>
    /// Adds one leaf per plan under rootNode, in list order. Boolean flags are stored as
    /// "True"/"False" strings in Attributes for the client.
    /// </summary>
    private static void InitiTreeNode(TreeNodeInfo rootNode, IList<SearchPlanInfo> planInfoList)
    {
        foreach (SearchPlanInfo spi in planInfoList)
        {
            TreeNodeInfo planInfo = new TreeNodeInfo();
            planInfo.IsLeaf = true;
            rootNode.Items.Add(planInfo);            
            planInfo.Attributes.Add("PlanName", spi.PlanName);
            planInfo.Attributes.Add("IsDefault", spi.IsDefault.ToString());
            planInfo.Attributes.Add("IsPublicPlan", spi.IsPublicPlan.ToString());
            planInfo.Attributes.Add("IsSystem", spi.IsSystem.ToString());
            planInfo.Text = spi.PlanName;
            // The client identifies a selected plan by this ID, not by its display text.
            planInfo.Value = spi.ID.ToString(); //把方案ID保存到为Value属性            

            // Only the exact string "1" marks a plan as undeletable and sets its icon. Null, empty
            // or any other value stores a single space instead.
            if (!string.IsNullOrEmpty(spi.NoDelete) && spi.NoDelete == "1")
            {
                planInfo.Attributes.Add("NoDelete", "1");
                planInfo.ImageUrl = "./style/Ufida/images/NoDelete.png";
            }
            else
            {
                planInfo.Attributes.Add("NoDelete", " ");
            }

            if (string.IsNullOrEmpty(planInfo.Text))
            {
                // 如果有多个空白的方案，树中会出现重复的ID，触发js错误。需要杀掉数据库中，相应的垃圾方案。
                planInfo.Text = "[未命名]";   //如果为空，则显示为"[未命名]"
                // An empty system plan name becomes "系统方案" in place of "[未命名]".
                if (spi.IsSystem)
                {
                    planInfo.Text = "系统方案";
                }
            }
            // This runs after the empty-name substitution, so an unnamed default personal plan
            // shows "[未命名](默认)". Default system plans get no suffix.
            if (spi.IsDefault && !spi.IsSystem)   //如果是默认方案则显示为：“默认”字样
            {
                planInfo.Text += "(默认)";
            }
        }
    }

    /// <summary>
    /// 根据 客户端方案数据，生成服务器端的SQL
    /// </summary>
    [AjaxMethod]
    public static string GetSqlWhere4ClientData(string planId, List<SearchItemValue> clientData)
    {
        ISearchService searchService = ServiceFactory.getService<ISearchService>();
        // The plan is rebuilt from the plan id and the posted item values. Unlike GetSqlWhere, the
        // SQL text itself is returned.
        SearchPlanInfo plan = Utility.GetSearchPlan4ClientData(planId, clientData);
        string sqlWhere = searchService.GetSearchPlanSQLWhere(plan);
        searchService.SetCurrentSearchPlan(plan);
        return sqlWhere;
    }

    /// <summary>
    /// 根据客户端传递过来的搜索方案参数返回拼接SQL的where条件
    /// </summary>
    /// <param name="clientData">客户端传递过来的搜索方案参数对象</param>
    /// <returns>返回缓存中where条件的键</returns>
    [AjaxMethod]
    public static string GetSqlWhere(SearchClientData clientData)
    {
        ISearchService searchService = ServiceFactory.getService<ISearchService>();
        SearchPlanInfo plan = Utility.GetSearchPlan(clientData);

        //查询方案中有 多值比较项的，需要将其转换为 以前的简单值的过滤条件信息
        //V15中的查询方案，简单值，和新加的多值比较项，是统一平台处理，因此接口的调用方，接受的是新的查询方案
        //对应接口提供了相应转换方法
        bool hasMaultValueCondiction = clientData.IsMultiSearchPlan;
        // The plan is converted only when the client flags it as multi-value. The converted plan
        // is then used both for the SQL and as the stored current plan.
        if (hasMaultValueCondiction)
        {
            plan = searchService.GetSearchPlanWithSimpleValue(plan);
        }

        string searchSql = searchService.GetSearchPlanSQLWhere(plan);
        searchService.SetCurrentSearchPlan(plan);
        if (clientData.IsReportSearch)
        {
            IReportService reportService = ServiceFactory.getService<IReportService>();
            // The direct-search flag is recorded against the plan's search name, only for report
            // searches.
            reportService.UpdateIsDirectSearch(plan.SearchInfo.Name, clientData.IsDirectSearch);
        }

        // A new Guid makes the key unique on each call, such as "searchsql_" followed by 36
        // characters. The SQL is kept in the memory cache named by SearchCacheKey.SearchSqlKey.
        string searchSqlKey = "searchsql_" + Guid.NewGuid().ToString();
        CacheManager.getMemoryCache(SearchCacheKey.SearchSqlKey).Add(searchSqlKey, searchSql);
        return searchSqlKey;
    }
    /// <summary>
    /// 根据客户端传递过来的搜索方案参数设置当前查询方案
    /// </summary>
    /// <param name="clientData">客户端传递过来的搜索方案参数对象</param>
    [AjaxMethod]
    public static void SetCurrentSearchPlanAndSave(SearchClientData clientData, string SearchName)
    {
        ISearchService searchService = ServiceFactory.getService<ISearchService>();
        SearchPlanInfo plan = Utility.GetSearchPlan(clientData);
        // Copying IsDirectSearch into the plan's attributes before saving keeps the flag stored
        // with the plan.
        plan.Attributes["IsDirectSearch"] = clientData.IsDirectSearch;

        searchService.SaveUserPlan_ByName(plan, SearchName, true);
    }

    [AjaxMethod]
    public static bool SetCurrentSearchPlanAndSave4Report(SearchClientData clientData, string SearchName)
    {
        bool hasMaultValueCondiction = false; //新的查询方案，若存在多值比较项。那么报表页面创建的过滤器，需要完全匹配前台的查询条件。因此这里需要特殊处理
        ISearchService searchService = ServiceFactory.getService<ISearchService>();
        // The out flag reports whether a multi-value item was found, and it is returned to the
        // report page as is.
        SearchPlanInfo plan = Utility.GetSearchPlan(clientData, out hasMaultValueCondiction);
        plan.Attributes["IsDirectSearch"] = clientData.IsDirectSearch;

        searchService.SaveUserPlan_ByName(plan, SearchName, true);
        return hasMaultValueCondiction;
    }


    /// <summary>
    /// 根据客户端传递过来的搜索方案参数设置当前查询方案
    /// </summary>
    /// <param name="clientData">客户端传递过来的搜索方案参数对象</param>
    [AjaxMethod]
    public static void SetCurrentSearchPlan(SearchClientData clientData)
    {
        ISearchService searchService = ServiceFactory.getService<ISearchService>();
        SearchPlanInfo plan = Utility.GetSearchPlan(clientData);
        // Only sets the current plan: no multi-value conversion and no SQL generation happen here.
        searchService.SetCurrentSearchPlan(plan);
        if (clientData.IsReportSearch)
        {
            IReportService reportService = ServiceFactory.getService<IReportService>();
            reportService.UpdateIsDirectSearch(plan.SearchInfo.Name, clientData.IsDirectSearch);
        }
    }




    [AjaxMethod]
    public static void DelSearchPlandItem(string planditemid, string planid, int ordernum)
    {
        ISearchService convService = ServiceFactory.getService<ISearchService>();
        // The item is deleted first, and then the plan's item order is updated with ordernum, in
        // that order.
        convService.SearchPlanInfoDeleteByID(planditemid);
        convService.SearchItemOrderUpdate(planid, ordernum);
    }

    [AjaxMethod]
    public static void UpdateSearchPland(SearchClientData clientData)
    {
        ISearchService convService = ServiceFactory.getService<ISearchService>();
        // Rebuilds the plan from the client data and writes it back through UpdateSearchPlanInfo.
        SearchPlanInfo plan = Utility.GetSearchPlan(clientData);
        convService.UpdateSearchPlanInfo(plan);
    }

    [AjaxMethod]
    public static void WFUpdateSearchPland(SearchClientData clientData)
    {
        if (!string.IsNullOrEmpty(clientData.Expression))
        {
            // The expression arrives Base64-encoded and is decoded with Encoding.Default. A null
            // or empty expression is left as is, and invalid Base64 throws FormatException before
            // any update.
            clientData.Expression = Encoding.Default.GetString(Convert.FromBase64String(clientData.Expression));
        }
        ISearchService convService = ServiceFactory.getService<ISearchService>();
        // After decoding, the plan is built and updated the same way as in UpdateSearchPland.
        SearchPlanInfo plan = Utility.GetSearchPlan(clientData);
        convService.UpdateSearchPlanInfo(plan);
    }

}
