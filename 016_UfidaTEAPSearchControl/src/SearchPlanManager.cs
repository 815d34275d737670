/*
 * Manages saved query plans for a companion plan control that it finds by ID. It builds a hidden
 * dialog holding a plan-name box, public and default checkboxes and OK/cancel buttons, and it
 * registers a startup script that creates a client object wired to those elements and to a
 * postback reference. Client postbacks arrive in RaisePostBackEvent as "command;argument" strings
 * and go to save, save-as, overwrite, rename, delete, select or personal-default save. Those
 * methods edit the SearchPlan held by PlanControl, call the search service, raise before/after
 * events and rebind. The name, style, control ID and menu code survive postbacks through control
 * state, which OnInit registers.
 */
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Security.Permissions;
using System.Text;

namespace Ufida.T.EAP.SearchControl
{
	/// <summary>
	/// 查询方案管理器控件
	/// </summary>
	[ToolboxData("<{0}:SearchPlanManager runat=server></{0}:SearchPlanManager>")]
	[System.Web.AspNetHostingPermission(SecurityAction.LinkDemand, Level = System.Web.AspNetHostingPermissionLevel.Minimal)]
	[System.Web.AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = System.Web.AspNetHostingPermissionLevel.Minimal)]
	public class SearchPlanManager : CompositeControl, IPostBackEventHandler
	{
		/// <summary>
		/// One shared key object under which SearchPlanSelected handlers are stored in the base
		/// Events list; OnSearchPlanSelected reads them back with the same key.
		/// </summary>
		private static readonly object EventClick = new object();

		private string _searchName;
		/// <summary>
		/// Empty means no menu code was given, and the MenuCode getter then asks the search service
		/// for one.
		/// </summary>
		private string _menuCode = string.Empty;
		private QueryExt.DTO.SearchStyle _searchStyle = QueryExt.DTO.SearchStyle.DateNoProject;
		/// <summary>
		/// Not written by SaveControlState, so it is kept only for the current request and must be
		/// set again before each load that should use it.
		/// </summary>
		private string _searchPlanID;
		private string searchPlanControlID = string.Empty;

		/// <summary>
		/// 查询方案ID
		/// </summary>
		public string SearchPlanID
		{
			get { return _searchPlanID; }
			set { _searchPlanID = value; }
		}
        
		/// <summary>
		/// 保存查询方案之前
		/// </summary>
		public event EventHandler<PlanManageEventArgs> BeforeSavePlan;

		/// <summary>
		/// 查询方案保存之后
		/// </summary>
		public event EventHandler<PlanManageEventArgs> AfterSavePlan;

		/// <summary>
		/// 将方案另存为之前
		/// </summary>
		public event EventHandler<PlanManageEventArgs> BeforeSaveAsPlan;

		/// <summary>
		/// 将方案另存为之后
		/// </summary>
		public event EventHandler<PlanManageEventArgs> AfterSaveAsPlan;

		/// <summary>
		/// 查询方案删除之后
		/// </summary>
		public event EventHandler<PlanManageEventArgs> PlanDeleted;

		/// <summary>
		/// 查询名称
		/// </summary>
		[Bindable(true)]
		[Category("查询")]
		[Description("查询名称")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public string SearchName
		{
			get { return _searchName; }
			set
			{
				if (_searchName != value)
				{
					_searchName = value;
				}
			}
		}

		/// <summary>
		/// 查询风格
		/// </summary>
		[Bindable(true)]
		[Category("查询")]
		[Description("查询风格")]
		[DefaultValue(typeof(Ufida.T.EAP.QueryExt.DTO.SearchStyle),"2")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public QueryExt.DTO.SearchStyle SearchStyle
		{
			get { return _searchStyle; }
			set
			{
				if (_searchStyle != value)
				{
					_searchStyle = value;
				}
			}
		}

		/// <summary>
		/// 查询方案控件ID
		/// </summary>
		[Bindable(true)]
		[Category("查询")]
		[Description("查询方案控件ID")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public string SearchPlanControlID
		{
			get
			{
				return searchPlanControlID;
			}
			set
			{
				searchPlanControlID = value;
			}
		}

		/// <summary>
		/// 查询客户端点击事件
		/// </summary>
		public event EventHandler<SearchPlanSelectedEventArgs> SearchPlanSelected
		{
			add { base.Events.AddHandler(SearchPlanManager.EventClick, value); }
			remove { base.Events.RemoveHandler(SearchPlanManager.EventClick, value); }
		}

		/// <summary>
		/// 权限控制：菜单代码
		/// </summary>
		[Bindable(true)]
		[Category("行为")]
		[Description("权限控制MenuCode")]
		[DefaultValue("")]
		[PersistenceMode(PersistenceMode.Attribute)]
		public string MenuCode
		{
			// Outside design mode, an empty _menuCode makes every read call the service again,
			// because the result is not stored; for example, SearchName "X" with no MenuCode set
			// returns SearchService.GetSearchCode("X"). In design mode the empty value is returned
			// without calling the service.
			get
			{
				//未绑定Menu,通过配置初始化menucode
				if (string.IsNullOrEmpty(_menuCode) 
					&& !DesignMode)
				{
					return SearchService.GetSearchCode(SearchName);
				}
				else
					//tp调用传入menucode
					return _menuCode;
			}
			set { _menuCode = value; }
		}

		private QueryExt.Interface.ISearchService searchSvr;
		/// <summary>
		/// 查询比对服务接口
		/// </summary>
		protected QueryExt.Interface.ISearchService SearchService
		{
			get
			{
				// The service is fetched from the factory once per control instance, and later
				// reads reuse the stored reference.
				if (searchSvr == null)
				{
					searchSvr = Aop.ServiceFactory.getService<QueryExt.Interface.ISearchService>();
				}
				return searchSvr;
			}
		}

		/// <summary>
		/// Created in CreateDivWindow; the save and rename methods read their values, and the
		/// startup script uses their client IDs, so EnsureChildControls must have run first.
		/// </summary>
		TextBox txtPlanName;
		CheckBox chkIsDefault;
		CheckBox chkIsPublic;
		Button btnSave;
		DivDialog dialog;

		/// <summary>
		/// Cache for the PlanControl lookup, filled on the first successful search.
		/// </summary>
		private SearchPlanControl _planControl;

		/// <summary>
		/// Returns Pair(First = base state, Second = object[4] of name, style, control ID, menu
		/// code); LoadControlState reads the same indices, so the order must match.
		/// </summary>
		protected override object SaveControlState()
		{
			// 从当前类的基类中获取保存好的状态，并保存它;
			object baseState = base.SaveControlState();

			//查询名称
			object[] customState = new object[4];
			//将类的状态变量存储到数组于
			customState[0] = this.SearchName;
			customState[1] = this.SearchStyle;
			customState[2] = this.SearchPlanControlID;
			// The raw field is saved, not the MenuCode getter, so a code derived from the service
			// is not frozen into state and "not set" stays empty.
			customState[3] = this._menuCode;

			Pair p = new Pair();
			p.First = baseState;
			p.Second = customState;
			return p;
		}

		protected override void LoadControlState(object savedState)
		{
			Pair p = (Pair)savedState;
			// 从传入的数组参数中取出基类中的状态对象
			// 然后加载控件从基类中继承的状态。
			base.LoadControlState(p.First);

			object[] customState = (object[])p.Second;
			_searchName = customState[0] as string;
			// Direct cast, because slot 1 always holds the boxed enum written by SaveControlState.
			_searchStyle = (QueryExt.DTO.SearchStyle)customState[1];
			SearchPlanControlID = customState[2] as string;
			// Null is turned back into empty so MenuCode keeps its fallback behaviour.
			_menuCode = customState[3] == null ? string.Empty : customState[3].ToString();
		}

		/// <summary>
		/// 事件注册
		/// </summary>
		/// <param name="e"></param>
		protected override void OnInit(EventArgs e)
		{
			if (!this.DesignMode)
			{
				// Without this registration SaveControlState and LoadControlState are not called,
				// and the four values would be lost on postback.
				this.Page.RegisterRequiresControlState(this);

				// Query-string values override markup on every request; on postbacks the control
				// state, which loads after Init, then replaces them with the values saved on the
				// previous request.
				string reqSearchname = this.Page.Request.QueryString["SearchName"];
				if (!string.IsNullOrEmpty(reqSearchname))
					this.SearchName = reqSearchname;

				string reqSearchStyle = this.Page.Request.QueryString["Style"];
				// Case-insensitive parse, which accepts a member name or a numeric string; a value
				// that matches no member throws ArgumentException.
				if (!string.IsNullOrEmpty(reqSearchStyle))
					this.SearchStyle = (QueryExt.DTO.SearchStyle)Enum.Parse(typeof(QueryExt.DTO.SearchStyle), reqSearchStyle, true);
			}

			// The child controls are built during Init, so their IDs exist before postback data is
			// processed and before the script is rendered.
			EnsureChildControls();

			base.OnInit(e);
		}

		/// <summary>
		/// 事件注册
		/// </summary>
		/// <param name="e"></param>
		protected override void OnLoad(EventArgs e)
		{
			EnsureChildControls();

			base.OnLoad(e);

			// Registrations are keyed, so a script or stylesheet registered with the same key is
			// emitted only once per page.
			this.Page.ClientScript.RegisterClientScriptInclude("Bap-vsdoc.js", this.ResolveUrl("~/BAPView/js/Bap-vsdoc.js"));
			this.Page.ClientScript.RegisterClientScriptInclude("BAPView/js/Bap-resx.js", this.ResolveUrl("~/BAPView/js/Bap-resx.js"));
			Utility.RegisterClientCSS(this.Page, "BAPView/style/Ufida/common.css", this.ResolveUrl("~/BAPView/style/Ufida/common.css"));
		}

		/// <summary>
		/// 查询方案填充函数
		/// </summary>
		private void InternalLoadSearchPlan()
		{
			// With no plan control resolved, nothing is loaded or bound.
			if (PlanControl != null)
			{
				// Resolves the menu code once and hands it to the plan control, which the
				// default-plan lookup below then uses.
				PlanControl.menuCode = MenuCode;

				QueryExt.DTO.SearchPlanInfo plan2load;
				if (!string.IsNullOrEmpty(SearchPlanID))
				{
					// An explicit plan ID takes precedence, and the loaded plan is marked with the
					// dynamic field "relsasemenu" = "true"; otherwise the default plan for the
					// name, style and menu code is fetched.
					plan2load = SearchService.GetSearchPlanInfoByID(SearchPlanID);
					plan2load.SetDynamicFieldValue("relsasemenu", "true");
				}
				else
				{
					plan2load = SearchService.GetDefaultSearchPlanByMenuCode(SearchName, SearchStyle, PlanControl.menuCode);
				}

				// BindSearchPlan ignores a null result, so a missing plan leaves the plan control
				// as it was.
				BindSearchPlan(plan2load);
			}
		}

		/// <summary>
		/// 查询方案填充函数
		/// </summary>
		public void LoadSearchPlan()
		{
			// Loads only on the first request and only when a search name is known; on postbacks
			// this call does nothing.
			if (!Page.IsPostBack && !string.IsNullOrEmpty(SearchName))
			{
				InternalLoadSearchPlan();
			}
		}

		public void LoadSearchPlan(string searchName, QueryExt.DTO.SearchStyle searchStyle)
		{
			// Sets the name and style, then applies the same first-request rule, so on a postback
			// only the two properties change.
			this.SearchName = searchName;
			this.SearchStyle = searchStyle;
			this.LoadSearchPlan();
		}

		/// <summary>
		/// OnPreRender
		/// </summary>
		/// <param name="e">EventArgs</param>
		protected override void OnPreRender(EventArgs e)
		{
			this.Page.ClientScript.RegisterClientScriptInclude("v.s.CommonJS.js", Utility.getHtcJSurl("CommonJS.js"));
			// The final true argument makes the script manager wrap the code in script tags; the
			// script runs after the page's elements are rendered.
			Page.ClientScript.RegisterStartupScript(
				this.GetType(),
				"initPlanManager",
				RenderClientObjectScript().ToString(),
				true);

			base.OnPreRender(e);
		}

		private StringBuilder RenderClientObjectScript()
		{
			StringBuilder script = new StringBuilder();
			// Publishes the client object as window[ClientID]; the cancel button's handler finds
			// it there later.
			script.Append("window['" + this.ClientID + "']=(new SearchPlanManager()).loadFromJSON({");
			script.Append("DomElement:document.getElementById('" + this.ClientID + "'),");
			// The name is JavaScript-escaped because it can come from the query string; the style
			// is written as its enum name.
			script.Append("SearchName:'" + System.Web.HttpUtility.JavaScriptStringEncode(this.SearchName) + "',");
			script.Append("SearchStyle:'" + this.SearchStyle + "',");
			script.Append("Dialog:window['" + this.dialog.ClientID + "'],");
			script.Append("PlanNameCtrl:document.getElementById('" + this.txtPlanName.ClientID + "'),");
			script.Append("IsDefaultCtrl:document.getElementById('" + this.chkIsDefault.ClientID + "'),");
			script.Append("IsPublicCtrl:document.getElementById('" + this.chkIsPublic.ClientID + "'),");
			script.Append("SaveDialogOkBtn:document.getElementById('" + this.btnSave.ClientID + "'),");
			// The reference is built with the literal token {eventArgument} as its argument; the
			// client string that takes its place arrives in RaisePostBackEvent, for example
			// "OverSave;42".
			script.Append("PostBackOptionsClientString:\"" + this.Page.ClientScript.GetPostBackEventReference(this, "{eventArgument}") + "\"" + ",");
			// Emits null when no plan control is found; otherwise it emits the plan control's
			// global client object, looked up by its ClientID.
			script.Append("SearchPlanControl:" + (PlanControl == null ? "null" : "window['" + PlanControl.ClientID + "']"));
			script.Append("});");
			script.Append("window['" + this.ClientID + "'].Init();");
			return script;
		}

		#region 控件的层次树
		protected override void CreateChildControls()
		{
			CreateChildControlsHierarchy();
		}

		/// <summary>
		/// The control renders as an outer div with the border and full size added in
		/// AddAttributesToRender.
		/// </summary>
		protected override HtmlTextWriterTag TagKey
		{
			get { return HtmlTextWriterTag.Div; }
		}

		protected override void AddAttributesToRender(HtmlTextWriter writer)
		{
			base.AddAttributesToRender(writer);
			writer.AddStyleAttribute(HtmlTextWriterStyle.BorderWidth, "1px");
			writer.AddStyleAttribute(HtmlTextWriterStyle.BorderColor, "#c2d3df");
			writer.AddStyleAttribute(HtmlTextWriterStyle.BorderStyle, "solid");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Width, "100%");
			writer.AddStyleAttribute(HtmlTextWriterStyle.Height, "100%");
		}

		private void CreateChildControlsHierarchy()
		{
			// Clears existing children first, so rebuilding the tree does not add a second dialog.
			this.Controls.Clear();

			CreateDivWindow();
		}

		private void CreateDivWindow()
		{
			dialog = new DivDialog();
			// The dialog ID comes from the manager's ID, for example "mgr1" gives "mgr1dlg".
			dialog.ID = this.ID + "dlg";
			dialog.Width = Unit.Pixel(400);
			dialog.Height = Unit.Pixel(90);
			HtmlGenericControl content = new HtmlGenericControl("div");
			dialog.Controls.Add(content);
			content.Style.Add(HtmlTextWriterStyle.Height, "60px");
			content.Style.Add(HtmlTextWriterStyle.Padding, "5px");
			content.Style.Add(HtmlTextWriterStyle.FontFamily, "宋体");
			content.Style.Add(HtmlTextWriterStyle.FontSize, "12px");
			//Plan Name
			HtmlGenericControl div = new HtmlGenericControl("div");
			div.Style.Add(HtmlTextWriterStyle.Padding, "3px");
			content.Controls.Add(div);

			div.InnerText = "方案名称:";

			txtPlanName = new TextBox();
			// Short child IDs are enough because CompositeControl is a naming container, which
			// prefixes client IDs with the manager's ID.
			txtPlanName.ID = "planName";
            txtPlanName.Attributes.Add("class", "vch-TextBox");
            content.Controls.Add(txtPlanName);
			txtPlanName.Width = Unit.Pixel(250);
			txtPlanName.Height = Unit.Pixel(20);
			// Rendered as the input's maxlength attribute; the server methods trim the text before
			// using it.
			txtPlanName.MaxLength = 50;
			//other check box
			HtmlGenericControl div2 = new HtmlGenericControl("div");
			content.Controls.Add(div2);
			div2.Style.Add(HtmlTextWriterStyle.Height, "5px");

			chkIsPublic = new CheckBox();
			chkIsPublic.ID = "chkIsPublic";
			// Labels and tooltips come from the "SearchControl" resource set, so the dialog text
			// follows the resource language.
			chkIsPublic.Text = ResourceHelper.GetResourceValue("SearchControl", "Search4");//"共享方案";
			div2.Controls.Add(chkIsPublic);
			chkIsPublic.Style.Add(HtmlTextWriterStyle.Display, "inline");

			chkIsDefault = new CheckBox();
			chkIsDefault.ID = "chkIsDefault";
			chkIsDefault.Text = ResourceHelper.GetResourceValue("SearchControl", "Search5");// "默认方案";
			div2.Controls.Add(chkIsDefault);
			chkIsDefault.Style.Add(HtmlTextWriterStyle.Display, "inline");

			//button
			HtmlGenericControl div3 = new HtmlGenericControl("div");
			dialog.Controls.Add(div3);
			div3.Style.Add(HtmlTextWriterStyle.TextAlign, "right");
			div3.Style.Add(HtmlTextWriterStyle.Padding, "5px");

			btnSave = new Button();
			btnSave.ID = "btnSave";
			div3.Controls.Add(btnSave);
			btnSave.CssClass = "btn_normal";
			btnSave.Text = ResourceHelper.GetResourceValue("SearchControl", "Search6");//"确　定";
			btnSave.AccessKey = "s";
			btnSave.ToolTip = ResourceHelper.GetResourceValue("SearchControl", "Search6") + "(Alt+S)";

			HtmlGenericControl span = new HtmlGenericControl("span");
			div3.Controls.Add(span);
			span.Style.Add(HtmlTextWriterStyle.Width, "10px");

			Button btnCancel = new Button();
			btnCancel.ID = "btnCancel";
			div3.Controls.Add(btnCancel);
			btnCancel.CssClass = "btn_normal";
			btnCancel.Text = ResourceHelper.GetResourceValue("SearchControl", "Search7");// "取　消";
			btnCancel.AccessKey = "q";
			btnCancel.ToolTip = ResourceHelper.GetResourceValue("SearchControl", "Search7") + "(Alt+Q)";
			// Closes the dialog on the client through the object registered by the startup script;
			// setting returnValue to false stops the cancel button from posting back.
			btnCancel.OnClientClick = "javascript:window['" + this.ClientID + "'].Dialog.Close(); event.returnValue = false;";
			// The dialog is added last, after its whole subtree is built.
			this.Controls.Add(dialog);
		}

		private string Skin
		{
			get
			{
				if (!this.DesignMode)
				{
					// Uses the session's "Skin" value, falling back to "Ufida" when it is missing
					// or empty; design mode returns "Ufida" without touching the session.
					string skin = Ufida.T.EAP.DataStruct.Context.TPContext.Current.Session["Skin"] as string;
					return string.IsNullOrEmpty(skin) ? "Ufida" : skin;
				}
				return "Ufida";
			}
		}
		#endregion

		/// <summary>
		/// 绑定查询方案
		/// </summary>
		/// <param name="planInfo">查询方案</param>
		private void BindSearchPlan(QueryExt.DTO.SearchPlanInfo planInfo)
		{
			// Binds only when both the plan control and the plan exist, then raises
			// SearchPlanSelected with the plan the control now holds.
			if (PlanControl != null && planInfo != null)
			{
				PlanControl.SearchPlan = planInfo;
				PlanControl.DataBind();
				OnSearchPlanSelected(new SearchPlanSelectedEventArgs(PlanControl.SearchPlan));
			}
		}

		/// <summary>
		/// 关联查询方案控件
		/// </summary>
		public SearchPlanControl PlanControl
		{
			get
			{
				if (_planControl == null)
				{
					// Searches the naming container for SearchPlanControlID; a miss or a control
					// of another type gives null, which is not cached, so the search runs again on
					// the next read.
					Control ctl = Utility.SearchControlByID(this.SearchPlanControlID, this.NamingContainer);
					_planControl = ctl as SearchPlanControl;
				}
				return _planControl;
			}
		}

		/// <summary>
		/// 选中查询方案
		/// </summary>
		/// <param name="selectedid">查询方案ID</param>
		protected void SelectSearchPlan(string selectedid)
		{
			if (PlanControl != null)
			{
				PlanControl.menuCode = MenuCode;
				// With a plan control, the full plan is loaded with the menu code and bound;
				// without one, handlers receive the plan from GetSearchPlanInfoByIDWithoutItems
				// and nothing is bound.
				QueryExt.DTO.SearchPlanInfo planinfo = SearchService.GetSearchPlanInfoByID(selectedid, PlanControl.menuCode);

				BindSearchPlan(planinfo);
			}
			else
			{
				OnSearchPlanSelected(
					new SearchPlanSelectedEventArgs(
						SearchService.GetSearchPlanInfoByIDWithoutItems(selectedid)));
			}
		}
		#region 查询状态管理事件
		/// <summary>
		/// 查询方案选中之后
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnSearchPlanSelected(SearchPlanSelectedEventArgs eventArgs)
		{
			// Reads the handlers from the Events list under EventClick, where the event's add
			// accessor stored them.
			EventHandler<SearchPlanSelectedEventArgs> handler =
				(EventHandler<SearchPlanSelectedEventArgs>)base.Events[EventClick];

			if (handler != null)
			{
				handler(this, eventArgs);
			}
		}
		/// <summary>
		/// 保存方案之前
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnBeforeSavePlan(PlanManageEventArgs eventArgs)
		{
			if (BeforeSavePlan != null)
			{
				BeforeSavePlan(this, eventArgs);
			}
		}
		/// <summary>
		/// 保存方案之后
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnAfterSavePlan(PlanManageEventArgs eventArgs)
		{
			if (AfterSavePlan != null)
			{
				AfterSavePlan(this, eventArgs);
			}
		}
		/// <summary>
		/// 方案另存为之前
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnBeforeSaveAsPlan(PlanManageEventArgs eventArgs)
		{
			if (BeforeSaveAsPlan != null)
			{
				BeforeSaveAsPlan(this, eventArgs);
			}
		}
		/// <summary>
		/// 方案另存为之后
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnAfterSaveAsPlan(PlanManageEventArgs eventArgs)
		{
			if (AfterSaveAsPlan != null)
			{
				AfterSaveAsPlan(this, eventArgs);
			}
		}
		/// <summary>
		/// 方案删除之后
		/// </summary>
		/// <param name="eventArgs"></param>
		protected void OnPlanDeleted(PlanManageEventArgs eventArgs)
		{
			if (PlanDeleted != null)
			{
				PlanDeleted(this, eventArgs);
			}
		}
		#endregion
		/// <summary>
		/// 保存选中方案
		/// </summary>
		public void SavaSelectedPlan()
		{
			if (PlanControl != null)
			{
				// Both events fire even when SearchPlan is null; only the service update is
				// skipped then.
				OnBeforeSavePlan(new PlanManageEventArgs(PlanControl.SearchPlan));
				var sp = PlanControl.SearchPlan;
				if (sp != null)
				{
					SearchService.UpdateSearchPlanInfo(sp);
				}
				OnAfterSavePlan(new PlanManageEventArgs(PlanControl.SearchPlan));
			}
		}

		/// <summary>
		/// 将选中方案覆盖保存到目标方案
		/// </summary>
		public void OverSavePlan(string targetPlanId)
		{
			if (PlanControl != null)
			{
				var sp = PlanControl.SearchPlan;
				if (sp != null)
				{
					// A clone taken before editing, so the before/after events receive both the
					// edited plan and its prior values.
					QueryExt.DTO.SearchPlanInfo oldSp = (QueryExt.DTO.SearchPlanInfo)sp.Clone();
					string proessName = this.txtPlanName.Text.Trim();
					sp.PlanName = proessName;
					sp.IsDefault = chkIsDefault.Checked;
					sp.IsPublicPlan = chkIsPublic.Checked;
					// Throws when there is no user or the user ID is blank; the name and flags
					// above are already changed on sp in memory at that point.
					if (string.IsNullOrWhiteSpace(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User?.UserID))
						throw new ErrorInfo.ServiceException("获取登录用户信息失败。");
					if (!sp.IsPublicPlan)
					{
						sp.UserID = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID;
						sp.IsSystem = false;
					}
					else
					{
						// A public plan is stored with UserID "0" and is never a default; for
						// example, with both checkboxes ticked, IsDefault ends up false.
						sp.UserID = "0";
						//公共方案-> Is_Default=0
						sp.IsDefault = false;
					}
					sp.IsSystem = false;
					OnBeforeSaveAsPlan(new PlanManageEventArgs(sp, oldSp));

					// Writes sp's contents over the plan targetPlanId, then rebinds sp and raises
					// SearchPlanSelected.
					SearchService.OverSearchPlanInfo(sp, targetPlanId);
					OnAfterSaveAsPlan(new PlanManageEventArgs(sp, oldSp));
					BindSearchPlan(sp);
				}
			}
		}

		/// <summary>
		/// 删除选中方案
		/// </summary>
		public void DeleteSelectedPlan()
		{
			// Deletes the report solution with the plan's ID, then the plan, then reloads
			// (SearchPlanID if set, otherwise the default plan); PlanDeleted receives the plan
			// captured before the reload.
			if (PlanControl != null && PlanControl.SearchPlan != null)
			{
				QueryExt.DTO.SearchPlanInfo delPlan = PlanControl.SearchPlan;

				//删除报表方案
				Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Report.Interface.IReportService>().DeleteReportSolution(PlanControl.SearchPlan.ID);
				SearchService.DeleteSearchPlanInfo(PlanControl.SearchPlan);
				InternalLoadSearchPlan();
                OnPlanDeleted(new PlanManageEventArgs(delPlan));
			}
		}

		/// <summary>
		/// 将选中方案另存为
		/// </summary>
		public void SaveAsSelectedPlan()
		{
			if (PlanControl != null)
			{
				var sp = PlanControl.SearchPlan;
				if (sp != null)
				{
					QueryExt.DTO.SearchPlanInfo oldSp = (QueryExt.DTO.SearchPlanInfo)sp.Clone();
					// Records the source plan's ID on the copy, and NoDelete is cleared below so
					// the new plan does not inherit it.
					sp.Attributes["OldPlanId"] = oldSp.ID;
					sp.PlanName = this.txtPlanName.Text.Trim();
					sp.IsDefault = chkIsDefault.Checked;
					sp.IsPublicPlan = chkIsPublic.Checked;
					if (string.IsNullOrWhiteSpace(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User?.UserID))
						throw new ErrorInfo.ServiceException("获取登录用户信息失败。");
					if (!sp.IsPublicPlan)
					{
						sp.UserID = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID;
						sp.IsSystem = false;
					}
					else
					{
						sp.UserID = "0";
						//公共方案-> Is_Default=0
						sp.IsDefault = false;
					}
					sp.IsSystem = false;
					sp.NoDelete = string.Empty;
					OnBeforeSaveAsPlan(new PlanManageEventArgs(sp, oldSp));
					SearchService.AddSearchPlanInfo(sp);
					OnAfterSaveAsPlan(new PlanManageEventArgs(sp, oldSp));
					BindSearchPlan(sp);
				}
			}
		}
		/// <summary>
		/// 重命名选中方案
		/// </summary>
		private void RenameSelectedPlan()
		{
			if (PlanControl != null)
			{
				var sp = PlanControl.SearchPlan;
				if (sp != null)
				{
					sp.PlanName = this.txtPlanName.Text.Trim();
					sp.IsDefault = chkIsDefault.Checked;
					sp.IsPublicPlan = chkIsPublic.Checked;
					if (string.IsNullOrWhiteSpace(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User?.UserID))
						throw new Exception("获取登录用户信息失败。");
					if (!sp.IsPublicPlan)
					{
						sp.UserID = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID;
						sp.IsSystem = false;
					}
					else
					{
						sp.UserID = "0";
						//公共方案-> Is_Default=0
						sp.IsDefault = false;
					}
					// Sends only the ID, name, flags and user to the service; no events are raised
					// and nothing is rebound.
					SearchService.UpdateSearchPlanInfo(sp.ID.ToString(),
						sp.PlanName, sp.IsDefault, sp.IsPublicPlan, sp.UserID);
				}
			}
		}

		public void OkClickBeforeSavePlan()
		{
			//判断保存方案的 是个人方案 并且 保存的方案名称 和个人方案名称一样  给出提示 （如果不是个人方案：直接保存为个人方案）
			if (PlanControl == null || PlanControl.SearchPlan == null)
				return;
			if (string.IsNullOrWhiteSpace(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User?.UserID))
				throw new ErrorInfo.ServiceException("获取登录用户信息失败。");
			// Looks for a personal plan of this user and search name with the current plan's name;
			// for example, "" gives SavePersonalDefaultPlan(null) and an add, "42" overwrites plan
			// "42", and a null result also passes null and adds.
			string targetPlanid = SearchService.IsExistUserPlan(PlanControl.SearchPlan.PlanName,
				this.SearchName, Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID);
			if (targetPlanid != string.Empty)
			{
				this.SavePersonalDefaultPlan(targetPlanid);
			}
			else
			{
				this.SavePersonalDefaultPlan(null);
			}
		}
		/// <summary>
		/// 保存个人默认方案
		/// </summary>
		public void SavePersonalDefaultPlan(string targetPlanid)
		{
			if (PlanControl != null)
			{
				var sp = PlanControl.SearchPlan;
				if (sp != null)
				{
					QueryExt.DTO.SearchPlanInfo oldSp = (QueryExt.DTO.SearchPlanInfo)sp.Clone();
					// The checkboxes are ignored here: the plan is always made a private default,
					// not a system plan, owned by the current user.
					sp.IsDefault = true;
					sp.IsSystem = false;
					sp.IsPublicPlan = false;
					if (string.IsNullOrWhiteSpace(Ufida.T.EAP.DataStruct.Context.TPContext.Current.User?.UserID))
						throw new ErrorInfo.ServiceException("获取登录用户信息失败。");
					sp.UserID = Ufida.T.EAP.DataStruct.Context.TPContext.Current.User.UserID;
					// An overwrite raises the Save events; an add raises the SaveAs events and
					// tags OldPlanId first.
					if (targetPlanid != null) //update
					{
						OnBeforeSavePlan(new PlanManageEventArgs(sp, oldSp));
						SearchService.OverSearchPlanInfo(sp, targetPlanid);
						OnAfterSavePlan(new PlanManageEventArgs(sp, oldSp));
					}
					else
					{
						OnBeforeSaveAsPlan(new PlanManageEventArgs(sp, oldSp));
						sp.Attributes["OldPlanId"] = oldSp.ID;//常用查询打上OldPlanId
						SearchService.AddSearchPlanInfo(sp);
						OnAfterSaveAsPlan(new PlanManageEventArgs(sp, oldSp));
					}
					BindSearchPlan(sp);
					// The field is already set because the service call above went through the
					// SearchService getter.
					searchSvr.SetCurrentSearchPlan(sp);
				}
			}
		}

		#region IPostBackEventHandler 成员

		public void RaisePostBackEvent(string eventArgument)
		{
			// The first segment is the command and the second its argument; for example,
			// "OverSave;42" calls OverSavePlan("42"), "OverSave" alone does nothing, and unknown
			// commands are ignored.
			string[] commands = eventArgument.Split(';');
			if (commands.Length == 0)
			{
				return;
			}

			string cmd = commands[0];
			switch (cmd)
			{
			case "OkClickBeforeSavePlan":
				OkClickBeforeSavePlan();
				break;
			case "SaveAs":
				SaveAsSelectedPlan();
				break;
			case "Rename":
				RenameSelectedPlan();
				break;
			case "Save":
				SavaSelectedPlan();
				break;
			case "Delete":
				DeleteSelectedPlan();
				break;
			case "OverSave":
				if (commands.Length > 1)
					OverSavePlan(commands[1]);
				break;
			case "SelectSearchPlan":
				if (commands.Length > 1)
				{
					SelectSearchPlan(commands[1]);//切换方案
				}
				break;
			}
		}

		#endregion
	}
}
