using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.ErrorInfo;

// The BAP web page framework, plainest form: a page (TongPage) holds a controller; the controller builds its view in
// fixed steps, answers the page's Ajax actions by name, and exposes [AjaxMethod]s that the AjaxPro handler calls.
namespace Ufida.T.BAP.Web.Base.Attribute
{
    /// <summary>Names the client-side object of a controller.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ClientObjectAttribute : System.Attribute
    {
        public ClientObjectAttribute(string clientObject) { ClientObject = clientObject; }

        public string ClientObject { get; private set; }
    }

    /// <summary>A controller field kept in a hidden field of the page.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class HiddenFieldAttribute : System.Attribute
    {
    }
}

namespace Ufida.T.BAP.Web.Base.AjaxAction
{
    /// <summary>An Ajax action's request and response.</summary>
    public class AjaxActionContext
    {
        public Dictionary<string, object> RequestData { get; set; } = new Dictionary<string, object>();
        public AjaxResponseData ResponseData { get; set; } = new AjaxResponseData();
    }

    public partial class AjaxResponseData
    {
        public object Data { get; set; }
    }

    /// <summary>A named action of a page.</summary>
    public interface IAjaxAction
    {
        void Execute(AjaxActionContext ctx);
    }

    public class AjaxActionDictionary : Dictionary<string, IAjaxAction>
    {
        public void AddAction(string name, IAjaxAction action) { this[name] = action; }
    }

    /// <summary>A controller that has its own Ajax actions.</summary>
    public interface IAjaxable
    {
        AjaxActionDictionary GetAjaxActionDictionary();
    }
}

namespace Ufida.T.BAP.Web.Base
{
    public enum FunctionState { Show, Hide, Disable, Normal, Invisible, Lost, Available }

    /// <summary>The page's toolbar functions and their states.</summary>
    public class UiFunction
    {
        public Dictionary<string, FunctionState> States { get; } = new Dictionary<string, FunctionState>();

        /// <summary>The functions' titles on the toolbar (a function without one shows its name).</summary>
        public Dictionary<string, string> Titles { get; } = new Dictionary<string, string>();

        /// <summary>Changes the state of the functions named that the toolbar holds; a function it does not hold stays off it.</summary>
        public void SetFunction(string names, FunctionState state)
        {
            foreach (string name in names.Split(',')) if (States.ContainsKey(name)) States[name] = state;
        }
    }

    /// <summary>The page a controller renders into (served: the template view of platform/BAPWeb).</summary>
    public class TongPage : Lanmeria.EAP.TSystem.Web.UI.Page
    {
        /// <summary>Shows the control in the page's form (a page that is not served has none).</summary>
        public void Show(Control control)
        {
            if (Form != null) Form.Controls.Add(control);
        }
    }

    /// <summary>The page's toolbar: a button for each function shown (the items added, then the functions given a state), disabled where the function is.</summary>
    public class UiFunctionToolbar : Control
    {
        private readonly UiFunction function;

        public UiFunctionToolbar(UiFunction function) { this.function = function; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div id=\"toolbar\">");
            Ufida.T.BAP.Web.CustomItemUiFunction custom = function as Ufida.T.BAP.Web.CustomItemUiFunction;
            if (custom != null) foreach (ToolbarItemInfo item in custom.Items) if (item.Visible) Button(writer, item.Id, item.Text, item.Enable);
            foreach (KeyValuePair<string, FunctionState> state in function.States)
                if (state.Value != FunctionState.Hide && state.Value != FunctionState.Invisible) Button(writer, state.Key, function.Titles.ContainsKey(state.Key) ? function.Titles[state.Key] : state.Key, state.Value != FunctionState.Disable && state.Value != FunctionState.Lost);
            writer.Write("</div>");
        }

