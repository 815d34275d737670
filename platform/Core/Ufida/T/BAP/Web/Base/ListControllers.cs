using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls.Grid;
using LControl = Lanmeria.EAP.TSystem.Web.UI.Control;

// The BAP template controllers of list and card pages, plainest form: the page's grid, toolbar and paging; an Ajax
// action names a method marked [AjaxAction] of the controller, which gets the request data and sets the response.
namespace Ufida.T.BAP.Base
{
    /// <summary>The service of a template page's entity.</summary>
    public interface IEntityService<T>
    {
    }
}

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    /// <summary>Marks a controller method that answers the page's Ajax action of its name.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AjaxActionAttribute : System.Attribute
    {
    }

    /// <summary>The answer of an Ajax action.</summary>
    public partial class ResponseData : AjaxResponseData
    {
    }
}

namespace Ufida.T.BAP.Web.Base.Attribute
{
    /// <summary>A controller field filled from the page's query string.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class QueryStringAttribute : System.Attribute
    {
        public QueryStringAttribute(string name) { Name = name; }

        public string Name { get; private set; }
    }
}

namespace Ufida.T.BAP.Web.Base
{
    /// <summary>The request a controller runs in.</summary>
    public class ControllerContext
    {
        public string Name { get; set; }
        public UserInfo User { get { return TPContext.Current.User; } }
    }

    /// <summary>A node of a page's tree.</summary>
    public partial class TreeNodeInfo
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string ParentID { get; set; }
        public string Value { get; set; }
        public string Text { get; set; }
        public bool IsLeaf { get; set; }
        public bool HasChild { get; set; }
        public int Level { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>A page with a tree beside its grid.</summary>
    public interface ITree
    {
        IList<TreeNodeInfo> GetData(object value, int level);

        /// <summary>Deletes the node of the value and level given.</summary>
        void Delete(object value, int level);

        string RootName { get; }

        bool Visible { get; }

        /// <summary>The rows of the node clicked (the page posts its value and paging).</summary>
        Ufida.T.BAP.Web.Base.AjaxAction.ResponseData AjaxClickEvent(Dictionary<string, object> data);
    }

    /// <summary>A toolbar button of a page with its own toolbar.</summary>
    public partial class ToolbarItemInfo
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string ShortKey { get; set; }
        public bool Enable { get; set; }
        public bool Visible { get; set; }
        public bool HasEvent { get; set; }
    }

    /// <summary>The base of the template pages: the page's request, user, session and Ajax actions.</summary>
    public abstract class TemplateControllerBase<TService, TDTO> : ControllerBase
    {
        /// <summary>The page's function is the menu its URL names (MenuCode).</summary>
        protected TemplateControllerBase()
        {
            MenuCode = BusinessCode = GetQueryString("MenuCode");
            Init(new ControllerContext { Name = GetType().Name });
        }

        public virtual TService EntityService { get { return Ufida.T.EAP.Aop.ServiceFactory.getService<TService>(); } }

        public UiFunction UiFunction { get; set; } = new UiFunction();

        public Ufida.T.BAP.Base.ClientContext ClientContext { get; set; }

        public string ColumnSetName { get; set; }

        public bool HasHelpLink { get; set; }

        public bool IsKeepExecuting { get; set; } = true;

        public string MenuCode { get; set; }

        public string BusinessCode { get; set; }

        protected virtual string PageTitle { get { return null; } }

        public virtual string MenuTitle { get { return PageTitle; } }

        protected UserInfo UserInfo { get { return TPContext.Current.User; } }

        protected Ufida.T.BAP.Base.BusinessContext BusinessContext { get { return Ufida.T.BAP.Base.BusinessContext.Current; } }

        /// <summary>The account's options (as the older callers ask for them).</summary>
        protected Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo AccountInfo { get { return Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>(); } }

        protected HttpSessionState Session { get { return HttpContext.Current == null ? null : HttpContext.Current.Session; } }

        protected HttpResponse Response { get { return HttpContext.Current.Response; } }

        protected string RawUrl { get { return HttpContext.Current == null ? "" : HttpContext.Current.Request.RawUrl; } }

        protected string RequestUrl { get { return RawUrl; } }

        protected string GetQueryString(string name) { return HttpContext.Current == null ? null : HttpContext.Current.Request.QueryString[name]; }

