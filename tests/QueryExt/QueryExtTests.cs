/*
 * Exercises search definitions, plans, plan items and group items through the QueryExt BE classes
 * and SearchPlanSaver, for account acc1 and user 1. The constructor gives each instance its own
 * data folder and session slot. It writes two config files into Appserver/config under that folder
 * and points TPLUS_SitePath at the folder. It then marks AccountCode and DCDirection as group
 * fields on the single plan of GL_FormulaQC, the plan most tests start from. The operator file
 * names IPlanDeleted, so deleting a plan leads to PlanDeleted recording the ID in a static list
 * that the constructor empties. Dispose clears only TPLUS_SitePath.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.QueryExt.BE;
using Ufida.T.EAP.QueryExt.BP;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.Login.Interface;
using Xunit;

namespace Ufida.T.Tests.QueryExt
{
    /// <summary>An after-delete operator of the test's own, configured in Eap_AfterSearchDelPland.XML.</summary>
    public interface IPlanDeleted
    {
        void Deleted(string planId);
    }

    public class PlanDeleted : IPlanDeleted
    {
        /// <summary>
        /// Static so the test can read what any instance recorded; it is shared by every test of
        /// the class, which is why the constructor clears it.
        /// </summary>
        public static readonly List<string> Ids = new List<string>();

        public void Deleted(string planId)
        {
            Ids.Add(planId);
        }
    }

    /// <summary>J022-J025, J139: search definitions and plans of account acc1, user 1, with the site's config in a folder of the test.</summary>
    public class QueryExtTests : IDisposable
    {
        /// <summary>
        /// One folder per instance serves as the data folder, the site path and part of the session
        /// key.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "query-" + Guid.NewGuid().ToString("N"));
        private readonly SearchInfo search;
        private readonly SearchPlanInfo plan;

        public QueryExtTests()
        {
            DBSessionFactory.UseDataFolder(dir);
            // The session value is built from the folder, so two instances never share a session.
            CallContext.SetData(SessionManager.SessionSlot, "s-" + dir);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1", LoginDate = new DateTime(2026, 3, 18), AccountantYear = 2026, AccountantMonth = 3 });
            Directory.CreateDirectory(Path.Combine(dir, "Appserver", "config"));
            // The loadFrom, interfaceName and methodName attributes name this test assembly's
            // IPlanDeleted.Deleted.
            File.WriteAllText(Path.Combine(dir, "Appserver", "config", "Eap_AfterSearchDelPland.XML"), "<operators><operator loadFrom='Ufida.T.Tests' interfaceName='Ufida.T.Tests.QueryExt.IPlanDeleted' methodName='Deleted' /></operators>");
            File.WriteAllText(Path.Combine(dir, "Appserver", "config", "Eap_SearchExtCfg.xml"), "<extenders><extender searchName='GL_FormulaQC' type='Ufida.T.SR.GL.UIP.Formula.FormulaQCController, Ufida.T.SR.GL.UIP.Formula' />" +
                "<extender searchName='GL_FormulaFZZJ' type='Ufida.T.SR.GL.UIP.Formula.FormulaFZZJController, Ufida.T.SR.GL.UIP.Formula' /></extenders>");
            // Cleared again in Dispose, so later classes do not read this folder's config.
            Environment.SetEnvironmentVariable("TPLUS_SitePath", dir);
            PlanDeleted.Ids.Clear();

            // the program's search GL_FormulaQC and its system plan, grouped by the account and the direction
            search = SearchInfoBE.GetSearchInfoByName("GL_FormulaQC");
            plan = SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(search.ID.ToString()).Single();
            // Only the AccountCode and DCDirection items among the plan's report items get a group
            // row, which gives the plan exactly two groups.
            foreach (SearchPlanItem item in SearchPlanItemBE.GetSearchPlanItems(plan.ID.ToString(), true, SearchStyle.Report).Where(i => i.SearchItem.FieldName == "AccountCode" || i.SearchItem.FieldName == "DCDirection"))
            {
                GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = plan.ID.ToString(), ItemID = item.SearchItem.ID.ToString(), FieldName = item.SearchItem.FieldName, IsGroup = true });
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TPLUS_SitePath", null);
        }

        [Fact]
        public void J022_CopySearchInfo_copies_items_plans_and_groups_SetGroupFieldVisibility_hides_them()
        {
            // CopySearchInfo takes the source search name and the new one; the copy gets its own
            // items, plan and groups.
            SearchInfoBE.CopySearchInfo("GL_FormulaQC", "GL_FormulaQC2");
            SearchInfo copy = SearchInfoBE.GetSearchInfoByName("GL_FormulaQC2");
            SearchPlanInfo copied = SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(copy.ID.ToString()).Single();
            SearchPlanItemCollection items = SearchPlanItemBE.GetSearchPlanItems(copied.ID.ToString(), true, SearchStyle.Report);
            // The copied plan keeps all six report items in order, and each item points to the new
            // search's ID, not to the original's.
            Assert.Equal(new[] { "AccountCode", "Year", "Period", "DCDirection", "Currency", "GetValue" }, items.Select(i => i.SearchItem.FieldName));
            Assert.All(items, i => Assert.Equal(copy.ID.ToString(), i.SearchItem.SearchId.ToString()));
            Assert.Equal(2, GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(copied.ID.ToString()).Count);
            // Hiding DCDirection on the original search leaves AccountCode as the only group
            // listed for its plan; the copy's two groups were counted before this call.
            GroupItemInfoBE.SetGroupFieldVisibility("GL_FormulaQC", new[] { "DCDirection" }, false);
            Assert.Equal("AccountCode", GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(plan.ID.ToString()).Single().FieldName);
        }

        [Fact]
        public void J023_J139_SaveUserPlan_ByName_copies_the_plan_and_runs_the_extender_DeleteSearchPlan_runs_the_configured_operator()
        {
            SearchPlanInfo mine = SearchPlanInfoBE.GetSearchPlanInfoByID(plan.ID.ToString(), true);
            mine.PlanName = "我的";
            mine.SearchPlanItems.RemoveAt(0); // a system condition: the copy keeps it
            // This changed begin value is the one that must survive into the stored user plan.
            mine.SearchPlanItems.Single(i => i.SearchItem.FieldName == "DCDirection").BeginValue = "00";
            // The plan is saved under a new ID as user 1's plan, with PlanName as its name.
            SearchPlanInfo saved = new SearchPlanSaver().SaveUserPlan_ByName(mine, "GL_FormulaQC", "1");
            Assert.NotEqual(plan.ID.ToString(), saved.ID.ToString());
            SearchItem direction = saved.SearchPlanItems.Single(i => i.SearchItem.FieldName == "DCDirection").SearchItem;
            // The saved plan's DCDirection item has its enum list filled, and the list ends with
            // an empty entry.
            Assert.Equal(new[] { "借方", "贷方", "自借", "自贷", "" }, direction.CtrlInfo.EnumItems.Select(e => e.Name));
            SearchPlanInfo stored = SearchPlanInfoBE.GetUserSearchPlanInfoByName("我的", "1", "GL_FormulaQC", false, ExternalType.PC);
            // Every item has an empty begin value except DCDirection, which holds the 00 set
            // above.
            Assert.Equal(new[] { "AccountCode:", "Year:", "Period:", "DCDirection:00", "Currency:", "GetValue:" }, stored.SearchPlanItems.Select(i => i.SearchItem.FieldName + ":" + i.BeginValue));
            // IsExistUserPlan answers the plan ID as a string, the same ID that the name lookup
            // found.
            Assert.Equal(stored.ID.ToString(), SearchPlanInfoBE.IsExistUserPlan("我的", "GL_FormulaQC", "1", false, ExternalType.PC));

            // Deleting removes the plan and calls the configured operator once, with the plan's
            // ID.
            new SearchPlanSaver().DeleteSearchPlan(stored);
            Assert.Null(SearchPlanInfoBE.GetSearchPlanInfoByID(stored.ID.ToString(), true));
            Assert.Equal(new[] { stored.ID.ToString() }, PlanDeleted.Ids);
        }

        [Fact]
        public void J139_the_account_filter_of_a_saved_FZZJ_plan_is_the_signed_in_users_marketing_organ()
        {
            // The system database holds user 1 and account 1, which points at acc1;
            // SimulationLoginByAccNum signs in to that account.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("insert into eap_user(id,name,password) values('1','wang','pw'); insert into EAP_Account(cAcc_Num,cAcc_Name,DsName) values(1,'demo','acc1')");
            // Two marketing organs are inserted; the filter checked below names 5, not 7.
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into AA_MarketingOrgan(id,code,name) values(7,'02','分部'),(5,'01','总部')");
            // Unregistering first lets the simulated login below register session s011 again.
            ServiceFactory.getService<ILogin>().UnRegister("s011", "");
            ServiceFactory.getService<ILogin>().SimulationLoginByAccNum("wang", "pw", "1", "", "s011", new DateTime(2026, 3, 18));
            SearchPlanInfo fzzj = SearchPlanInfoBE.GetSearchPlanInfoListBySearchId(SearchInfoBE.GetSearchInfoByName("GL_FormulaFZZJ").ID.ToString()).Single();
            fzzj = SearchPlanInfoBE.GetSearchPlanInfoByID(fzzj.ID.ToString(), true);
            fzzj.PlanName = "辅助";
            SearchPlanInfo saved = new SearchPlanSaver().SaveUserPlan_ByName(fzzj, "GL_FormulaFZZJ", "1");
            // The AccountCode item's drop-down filter ends with the login year and marketing organ
            // 5.
            Assert.EndsWith("AccountDTO.AccountingYear = 2026 and AccountDTO.IdMarketingOrgan = 5 ", saved.SearchPlanItems.Single(i => i.SearchItem.FieldName == "AccountCode").SearchItem.CtrlInfo.DropDownWhere);
        }

        [Fact]
        public void J024_FormatSearchItem_turns_relative_dates_into_dates()
        {
            // With the login date set in the constructor, the first-day keyword gives the first
            // day of the login month, and $LoginDate gives the login date itself.
            SearchItem item = new SearchItem { FieldTitle = "日期", BeginDefault = "$CurrentMonthFirstDay", EndDefault = "$LoginDate" };
            new SearchPlanSaver().FormatSearchItem(item);
            Assert.Equal("2026-03-01|2026-03-18", item.BeginDefault + "|" + item.EndDefault);
            // An unknown keyword becomes an empty default rather than an exception.
            item = new SearchItem { FieldTitle = "日期", BeginDefault = "bad", EndDefault = "" };
            new SearchPlanSaver().FormatSearchItem(item);
            Assert.Equal("", item.BeginDefault);
        }

        [Fact]
        public void J024_prequarter_on_the_31st_starts_on_the_first_day_of_the_previous_quarter()
        {
            // Login on the 31st: the previous quarter is taken whole, from its first day to its
            // last, whatever the login day.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1", LoginDate = new DateTime(2026, 8, 31) });
            SearchPlanInfo pland = new SearchPlanInfo();
            // Using prequarter as both values sets the begin and the end of the same item.
            pland.SearchPlanItems.Add(new SearchPlanItem { SearchItem = new SearchItem { FieldTitle = "日期", BeginDefault = "", EndDefault = "" }, BeginValue = "prequarter", EndValue = "prequarter" });
            SearchPlanItem item = new SearchPlanSaver().FormatedSearchPlandItem(pland).SearchPlanItems[0];
            Assert.Equal("2026-04-01|2026-06-30", item.BeginValue + "|" + item.EndValue);
        }

        [Fact]
        public void J024_J139_period_keywords_and_the_year_list_come_from_the_accounts_periods()
        {
            // Period 3 contains the login date, so it is the current period. FiTerminalState and
            // BizTerminalState are 1 only on periods 1 and 2, so period 2 is the last closed one.
            // The 2027 row adds a year to the list.
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into SM_Period(id,currentyear,currentperiod,begindate,enddate,FiTerminalState,BizTerminalState) values" +
                "(1,2025,1,'2025-01-01','2025-12-31',1,1),(2,2026,1,'2026-01-01','2026-02-15',1,1),(3,2026,2,'2026-02-16','2026-03-20',0,0),(4,2027,1,'2027-01-01','2027-12-31',0,0)");
            SearchItem item = new SearchItem { FieldTitle = "日期", BeginDefault = "$CurrentPeriodFirstDay", EndDefault = "$CurrentPeriodLastDay" };
            new SearchPlanSaver().FormatSearchItem(item);
            Assert.Equal("2026-02-16|2026-03-20", item.BeginDefault + "|" + item.EndDefault);
            item = new SearchItem { FieldTitle = "期间", BeginDefault = "$PeriodOfLoginDate", EndDefault = "$LastClosedPeriod" };
            new SearchPlanSaver().FormatSearchItem(item);
            // Periods are written as year.period with two digits: period 2 and period 1 of the
            // login year.
            Assert.Equal("2026.02|2026.01", item.BeginDefault + "|" + item.EndDefault);

            SearchPlanInfo mine = SearchPlanInfoBE.GetSearchPlanInfoByID(plan.ID.ToString(), true);
            mine.PlanName = "年份";
            SearchPlanInfo saved = new SearchPlanSaver().SaveUserPlan_ByName(mine, "GL_FormulaQC", "1");
            // The Year list starts with two fixed entries, followed by the SM_Period years from
            // the login year on, so the earlier year in SM_Period is left out.
            Assert.Equal("年/上年/2026/2027", string.Join("/", saved.SearchPlanItems.Single(i => i.SearchItem.FieldName == "Year").SearchItem.CtrlInfo.EnumItems.Select(e => e.Name)));
        }

        [Fact]
        public void J025_current_plan_is_kept_per_list_and_user_in_the_session()
        {
            // The current plan is kept per search name, style and user: user 2 sees none, and
            // clearing user 1's plan leaves nothing.
            SearchContext.SetCurrentPlan("GL_FormulaQC", SearchStyle.Report, plan, "1");
            Assert.Same(plan, SearchContext.GetCurrentPlan("GL_FormulaQC", SearchStyle.Report, "1"));
            Assert.Null(SearchContext.GetCurrentPlan("GL_FormulaQC", SearchStyle.Report, "2"));
            SearchContext.ClearCurrentPlan("GL_FormulaQC", SearchStyle.Report, "1");
            Assert.Null(SearchContext.GetCurrentPlan("GL_FormulaQC", SearchStyle.Report, "1"));
        }
    }
}