        private static void Button(HtmlTextWriter writer, string id, string text, bool enable)
        {
            writer.Write("<input type=\"button\" id=\"" + HttpUtility.HtmlAttributeEncode(id) + "\" value=\"" + HttpUtility.HtmlAttributeEncode(text) + "\"" + (enable ? "" : " disabled=\"disabled\"") + " />");
        }
    }

    /// <summary>The base of the page controllers: the steps that build the view, and the page's Ajax actions.</summary>
    public abstract class ControllerBase
    {
        public string Action { get; set; }

        public TongPage View { get; set; } = new TongPage();

        public List<string> JsFiles { get; } = new List<string>();

        public List<string> JsRender { get; } = new List<string>();

        protected HttpRequest Request { get { return HttpContext.Current.Request; } }

        protected void AddJsFile(string file) { JsFiles.Add(file); }

        protected object GetGlobalResourceObject(string resourceFile, string key) { return ResourceHelper.GetGlobalResourceText(resourceFile, key); }

        protected virtual void ImportJsFile() { }

        protected virtual void InitView(TongPage view) { }

        protected virtual void InitControl() { }

        protected virtual void InitCulture() { }

        protected virtual void InitFunction() { }

        protected virtual void InitTemplateInfo() { }

        protected virtual void LayoutControl() { }

        protected virtual void RegisterClientEvent() { }

        protected virtual void SetState() { }

        /// <summary>Hands the view's controls to the controller (a page's layout).</summary>
        protected virtual void CollectViewControls() { }

        /// <summary>The view's controls of kind T that have an id, by id.</summary>
        protected Dictionary<string, T> GetViewControls<T>() where T : Control
        {
            Dictionary<string, T> controls = new Dictionary<string, T>();
            Stack<Control> parents = new Stack<Control>();
            parents.Push(View);
            while (parents.Count > 0)
                foreach (Control c in parents.Pop().Controls)
                {
                    if (c is T && !string.IsNullOrEmpty(c.ID)) controls[c.ID] = (T)c;
                    parents.Push(c);
                }
            return controls;
        }

        /// <summary>The view's scripts: the files imported and the script the controller renders.</summary>
        protected virtual void SaveStateToView()
        {
            if (View.Form == null) return;
            foreach (string file in JsFiles) View.Show(new LiteralControl("<script type=\"text/javascript\" src=\"" + VirtualPathUtility.ToAbsolute("~/" + file) + "\"></script>"));
            if (JsRender.Count > 0) View.Show(new LiteralControl("<script type=\"text/javascript\">" + string.Join("", JsRender) + "</script>"));
        }

        /// <summary>Runs a named Ajax action of the page: the controller's own (IAjaxable) or nothing.</summary>
        protected virtual void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            IAjaxAction action;
            if (this is IAjaxable && ((IAjaxable)this).GetAjaxActionDictionary().TryGetValue(Action ?? "", out action)) action.Execute(ctx);
        }

        /// <summary>The page's request: build the view, then run the action it names.</summary>
        public AjaxActionContext Process(string action, AjaxActionContext ctx)
        {
            Action = action;
            CollectViewControls();
            ImportJsFile();
            InitView(View);
            InitTemplateInfo();
            InitControl();
            InitCulture();
            InitFunction();
            LayoutControl();
            RegisterClientEvent();
            SetState();
            if (!string.IsNullOrEmpty(action)) ExecuteAjaxAction(ctx);
            SaveStateToView();
            return ctx;
        }

        /// <summary>An Ajax post of the page: its controls come from the page's layout (not here), so only the template info and the action run.</summary>
        public AjaxActionContext RunAjaxAction(string action, AjaxActionContext ctx)
        {
            Action = action;
            InitTemplateInfo();
            ExecuteAjaxAction(ctx);
            return ctx;
        }
    }
}

namespace Ufida.T.BAP.Web.Base
{
    using Ufida.T.EAP.SystemObject.TongGrid;
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>A page of two grids side by side, filled from the page's search plan through its service.</summary>
    public abstract class DoubleListController<TService, TDTO> : ControllerBase where TDTO : DTO
    {
        protected TService CurrentService { get { return Ufida.T.EAP.Aop.ServiceFactory.getService<TService>(); } }

        public TableInfo GridInfo { get; set; } = new TableInfo();

        public TableInfo Grid2Info { get; set; } = new TableInfo();

        public string SearchName { get; set; }

        public bool IsPeriodCarried { get; set; }

        public UiFunction UiFunction { get; } = new UiFunction();

        protected virtual IList<DTO>[] GetGridData() { return new IList<DTO>[] { new List<DTO>(), new List<DTO>() }; }

        protected virtual string GridTitle { get { return null; } }

        protected virtual string Grid2Title { get { return null; } }

        /// <summary>
        /// The grids' names: the tables of the view set (IR_OppTcVoucherContrastViewSetCode) of the page's scheme, the one its plan holds, as 022's
        /// GetViewSetCodeFromSchemeCode picks it (the scheme's FromVoucher and TCVoucher; none, the first by id).
        /// </summary>
        protected override void InitControl()
        {
            Ufida.T.EAP.QueryExt.DTO.SearchPlanItem scheme = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.QueryExt.Interface.ISearchService>().GetCurrentSearchPlan(SearchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle.Voucher).SearchPlanItems["IRReconciliationSchemeDTO.Code"];
            System.Data.DataTable view = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select top 1 v.OppVoucherTableName, v.TcVoucherTableName from IR_OppTcVoucherContrastViewSetCode v left join IR_Reconciliation_Scheme s on s.code = @p0 and s.FromVoucher = v.OppVoucher and s.TCVoucher = v.TcVoucher order by case when s.code is null then 1 else 0 end, v.id",
                new System.Data.SqlClient.SqlParameter("@p0", scheme == null ? "" : scheme.BeginValue ?? ""));
            if (view.Rows.Count == 0) return;
            ((DTO)GridInfo).Name = Convert.ToString(view.Rows[0][0]);
            ((DTO)Grid2Info).Name = Convert.ToString(view.Rows[0][1]);
        }