        protected virtual void Init(ControllerContext context) { }

        protected virtual void CollectControls(Dictionary<string, LControl> viewControls) { }

        protected override void CollectViewControls() { CollectControls(GetViewControls<LControl>()); }

        /// <summary>The view's toolbar of the page's functions, then its scripts.</summary>
        protected override void SaveStateToView()
        {
            View.Show(new UiFunctionToolbar(UiFunction));
            base.SaveStateToView();
        }

        protected virtual void InitAjaxProcess(Dictionary<string, object> data) { }

        protected virtual void SetRegisterClientObjectParam(Dictionary<string, string> param) { }

        protected virtual void RegisterEvent() { }

        protected virtual void BeforeProcessEnd() { }

        /// <summary>Runs the [AjaxAction] method the action names, else the controller's own action (its answer's data and information).</summary>
        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            InitAjaxProcess(ctx.RequestData);
            System.Reflection.MethodInfo m = GetType().GetMethod(Action ?? "");
            if (m != null && m.IsDefined(typeof(AjaxActionAttribute), true)) m.Invoke(this, new object[] { ctx });
            else
            {
                ResponseData data = ExecuteAjaxActionInternal(Action, ctx.RequestData);
                if (data != null)
                {
                    ctx.ResponseData.Data = data.Data;
                    foreach (KeyValuePair<string, object> i in data.Infomation) ctx.ResponseData.Infomation[i.Key] = i.Value;
                }
                else base.ExecuteAjaxAction(ctx);
            }
            BeforeProcessEnd();
        }

