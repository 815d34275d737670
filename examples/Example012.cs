/*
 * Reuses Example011.Define with field names split from "field=value" pairs and loads the resulting
 * system plan with its items. It renames that plan, sets each item's begin value, and saves it as
 * user "1"'s plan by name, printing each saved item's control info. It then formats a relative
 * date item, stores the saved plan as the current plan and reads it back, deletes it, and checks
 * both lookups.
 */
using System;
using System.Linq;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.BP;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 012: save a user's plan by name with values (J023; the search's extender from web/Appserver/config runs, J139), resolve a relative
    /// date (J024), keep it as the current plan (J025), delete it (after-delete operators). Input: search name, plan name, relative date, field=value...
    /// </summary>
    public static class Example012
    {
        public static void Run(string[] input)
        {
            string[] values = input.Skip(3).ToArray();
            SearchInfo search = Example011.Define(input[0], values.Select(v => v.Split('=')[0]).ToArray());
            SearchPlanInfo plan = SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(search.ID.ToString()).First(p => p.IsSystem);
            // The plan is reloaded by ID with the second argument true, and the result's
            // SearchPlanItems are what the values are written into.
            plan = SearchPlanInfoBE.GetSearchPlanInfoByID(plan.ID.ToString(), true);
            plan.PlanName = input[1];
            foreach (string v in values)
            {
                // First throws when no item has that field name, which happens if Define returned
                // a search made earlier with other fields.
                plan.SearchPlanItems.First(i => i.SearchItem.FieldName == v.Split('=')[0]).BeginValue = v.Split('=')[1];
            }
            SearchPlanSaver saver = new SearchPlanSaver();
            SearchPlanInfo saved = saver.SaveUserPlan_ByName(plan, input[0], "1");
            Console.WriteLine("saved plan " + saved.PlanName + " #" + saved.ID);
            foreach (SearchPlanItem i in saved.SearchPlanItems)
            {
                SearchItemCtrlInfo c = i.SearchItem.CtrlInfo;
                Console.WriteLine("  " + i.SearchItem.FieldName + "=" + i.BeginValue + " valueType=" + c.ValueType + " refWhere=" + c.RefWhere
                    + " enum=" + (c.EnumItems == null ? "" : string.Join("/", c.EnumItems.Select(e => e.Id + ":" + e.Name))));
            }
            // This item is never saved. FormatSearchItem is called only to rewrite its two
            // defaults, which are printed on the next line.
            SearchItem date = new SearchItem { FieldTitle = "日期", BeginDefault = input[2], EndDefault = "$LoginDate" };
            saver.FormatSearchItem(date);
            Console.WriteLine(input[2] + " .. $LoginDate = " + date.BeginDefault + " .. " + date.EndDefault);
            SearchContext.SetCurrentPlan(input[0], SearchStyle.Report, saved, "1");
            Console.WriteLine("current plan of user 1: " + SearchContext.GetCurrentPlan(input[0], SearchStyle.Report, "1").PlanName);
            // A freshly loaded copy of the saved plan is deleted. The next line checks both the
            // plan lookup and the current-plan lookup.
            saver.DeleteSearchPlan(SearchPlanInfoBE.GetSearchPlanInfoByID(saved.ID.ToString(), true));
            Console.WriteLine("after delete: plan found = " + (SearchPlanInfoBE.GetSearchPlanInfoByID(saved.ID.ToString(), true) != null) + ", current plan = " + (SearchContext.GetCurrentPlan(input[0], SearchStyle.Report, "1") != null));
        }
    }
}