        /// <summary>The page's toolbar: its own actions (IAjaxable), held before the controller gives them a state.</summary>
        protected override void InitTemplateInfo()
        {
            if (this is IAjaxable)
                foreach (string name in ((IAjaxable)this).GetAjaxActionDictionary().Keys) UiFunction.States[name] = FunctionState.Show;
        }

        /// <summary>
        /// The page's view once built (Process): its toolbar and its two grids, each under its title; a grid's columns are its table's
        /// (GridInfo, Grid2Info), else one per field of its rows; the rows are GetGridData's unless the page is opened first (IsFirst=Yes).
        /// </summary>
        public Control GetView()
        {
            Control view = new Control();
            view.Controls.Add(new UiFunctionToolbar(UiFunction));
            IList<DTO>[] rows = Request["IsFirst"] == "Yes" ? new IList<DTO>[] { new List<DTO>(), new List<DTO>() } : GetGridData();
            view.Controls.Add(new LiteralControl("<div class=\"gridTitle\">" + HttpUtility.HtmlEncode(GridTitle) + "</div>"));
            view.Controls.Add(Grid("Grid1", GridInfo, rows[0]));
            view.Controls.Add(new LiteralControl("<div class=\"gridTitle\">" + HttpUtility.HtmlEncode(Grid2Title) + "</div>"));
            view.Controls.Add(Grid("Grid2", Grid2Info, rows[1]));
            return view;
        }

        private static Ufida.T.EAP.WebControls.Grid.TongGrid Grid(string id, TableInfo table, IList<DTO> rows)
        {
            Ufida.T.EAP.WebControls.Grid.TongGrid grid = new Ufida.T.EAP.WebControls.Grid.TongGrid { ID = id };
            foreach (TableColumnInfo c in table.Columns) grid.AddColumn(new Ufida.T.EAP.WebControls.Grid.TongColumn(c.FieldName ?? c.Name, c.Title) { Visible = c.Visible });
            if (grid.Columns.Count == 0)
                foreach (DTO row in rows)
                    foreach (string field in Fields(row)) if (grid.ColumnFromName(field) == null) grid.AddColumn(new Ufida.T.EAP.WebControls.Grid.TongColumn(field, field));
            grid.SetDtoList((System.Collections.IList)rows);
            return grid;
        }

        /// <summary>A row's fields: its ID, the properties its own class adds to DTO's, its dynamic fields.</summary>
        private static IEnumerable<string> Fields(DTO row)
        {
            yield return "ID";
            foreach (System.Reflection.PropertyInfo p in row.GetType().GetProperties())
                if (p.DeclaringType != typeof(DTO) && p.GetIndexParameters().Length == 0) yield return p.Name;
            foreach (object key in row.DynamicPropertyKeys) yield return Convert.ToString(key);
        }
    }
}

namespace Ufida.T.BAP.Web.Controller
{
    /// <summary>A page built from a voucher template: the view's controls are handed to it by id.</summary>
    public abstract class TemplateControllerBase : Ufida.T.BAP.Web.Base.ControllerBase
    {
        protected abstract void CollectControls(Dictionary<string, Control> viewControls);

        protected override void CollectViewControls() { CollectControls(GetViewControls<Control>()); }
    }
}

namespace Ufida.T.EAP.Voucher.WebComponent
{
    using Ufida.T.EAP.SystemObject;

    public delegate void EnumEventHandler(IList<Ufida.T.EAP.Domains.EnumObj> enumList, string enumName);

    /// <summary>
    /// A voucher form (card): its template, a div of its fields and the DTO it shows, set and read through its
    /// events (the browser's voucher script is not here). Its assembly holds the voucher's web resources.
    /// It posts its fields (a box per label control, named &lt;UniqueID&gt;$&lt;control id&gt;), its edit state (named UniqueID)
    /// and the ID of the DTO shown (&lt;UniqueID&gt;$ID): GetDto takes the values posted. A reference's box shows its name, its ID in data-id.
    /// </summary>
    public class WebVoucher : System.Web.UI.WebControls.WebControl, IPostBackDataHandler
    {
        private System.Collections.Specialized.NameValueCollection posted;

        public bool LoadPostData(string postDataKey, System.Collections.Specialized.NameValueCollection postCollection)
        {
            posted = postCollection;
            EnumEditState state;
            if (Enum.TryParse(postCollection[postDataKey], out state)) EditState = state;
            return false;
        }

        public void RaisePostDataChangedEvent() { }

        /// <summary>The ID of the DTO the card showed, as posted (null without a post).</summary>
        public string PostedID { get { return posted == null ? null : posted[UniqueID + "$ID"]; } }