        public virtual ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data) { return null; }
    }

    /// <summary>A list page: a grid of the rows FindPage gives, a page at a time.</summary>
    public abstract partial class ReadonlyListController<TService, TDTO> : TemplateControllerBase<TService, TDTO>
    {
        public TongGrid Grid { get; set; } = new TongGrid();

        public int PageIndex;

        public int PageSize = 20;

        public int TotalCount;

        public int TotalPage;

        public string SearchName { get; set; }

        public string WhereCondition { get; set; }

        public string SearchSql { get; set; }

        public string DefaultWhereSql { get; set; }

        public Ufida.T.BAP.Web.Manager.SearchControlManager SearchManager { get; set; }

        public object SearchControl { get; set; }

        /// <summary>The search bar's button (shown when the page gives it a text).</summary>
        public Lanmeria.EAP.TSystem.Web.UI.WebControls.Button SearchButton { get; set; } = new Lanmeria.EAP.TSystem.Web.UI.WebControls.Button { ID = "SearchButton" };

        protected void AddStyleFile(string file) { }

        /// <summary>A line of the page's head (a title and its value above the grid).</summary>
        protected void AddHeader(string title, string value)
        {
            View.Show(new System.Web.UI.LiteralControl("<div class=\"header\">" + HttpUtility.HtmlEncode(title) + " " + HttpUtility.HtmlEncode(value) + "</div>"));
        }

        protected virtual Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit GridHeight { get { return Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Empty; } }

        protected virtual int TreeSideWidth { get { return 200; } }

        /// <summary>A page (PageIndex from 0, PageSize) of the entity service's rows, by its FindPage (pages from 1); a service without one: no rows.</summary>
        public virtual UFTable FindPage(string selectedFields, string whereOql)
        {
            System.Reflection.MethodInfo find = typeof(TService).GetMethod("FindPage", new[] { typeof(int).MakeByRefType(), typeof(int).MakeByRefType(), typeof(string), typeof(int), typeof(int), typeof(string), typeof(string) });
            if (find == null) return new UFTable();
            object[] args = { 0, 0, whereOql, PageIndex + 1, PageSize, selectedFields, null };
            UFTable table = (UFTable)find.Invoke(EntityService, args);
            TotalCount = (int)args[0];
            TotalPage = (int)args[1];
            return table;
        }

        /// <summary>The list's rows (action LoadDataAction): the page the request names (PageIndex from 0, PageSize) of FindPage over the page's search condition;
        /// the answer's paging is the count FindPage set where the rows carry none. A list that is an ITree answers a click on its tree (action AjaxClickEvent).</summary>
        public override ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            if (action == "AjaxClickEvent" && this is ITree) return ((ITree)this).AjaxClickEvent(data);
            if (action != "LoadDataAction") return base.ExecuteAjaxActionInternal(action, data);
            PageIndex = data.ContainsKey("PageIndex") ? Convert.ToInt32(data["PageIndex"]) : 0;
            if (data.ContainsKey("PageSize")) PageSize = Convert.ToInt32(data["PageSize"]);
            string condition = (string.IsNullOrEmpty(SearchSql) ? "1=1" : SearchSql) + DefaultWhereSql;
            // the signed-in user's field that holds the list's condition while its page is found (037's log list reads it there)
            if (UserInfo != null) ((Ufida.T.EAP.Domains.DTO)UserInfo).SetDynamicFieldValue("BA016F27-07A9-4441-8602-EFF9FAB997CE", condition);
            UFTable rows = FindPage(string.Empty, condition);
            if (rows != null && rows.PagePara.TotalCount == 0) rows.PagePara = new PagePara { TotalCount = TotalCount, TotalPageNum = TotalPage };
            return new ResponseData { Data = rows };
        }

        protected virtual UFTable GetGridData() { return FindPage(string.Empty, WhereCondition ?? string.Empty); }

        protected virtual UFTable GetExportData(string selectFields, string whereOql) { return FindPage(selectFields, whereOql); }

        protected virtual void InitGrid() { }

        protected virtual void InitColumnSet() { }

        protected virtual void InitSearchSql() { }

        protected virtual void RenderPagingControl() { }

        public virtual void SetPageSize() { }

        public virtual void UpdatePageSize() { }

        public virtual void ProcessPeriodCarry() { }

        /// <summary>The list's grid and its columns (a list that makes none gets its column set's, else its rows' once its first page is loaded), and the tree of a list that is an ITree.</summary>
        protected override void InitControl()
        {
            InitGrid();
            InitColumnSet();
            if (Grid.Columns.Count == 0) AddColumns();
            if (this is ITree && ((ITree)this).Visible) View.Show(new System.Web.UI.LiteralControl(Tree((ITree)this)));
        }

        /// <summary>The list's toolbar: the functions of its menu (MenuCode, EAP_FunctionAuth in tabindex order) that the user holds, with their titles.</summary>
        protected override void InitFunction()
        {
            if (string.IsNullOrEmpty(MenuCode)) return;
            Ufida.T.EAP.Privilege.Interface.IOperationAuthService auth = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IOperationAuthService>();
            foreach (System.Data.DataRow f in Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select name, title from EAP_FunctionAuth where menucode=@m order by tabindex, id",
                new System.Data.SqlClient.SqlParameter("@m", MenuCode)).Rows)
            {
                string name = Convert.ToString(f["name"]);
                if (!auth.IsHasAuth(string.Empty, MenuCode, name)) continue;
                UiFunction.States[name] = FunctionState.Show;
                if (!(f["title"] is DBNull)) UiFunction.Titles[name] = Convert.ToString(f["title"]);
            }
        }

        /// <summary>The columns of the list's column set where one is stored (eap_ColumnSetSolution named ColumnSetName, else the list's type name: its Eap_ColumnSet rows, Field and Caption).</summary>
        private void AddColumns()
        {
            System.Data.DataTable set = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select c.Field, c.Caption from Eap_ColumnSet c join eap_ColumnSetSolution s on s.ID=c.SolutionID where s.Name=@n order by c.ID",
                new System.Data.SqlClient.SqlParameter("@n", ColumnSetName ?? GetType().Name));
            foreach (System.Data.DataRow c in set.Rows) Grid.AddColumn(new TongColumn(Convert.ToString(c["Field"]), Convert.ToString(c["Caption"])));
        }

        /// <summary>
        /// The grid's first page: the rows its load (its LoadDataAction, else the LoadAction it declares) answers on page 0, handed the values the page
        /// was opened with: its query string and the value each of its controls shows, under the control's id as the load names it (yearList: Year,
        /// startDate: StartDate; an empty value is none). A grid without columns gets one per field of the rows. A load that fails leaves the grid
        /// without rows (the page's own load shows the error).
        /// </summary>
        private void LoadFirstPage()
        {
            AjaxActionContext ctx = new AjaxActionContext { RequestData = { ["PageIndex"] = 0, ["PageSize"] = PageSize } };
            foreach (KeyValuePair<string, LControl> c in GetViewControls<LControl>())
            {
                object value;
                if (c.Value is Ufida.T.EAP.WebControls.DateDropDown) value = (object)((Ufida.T.EAP.WebControls.DateDropDown)c.Value).Date;
                else if (c.Value is Lanmeria.EAP.TSystem.Web.UI.WebControls.ListControl) value = ((Lanmeria.EAP.TSystem.Web.UI.WebControls.ListControl)c.Value).SelectedValue;
                else if (c.Value is Ufida.T.EAP.WebControls.ValueBox) value = ((Ufida.T.EAP.WebControls.ValueBox)c.Value).Value;
                else if (c.Value is Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox) value = ((Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox)c.Value).Text;
                else continue;
                string id = c.Key.EndsWith("List") && c.Key.Length > 4 ? c.Key.Substring(0, c.Key.Length - 4) : c.Key;
                ctx.RequestData[char.ToUpper(id[0]) + id.Substring(1)] = value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd") : string.IsNullOrEmpty(Convert.ToString(value)) ? null : value;
            }
            if (HttpContext.Current != null) foreach (string key in HttpContext.Current.Request.QueryString.AllKeys) if (key != null) ctx.RequestData[key] = HttpContext.Current.Request.QueryString[key];
            string action = Action;
            Action = GetType().GetMethod("LoadDataAction") == null && GetType().GetMethod("LoadAction") != null ? "LoadAction" : "LoadDataAction";
            try { ExecuteAjaxAction(ctx); }
            catch (Exception e) { Ufida.T.EAP.Logging.LogManager.AddLog("the list's load gave no rows: " + (e.InnerException ?? e).Message); }
            finally { Action = action; }
            System.Data.DataTable rows = (ctx.ResponseData.Data is UFTable ? ((UFTable)ctx.ResponseData.Data).DataTable : ctx.ResponseData.Data) as System.Data.DataTable;
            if (rows == null) return;
            if (Grid.Columns.Count == 0) foreach (System.Data.DataColumn c in rows.Columns) Grid.AddColumn(new TongColumn(c.ColumnName, c.ColumnName));
            Grid.DataSource = rows;
        }

        /// <summary>The tree side of the list: its root (RootName, value "root") and the nodes GetData gives under each node that is not a leaf.</summary>
        private string Tree(ITree tree)
        {
            return "<div id=\"tree-side\" style=\"width:" + TreeSideWidth + "px\"><ul><li data-value=\"root\">" + HttpUtility.HtmlEncode(tree.RootName) + Nodes(tree, "root", 0) + "</li></ul></div>";
        }

        private static string Nodes(ITree tree, object value, int level)
        {
            System.Text.StringBuilder html = new System.Text.StringBuilder();
            foreach (TreeNodeInfo node in tree.GetData(value, level) ?? new List<TreeNodeInfo>())
                html.Append("<li data-value=\"" + HttpUtility.HtmlAttributeEncode(node.Value) + "\">" + HttpUtility.HtmlEncode(node.Text) + (node.IsLeaf ? "" : Nodes(tree, node.Value, level + 1)) + "</li>");
            return html.Length == 0 ? "" : "<ul>" + html + "</ul>";
        }

        /// <summary>A node of the list's tree deleted (action DeleteNodeAction: the node's Value and Level), by the tree's Delete.</summary>
        [AjaxAction]
        public void DeleteNodeAction(AjaxActionContext ctx)
        {
            ((ITree)this).Delete(ctx.RequestData["Value"], Convert.ToInt32(ctx.RequestData["Level"]));
        }

        /// <summary>The list's view: its search button and its grid (its first page; the page's script loads others, LoadDataAction).</summary>
        protected override void SaveStateToView()
        {
            if (Grid.Parent == null) LoadFirstPage();
            base.SaveStateToView();
            if (SearchButton.Parent == null && SearchButton.Text.Length > 0) View.Show(SearchButton);
            if (Grid.Parent == null) View.Show(Grid);
        }
    }

    /// <summary>A page built on one entity (card and list pieces), as the list pages.</summary>
    public abstract class GenericTemplateControllerBase<TService, TDTO> : ReadonlyListController<TService, TDTO>
    {
    }
}

