using System;
using System.Linq;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.Examples
{
    /// <summary>011: define a search (its conditions, a system plan, groupings), copy it, hide a grouping (J022). Input: search name, copy's name, fields.</summary>
    public static class Example011
    {
        public static void Run(string[] input)
        {
            SearchInfo search = Define(input[0], input.Skip(2).ToArray());
            SearchInfoBE.CopySearchInfo(input[0], input[1]);
            SearchInfo copy = SearchInfoBE.GetSearchInfoByName(input[1]);
            foreach (SearchPlanInfo plan in SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(copy.ID.ToString()))
            {
                Console.WriteLine(copy.Name + " #" + copy.ID + " plan " + plan.PlanName + " #" + plan.ID + ": "
                    + string.Join(", ", SearchPlanItemBE.GetSearchPlanItems(plan.ID.ToString(), true, plan.SearchStyle).Select(i => i.SearchItem.FieldName + "=" + i.BeginValue))
                    + "; groups " + string.Join(", ", GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(plan.ID.ToString()).Select(g => g.FieldName)));
            }
            GroupItemInfoBE.SetGroupFieldVisibility(input[1], new[] { input[2] }, false);
            foreach (SearchPlanInfo plan in SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(copy.ID.ToString()))
            {
                Console.WriteLine("after hiding " + input[2] + ": groups " + string.Join(", ", GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(plan.ID.ToString()).Select(g => g.FieldName)));
            }
        }

        /// <summary>The search of that name, with a system plan over the fields, made when missing (user 1 of account acc1).</summary>
        public static SearchInfo Define(string name, string[] fields)
        {
            TPContext.Current.SetUser(new UserInfo { UserID = "1", UserName = "demo", DataSource = "acc1", LoginDate = DateTime.Today, AccountantYear = DateTime.Today.Year, AccountantMonth = DateTime.Today.Month });
            SearchInfo search = SearchInfoBE.GetSearchInfoByName(name);
            if (search != null)
            {
                return search;
            }
            search = new SearchInfo { Code = name, Name = name, Title = name, SearchType = SearchType.ReportType };
            SearchInfoBE.SearchInsert(search);
            SearchPlanInfo plan = new SearchPlanInfo { PlanName = "系统方案", SearchInfo = search, SearchStyle = SearchStyle.Report, IsSystem = true };
            SearchPlanInfoBE.SearchPlanInfoInsert(plan);
            foreach (string field in fields)
            {
                SearchItem item = new SearchItem { SearchId = search.ID, FieldName = field, ColumnName = field, FieldTitle = field, BeginDefault = "", EndDefault = "", CanFilterSearch = true };
                item.CtrlInfo.ControlType = ControlType.TextBox;
                SearchItemBE.SearchItemInsert(item);
                item.CtrlInfo.ItemID = item.ID.ToString();
                SearchItemCtrlInfoBE.SearchItemCtrlInfoInsert(item.CtrlInfo);
                SearchPlanItemBE.SearchPlanItemInsert(new SearchPlanItem { PlanID = plan.ID.ToString(), SearchItem = item, BeginValue = "" });
                GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = plan.ID.ToString(), ItemID = item.ID.ToString(), FieldName = field, IsGroup = true });
            }
            return search;
        }
    }
}