        public WebVoucher() : base(HtmlTextWriterTag.Div) { }

        public string OnValueChange { get; set; }
        public string OnRefChanged { get; set; }
        public event EnumEventHandler EnumServerRequest;
        public VoucherInfo VoucherInfo { get; private set; }
        public Ufida.T.EAP.Domains.DTO DTO { get; private set; }

        /// <summary>The card's layout: a field for each control of its template.</summary>
        public void LoadVoucher(VoucherInfo voucherInfo)
        {
            VoucherInfo = voucherInfo;
            foreach (LabelControlInfo c in voucherInfo.LabelControls) LabelControls.Add(new LabelControl { ID = c.Name, FieldName = c.FieldName, Title = c.Title });
        }

        public enum EnumAlignment { Left, Up }

        public event VoucherDtoEventHandler BeforeSetDto;
        public event VoucherDtoEventHandler AfterSetDto;
        public event VoucherDtoEventHandler AfterGetDto;

        public System.Collections.Generic.List<Ufida.T.EAP.WebControls.Grid.TongGrid> Grids { get; } = new System.Collections.Generic.List<Ufida.T.EAP.WebControls.Grid.TongGrid>();
        public System.Collections.Generic.List<LabelControl> LabelControls { get; } = new System.Collections.Generic.List<LabelControl>();
        public EnumEditState EditState { get; set; }
        public EnumAlignment LabelAlignment { get; set; }
        public PromptLayer PromptLayer { get; } = new PromptLayer();
        public bool DataChanged { get; set; }
        public bool ShowFoot { get; set; }
        public string OnControlDataCheck { get; set; }
        public string ErrorMessage { get; set; }

        public LabelControl getLabelControl(string id)
        {
            return LabelControls.Find(c => c.ID == id);
        }

        /// <summary>Shows the DTO: each label control's field takes the DTO's value.</summary>
        public void SetDTO(Ufida.T.EAP.Domains.DTO value)
        {
            if (BeforeSetDto != null) BeforeSetDto(this, value);
            DTO = value;
            foreach (LabelControl c in LabelControls) c.Value = value == null ? null : value.GetFieldValue(c.FieldName);
            if (AfterSetDto != null) AfterSetDto(this, value);
        }

        /// <summary>The DTO shown, with the label controls' values (those posted, the first time after a post).</summary>
        public Ufida.T.EAP.Domains.DTO GetDto()
        {
            if (posted != null) foreach (LabelControl c in LabelControls) if (posted[UniqueID + "$" + c.ID] != null) c.Value = posted[UniqueID + "$" + c.ID];
            posted = null;
            foreach (LabelControl c in LabelControls)
            {
                System.Reflection.PropertyInfo p = DTO == null ? null : DTO.GetType().GetProperty(c.FieldName);
                if (p != null && p.CanWrite && c.Value != null) p.SetValue(DTO, System.Convert.ChangeType(c.Value, System.Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType), null);
            }
            if (AfterGetDto != null) AfterGetDto(this, DTO);
            return DTO;
        }

        protected override void RenderContents(System.Web.UI.HtmlTextWriter writer)
        {
            if (!string.IsNullOrEmpty(ErrorMessage)) writer.Write("<div class=\"error\">" + System.Web.HttpUtility.HtmlEncode(ErrorMessage) + "</div>");
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"" + EditState + "\" /><input type=\"hidden\" name=\"" + UniqueID + "$ID\" value=\""
                + System.Web.HttpUtility.HtmlAttributeEncode(System.Convert.ToString(DTO == null ? null : DTO.ID)) + "\" />");
            foreach (LabelControl c in LabelControls)
            {
                c.RenderControl(writer);
                bool readOnly = EditState == EnumEditState.Read || (EditState == EnumEditState.Add ? c.AddReadOnly : c.EditReadOnly);
                if (c.Visible) writer.Write("<input type=\"text\" name=\"" + UniqueID + "$" + c.ID + "\" value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(c.Text) + "\""
                    + (c.Value is Ufida.T.EAP.Domains.DTO ? " data-id=\"" + System.Web.HttpUtility.HtmlAttributeEncode(System.Convert.ToString(((Ufida.T.EAP.Domains.DTO)c.Value).ID)) + "\"" : "") + (readOnly ? " readonly=\"readonly\"" : "") + " />");
            }
            foreach (Ufida.T.EAP.WebControls.Grid.TongGrid g in Grids) g.RenderControl(writer);
        }
    }
}

namespace Ufida.T.BAP.Web.Voucher.VoucherView
{
    using Ufida.T.EAP.SystemObject;

    /// <summary>The voucher helper is one class: Ufida.T.EAP.WebController.VoucherHelper.</summary>
    public static class VoucherViewNamespace { }
}