namespace Ufida.T.BAP.Web
{
    /// <summary>A toolbar made of the items a controller adds.</summary>
    public partial class CustomItemUiFunction : Ufida.T.BAP.Web.Base.UiFunction
    {
        public List<Ufida.T.BAP.Web.Base.ToolbarItemInfo> Items { get; } = new List<Ufida.T.BAP.Web.Base.ToolbarItemInfo>();

        public void AddItem(Ufida.T.BAP.Web.Base.ToolbarItemInfo item) { Items.Add(item); }

        /// <summary>The items as the page's toolbar script takes them: a JSON array of their ids, texts, short keys and states.</summary>
        public string GetScript() { return Newtonsoft.Json.JsonConvert.SerializeObject(Items); }
    }
}

namespace Ufida.T.BAP.Web.BaseInfo.List
{
    /// <summary>A list of base archives: the list page with delete and find-by-id.</summary>
    public abstract class BaseInfoListController<TService, TDTO> : Ufida.T.BAP.Web.Base.ReadonlyListController<TService, TDTO>
    {
        /// <summary>The row of the id, by the list's service's FindById (a service without one: none).</summary>
        public virtual TDTO FindById(object id)
        {
            System.Reflection.MethodInfo find = typeof(TService).GetMethod("FindById", new[] { typeof(object) });
            return find == null ? default(TDTO) : (TDTO)find.Invoke(EntityService, new[] { id });
        }

