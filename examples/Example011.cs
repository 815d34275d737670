/*
 * Define first makes sure a user "demo" and account 1 exist in the system database and simulates a
 * login to that account. It then returns the search with the given name, or creates one with a
 * system plan that has a text-box item, plan item and grouping for each field. Run copies the
 * search under input[1], prints each plan of the copy with its items and groupings, hides the
 * grouping of input[2], and prints the groupings again. input[2] is also the first field passed to
 * Define, so the hidden grouping is one Define created.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.Login.Interface;

namespace Ufida.T.Examples
{
    /// <summary>011: define a search (its conditions, a system plan, groupings), copy it, hide a grouping (J022). Input: search name, copy's name, fields.</summary>
    public static class Example011
    {
        public static void Run(string[] input)
        {
            SearchInfo search = Define(input[0], input.Skip(2).ToArray());
            // Copying works on names only, so the copy is looked up by input[1] afterwards to get
            // its ID.
            SearchInfoBE.CopySearchInfo(input[0], input[1]);
            SearchInfo copy = SearchInfoBE.GetSearchInfoByName(input[1]);
            foreach (SearchPlanInfo plan in SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(copy.ID.ToString()))
            {
                Console.WriteLine(copy.Name + " #" + copy.ID + " plan " + plan.PlanName + " #" + plan.ID + ": "
                    + string.Join(", ", SearchPlanItemBE.GetSearchPlanItems(plan.ID.ToString(), true, plan.SearchStyle).Select(i => i.SearchItem.FieldName + "=" + i.BeginValue))
                    + "; groups " + string.Join(", ", GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(plan.ID.ToString()).Select(g => g.FieldName)));
            }
            // The visibility change is made by search name and field list, and the loop below
            // lists the groupings again to show its effect.
            GroupItemInfoBE.SetGroupFieldVisibility(input[1], new[] { input[2] }, false);
            foreach (SearchPlanInfo plan in SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(copy.ID.ToString()))
            {
                Console.WriteLine("after hiding " + input[2] + ": groups " + string.Join(", ", GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(plan.ID.ToString()).Select(g => g.FieldName)));
            }
        }

        /// <summary>The search of that name, with a system plan over the fields, made when missing (user demo, id 1, signed in to account 1, acc1).</summary>
        public static SearchInfo Define(string name, string[] fields)
        {
            DBSession db = DBSessionFactory.getDBSession(DBSessionFactory.SystemDataSource);
            // The "where not exists" guard makes the seeding repeatable: a rerun leaves the
            // existing demo user as it is.
            db.executeNonQuery("insert into eap_user(id,name,password) select '1','demo','' where not exists (select 1 from eap_user where name='demo')");
            db.executeNonQuery("insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) select 1,'demo','acc1' where not exists (select 1 from EAP_Account where cAcc_Num=1)");
            // The system session is closed before the login, which opens its own connections.
            db.close();
            // Account number "1" matches the cAcc_Num seeded on the line above.
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum("demo", "", "1", "", Guid.NewGuid().ToString(), DateTime.Today);
            SearchInfo search = SearchInfoBE.GetSearchInfoByName(name);
            // An existing search is returned as it is, so on reruns `fields` is ignored and no new
            // items are added.
            if (search != null)
            {
                return search;
            }
            search = new SearchInfo { Code = name, Name = name, Title = name, SearchType = SearchType.ReportType };
            // The search is inserted before its items, because each SearchItem below takes
            // search.ID.
            SearchInfoBE.SearchInsert(search);
            SearchPlanInfo plan = new SearchPlanInfo { PlanName = "系统方案", SearchInfo = search, SearchStyle = SearchStyle.Report, IsSystem = true };
            SearchPlanInfoBE.SearchPlanInfoInsert(plan);
            foreach (string field in fields)
            {
                SearchItem item = new SearchItem { SearchId = search.ID, FieldName = field, ColumnName = field, FieldTitle = field, BeginDefault = "", EndDefault = "", CanFilterSearch = true };
                item.CtrlInfo.ControlType = ControlType.TextBox;
                // The item must be inserted before its control info, because the next line reads
                // item.ID to link the two.
                SearchItemBE.SearchItemInsert(item);
                item.CtrlInfo.ItemID = item.ID.ToString();
                SearchItemCtrlInfoBE.SearchItemCtrlInfoInsert(item.CtrlInfo);
                // The plan item and grouping both point at plan.ID, which is why
                // SearchPlanInfoInsert ran before the loop.
                SearchPlanItemBE.SearchPlanItemInsert(new SearchPlanItem { PlanID = plan.ID.ToString(), SearchItem = item, BeginValue = "" });
                GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = plan.ID.ToString(), ItemID = item.ID.ToString(), FieldName = field, IsGroup = true });
            }
            return search;
        }
    }
}
