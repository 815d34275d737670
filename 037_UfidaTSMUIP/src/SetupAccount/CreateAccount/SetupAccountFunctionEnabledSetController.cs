/*
 * Drives the function-enable step of account creation: it lists the functions that can be switched
 * on, marks each with whether it has been bought, and saves the user's choice. FindPage and
 * GetFunctionSetList both apply the same edition and product-line filters; the first builds grid
 * rows and the second builds a JSON string for the client script. IsBuyModel is the shared
 * purchase check, called with an "InfoID@" key that CCGet splits apart. NextStepAction reads the
 * client's selections, rejects unbought functions under SaaS, and stores the result in
 * AccountValue under FunctionEnabledSetModel, which LoadDataAction also fills when it is still
 * empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.TP.Web.Http;
using Microsoft.CSharp.RuntimeBinder;

using Smart.Web.Serializer.Json.Converters;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Core;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using static Ufida.T.EAP.DataStruct.Context.TPDeployment;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.SM.FunctionEnable.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.UIP;
using Ufida.T.EAP.AppCrypto.Interface;
using Ufida.T.SM.Const;
using Ufida.T.SM.Const.Client;
using EntityDTO = Ufida.T.EAP.Domains.DTO;

namespace Ufida.T.SM.UIP.SetupAccount.CreateAccount
{
	/// <summary>
	/// The grid gets its rows from the FindPage override, not from an entity service, which is why
	/// EntityService returns null.
	/// </summary>
	[ClientObject("Ufida.T.SM.Client.SetupAccountFunctionEnabledSet")]
	public class SetupAccountFunctionEnabledSetController : ReadonlyListController<IEntityService<EntityDTO>, EntityDTO>
	{
		/// <summary>
		/// Reloaded on every FindPage call, but GetFunctionSetList loads it only while it is still
		/// null, so a later call reuses the list and purchase flags from the last load.
		/// </summary>
		private IList<FunctionSet> mFunctionSetList;
		/// <summary>
		/// Holds one function's InfoID, PeriodID and value ("1" to enable, "0" not to) until
		/// GetAccInformationDTO turns it into an AccInformationDTO.
		/// </summary>
		public class CustomClass
		{
			public string InfoID;
			public string PeriodID;
			public string value;
		}

		public IList<FunctionSet> FunctionSetList
		{
			get
			{
				return mFunctionSetList;
			}
			set
			{
				mFunctionSetList = value;
			}
		}

		/// <summary>
		/// Set only by CollectControls; InitControl and RegisterClientEvent dereference these
		/// buttons, so the view must supply controls with the matching keys and types.
		/// </summary>
		private Lanmeria.EAP.TSystem.Web.UI.WebControls.Button buttonPre;
		public Lanmeria.EAP.TSystem.Web.UI.WebControls.Button ButtonPre
		{
			get
			{
				return buttonPre;
			}
		}
		private Lanmeria.EAP.TSystem.Web.UI.WebControls.Button buttonNext;
		public Lanmeria.EAP.TSystem.Web.UI.WebControls.Button ButtonNext
		{
			get
			{
				return buttonNext;
			}
		}
		private HtmlInputButton buttonCancel;
		public HtmlInputButton ButtonCancel
		{
			get
			{
				return buttonCancel;
			}
		}
		/// <summary>
		/// FindListForCreateAccount on this service is called again by each lookup helper, so every
		/// IsBuyModel call loads the full function list once more.
		/// </summary>
		private IFunctionEnable FE = ServiceFactory.getService<IFunctionEnable>();
		private IPeriodService AP = ServiceFactory.getService<IPeriodService>();
		private ILog log = LogManager.GetLogger(typeof(FunctionEnabledSetController));

		protected override string PageTitle
		{
			get
			{
				return "功能启用";
			}
		}
		public override string MenuTitle
		{
			get
			{
				return PageTitle;
			}
		}
		/// <summary>
		/// With 100 rows per page and an empty RenderPagingControl, every function is meant to show
		/// on a single page.
		/// </summary>
		public override void SetPageSize()
		{
			base.PageSize = 100;
		}

		/// <summary>
		/// Each control is taken only if its key is present, and the "as" cast leaves the field
		/// null when the control has another type.
		/// </summary>
		protected override void CollectControls(Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.Control> viewControls)
		{
			base.CollectControls(viewControls);
			if (viewControls.ContainsKey("ButtonPre"))
			{
				buttonPre = viewControls["ButtonPre"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
			}
			if (viewControls.ContainsKey("ButtonNext"))
			{
				buttonNext = viewControls["ButtonNext"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
			}
			if (viewControls.ContainsKey("ButtonCancel"))
			{
				buttonCancel = viewControls["ButtonCancel"] as HtmlInputButton;
			}
		}

		/// <summary>
		/// ColumnSetName is left empty; the columns are built by InitColumnSet instead.
		/// </summary>
		protected override void Init(ControllerContext context)
		{
			base.Init(context);
			UiFunction = new CustomItemUiFunction();
			ClientContext = new NonClientContext();
			ColumnSetName = string.Empty;
		}

		public override IEntityService<EntityDTO> EntityService
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Left empty, so the base class applies no state changes to the controls.
		/// </summary>
		protected override void SetState()
		{
		}

		/// <summary>
		/// Builds the grid rows from the create-account function list. It drops functions that do
		/// not fit the product line, the retail option, the Dalrevik edition or the T6 Plus edition.
		/// The same filter rules are repeated in GetFunctionSetList, so a change to one must be
		/// made to both.
		/// </summary>
		public override UFTable FindPage(string selectedFields, string whereOql)
		{
			ProductLine productline;
			bool greed;
			bool isDalrevikType;

			// Sets IsApply only on items that have accInfo; the rest keep whatever value the
			// service returned.
			FunctionSetList = FE.FindFunctionSetList(OptionsPage.CurrentVersion);
			foreach (var item in FunctionSetList)
			{
				if (item.accInfo != null)
				{
					// IsBuyModel returns an anonymous object, so dynamic is used to read its isBuy
					// member; the trailing "@" makes CCGet split "302@" into InfoID "302" and an
					// empty PeriodID.
					item.IsApply = (bool)((dynamic)IsBuyModel(item.accInfo.InfoID + "@")).isBuy;
				}
			}
			var list = FE.FindListForCreateAccount();
			DataTable table = new DataTable();
			table.Columns.Add("InfoID");
			table.Columns.Add("IsApply", typeof(Boolean));
			table.Columns.Add("Name");
			table.Columns.Add("Caption");
			table.Columns.Add("IsEnable", typeof(Boolean));
			productline = ServerConstants.GetProductlineType();
			// When the "isShowBCRetail" option equals exactly "1", the NewRetail function is left
			// out of the grid.
			greed = ServiceFactory.getService<ISystemOptionService>().GetValue("isShowBCRetail") == "1";
			//是否美团专属版
			isDalrevikType = ServiceFactory.getService<IAccountService>().IsDalrevikType(string.Empty);
			// 根据账套信息判断
			foreach (AccInformationDTO dto in list)
			{
				// AIMarketing is kept only for the I6 and iGSP product lines and skipped for every
				// other line.
				if (dto.Name == "AIMarketing" && productline != ProductLine.I6 && productline != ProductLine.iGSP
					)
				{
					continue;
				}
				if (greed && dto.Name == "NewRetail")
				{
					continue;
				}
				if (isDalrevikType && (dto.Name == "Retail" || dto.Name == "Member" || dto.Name == "NewRetail"))
				{
					continue;
				}
				// Under the UFIDAT6PLUS edition the three functions keyed in the dictionary are
				// skipped; only its keys are read, the captions are not used.
				if (ServerConstants.GetEditionType() == SpecialEditionType.UFIDAT6PLUS)
				{
					//普及进销存、移动仓管、跑店管理功能管控属性
					Dictionary<string, string> controlProperties = new Dictionary<string, string>()
					{
						{ "StdIERP", "普及进销存" },
						{ "PDA", "移动仓管"},
						{ "CustomerManager", "跑店管理" }
					};
					if (controlProperties.Keys.Contains(dto.Name))
					{
						continue;
					}
				}
				DataRow row = table.NewRow();
				row["InfoID"] = dto.InfoID;
				// Each row starts from the live purchase check for its InfoID.
				row["IsApply"] = (bool)((dynamic)IsBuyModel(dto.InfoID + "@")).isBuy;
				if (dto.Name == "MergeManagement")
				{
					// MergeManagement ignores the purchase check: a stored Value of "0" gives
					// false, any other value, null included, gives true.
					row["IsApply"] = dto.Value == "0" ? false : true;
				}
				row["Name"] = dto.Name;
				row["Caption"] = dto.Caption;
				row["IsEnable"] = dto.IsEnable;
				table.Rows.Add(row);
			}
			return new UFTable() { DataTable = table };
		}

		protected override void InitControl()
		{
			// Sets the button captions and makes both wizard buttons visible; it relies on
			// CollectControls having found them.
			base.InitControl();
			buttonPre.Text = "上一步";
			buttonNext.Text = "下一步";
			buttonCancel.Value = "取消";
			buttonNext.Visible = true;
			buttonPre.Visible = true;
		}

		protected override void ImportJsFile()
		{
			base.ImportJsFile();
			AddJsFile("SM/SetupAccount/js/SetupAccountFunctionEnabledSet.js");
		}

		protected override void RegisterClientEvent()
		{
			base.RegisterClientEvent();
			// Previous moves back through the parent frame and returns false so the button does
			// not post back; Next requests the server action "NextStep" and returns its result.
			ButtonPre.OnClientClick = "parent.Back();return false;";
			buttonNext.OnClientClick = "return $T.ServerExecute('NextStep');";
			buttonCancel.Attributes.Add("onclick", "CancelButton()");
		}

		/// <summary>
		/// Returns the FindPage table to the client and writes it to the session only while no
		/// FunctionEnabledSetModel is stored, so a choice saved by NextStepAction survives a reload
		/// of this page.
		/// </summary>
		[AjaxAction]
		public void LoadDataAction(AjaxActionContext data)
		{
			UFTable table = this.FindPage(string.Empty, string.Empty);
			data.ResponseData.Data = table;
			IsKeepExecuting = false;
			if (AccountValue.GetAccount(AccountEnum.FunctionEnabledSetModel) == null)
			{
				SaveToSession(table);
			}
		}

		/// <summary>
		/// Lets the client script ask whether the Dalrevik type is in force and hide the same
		/// functions that FindPage drops.
		/// </summary>
		[AjaxMethod]
		public Boolean GetDalreVikSpecialEditionType()
		{
			return ServiceFactory.getService<IAccountService>().IsDalrevikType(string.Empty);
		}

		/// <summary>
		/// Saves one AccInformationDTO per grid row with an empty period and value "1" or "0" taken
		/// from IsApply; a null table saves an empty list.
		/// </summary>
		private void SaveToSession(UFTable data)
		{
			IList<AccInformationDTO> list = new List<AccInformationDTO>();

			if (data != null)
			{
				foreach (DataRow dr in data.DataTable.Rows)
				{
					CustomClass CC = new CustomClass();
					CC.InfoID = dr["InfoID"].ToString();
					CC.PeriodID = string.Empty;
					if (Convert.ToBoolean(dr["IsApply"]))
					{
						CC.value = "1";
					}
					else
					{
						CC.value = "0";
					}
					list.Add(GetAccInformationDTO(CC));
				}
			}

			AccountValue.SaveAccount(AccountEnum.FunctionEnabledSetModel, list);
		}

		[AjaxAction]
		public void NextStepAction(AjaxActionContext ctx)
		{
			string str = string.Empty;

			// Each entry of EnableList has the form "flag#InfoID#PeriodID", e.g. "true#302#5"
			// enables InfoID 302 with PeriodID 5; an entry with fewer than three parts or a flag
			// other than true/false throws.
			string[] enableList = (string[])JsonHelper.AjaxProDeSerialize(((Dictionary<string, object>)ctx.RequestData)["EnableList"].ToString(), typeof(string[]));
			IList<AccInformationDTO> list = new List<AccInformationDTO>();
			DeploymentType dType = OptionsPage.GetDeployment();
			foreach (string str2 in enableList)
			{
				CustomClass CC = new CustomClass();
				string[] contents = str2.Split(new char[] { '#' });
				bool flag = bool.Parse(contents[0]);
				string infoID = contents[1];
				string periodID = contents[2];
				if (flag)
				{
					CC.value = "1";
				}
				else
				{
					CC.value = "0";
				}
				CC.InfoID = infoID;
				CC.PeriodID = periodID;
				AccInformationDTO dto = GetAccInformationDTO(CC);

				// The purchase check runs only for functions being enabled under SaaS, and
				// CashBankMoneyFlow is never checked; captions of unbought ones pile up separated
				// by "、".
				if (dto.Name != "CashBankMoneyFlow")
				{
					if (flag)
					{
						if (dType == DeploymentType.SaaS)
						{
							if (!((dynamic)IsBuyModel(dto.InfoID + "@")).isBuy)
							{
								str = str + dto.Caption + "、";
							}
						}
					}
				}
				list.Add(dto);
			}
			// If any function is unbought, nothing is saved; the trailing separator is trimmed, so
			// "A、B、" becomes "A、B" in the error message.
			if (!string.IsNullOrEmpty(str))
			{
				IsKeepExecuting = false;
				str = str.TrimEnd('、');
				throw new Exception(string.Format("没有购买{0}，不能启用该功能。", str));
			}

			// Logs each chosen function name at Warn level before the list is saved.
			if (list.Count > 0)
			{
				foreach (AccInformationDTO dto in list)
				{
					log.Warn("NextStepAction:AccInformationDTO:" + dto.Name);
				}
			}


			// The new list replaces any FunctionEnabledSetModel stored before, including the
			// default written by LoadDataAction.
			AccountValue.SaveAccount(AccountEnum.FunctionEnabledSetModel, list);
			IsKeepExecuting = false;
		}

		[AjaxMethod]
		public string GetFunctionSetList()
		{
			StringBuilder builder = new StringBuilder();
			// Counts only emitted entries, so skipped functions leave no gap in IntOrderNo.
			int orderNo = 1;
			builder.Append("[");
			ProductLine productline;
			bool greed;
			bool isDalrevikType;
			if (this.FunctionSetList == null)
			{
				FunctionSetList = FE.FindFunctionSetList(OptionsPage.CurrentVersion);
				foreach (var item in FunctionSetList)
				{
					if (item.accInfo != null)
					{
						item.IsApply = (bool)((dynamic)IsBuyModel(item.accInfo.InfoID + "@")).isBuy;
					}
				}
			}
			// The four skip rules below must stay in step with those in FindPage so the JSON and
			// the grid list the same functions.
			productline = ServerConstants.GetProductlineType();
			greed = ServiceFactory.getService<ISystemOptionService>().GetValue("isShowBCRetail") == "1";
			//是否美团专属版
			isDalrevikType = ServiceFactory.getService<IAccountService>().IsDalrevikType(string.Empty);

			foreach (FunctionSet fs in FunctionSetList)
			{
				if (fs.Name == "AIMarketing" && productline != ProductLine.I6 && productline != ProductLine.iGSP
					)
				{
					continue;
				}
				if (greed && fs.Name == "NewRetail")
				{
					continue;
				}
				if (isDalrevikType && (fs.Name == "Retail" || fs.Name == "Member" || fs.Name == "NewRetail"))
				{
					continue;
				}
				if (ServerConstants.GetEditionType() == SpecialEditionType.UFIDAT6PLUS)
				{
					//普及进销存、移动仓管、跑店管理功能管控属性
					Dictionary<string, string> controlProperties = new Dictionary<string, string>()
					{
						{ "StdIERP", "普及进销存" },
						{ "PDA", "移动仓管"},
						{ "CustomerManager", "跑店管理" }
					};
					if (controlProperties.Keys.Contains(fs.Name))
					{
						continue;
					}
				}
				builder.Append("{");
				builder.Append(string.Format("\"IntOrderNo\":\"{0}\",", orderNo++));
				builder.Append(string.Format("\"InfoID\":\"{0}\",", fs.Info));
				builder.Append(string.Format("\"Caption\":\"{0}\",", fs.Caption));
				builder.Append(string.Format("\"Name\":\"{0}\",", fs.Name));
				builder.Append(string.Format("\"IsApply\":\"{0}\",", fs.IsApply));
				builder.Append(string.Format("\"IsDefaultFunction\":\"{0}\",", fs.IsDefaultFunction));
				builder.Append(string.Format("\"HasVoucherData\":\"{0}\"", fs.hasVoucherData));
				// Each inner array in PreFunctionValidate is written as a nested JSON array; the
				// Remove calls drop the comma left after the last item.
				if (fs.PreFunctionValidate != null)
				{
					builder.Append(",\"PreFunctionValidate\":[");
					foreach (string[] strs in fs.PreFunctionValidate)
					{
						builder.Append("[");
						foreach (string str in strs)
						{
							builder.Append(string.Format("\"{0}\",", str));
						}
						builder.Remove(builder.Length - 1, 1);
						builder.Append("],");
					}
					builder.Remove(builder.Length - 1, 1);
					builder.Append("]");
				}
				else
				{
					// A null PreFunctionValidate is written as [[]], a list holding one empty
					// array, while the other null lists below are written as [].
					builder.Append(",\"PreFunctionValidate\":[[]]");
				}
				if (fs.MutexFunctionValidate != null)
				{
					builder.Append(",\"MutexFunctionValidate\":[");
					foreach (string str in fs.MutexFunctionValidate)
					{
						builder.Append(string.Format("\"{0}\",", str));
					}
					builder.Remove(builder.Length - 1, 1);
					builder.Append("]");
				}
				else
				{
					builder.Append(",\"MutexFunctionValidate\":[]");
				}
				if (fs.FunctionEnableConsistentOperator != null)
				{
					builder.Append(",\"FunctionEnableConsistentOperator\":[");
					foreach (string str in fs.FunctionEnableConsistentOperator)
					{
						builder.Append(string.Format("\"{0}\",", str));
					}
					builder.Remove(builder.Length - 1, 1);
					builder.Append("]");
				}
				else
				{
					builder.Append(",\"FunctionEnableConsistentOperator\":[]");
				}
				if (fs.PeriodConsistentOperator != null)
				{
					builder.Append(",\"PeriodConsistentOperator\":[");
					foreach (string str in fs.PeriodConsistentOperator)
					{
						builder.Append(string.Format("\"{0}\",", str));
					}
					builder.Remove(builder.Length - 1, 1);
					builder.Append("]");
				}
				else
				{
					builder.Append(",\"PeriodConsistentOperator\":[]");
				}

				// Null upgrade and period-status checks are written as empty strings so the client
				// always finds both keys.
				builder.Append(string.Format(",\"FunctionUpgradeValidate\":\"{0}\"", fs.FunctionUpgradeValidate == null ? string.Empty : fs.FunctionUpgradeValidate));
				builder.Append(string.Format(",\"PeriodStatusValidate\":\"{0}\"", fs.PeriodStatusValidate == null ? string.Empty : fs.PeriodStatusValidate));
				builder.Append("},");
			}
			// Removes the comma after the last object before the array is closed.
			builder.Remove(builder.Length - 1, 1);
			builder.Append("]");
			return builder.ToString();
		}

		[AjaxMethod]
		public string GetSpecialEdition()
		{
			// Returns the build's SpecialEdition value as text for the client script.
			return ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().SpecialEdition.ToString();
		}
		/// <summary>
		/// Columns appear in call order; only the caption, the editable IsApply checkbox and the
		/// period label are visible, while the hidden columns carry IsEnable, InfoID, Name and
		/// period data for the client script.
		/// </summary>
		protected override void InitColumnSet()
		{
			AddColumn<TextBoxColumn>("LabelCaption", "Caption", "功能", true, true, 110);
			AddColumn<CheckBoxColumn>("CheckBoxIsApply", "IsApply", "启用", true, false);
			AddColumn<ComboColumn>("DropDownListPeriodID", "DropDownListPeriodID", "会计期间", false, true);
			AddColumn<TextBoxColumn>("labelPeriod", "labelPeriod", "会计期间", true, true);
			AddColumn<ComboColumn>("HiddenFieldEnable", "IsEnable", string.Empty, false, false);
			AddColumn<ComboColumn>("HiddenFieldInfoID", "InfoID", string.Empty, false, false);
			AddColumn<ComboColumn>("HiddenFieldPeriodID", "HiddenFieldPeriodID", string.Empty, false, false);
			AddColumn<ComboColumn>("HiddenFieldName", "Name", string.Empty, false, false);
		}


		protected override void RenderPagingControl()
		{
		}

		/// <summary>
		/// Makes the grid editable so the IsApply checkbox can be ticked, and turns off the row
		/// selection checkbox.
		/// </summary>
		protected override void InitGrid()
		{
			base.InitGrid();
			Grid.ReadOnly = false;
			Grid.Height = new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(370);
			Grid.ShowRowCheckBox = false;
		}
		protected override Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit GridHeight
		{
			get
			{
				return Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(423);
			}
		}

		/// <summary>
		/// Creates a column of the given type with sorting off and centred content and appends it
		/// to the grid; the overload below also sets a width.
		/// </summary>
		void AddColumn<C>(string id, string columnName, string headerText, bool isVisibility, bool readOnly)
			where C : TongColumn, new()

		{
			C column =  (C)Activator.CreateInstance(typeof(C));
			column.IDColumn = id;
			column.ReadOnly = readOnly;
			column.ColumnName = columnName;
			column.HeaderText = headerText;
			column.Visible = isVisibility;
			column.AllowSorting = false;
			column.HorizontalAlign = Lanmeria.EAP.TSystem.Web.UI.WebControls.HorizontalAlign.Center;
			column.VerticalAlign = Smart.Web.UI.WebControls.VerticalAlign.Middle;
			Grid.Columns.Add(column);
		}

		void AddColumn<C>(string id, string columnName, string headerText, bool isVisibility, bool readOnly,int width)
			where C : TongColumn, new()

		{
			C column = (C)Activator.CreateInstance(typeof(C));
			column.IDColumn = id;
			column.ReadOnly = readOnly;
			column.ColumnName = columnName;
			column.HeaderText = headerText;
			column.Visible = isVisibility;
			column.AllowSorting = false;
			column.HorizontalAlign = Lanmeria.EAP.TSystem.Web.UI.WebControls.HorizontalAlign.Center;
			column.VerticalAlign = Smart.Web.UI.WebControls.VerticalAlign.Middle;
			column.Width = new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(width);
			Grid.Columns.Add(column);
		}

		/// <summary>
		/// Returns the last function whose Name matches, or a new empty AccInformationDTO when none
		/// does.
		/// </summary>
		private AccInformationDTO GetAccInformationDTOByName(string Name)
		{
			AccInformationDTO dto = new AccInformationDTO();
			IList<AccInformationDTO> list = FE.FindListForCreateAccount();
			foreach (AccInformationDTO dt in list)
			{
				if (Name == dt.Name)
				{
					dto = dt;
				}
			}
			return dto;
		}

		/// <summary>
		/// Same search as above, keyed on InfoID instead of Name.
		/// </summary>
		private AccInformationDTO GetAccInformationDTOByID(string InfoID)
		{
			AccInformationDTO dto = new AccInformationDTO();
			IList<AccInformationDTO> list = FE.FindListForCreateAccount();
			foreach (AccInformationDTO dt in list)
			{
				if (InfoID == dt.InfoID)
				{
					dto = dt;
				}
			}
			return dto;
		}

		/// <summary>
		/// Finds the function by InfoID and writes the period and the "1"/"0" value onto the DTO
		/// from the service list; with no match it returns an empty DTO whose Name is null.
		/// </summary>
		private AccInformationDTO GetAccInformationDTO(CustomClass CC)
		{
			AccInformationDTO dto = new AccInformationDTO();
			IList<AccInformationDTO> list = FE.FindListForCreateAccount();

			foreach (AccInformationDTO dt in list)
			{
				if (CC.InfoID == dt.InfoID)
				{
					dto = dt;
					dto.idEnablePeriod = CC.PeriodID;
					dto.Value = CC.value;
				}
			}
			return dto;
		}

		/// <summary>
		/// Splits "InfoID@PeriodID", e.g. "302@5" gives InfoID "302" and PeriodID "5"; an empty
		/// string returns a CustomClass with all fields null, and a string with no "@" throws.
		/// </summary>
		public CustomClass CCGet(string s, string value)
		{
			CustomClass CC = new CustomClass();
			if (s != string.Empty)
			{
				string[] contents = s.Split(new char[] { '@' });
				CC.InfoID = contents[0];
				CC.PeriodID = contents[1];
				CC.value = value;
			}

			return CC;

		}

		/// <summary>
		/// Parses an "&amp;"-separated list with an optional trailing "&amp;", e.g.
		/// "302@5&amp;401@&amp;" gives two entries, both with value "1".
		/// </summary>
		public IList<CustomClass> CCSGet(String ss)
		{
			IList<CustomClass> list = new List<CustomClass>();
			if (ss != string.Empty)
			{
				var classs = ss.TrimEnd("&".ToCharArray()).Split("&".ToCharArray());
				foreach (string s in classs)
				{
					list.Add(CCGet(s, "1"));
				}
			}
			return list;
		}

		[AjaxMethod]
		public object IsBuyModel(string infoID)
		{
			// A key of "303@" is replaced by "302@", so function 303 reports the purchase state of
			// 302.
			if (infoID == "303@")
				infoID = "302@";

			// Starts from bought, so with no UserInfo every function counts as bought and the
			// other flags keep these defaults.
			bool isBuy = true;
			var dType = OptionsPage.GetDeployment();
			bool isCDA = false;
			bool isMPP = false;
			bool isNetJoin = true;
			if (UserInfo != null)
			{

				ILogin loginservice = ServiceFactory.getService<ILogin>();
				var CC = CCGet(infoID, "1");
				var dto = GetAccInformationDTO(CC);
				// Under SaaS, BEI always counts as bought; otherwise the stored BusiInfo BuyInfos
				// is checked when present, else the login service checks on its own.
				if (dType == DeploymentType.SaaS)
				{
					if (dto.Name.ToLower() == "BEI".ToLower())
					{
						isBuy = true;
					}
					else
					{
						var buinesss = AccountValue.GetAccount(AccountEnum.BusiInfo) as BusinessInfo;
						if (buinesss != null && !string.IsNullOrEmpty(buinesss.BuyInfos))
						{
							isBuy = loginservice.CheckBuyModel(dto.Name, buinesss.BuyInfos);
						}
						else
						{
							isBuy = loginservice.CheckBuyModel(dto.Name);
						}
					}
				}
				else
				{
					if (dto.Name.ToLower() == "BEI".ToLower())
					{
						isBuy = true;
					}
					else
					{
						isBuy = loginservice.CheckBuyModel(dto.Name);
					}
					// CustomerManager, PDA and NewRetail set the IsMutiPeriod flag sent to the
					// client.
					if (dto.Name == "CustomerManager" ||
						dto.Name == "PDA" ||
						dto.Name == "NewRetail")
					{
						isMPP = true;
					}
					var accountInfo = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
					// The network check runs only when the cloud app state is not 1; when it is 1,
					// IsNetJoin stays true and IsCloudDataAnalysis becomes true.
					if (accountInfo != null && accountInfo.OpenCloudAppState == 1)
					{
						isCDA = true;
					}
					else
					{
						isNetJoin = GetNetJionState();
					}
				}
			}

			// The SaaS result has only isBuy and the deployment name; other deployments also get
			// the three flags and the lower-case product line.
			if (dType == DeploymentType.SaaS)
			{
				return new
				{
					isBuy = isBuy,
					DeploymentTypeStr = dType.ToString()
				};
			}
			else
			{
				return new
				{
					isBuy = isBuy,
					IsMutiPeriod = isMPP,
					IsCloudDataAnalysis = isCDA,
					IsNetJoin = isNetJoin,
					ProductLineStr = ServerConstants.GetProductlineType().ToString().ToLower()
				};
			}
		}

		[AjaxMethod]
		public Boolean CheckOpenCloudAppState()
		{
			// True only when the stored base account has OpenCloudAppState equal to 1.
			var accountInfo = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
			return accountInfo.OpenCloudAppState == 1;
		}

		/// <summary>
		/// 判断用户网络是否畅通
		/// </summary>
		private Boolean GetNetJionState()
		{
			return ServiceFactory.getService<INetJoinIPReporter>().CheckNetWork();
		}

		/// <summary>
		/// 若用户是升级过来的【且没有启用过过、或者没有勾选过过启用小型企业数据分析的判断】，需要启用
		/// </summary>
		[AjaxMethod]
		public int OpenCloudApp()
		{
			// Sets the cloud app state to 1 on the stored base account, saves it back under
			// BaseModel, and always returns 1.
			var accountInfo = AccountValue.GetAccount(AccountEnum.BaseModel) as AccountStruct;
			accountInfo.OpenCloudAppState = 1;
			AccountValue.SaveAccount(AccountEnum.BaseModel, accountInfo);
			return 1;
		}
	}
}