        /// <summary>Deletes the row by the list's service's Delete (a service without one: nothing).</summary>
        public virtual void Delete(TDTO dto)
        {
            System.Reflection.MethodInfo delete = typeof(TService).GetMethod("Delete", new[] { typeof(TDTO) });
            if (delete != null) delete.Invoke(EntityService, new object[] { dto });
        }

        /// <summary>The list's delete (action DeleteAction): each row chosen (IDs, an array of ids) found by FindById and handed to Delete.</summary>
        [Ufida.T.BAP.Web.Base.AjaxAction.AjaxAction]
        public void DeleteAction(Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext ctx)
        {
            foreach (Newtonsoft.Json.Linq.JToken id in Newtonsoft.Json.Linq.JArray.FromObject(ctx.RequestData["IDs"]))
            {
                TDTO dto = FindById(id.ToString());
                if (dto != null) Delete(dto);
            }
        }

        /// <summary>A list with its own Delete: a tick on each row of its grid (for its Delete and the lists' own buttons), and the toolbar's Delete posts DeleteAction with the rows ticked
        /// (those the grid shows then), then opens the list again.</summary>
        protected override void SaveStateToView()
        {
            if (View.Form != null && GetType().GetMethod("Delete", new[] { typeof(TDTO) }).DeclaringType != typeof(BaseInfoListController<TService, TDTO>))
                JsRender.Add("window.addEventListener('load', function () { var del = document.getElementById('Delete'), rows = document.querySelectorAll('tr[data-id]');"
                    + " for (var i = 0; i < rows.length; i++) { var td = document.createElement('td'); td.innerHTML = '<input type=\"checkbox\" />'; rows[i].insertBefore(td, rows[i].firstChild); }"
                    + " if (rows.length) rows[0].parentNode.rows[0].insertBefore(document.createElement('th'), rows[0].parentNode.rows[0].firstChild);"
                    + " if (del) del.onclick = function () { var ids = []; rows = document.querySelectorAll('tr[data-id]'); for (var i = 0; i < rows.length; i++) if (rows[i].firstChild.firstChild.checked) ids.push(rows[i].getAttribute('data-id')); if (!ids.length) return;"
                    + " var x = new XMLHttpRequest(); x.open('POST', " + Newtonsoft.Json.JsonConvert.SerializeObject(System.Web.VirtualPathUtility.ToAbsolute("~/ajaxaction/" + GetType().FullName + "," + GetType().Assembly.GetName().Name + ".ashx") + "?action=DeleteAction")
                    + ", false); x.send(JSON.stringify({ IDs: ids })); var r = JSON.parse(x.responseText); if (r.error) alert(r.error.Message); location.reload(); }; });");
            base.SaveStateToView();
        }
    }
}

namespace Ufida.T.BAP.Web.Voucher.VoucherList
{
    /// <summary>A list of vouchers, as the list pages.</summary>
    public abstract class VoucherListController<TService, TDTO> : Ufida.T.BAP.Web.Base.ReadonlyListController<TService, TDTO>
    {
    }
}
