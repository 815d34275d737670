/*
 * Drives the search filter pages end to end. Each test seeds one search definition with a system
 * condition plan and two items in a data folder of its own, starts an in-process web host over
 * that folder and requests the pages. It scrapes hidden values (state key, view state, grid rows)
 * out of the returned HTML with regular expressions and posts them back. Results are checked in
 * the returned text, the stored plans or the memory cache. The constructor's order matters: the
 * data folder, session slot and user are set before any BE insert, and the plan is inserted before
 * Item, which reads plan.ID.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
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
    public class SearchControlTests : IDisposable
    {
        /// <summary>
        /// A fresh temp folder per instance; xUnit builds a new instance for each test, so each
        /// test gets its own database folder and site copy.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "search-" + Guid.NewGuid().ToString("N"));
        private readonly SearchPlanInfo plan;
        /// <summary>
        /// code is a single-value text box with default 01, date a between item with empty
        /// defaults; later tests update or reuse them by their IDs.
        /// </summary>
        private readonly SearchItem code, date;

        public SearchControlTests()
        {
            // Chosen before the inserts below, which all go through DB sessions.
            DBSessionFactory.UseDataFolder(dir);
            Environment.SetEnvironmentVariable("TPLUS_DataFolder", dir);
            // The session value is built from the folder, so instances do not share it.
            CallContext.SetData(SessionManager.SessionSlot, "s-" + dir);
            // User 1 on acc1 is also what SiteHost sets for every request, so plans saved through
            // the pages can be read back here under user id 1.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc1", LoginDate = new DateTime(2026, 3, 18) });
            SearchInfo search = new SearchInfo { Code = "GL01", Name = "GL_List", Title = "凭证", SearchType = SearchType.ListType };
            SearchInfoBE.SearchInsert(search);
            // Item reads plan.ID, so the plan is inserted before any item is made.
            plan = new SearchPlanInfo { PlanName = "系统", SearchInfo = search, SearchStyle = SearchStyle.Condition, IsSystem = true };
            SearchPlanInfoBE.SearchPlanInfoInsert(plan);
            // The code item's default 01 is why an untouched panel answers v.Code=N'01'; the date
            // item, with empty values, adds no condition.
            code = Item(search, "Code", "编码", ControlType.TextBox, false);
            date = Item(search, "VoucherDate", "日期", ControlType.DateTextBox, true);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("TPLUS_DataFolder", null);
        }

        /// <summary>
        /// Inserts the item, then its control info, then a plan item tying it to this.plan; the
        /// control info and the plan item both need the item's ID, which is only read after
        /// SearchItemInsert.
        /// </summary>
        private SearchItem Item(SearchInfo search, string field, string title, ControlType type, bool between)
        {
            // ColumnName is the field with a v. prefix, which is the form the WHERE strings show;
            // non-between items start at 01, between items start empty.
            SearchItem item = new SearchItem { SearchId = search.ID, FieldName = field, ColumnName = "v." + field, FieldTitle = title, BeginDefault = between ? "" : "01", EndDefault = "", IsBetween = between, CompareSign = "=", CanFilterSearch = true };
            item.CtrlInfo.ControlType = type;
            SearchItemBE.SearchItemInsert(item);
            // Set only after the item insert, from the ID that insert leaves on the item.
            item.CtrlInfo.ItemID = item.ID.ToString();
            SearchItemCtrlInfoBE.SearchItemCtrlInfoInsert(item.CtrlInfo);
            SearchPlanItemBE.SearchPlanItemInsert(new SearchPlanItem { PlanID = plan.ID.ToString(), SearchItem = item, OrderNum = 1 });
            return item;
        }

        [Fact]
        public void J033_J037_the_filter_panel_shows_the_plan_and_the_handler_answers_its_WHERE()
        {
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            // A GET of the Condition-style panel; its HTML holds the item titles and, in the
            // client script, the state key the WHERE handler needs.
            string html = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            Assert.Contains("编码", html);
            // Taken from the script literal StateKey:'...'; a failed match yields an empty string,
            // which the next assert rejects.
            string stateKey = System.Text.RegularExpressions.Regex.Match(html, "StateKey:'(\\w+)'").Groups[1].Value;
            Assert.NotEqual("", stateKey);
            // Empty view state and no box values: the handler answers from what is kept under the
            // key, which is the defaults only, so v.Code=N'01'.
            string where = site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", "__VIEWSTATE=&StateKey=" + stateKey + "&CtrlId=spc");
            Assert.Equal("v.Code=N'01'", where);
            // the panel's boxes as the user left them, posted beside the key (spc.GetSqlWhere): the WHERE of what is typed
            string box = System.Text.RegularExpressions.Regex.Match(html, "name=\"(spc\\$\\w+)\" value=\"01\"").Groups[1].Value;
            // The code box is the spc$ input whose value is 01; posting 0%272 sends 0'2, whose
            // quote is doubled inside the N'' literal, giving v.Code=N'0''2'.
            Assert.Equal("v.Code=N'0''2'", site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", "__VIEWSTATE=&StateKey=" + stateKey + "&CtrlId=spc&" + Uri.EscapeDataString(box) + "=0%272"));
        }

        [Fact]
        public void J033_J034_the_panels_enumeration_box_lists_the_accounts_items_and_the_empty_choice_and_the_WHERE_takes_the_one_picked()
        {
            // A third, combo-box item; the SQL then gives its control the enum GLState, clears its
            // 01 default and adds enum rows e1 and e2, so the box offers the empty choice, e1 and
            // e2.
            SearchItem state = Item(plan.SearchInfo, "State", "状态", ControlType.ComboBox, false);
            DBSessionFactory.getDBSession("acc1").executeNonQuery("update EAP_SearchItemCtrlInfo_Ext set EnumName='GLState' where ItemId=@p0; update EAP_SearchItem_Ext set BeginDefault='' where Id=@p0;"
                + "insert into eap_enum(id,enumType,code,name) values('e1','GLState','01','未审'),('e2','GLState','02','已审')", new SqlParameter("@p0", state.ID));
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            // Line breaks and the whitespace around them are removed first, so the option list is
            // matched as one string whatever the page's indenting.
            Assert.Contains("<option value=\"\" selected=\"selected\"></option><option value=\"e1\">未审</option><option value=\"e2\">已审</option></select>", System.Text.RegularExpressions.Regex.Replace(html, "\\s*\\n\\s*", ""));
            string stateKey = System.Text.RegularExpressions.Regex.Match(html, "StateKey:'(\\w+)'").Groups[1].Value;
            string box = System.Text.RegularExpressions.Regex.Match(html, "<select name=\"(spc\\$\\w+)\"").Groups[1].Value;
            // The form ends with the box name and an equals sign: appending e2 picks that option,
            // appending nothing posts the empty choice.
            string handler = "__VIEWSTATE=&StateKey=" + stateKey + "&CtrlId=spc&" + Uri.EscapeDataString(box) + "=";
            // The empty choice adds no condition; only the code default remains.
            Assert.Equal("v.Code=N'01'", site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", handler));
            Assert.Contains("v.State=N'e2'", site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", handler + "e2"));
            // J034 too: a plan holding a value still offers the empty choice, which takes the condition out
            DBSessionFactory.getDBSession("acc1").executeNonQuery("update EAP_SearchPlanItem_Ext set BeginValue='e2' where SearchItemId=@p0", new SqlParameter("@p0", state.ID));
            html = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            // Now e2 is selected while the empty option is still listed, unselected.
            Assert.Contains("<option value=\"\"></option><option value=\"e1\">未审</option><option value=\"e2\" selected=\"selected\">已审</option></select>", System.Text.RegularExpressions.Regex.Replace(html, "\\s*\\n\\s*", ""));
            stateKey = System.Text.RegularExpressions.Regex.Match(html, "StateKey:'(\\w+)'").Groups[1].Value;
            // Posting the empty choice against the stored e2 drops the state condition, leaving
            // only the code default.
            Assert.Equal("v.Code=N'01'", site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", "__VIEWSTATE=&StateKey=" + stateKey + "&CtrlId=spc&" + Uri.EscapeDataString(box) + "="));
        }

        [Fact]
        public void J037_the_handlers_WHERE_holds_the_date_range_the_plan_stored()
        {
            // Stored before the site starts; with both values the between item becomes a >= and a
            // <= condition joined by and, each an N'' literal.
            DBSessionFactory.getDBSession("acc1").executeNonQuery("update EAP_SearchPlanItem_Ext set BeginValue='2026-03-01', EndValue='2026-03-31' where SearchItemId=@date", new SqlParameter("@date", date.ID));
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            string stateKey = System.Text.RegularExpressions.Regex.Match(html, "StateKey:'(\\w+)'").Groups[1].Value;
            Assert.Contains("v.VoucherDate>=N'2026-03-01' and v.VoucherDate<=N'2026-03-31'",
                site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", "__VIEWSTATE=&StateKey=" + stateKey + "&CtrlId=spc"));
        }

        [Fact]
        public void J035_SearchPlanManager_saves_the_shown_plan_as_the_users_default_plan()
        {
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            // The first render's view state is posted back; __EVENTTARGET spm with argument SaveAs
            // raises the plan manager's save-as, and spm%24 is spm$ encoded, so spm$planName and
            // spm$chkIsDefault carry the name and the default tick.
            string state = System.Text.RegularExpressions.Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition", "__VIEWSTATE=" + Uri.EscapeDataString(state)
                + "&__EVENTTARGET=spm&__EVENTARGUMENT=SaveAs&spm%24planName=" + Uri.EscapeDataString("我的") + "&spm%24chkIsDefault=on");
            // Read back for user 1; the saved plan must be the default, not a system plan, and
            // hold the values shown: Code 01 and an empty date.
            SearchPlanInfo mine = SearchPlanInfoBE.GetUserSearchPlanInfoByName("我的", "1", "GL_List", false, ExternalType.PC);
            Assert.True(mine.IsDefault && !mine.IsSystem);
            // Sorted before comparing, so the check does not depend on the order the plan items
            // come back in.
            Assert.Equal(new[] { "Code=01", "VoucherDate=" }, mine.SearchPlanItems.Select(i => i.SearchItem.FieldName + "=" + i.BeginValue).OrderBy(x => x));
        }

        [Fact]
        public void J035_switching_plans_keeps_the_searchs_menu_code()
        {
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            // GL01 is the Code the constructor gave the search, carried as mc in a link of the
            // page.
            Assert.Contains("&mc=GL01\"", html);
            string state = System.Text.RegularExpressions.Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            // SelectSearchPlan;<id> switches plans, here to the system plan itself; the
            // re-rendered page must still carry the menu code.
            string shown = site.Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition", "__VIEWSTATE=" + Uri.EscapeDataString(state)
                + "&__EVENTTARGET=spm&__EVENTARGUMENT=" + Uri.EscapeDataString("SelectSearchPlan;" + plan.ID));
            Assert.Contains("&mc=GL01\"", shown);
        }

        /// <summary>The shared script the page includes (web/v/s/CommonJS.js), which declares every object the page's own scripts make or call.</summary>
        private static string SharedScript(string page)
        {
            Assert.Contains("src=\"/tplus/v/s/CommonJS.js?t=", page);
            // Read from the source web folder two levels above the test binaries, not from the
            // site copy, which holds only CommonPage/SearchFilter.
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "web", "v", "s", "CommonJS.js"));
            // Each match goes through one of three alternatives, so exactly one group is non-empty
            // and joining all three gives the function name that must be declared.
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(page, "new (\\w+)\\(|(\\w+)\\.call\\(document|return (\\w+)\\("))
                Assert.Contains("function " + (m.Groups[1].Value + m.Groups[2].Value + m.Groups[3].Value) + "(", script);
            return script;
        }

        [Fact]
        public void J033_J035_J036_J037_the_panel_and_its_plan_manager_run_on_the_shared_script()
        {
            string html = SiteHost.Start(Path.Combine(dir, "site")).Send("CommonPage/SearchFilter/SearchPlan.aspx", "SearchName=GL_List&Style=Condition");
            // If the script were missing its index would be -1 and the check would fail.
            Assert.True(html.IndexOf("<div id=\"spc\"") < html.IndexOf("window['spc']=(new SearchPlanControl())"), "the panel's script follows its elements");
            string script = SharedScript(html);
            // Fragments the shared script must hold verbatim: loading the plan tree, substituting
            // the postback argument, switching plans, the four plan manager commands, the
            // synchronous POST to the WHERE handler and the body it builds from the panel's named
            // fields.
            foreach (string join in new[] { "AjaxSearchHelp.LoadPlanTreeNodes(this.SearchName, this.SearchStyle)", "this.PostBackOptionsClientString.replace(\"{eventArgument}\", argument)",
                "me.PostBack(\"SelectSearchPlan;\" + list.value)", "[[\"Save\", \"保存\"], [\"SaveAs\", \"另存\"], [\"Rename\", \"重命名\"], [\"Delete\", \"删除\"]]", "me.PostBack(same ? \"OverSave;\" + same : me.Command)",
                "x.open(\"POST\", this.SqlWhereHandler, false)", "this.DomElement.querySelectorAll(\"input[name], select[name], textarea[name]\")", "\"__VIEWSTATE=&StateKey=\" + encodeURIComponent(this.StateKey) + \"&CtrlId=\" + encodeURIComponent(this.DomElement.id)" })
                Assert.Contains(join, script);
        }

        [Fact]
        public void J034_the_report_dialogs_moves_display_style_and_links_run_on_the_shared_script()
        {
            // The report dialog needs a Report-style plan, which ReportPlan inserts.
            ReportPlan();
            string html = SiteHost.Start(Path.Combine(dir, "site")).Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report");
            // The grid's move-up button looks its handler up on window by the grid id gic plus
            // _GridMoveClickHandler; &#39; is the encoded quote.
            Assert.Contains("onclick=\"window[&#39;gic_GridMoveClickHandler&#39;](&#39;up&#39;);return false;\"", html);
            Assert.Contains("var giData = [{", html);
            string script = SharedScript(html);
            foreach (string join in new[] { "window[this.id + \"_GridMoveClickHandler\"] = SearchGridRows(grid, ", "SearchGridRows(grid, rows, \"GroupOrderNum\")", "window.giSetCellEnable.split(\";\")", "this.GridMoveClickHandler = SearchGridRows(",
                "me.DisplayStyle = me.DisplayStyleField.value = 1 - i", "ReportSearchControl.prototype.OnReadyHandler", "window.open(RptSearchEventEntry.Dialog.SearchPlanControl.FilterSetPage)",
                "if (eventName == \"ReportColumnSet\") RptSearchEventEntry.ColumnSet(RptSearchEventEntry.Dialog)", "AjaxReportHelp.GetCanMatrixFieldNameList(dialog.SearchPlanControl.SearchName)",
                "row.IsHorizontalLayout = (row.ColumnName || row.FieldName) == list.value", "grid.DrawRows = draw" })
                Assert.Contains(join, script);
        }

        /// <summary>The system report plan of GL_List, grouped by Code.</summary>
        private void ReportPlan()
        {
            // The same object is switched to Report style and inserted again; the callers then use
            // plan.ID as the report plan's ID.
            plan.SearchStyle = SearchStyle.Report;
            plan.PlanName = "报表";
            SearchPlanInfoBE.SearchPlanInfoInsert(plan);
            // Only the code item is linked to this plan, with one group row on Code marked
            // IsGroup.
            SearchPlanItemBE.SearchPlanItemInsert(new SearchPlanItem { PlanID = plan.ID.ToString(), SearchItem = code, OrderNum = 1 });
            GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = plan.ID.ToString(), ItemID = code.ID.ToString(), FieldName = "Code", GroupTitle = "编码分组", IsGroup = true });
        }

        [Fact]
        public void J034_the_group_items_and_header_filters_moved_and_ticked_in_the_dialog_are_saved_as_and_shown()
        {
            ReportPlan();
            // A second group row, on the date item with GroupOrderNum 2, so the group grid has two
            // rows to swap.
            GroupItemInfoBE.ItemGroupInfoInsert(new GroupItemInfo { PlanID = plan.ID.ToString(), ItemID = date.ID.ToString(), FieldName = "VoucherDate", GroupTitle = "日期分组", GroupOrderNum = 2 });
            // Two hidden header filters with ShowIndex 1 and 2, and a template whose only column,
            // VoucherDate, is canMatrix, so GetCanMatrixFieldNameList answers VoucherDate.
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into EAP_ReportFilterItem(idSearchPlan,FilterItemID,FieldName,DisplayName,Display,ShowIndex) values(@plan,'f1','Code','编码过滤',0,1),(@plan,'f2','Memo','备注过滤',0,2);"
                + " insert into eap_reporttemplate(id,name) values(1,'GL_List'); insert into eap_reportsolution(id,ideap_reporttemplate) values(1,1); insert into eap_reporttablecol(ideap_reportsolution,fieldName,ShowIndex,canMatrix) values(1,'VoucherDate',1,1)", new SqlParameter("@plan", plan.ID));
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report"), form = "";
            // The same call the shared script makes when the dialog lays a group across.
            IList<string> across = AjaxReportHelp.GetCanMatrixFieldNameList("GL_List");
            // the grids' rows as the page's script leaves them in their hidden fields: the second row of each moved up (the two exchange their
            // order numbers), then the date group's 小计 and the memo filter's 是否显示 ticked; 横排栏目设置's pick (the column that may go across)
            // lays its group item across (IsHorizontalLayout)
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(html, "id=\"\\w+_rows\" name=\"(\\w+)\" value=\"([^\"]*)\""))
            {
                // tongGrid is the group grid; the other _rows field is the header filter grid,
                // which orders by ShowIndex and ticks Display.
                bool groups = m.Groups[1].Value == "tongGrid";
                string order = groups ? "GroupOrderNum" : "ShowIndex", tick = groups ? "IsSum" : "Display";
                // Group rows come from the script variable giData, filter rows from the
                // HTML-encoded hidden value.
                Newtonsoft.Json.Linq.JArray rows = Newtonsoft.Json.Linq.JArray.Parse(groups ? System.Text.RegularExpressions.Regex.Match(html, "var giData = (.*);").Groups[1].Value : System.Web.HttpUtility.HtmlDecode(m.Groups[2].Value));
                // Swaps the order values of the first two rows; for the filters, Code's ShowIndex
                // 1 and Memo's 2 become 2 and 1.
                Newtonsoft.Json.Linq.JToken first = rows[0], second = rows[1], n = first[order];
                first[order] = second[order];
                second[order] = n;
                // The cast makes the ternary's two branches one type: IsSum gets true, Display the
                // number 1.
                second[tick] = groups ? (Newtonsoft.Json.Linq.JToken)true : 1;
                // Every group row is laid across when its ColumnName, or FieldName if that is
                // empty, is in the list; this follows the script line row.IsHorizontalLayout =
                // (row.ColumnName || row.FieldName) == ... checked earlier.
                if (groups) foreach (Newtonsoft.Json.Linq.JToken row in rows) row["IsHorizontalLayout"] = across.Contains(string.IsNullOrEmpty((string)row["ColumnName"]) ? (string)row["FieldName"] : (string)row["ColumnName"]);
                // Rows are posted in their new order, second first, under the hidden field's own
                // name.
                form += "&" + m.Groups[1].Value + "=" + Uri.EscapeDataString(new Newtonsoft.Json.Linq.JArray(second, first).ToString());
            }
            // Save-as under a new name with no default tick; both grid fields ride in the same
            // form.
            string answer = site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report", "__VIEWSTATE=" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value)
                + "&__EVENTTARGET=spm&__EVENTARGUMENT=SaveAs&spm%24planName=" + Uri.EscapeDataString("我的分组") + form);
            string mine = SearchPlanInfoBE.GetUserSearchPlanInfoByName("我的分组", "1", "GL_List", false, ExternalType.PC).ID.ToString();
            // The date group now comes first with IsSum and IsHorizontalLayout true; the code
            // group has both false.
            Assert.Equal(new[] { "日期分组 True True", "编码分组 False False" }, GroupItemInfoBE.GetPlanItemGroupInfoListByPlanId(mine).Select(g => g.GroupTitle + " " + g.IsSum + " " + g.IsHorizontalLayout));
            // group_concat over the ShowIndex-ordered subquery gives the filters in saved order:
            // memo shown (1), then code hidden (0).
            Assert.Equal("备注过滤 1,编码过滤 0", DBSessionFactory.getDBSession("acc1").findDataTable("select group_concat(DisplayName||' '||Display) from (select * from EAP_ReportFilterItem where idSearchPlan=@plan order by ShowIndex)", new SqlParameter("@plan", mine)).Rows[0][0]);
            string shown = System.Text.RegularExpressions.Regex.Match(answer, "var giData = (.*);").Groups[1].Value;
            // The first test also catches a missing date group, since IndexOf -1 would pass the
            // ordering comparison alone.
            Assert.True(shown.IndexOf("日期分组") >= 0 && shown.IndexOf("日期分组") < shown.IndexOf("编码分组"), "the answer shows the saved group rows in their order");
        }

        [Fact]
        public void J034_ReportSearchControl_shows_the_report_query_dialog()
        {
            ReportPlan();
            // Direct search is set on the template, and there are two solutions: one with no plan
            // and style 0, one tied to the plan with style 1; the asserts expect the plan's style
            // 1.
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into eap_reporttemplate(id,name,IsDirectSearch) values(1,'GL_List',1);"
                + " insert into eap_reportsolution(id,ideap_reporttemplate,idSearchPlan,DisplayStyle) values(1,1,null,0),(2,1,@plan,1);"
                + " insert into eap_reporttablecol(ideap_reportsolution,fieldName,title,ShowIndex,canMatrix) values(1,'v.Code','编码',1,1);"
                + " insert into EAP_ReportFilterItem(idSearchPlan,FilterItemID,FieldName,DisplayName,Display,ShowIndex) values(@plan,'f1','Code','编码过滤',0,1)", new SqlParameter("@plan", plan.ID));
            string html = SiteHost.Start(Path.Combine(dir, "site")).Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report");
            Assert.Contains("PlanId:'" + plan.ID + "'", html);
            Assert.Contains("编码分组", html);
            Assert.Contains("<td>编码过滤</td>", html);
            Assert.Contains("].DisplayStyle = 1;", html);
            // The template's one column is canMatrix, and the page marks the horizontal layout
            // column as shown.
            Assert.Contains("IsShowHorizontalLayoutColumn=\"True\"", html);
            // The NoSearch box is expected checked with this data.
            Assert.Matches("checked=\"checked\" id=\"\\w+_NoSearch\"", html);
            // the header filter's width: a whole number of at most 4 characters (016's column), handed to the shared script that draws its box
            Assert.Matches("<input type=\"text\" data-field=\"Width\" id=\"\\w+_Width\" maxlength=\"4\"", html);
            // The Width column's settings as JSON once decoded: an editable text box of at most 4
            // characters holding Int32.
            Assert.Contains("{\"Field\":\"Width\",\"Type\":\"TextBox\",\"ReadOnly\":false,\"MaxLength\":4,\"DataType\":\"System.Int32\"}", System.Web.HttpUtility.HtmlDecode(html));
            Assert.Contains("if (c.MaxLength) box.maxLength = c.MaxLength;", SharedScript(html));
            // In an Int32 text box a non-digit entry is undone by restoring the row's value, or an
            // empty box when that is null.
            Assert.Contains("if (box.type == \"text\" && c.DataType == \"System.Int32\" && !/^\\d+$/.test(box.value)) { box.value = row[c.Field] == null ? \"\" : row[c.Field]; return; }", SharedScript(html));
        }

        [Fact]
        public void Saving_the_report_plan_keeps_its_display_style_and_the_direct_search_choice()
        {
            ReportPlan();
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report");
            Assert.Contains("].DisplayStyle = 0;", html);
            string state = System.Text.RegularExpressions.Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value;
            // This post carries __EVENTVALIDATION too; the NoSearch box's full name is scraped
            // because only its ending is known.
            string validation = System.Text.RegularExpressions.Regex.Match(html, "id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value;
            string noSearch = System.Text.RegularExpressions.Regex.Match(html, "name=\"([^\"]*NoSearch)\"").Groups[1].Value;
            // Saves a default plan with rpo$displayStyleValue 1 and NoSearch on; the next GET must
            // show that plan, style 1 and the box checked.
            site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report", "__VIEWSTATE=" + Uri.EscapeDataString(state) + "&__EVENTVALIDATION=" + Uri.EscapeDataString(validation) + "&__EVENTTARGET=spm&__EVENTARGUMENT=SaveAs"
                + "&spm%24planName=" + Uri.EscapeDataString("我的报表") + "&spm%24chkIsDefault=on&rpo%24displayStyleValue=1&" + Uri.EscapeDataString(noSearch) + "=on");
            html = site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report");
            Assert.Contains("PlanId:'" + SearchPlanInfoBE.GetUserSearchPlanInfoByName("我的报表", "1", "GL_List", false, ExternalType.PC).ID + "'", html);
            Assert.Contains("].DisplayStyle = 1;", html);
            Assert.Matches("checked=\"checked\" id=\"\\w+_NoSearch\"", html);
        }

        [Fact]
        public void J034_more_conditions_opens_the_filter_set_page_whose_items_and_order_the_panel_then_shows()
        {
            // A third, text item with its 01 default cleared; made before ReportPlan, so the
            // report plan's filter set page lists it.
            SearchItem memo = Item(plan.SearchInfo, "Memo", "备注", ControlType.TextBox, false);
            DBSessionFactory.getDBSession("acc1").executeNonQuery("update EAP_SearchItem_Ext set BeginDefault='' where Id=@memo", new SqlParameter("@memo", memo.ID));
            ReportPlan();
            SiteHost site = SiteHost.Start(Path.Combine(dir, "site"));
            string html = site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report");
            // The panel's script holds the filter set page with the plan id in its query.
            Assert.Contains("FilterSetPage:\"/tplus/CommonPage/SearchFilter/RefFilterSet.aspx?planId=" + plan.ID, html);
            string page = site.Send("CommonPage/SearchFilter/RefFilterSet.aspx", "planId=" + plan.ID);
            // Read from the items_rows hidden field as HTML-encoded JSON; only code is visible,
            // being the only item ReportPlan links to the plan.
            Newtonsoft.Json.Linq.JArray rows = Newtonsoft.Json.Linq.JArray.Parse(System.Web.HttpUtility.HtmlDecode(System.Text.RegularExpressions.Regex.Match(page, "name=\"items_rows\"[^>]* value=\"([^\"]*)\"").Groups[1].Value));
            Assert.Equal(new[] { "编码 True", "日期 False", "备注 False" }, rows.Select(r => r["Title"] + " " + r["Visible"]));
            // as the page's script leaves the rows: 备注 ticked and moved to the top, 编码 under it, 日期 not ticked
            rows[2]["Visible"] = true;
            rows[2]["OrderNum"] = 1;
            rows[0]["OrderNum"] = 2;
            rows[1]["OrderNum"] = 3;
            // btnOk with its caption submits the page.
            string answer = site.Send("CommonPage/SearchFilter/RefFilterSet.aspx", "planId=" + plan.ID, "__VIEWSTATE=" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(page, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value)
                + "&__EVENTVALIDATION=" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(page, "id=\"__EVENTVALIDATION\" value=\"([^\"]*)\"").Groups[1].Value)
                + "&btnOk=" + Uri.EscapeDataString("确定") + "&items_rows=" + Uri.EscapeDataString(new Newtonsoft.Json.Linq.JArray(rows[2], rows[0], rows[1]).ToString()));
            // The answer's script calls FilterSetDone with a cache id, which the next post hands
            // to the panel as the script would.
            string cacheId = System.Text.RegularExpressions.Regex.Match(answer, "FilterSetDone\\('(\\w+)'\\)").Groups[1].Value;
            Assert.NotEqual("", cacheId);
            // the page's FilterSetDone: the id in the opener's <panel>$filterSetCacheId, the opener's form posted (with the panel's own box)
            string shown = site.Send("CommonPage/SearchFilter/ReportSearch.aspx", "SearchName=GL_List&Style=Report", "__VIEWSTATE=" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(html, "id=\"__VIEWSTATE\" value=\"([^\"]*)\"").Groups[1].Value)
                + "&spc%24filterSetCacheId=" + cacheId + "&" + Uri.EscapeDataString(System.Text.RegularExpressions.Regex.Match(html, "name=\"(spc\\$fc\\d+c)\"").Groups[1].Value) + "=01");
            // FilterControls entries follow the saved order, memo before code; a missing memo
            // gives -1 and fails.
            Assert.True(shown.IndexOf("FilterControls[\"Memo\"]") > 0 && shown.IndexOf("FilterControls[\"Memo\"]") < shown.IndexOf("FilterControls[\"Code\"]"), "the panel shows 备注, then 编码");
            // Date was left unticked, so it has no control.
            Assert.DoesNotContain("FilterControls[\"VoucherDate\"]", shown);
            // the new box starts empty (its default), not with the value of the box that stood in its place
            string stateKey = System.Text.RegularExpressions.Regex.Match(shown, "StateKey:'(\\w+)'").Groups[1].Value;
            // Although 01 was posted in the box that stood first, the WHERE holds only the code
            // default.
            Assert.Equal("v.Code=N'01'", site.Send("CommonPage/SearchFilter/SearchSqlWhereHandler.aspx", "", "__VIEWSTATE=&StateKey=" + stateKey + "&CtrlId=spc"));
        }

        [Fact]
        public void J036_GetSqlWhere_keeps_the_WHERE_under_a_key_LoadPlanTreeNodes_lists_the_plans()
        {
            // The code item gets 0'1 in B; the date item gets values in both B and E.
            string key = AjaxSearchHelp.GetSqlWhere(new SearchClientData { PlanId = plan.ID.ToString(), SearchItemValues = new List<SearchItemValue> {
                new SearchItemValue { itemID = code.ID.ToString(), B = "0'1" }, new SearchItemValue { itemID = date.ID.ToString(), B = "2026-03-01", E = "2026-03-31" } } });
            Assert.StartsWith("searchsql_", key);
            // Kept in the memory cache under SearchSqlKey: the quote doubled, the date as a >= and
            // <= pair, all joined by and.
            Assert.Equal("v.Code=N'0''1' and v.VoucherDate>=N'2026-03-01' and v.VoucherDate<=N'2026-03-31'", CacheManager.getMemoryCache(SearchCacheKey.SearchSqlKey)[key]);
            List<TreeNodeInfo> nodes = AjaxSearchHelp.LoadPlanTreeNodes("GL_List", "Condition");
            // The plan tree has two top nodes, public plans first, then personal plans.
            Assert.Equal(new[] { "PublicPlan", "PersonPlan" }, nodes.Select(n => n.Value));
            // Code and Name share parent p1; Amount has none.
            DBSessionFactory.getDBSession("acc1").executeNonQuery("insert into eap_reporttemplate(id,name) values(1,'GL_Report'); insert into eap_reportsolution(id,ideap_reporttemplate) values(1,1);"
                + " insert into eap_reporttablecol(ideap_reportsolution,fieldName,idparent,ShowIndex) values(1,'Code','p1',1),(1,'Name','p1',2),(1,'Amount',null,3)");
            // Given Code, the answer is every field under Code's parent, each quoted and followed
            // by a comma, the last included; Amount is left out.
            Assert.Equal("'Code','Name',", AjaxReportHelp.GetAllFieldNames("Code", "GL_Report"));
        }
    }
}
