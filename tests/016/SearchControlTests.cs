using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.VCache;
using Xunit;

namespace Ufida.T.Tests.SearchControl
{
    /// <summary>J033-J037: the search controls and their AjaxPro helpers on the plans of search GL_List (account acc1, user 1).</summary>
    public class SearchControlTests
    {
        private readonly SearchPlanInfo plan;
        private readonly SearchItem code, date;

        public SearchControlTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), "search-" + Guid.NewGuid().ToString("N"));
            DBSessionFactory.UseDataFolder(dir);
            CallContext.SetData(SessionManager.SessionSlot, "s-" + dir);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1", LoginDate = new DateTime(2026, 3, 18) });
            SearchInfo search = new SearchInfo { Code = "GL01", Name = "GL_List", Title = "凭证", SearchType = SearchType.ListType };
            SearchInfoBE.SearchInsert(search);
            plan = new SearchPlanInfo { PlanName = "系统", SearchInfo = search, SearchStyle = SearchStyle.Condition, IsSystem = true };
            SearchPlanInfoBE.SearchPlanInfoInsert(plan);
            code = Item(search, "Code", "编码", ControlType.TextBox, false);
            date = Item(search, "VoucherDate", "日期", ControlType.DateDropDown, true);
        }

        private SearchItem Item(SearchInfo search, string field, string title, ControlType type, bool between)
        {
            SearchItem item = new SearchItem { SearchId = search.ID, FieldName = field, ColumnName = "v." + field, FieldTitle = title, BeginDefault = "", EndDefault = "", IsBetween = between, CompareSign = "=" };
            item.CtrlInfo.ControlType = type;
            SearchItemBE.SearchItemInsert(item);
            item.CtrlInfo.ItemID = item.ID.ToString();
            SearchItemCtrlInfoBE.SearchItemCtrlInfoInsert(item.CtrlInfo);
            SearchPlanItemBE.SearchPlanItemInsert(new SearchPlanItem { PlanID = plan.ID.ToString(), SearchItem = item, OrderNum = 1 });
            return item;
        }

        [Fact]
        public void J036_GetSqlWhere_keeps_the_WHERE_under_a_key_LoadPlanTreeNodes_lists_the_plans()
        {
            string key = AjaxSearchHelp.GetSqlWhere(new SearchClientData { PlanId = plan.ID.ToString(), SearchItemValues = new List<SearchItemValue> {
                new SearchItemValue { itemID = code.ID.ToString(), B = "0'1" }, new SearchItemValue { itemID = date.ID.ToString(), B = "2026-03-01", E = "2026-03-31" } } });
            Assert.StartsWith("searchsql_", key);
            Assert.Equal("v.Code=N'0''1' and v.VoucherDate>=N'2026-03-01' and v.VoucherDate<=N'2026-03-31'", CacheManager.getMemoryCache(SearchCacheKey.SearchSqlKey)[key]);
            List<TreeNodeInfo> nodes = AjaxSearchHelp.LoadPlanTreeNodes("GL_List", "Condition");
            Assert.Equal(new[] { "PublicPlan", "PersonPlan" }, nodes.Select(n => n.Value));
            Assert.Equal("", AjaxReportHelp.GetAllFieldNames("Code", "GL_Report"));
        }
    }
}
