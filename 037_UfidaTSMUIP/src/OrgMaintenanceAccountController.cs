/*
 * Runs the administrator's account maintenance page: it builds the toolbar and grid, loads the
 * account list with derived display columns, and exposes Ajax methods for backup, deletion,
 * recovery, capacity, carry-forward and purchase prompts. Init stops the response for non-admin
 * users; the page lifecycle then fills toolbar and grid, and LoadDataAction returns FindPage's
 * table to the client. BackAccount leaves its path and file name in thread-static fields that
 * BackAccountForReal reads right after on the same thread. DeleteAccount always releases the
 * function lock that CheckMutex or CheckMutexDelete registered. GetAccountCarryForwardPeriod
 * briefly switches the user's data source and restores a fixed one afterwards.
 */
using AjaxPro;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.TP.EAP.Cloud.DTO;
using Lanmeria.TP.EAP.Cloud.Interface;
using Smart.Web.UI.WebControls;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.CloudAuthentication.Interface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.VCache;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.Interface;
using Ufida.T.Tool.InjectAttribute;

namespace Ufida.T.SM.UIP
{
	/// <summary>
	/// Read-only list controller with no entity service (EntityService returns null); rows come
	/// from FindPage, not from a query over an entity.
	/// </summary>
	[ClientObject("Ufida.T.SM.Client.OrgMaintenanceAccount")]
	public class OrgMaintenanceAccountController : ReadonlyListController<IEntityService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
	{
		/// <summary>
		/// Account service used for listing accounts, capacity lookups and capacity assignment
		/// throughout the controller.
		/// </summary>
		private IAccount Account = ServiceFactory.getService<IAccount>();

		private Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo aInfo = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>();

		/// <summary>
		/// Backup service: supplies the backup configuration table and records each finished
		/// backup.
		/// </summary>
		private IBack back = ServiceFactory.getService<IBack>();

		/// <summary>
		/// Copied from UserInfo in InitTemplateInfo; stays false when no user info is present.
		/// </summary>
		private bool isAdmin;

		/// <summary>
		/// Static, so every request shares it; it holds the data source name of the most recent
		/// backup made by any request.
		/// </summary>
		private static string DBName;

		/// <summary>
		/// Thread-static so that concurrent requests keep separate values; BackAccount writes it
		/// and BackAccountForReal reads it back on the same thread within one call.
		/// </summary>
		[ThreadStatic]
		private static string BackPathReturn;

		/// <summary>
		/// Paired with BackPathReturn: the backup file name (without folder) from the last
		/// successful BackAccount on this thread.
		/// </summary>
		[ThreadStatic]
		private static string BackFileName;

		private Ufida.T.EAP.Privilege.Interface.IUserService user = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>();

		private Ufida.T.EAP.Logging.ILog log = LogManager.GetLogger(typeof(OrgMaintenanceAccountController));

		/// <summary>
		/// Filled by CollectControls from the view control named "tips"; InitOnlineTipsControls
		/// adds its label here, so that method needs CollectControls to have run first.
		/// </summary>
		private PlaceHolder tipContainer;

		/// <summary>
		/// Process-wide cache for EnableTenant; null means the setting has not been read yet.
		/// </summary>
		private static bool? _enableTenant;

		protected override string PageTitle => ResourceHelper.GetResourceValue("Account", "Account1188");

		public override string MenuTitle => base.PageTitle;

		protected override void CollectControls(Dictionary<string, Control> viewControls)
		{
			base.CollectControls(viewControls);
			// The as-cast yields null if the "tips" control is missing or of another type.
			tipContainer = viewControls["tips"] as PlaceHolder;
		}

		protected override void Init(ControllerContext context)
		{
			// Only administrators get the base initialization; anyone else gets an ended response,
			// so no toolbar, grid or data is produced.
			if (TPContext.Current.User.IsAdmin)
			{
				base.Init(context);
				base.UiFunction = new CustomItemUiFunction();
				base.ClientContext = new NonClientContext();
			}
			else
			{
				base.Response.End();
			}
		}

		protected override void InitTemplateInfo()
		{
			base.InitTemplateInfo();
			base.HasHelpLink = false;
			if (base.UserInfo != null)
			{
				isAdmin = base.UserInfo.IsAdmin;
			}
		}

		protected override void ImportJsFile()
		{
			base.ImportJsFile();
			AddJsFile("SM/SetupAccount/js/OrgMaintenanceAccount.js");
			string[] jsKeys = new string[1] { "Account" };
			ResourceHelper_RWS.RegisterJSResource(base.View, jsKeys);
		}

		protected override void InitFunction()
		{
			CustomItemUiFunction customItemUiFunction = base.UiFunction as CustomItemUiFunction;
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			// Demo cards get only the Exit button; every other card also gets Delete, BackUp,
			// CarryForward, DownLoadHistory, RecoverDelete and Search. The Id values are what the
			// page script matches on.
			if (!IsDemoCard(userInfo.CardNo))
			{
				customItemUiFunction.AddItem(new ToolbarItemInfo
				{
					UID = 2,
					Id = "Delete",
					Enable = true,
					Visible = true,
					HasEvent = true,
					ShortKey = "D",
					Text = ((object)base.GetGlobalResourceObject("Common", "CommonDelete")).ToString()
				});
				customItemUiFunction.AddItem(new ToolbarItemInfo
				{
					UID = 3,
					Id = "BackUp",
					Enable = true,
					Visible = true,
					HasEvent = true,
					ShortKey = "B",
					Text = ((object)base.GetGlobalResourceObject("Account", "Account1270")).ToString()
				});
				customItemUiFunction.AddItem(new ToolbarItemInfo
				{
					UID = 6,
					Id = "CarryForward",
					Enable = true,
					Visible = true,
					HasEvent = true,
					ShortKey = "C",
					Text = ((object)base.GetGlobalResourceObject("Account", "Account1273")).ToString()
				});
				customItemUiFunction.AddItem(new ToolbarItemInfo
				{
					UID = 6,
					Id = "DownLoadHistory",
					Enable = true,
					Visible = true,
					HasEvent = true,
					ShortKey = "H",
					Text = ((object)base.GetGlobalResourceObject("Account", "Account5010")).ToString()
				});
				customItemUiFunction.AddItem(new ToolbarItemInfo
				{
					UID = 6,
					Id = "RecoverDelete",
					Enable = true,
					Visible = true,
					HasEvent = true,
					ShortKey = "R",
					Text = ((object)base.GetGlobalResourceObject("Account", "Account5020")).ToString()
				});
				customItemUiFunction.AddItem(new ToolbarItemInfo
				{
					UID = 9,
					Id = "Search",
					Enable = true,
					Visible = true,
					HasEvent = true,
					Text = ((object)base.GetGlobalResourceObject("Account", "AccountSearch")).ToString()
				});
			}
			customItemUiFunction.AddItem(new ToolbarItemInfo
			{
				UID = 8,
				Id = "Exit",
				Enable = true,
				Visible = true,
				HasEvent = true,
				Text = ((object)base.GetGlobalResourceObject("Account", "Account1272")).ToString()
			});
		}

		private bool IsDemoCard(string cardNo)
		{
			// The service is looked up on every call, not cached in a field.
			return ServiceFactory.getService<ISaasAuthentication>().IsDemoCard(cardNo);
		}

		protected override void InitControl()
		{
			base.InitControl();
		}

		/// <summary>
		/// Reads the "EnableTenant" app setting once per process; only the exact lowercase string
		/// "true" enables it, so "True" or a missing key gives false.
		/// </summary>
		private bool EnableTenant
		{
			get
			{
				if (!_enableTenant.HasValue)
				{
					_enableTenant = WebConfigurationManager.AppSettings["EnableTenant"] == "true";
				}
				return _enableTenant.Value;
			}
		}

		/// <summary>
		/// Column keys must match the column names of the table FindPage returns, since the grid
		/// binds by these names.
		/// </summary>
		protected override void InitGrid()
		{
			((SmartGrid)base.Grid).RowHeaderVisible = true;
			((SmartGrid)base.Grid).ColumnSizeable = true;
			((SmartGrid)base.Grid).AllowSorting = true;
			base.Grid.AfterLoadGrid = "AfterGridLoad";
			((SmartGrid)base.Grid).OnRowClicked = "OnRowSelected";
			((WebControl)base.Grid).Enabled = true;
			((SmartGrid)base.Grid).ReadOnly = false;
			((SmartGrid)base.Grid).ActiveMode = ActiveMode.RowMode;
			base.Grid.OnComboDropDown = "OnComboDropDown();";
			AddGridColumn("accountNum", ((object)base.GetGlobalResourceObject("Account", "Account1258")).ToString());
			// Mixed-case names are lowered so they line up with the lower-case column names of the
			// data table.
			AddGridColumn("cacc_name".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1259")).ToString(), (Unit)512, visible: true);
			AddGridColumn("VersionNo".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1068")).ToString(), (Unit)128, visible: true);
			AddGridColumn("cAcc_MasterName".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1276")).ToString(), (Unit)130, visible: true);
			AddGridColumn("Period".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1192")).ToString(), visible: true);
			AddGridColumn("IsCarryForward", ((object)base.GetGlobalResourceObject("Account", "Account4030")).ToString(), visible: true);
			AddGridColumn("IsDelete", ((object)base.GetGlobalResourceObject("Account", "Account5030")).ToString(), visible: true);
			// The raw capacity column stays hidden; the visible one shows FindPage's one-decimal
			// text of the same value.
			AddGridColumn("actualcapacity", "实际容量(G)");
			AddGridColumn("actualcapacityfloat", "实际容量(G)", visible: true);
			// The available-capacity column, an editable drop-down, appears only when no VIP
			// server is open for the organisation.
			if (!IsOpenVipServer())
			{
				AddGridColumn("availablecapacity", "可用容量(G)", visible: true);
			}
			AddGridColumn("cAcc_Num".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1258")).ToString());
			AddGridColumn("iYear".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1277")).ToString());
			AddGridColumn("ID".ToLower(), ((object)base.GetGlobalResourceObject("Account", "Account1278")).ToString());
			AddGridColumn("DsName".ToLower(), "DsName");
			AddGridColumn("IsUninstall", "IsUninstall");
			AddGridColumn("IsUpdate", "IsUpdate");
			AddGridColumn("cstate", "cstate");
			// The tenant column is shown only when tenancy is enabled and the current user has no
			// domain of their own, so a domain-bound user never sees it.
			if (EnableTenant && string.IsNullOrEmpty(base.UserInfo.Domain))
			{
				AddGridColumn("Domain", "租户", visible: true);
			}
		}

		/// <summary>
		/// Two-argument overload: read-only column left at the column type's default visibility and
		/// width.
		/// </summary>
		private void AddGridColumn(string key, string value)
		{
			TongColumn col = new TongColumn(key, value);
			((SmartGridColumn)col).ReadOnly = true;
			base.Grid.Columns.Add((SmartGridColumn)(object)col);
		}

		/// <summary>
		/// Capacity keys become editable drop-downs when no VIP server is open; all other keys
		/// become read-only text columns with the given visibility.
		/// </summary>
		private void AddGridColumn(string key, string value, bool visible)
		{
			// IsOpenVipServer calls the account service on each use, so building the grid makes
			// one such call here per column added through this overload.
			if (!IsOpenVipServer() && (key == "availablecapacity" || key == "queryavailablecapacity"))
			{
				// The combo is always visible and editable; the visible argument is not used on
				// this branch.
				ComboColumn combo = new ComboColumn();
				((SmartGridColumn)combo).IDColumn = key;
				((SmartGridColumn)combo).ReadOnly = false;
				((SmartGridColumn)combo).ColumnName = key;
				((TongColumn)combo).HeaderText = value;
				((SmartGridColumn)combo).Visible = true;
				combo.Enable = true;
				((TongColumn)combo).AllowEdit = true;
				((SmartGridColumn)combo).AllowSorting = false;
				((SmartGridColumn)combo).HorizontalAlign = Lanmeria.EAP.TSystem.Web.UI.WebControls.HorizontalAlign.Left;
				((SmartGridColumn)combo).Width = new Unit(120);
				((SmartGridColumn)combo).VerticalAlign = Smart.Web.UI.WebControls.VerticalAlign.Top;
				// Options come from the shared capacity list; each entry's key becomes the shown
				// text and its value the item value.
				foreach (KeyValuePair<string, string> item in Ufida.T.SM.DTO.Account.AccountConstant.CapacityDropDownList)
				{
					combo.Items.Add(new ListItem(item.Key, item.Value));
				}
				// "availablecapacity" and "queryavailablecapacity" get different client click
				// handlers so the script can tell the two kinds of capacity apart.
				if (key == "availablecapacity")
				{
					combo.OnComboClick = "OnComboClick(this);";
				}
				else
				{
					combo.OnComboClick = "OnQueryComboClick(this);";
				}
				base.Grid.Columns.Add((SmartGridColumn)combo);
			}
			else
			{
				TongColumn col = new TongColumn(key, value);
				((SmartGridColumn)col).Visible = visible;
				((SmartGridColumn)col).ReadOnly = true;
				base.Grid.Columns.Add((SmartGridColumn)col);
			}
		}

		/// <summary>
		/// Same as the two-argument overload but with an explicit width and visibility.
		/// </summary>
		private void AddGridColumn(string key, string value, Unit width, bool visible)
		{
			TongColumn col = new TongColumn(key, value);
			((SmartGridColumn)col).Visible = visible;
			((SmartGridColumn)col).ReadOnly = true;
			((SmartGridColumn)col).Width = width;
			base.Grid.Columns.Add((SmartGridColumn)(object)col);
		}

		protected override void RegisterClientEvent()
		{
		}

		public override void SetPageSize()
		{
		}

		protected override void InitCulture()
		{
		}

		protected override void InitColumnSet()
		{
		}

		[AjaxAction]
		public void SaveAction(AjaxActionContext data)
		{
		}

		[AjaxAction]
		public void LoadDataAction(AjaxActionContext data)
		{
			// Empty field list and filter: FindPage ignores both and always loads the full account
			// list.
			data.ResponseData.Data = FindPage(string.Empty, string.Empty);
			// Stops the base controller from running further processing after this action has
			// filled the response.
			base.IsKeepExecuting = false;
		}

		/// <summary>
		/// The account source depends on the product line: the cloud line lists accounts by the
		/// user's card number, other lines list all accounts for the tenant and setup version. The
		/// incoming field list and filter are not used.
		/// </summary>
		public override UFTable FindPage(string selectedFields, string whereOql)
		{
			string SetupVersion = Convert.ToString(AccountManager.GetSetupVersion());
			string TenantId = base.UserInfo.TenantId;
			UserInfo user = TPContext.Current.User as UserInfo;
			log.Warn((object)("EnterpriseAdmin:" + user.UserName));
			log.Warn((object)("EnterpriseAdmin:FindPage:CardNo:" + user.CardNo));
			DataTable table;
			if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Cloud)
			{
				table = Account.GetCloudAccountsByCardNo(user.CardNo);
			}
			else
			{
				UFTable result = Account.GetTenantVersionAllAccount(TenantId, SetupVersion);
				table = result.DataTable;
			}
			// The source table must already hold cAcc_Num, cstate, cacc_name, availablecapacity,
			// dsname, actualcapacity and Period, because each row reads or writes them.
			if (table != null)
			{
				log.Warn((object)("EnterpriseAdmin:FindPage:CardNo:tablecount:" + table.Rows.Count));
				// Columns the grid shows that the source lacks are added before the rows are
				// filled.
				table.Columns.Add(new DataColumn("accountNum", typeof(string)));
				table.Columns.Add("IsUpdate", typeof(bool));
				table.Columns.Add("IsCarryForward", typeof(string));
				table.Columns.Add("IsDelete", typeof(string));
				table.Columns.Add(new DataColumn("cAcc_Status", typeof(string)));
				table.Columns.Add("actualcapacityfloat", typeof(string));
				bool isOpenVipServer = IsOpenVipServer();
				for (int i = 0; i < table.Rows.Count; i++)
				{
					string accNum = table.Rows[i]["cAcc_Num"].ToString();
					// Pads the account number to six digits, for example "12" becomes "000012".
					table.Rows[i]["accountNum"] = accNum.PadLeft(6, '0');
					string state = Convert.ToString(table.Rows[i]["cstate"]);
					// Only cstate "0" is shown as carried forward; every other state is shown as
					// not carried forward.
					table.Rows[i]["IsCarryForward"] = ((state == "0") ? "是" : "否");
					// States "0" and "7" mark query accounts: their name gets a suffix and their
					// available capacity is set to 30.
					if (state == "0" || state == "7")
					{
						table.Rows[i]["cacc_name"] = table.Rows[i]["cacc_name"]?.ToString() + "-查询账套";
						table.Rows[i]["availablecapacity"] = 30;
					}
					// cstate "777" is labelled deleted, "108" recovering, and any other value
					// normal.
					string deleteState = ((!(Convert.ToString(table.Rows[i]["cstate"]) == "777")) ? ((Convert.ToString(table.Rows[i]["cstate"]) == "108") ? "恢复中" : "正常") : "已删除");
					table.Rows[i]["IsDelete"] = deleteState;
					// With a VIP server every row's available capacity becomes 150, replacing the
					// 30 set for query accounts above.
					if (isOpenVipServer)
					{
						table.Rows[i]["availablecapacity"] = 150;
					}
					string dsName = table.Rows[i]["dsname"].ToString();
					// A null capacity counts as 0; zero or negative values are then asked from the
					// account service by data source name. The text is parsed with the current
					// culture.
					float capacity = ((table.Rows[i]["actualcapacity"] != DBNull.Value) ? float.Parse(table.Rows[i]["actualcapacity"].ToString()) : 0f);
					if (capacity <= 0f)
					{
						capacity = Account.GetAccountCapacity(dsName);
					}
					// One decimal place, so a capacity of 2.35 is shown as "2.4" (the float is
					// rounded for display).
					table.Rows[i]["actualcapacityfloat"] = capacity.ToString("f1");
				}
			}
			// A missing source table yields an empty table instead of null, so the client always
			// gets a table.
			if (table == null)
			{
				return new UFTable
				{
					DataTable = new DataTable()
				};
			}
			// Sorting through the default view and copying it with ToTable returns the rows newest
			// period first.
			DataView dataView = table.DefaultView;
			dataView.Sort = "Period desc";
			return new UFTable
			{
				DataTable = dataView.ToTable()
			};
		}

		[AjaxMethod]
		public string VipServerInfoUrl()
		{
			// Any exception while reading the configured site address falls back to the fixed
			// homepage link.
			try
			{
				return Ufida.T.EAP.Config.CloudInterface.mspsite.url + "/homepage";
			}
			catch (Exception)
			{
				return "https://msp.example/homepage";
			}
		}

		[AjaxMethod]
		public string GetPartnerStoreUrl()
		{
			string value = ServiceFactory.getService<ISystemOptionService>().GetValue("partnerstore");
			// A blank system option falls back to the default store host; the product id in the
			// query string is fixed and the org id comes from the user's card.
			value = (string.IsNullOrWhiteSpace(value) ? "partnerstore.example" : value);
			return string.Format("https://{0}/corder?productId={1}&orgId={2}", value, 400624, GetOrgId());
		}

		[AjaxMethod]
		public void SetAccountCapacity(string accountNum, string capacity, bool isQuery)
		{
			Account.SetAccountCapacity(accountNum, capacity, isQuery);
		}

		[AjaxMethod]
		public string GetCapacityInfo()
		{
			// With a VIP server the capacity text is the server summary; the overload calculation
			// below is skipped.
			if (IsOpenVipServer())
			{
				return GetVipServerInfo();
			}
			int needCapacity = 0;
			int buyedCapacity = 0;
			int freeCapacity = 0;
			int maxAvailableCapacity = 0;
			int rowCount = 0;
			buyedCapacity = Account.GetBuyCapacityInfo(GetOrgId()).Item1;
			string setupVersion = Convert.ToString(AccountManager.GetSetupVersion());
			string tenantId = base.UserInfo.TenantId;
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			DataTable accounts = null;
			// The accounts are loaded only on the cloud product line; on other lines all figures
			// except the purchased capacity stay 0.
			if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Cloud)
			{
				accounts = Account.GetCloudAccountsByCardNo(userInfo.CardNo);
			}
			if (accounts != null && accounts.Rows.Count > 0)
			{
				needCapacity = Account.NeedCapacity(accounts, false);
				// Query accounts (states 7 and 0) are left out of the allocation sum, matching
				// FindPage's fixed 30 for them.
				DataRow[] rows = accounts.Select("cstate <> 7 and cstate <> 0");
				rowCount = rows.Length;
				if (rows != null && rows.Length != 0)
				{
					for (int i = 0; i < rows.Length; i++)
					{
						// A null or zero capacity counts as 15. For example rows with 20 and 0 add
						// up to 20 + 15 = 35.
						maxAvailableCapacity += ((rows[i]["availablecapacity"] == null || rows[i]["availablecapacity"] == DBNull.Value || rows[i]["availablecapacity"].ToString() == "0") ? 15 : int.Parse(rows[i]["availablecapacity"].ToString()));
					}
				}
				// Only capacity above 15 per account uses purchased capacity. With 50 purchased,
				// rows summing to 35 and two rows: 50 - (35 - 2 × 15) = 45 still to be assigned.
				freeCapacity = buyedCapacity - (maxAvailableCapacity - rowCount * 15);
			}
			// The HTML carries element ids and a hidden org id field that the page script reads.
			return string.Empty + string.Format("超负荷<font id='needCapacity' style='color:blue;'>{0}</font>G，", needCapacity) + string.Format("已扩容<font id='buyedCapacity' style='color:blue;'>{0}</font>G，", buyedCapacity) + string.Format("待分配<font id='freeCapacity' style='color:green;'>{0}</font>G", freeCapacity) + "<input type='hidden' id='hidOrgId' value='" + GetOrgId() + "' />";
		}

		private string GetVipServerInfo()
		{
			// The description comes from the subscription detail; the number is the total capacity
			// of all accounts.
			Tuple<string, float> capacityInfo = GetVipCapacityInfo();
			string productDesc = capacityInfo.Item1;
			string capacityText = capacityInfo.Item2.ToString("f1");
			return "<Bold style='color:black;'>| </Bold> " + productDesc + "，" + "账套容量共<font id='needCapacity' style='color:blue;'>" + capacityText + "</font>G" + "&nbsp;&nbsp;&nbsp;<button type='button' onclick='VIPServerInfo()' >服务器详情</button>" + "<input type='hidden' id='hidOrgId' value='" + GetOrgId() + "' />";
		}

		private bool IsOpenVipServer()
		{
			return Account.IsOpenVipServer(GetOrgId());
		}

		private Tuple<string, float> GetVipCapacityInfo()
		{
			string setupVersion = Convert.ToString(AccountManager.GetSetupVersion());
			string tenantId = base.UserInfo.TenantId;
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			DataTable dataTable;
			// The same source choice as FindPage, so the total covers the same rows as the grid.
			if (ServerConstants.GetProductlineType() == TPDeployment.ProductLine.Cloud)
			{
				dataTable = Account.GetCloudAccountsByCardNo(userInfo.CardNo);
			}
			else
			{
				UFTable result = Account.GetTenantVersionAllAccount(tenantId, setupVersion);
				dataTable = result.DataTable;
			}
			string productDesc = GetVipServerDetail().Item1;
			float totalCapacity = 0f;
			if (dataTable == null)
			{
				return new Tuple<string, float>(productDesc, totalCapacity);
			}
			foreach (DataRow row in dataTable.Rows)
			{
				// Same capacity rule as FindPage: a null or non-positive stored value is replaced
				// by the service's figure for that data source.
				float capacity = ((row["actualcapacity"] != DBNull.Value) ? float.Parse(row["actualcapacity"].ToString()) : 0f);
				if (capacity <= 0f)
				{
					string accountNum = row["dsname"].ToString();
					capacity = Account.GetAccountCapacity(accountNum);
				}
				totalCapacity += capacity;
			}
			return new Tuple<string, float>(productDesc, totalCapacity);
		}

		private Tuple<string, string> GetVipServerDetail()
		{
			string productDesc = string.Empty;
			string orderId = string.Empty;
			string version = string.Empty;
			// The service returns a loosely typed object, so the list is reached through dynamic
			// member and indexer access; a missing member throws at run time.
			object detailInfo = ServiceFactory.getService<Ufida.T.EAP.CloudAuthentication.Interface.IAuthentication>().FindOrgSubAppDetailInfoList(GetOrgId(), "31201");
			List<object> infoList = ((dynamic)detailInfo).orgSubAppDetailInfoList as List<object>;
			if (infoList != null && infoList.Count > 0)
			{
				foreach (dynamic info in infoList)
				{
					ArrayList detailList = info["orgSubAppDetailInfo"] as ArrayList;
					// Entries without a detail list are skipped.
					if (detailList == null || info.Count < 1)
					{
						continue;
					}
					foreach (object detail in detailList)
					{
						Dictionary<string, object> dictionary = detail as Dictionary<string, object>;
						// Only details whose status is "1" are used; when several qualify, the
						// last one's order id and version win.
						if (!((string)((dynamic)dictionary["status"]).ToString() != "1"))
						{
							Dictionary<string, object> authItems = dictionary["authItems"] as Dictionary<string, object>;
							orderId = dictionary["orderId"].ToString();
							foreach (KeyValuePair<string, object> authItem in authItems)
							{
								if (authItem.Key == "version")
								{
									version = authItem.Value.ToString();
								}
							}
						}
					}
				}
			}
			if (!string.IsNullOrWhiteSpace(version))
			{
				// Versions other than the four listed leave the description empty.
				switch (version)
				{
				case "3":
					productDesc = "共享集群";
					break;
				case "6":
					productDesc = "4核16G磁盘100G";
					break;
				case "9":
					productDesc = "4核16G磁盘100G2台";
					break;
				case "12":
					productDesc = "8核16G磁盘100G";
					break;
				}
			}
			return new Tuple<string, string>(productDesc, orderId);
		}

		private string GetOrgId()
		{
			// Every call asks the authentication service again; GetCapacityInfo and
			// GetVipServerInfo can do this several times per request.
			ISaasAuthentication saasAuthentication = ServiceFactory.getService<ISaasAuthentication>();
			string cardNo = (TPContext.Current.User as UserInfo).CardNo;
			return saasAuthentication.GetOrderOrgIdByCardNo(cardNo).Item1;
		}

		[AjaxMethod]
		public void AutoSignCapacity(int buyCapacity, bool isQuery)
		{
			try
			{
				UserInfo userInfo = TPContext.Current.User as UserInfo;
				// The error message is logged and the exception rethrown unchanged, so the client
				// still sees the failure.
				Account.AutoSignCapacity(userInfo.CardNo, buyCapacity, isQuery);
			}
			catch (Exception ex)
			{
				log.Error((object)ex.Message);
				throw;
			}
		}

		/// <summary>
		/// True when the given product flag differs from the installed one (ignoring case), or when
		/// the flags match and the patch version differs.
		/// </summary>
		private bool GetIsUpgrade(string ver, string verNo)
		{
			IBuildInfo buildInfo = ServiceFactory.getService<IBuildInfo>();
			PatchBuildInfo patchBuildInfo = buildInfo.GetPatchBuildInfo();
			string productFlag = buildInfo.GetProductBuildInfo().ProductFlag;
			string patchVersion = patchBuildInfo.PatchVersion;
			ver = ver.ToLower();
			if (string.Compare(ver, productFlag, StringComparison.OrdinalIgnoreCase) != 0)
			{
				return true;
			}
			if (string.Compare(patchVersion, verNo, StringComparison.OrdinalIgnoreCase) != 0)
			{
				return true;
			}
			return false;
		}

		public override IEntityService<Ufida.T.EAP.Domains.DTO> EntityService => null;

		protected override void SetState()
		{
		}

		[AjaxMethod]
		public bool BackAccount(string AccNum, string AccName, string AccYear, string backPath)
		{
			// Rejects calls from a session that is no longer logged in before any backup work.
			if (!TPContext.Current.User.IsLogin)
			{
				throw new SessionException();
			}
			DataTable dataTable = new DataTable();
			dataTable = back.GetConfigTable();
			// An empty backup configuration returns false without backing up.
			if (dataTable.Rows.Count > 0)
			{
				// Local backups use the given path or, when it is empty, the default path; remote
				// backups always use the remote server's data folder and ignore the given path.
				if (Convert.ToBoolean(dataTable.Rows[0]["IsLocal"]))
				{
					if (string.IsNullOrEmpty(backPath))
					{
						backPath = AccountManager.GPath;
					}
				}
				else
				{
					IAccount account = ServiceFactory.getService<IAccount>();
					string remoteConfigIP = Convert.ToString(dataTable.Rows[0]["DatabaseServer"]);
					backPath = account.GetRemoteDBDataPath(remoteConfigIP);
				}
			}
			else
			{
				return false;
			}
			string saveFileName = DateTime.Now.ToString("yyyyMMddHHmmss");
			// The path is joined without a separator, so it needs a trailing one to put the file
			// inside that folder. The timestamp down to seconds keeps names unique per account
			// within a second.
			string bakfilename = backPath + AccNum + AccName + saveFileName;
			string bakName = AccNum + AccName + saveFileName;
			string dsName = new AccountManager().GetDsName(AccNum);
			DBName = dsName;
			DateTime now = DateTime.Now;
			AccountManager.GetHostAndPort();
			Ufida.T.EAP.AccountUpdate.IVersionUpdate versionUpdate = ServiceFactory.getService<Ufida.T.EAP.AccountUpdate.IVersionUpdate>();
			try
			{
				versionUpdate.SetUserInfo(GetUserInfo());
				// Any returned messages mean the backup did not complete; they are joined and
				// thrown as a space error.
				List<string> list = ServiceFactory.getService<IBack>().BackupDatabaseWithImpersonation(dsName, bakfilename, bakName, "");
				if (list != null && list.Count > 0)
				{
					string message = string.Empty;
					for (int i = 0; i < list.Count; i++)
					{
						message += list[i];
					}
					throw new PlatformException
					{
						ErrorCode = "SpaceNotEnough",
						OperatingValue = message
					};
				}
				// The backup is recorded only after the database backup returned no messages.
				back.InsertBackup(dsName, now, AccName, bakName, backPath, "admin", 1);
				BackPathReturn = backPath;
				BackFileName = bakName;
			}
			catch (PlatformException ex)
			{
				// The space error passes its joined messages through as is; other platform errors
				// are turned into a resource text looked up by their error code.
				if (ex.ErrorCode.Equals("SpaceNotEnough"))
				{
					throw new Exception(ex.OperatingValue);
				}
				throw new Exception(ResourceHelper.GetResourceValue("Account", ex.ErrorCode));
			}
			catch (Exception ex2)
			{
				// Messages containing the server resource text are replaced by a prompt naming the
				// service to start; anything else is logged with its stack trace and rethrown.
				if (ex2.Message.Contains(ResourceHelper.GetResourceValue("Account", "AccountServerStr")))
				{
					string serviceName = "Ufida_T_Tool_FENRERENServices";
					throw new Exception(string.Format(ResourceHelper.GetResourceValue("Account", "AccountServerStart"), serviceName));
				}
				log.Error((object)ex2.Message);
				log.Error((object)ex2.StackTrace);
				throw ex2;
			}
			return true;
		}

		private UserInfo GetUserInfo()
		{
			return TPContext.Current.User as UserInfo;
		}

		/// <summary>
		/// Returns an empty string when the lock is taken, otherwise the lock or error message, so
		/// the client can show why the function is busy.
		/// </summary>
		[AjaxMethod]
		public string CheckMutex(string url, string accNum, string functionTag)
		{
			IMutex mutex = ServiceFactory.getService<IMutex>();
			try
			{
				// Only this function tag first checks whether users are still working in the
				// account.
				if (functionTag == "SYS0104")
				{
					mutex.CheckUserFunction(accNum);
				}
				mutex.RegisterFunction(url, accNum, functionTag);
			}
			catch (MutexException ex)
			{
				return ex.MutexMessage;
			}
			catch (Exception ex2)
			{
				return ex2.Message;
			}
			return string.Empty;
		}

		/// <summary>
		/// Like CheckMutex, but registers an exclusive lock that also names the data source.
		/// </summary>
		[AjaxMethod]
		public string CheckMutexDelete(string url, string accNum, string functionTag, string dsName)
		{
			IMutex mutex = ServiceFactory.getService<IMutex>();
			try
			{
				if (functionTag == "SYS0104")
				{
					mutex.CheckUserFunction(accNum);
				}
				mutex.RegisterMutex(url, accNum, functionTag, dsName);
			}
			catch (MutexException ex)
			{
				return ex.MutexMessage;
			}
			catch (Exception ex2)
			{
				return ex2.Message;
			}
			return string.Empty;
		}

		[AjaxMethod]
		public void LogOutFunction(string url, string accNum, string functionTag)
		{
			IMutex mutex = ServiceFactory.getService<IMutex>();
			if (mutex != null)
			{
				mutex.LogoutFunction(url, accNum, functionTag);
			}
		}

		/// <summary>
		/// Removes the linked retail account first, then deletes the cloud account and reads the
		/// JSON reply. The function lock is always released in finally, whether or not deletion
		/// succeeded.
		/// </summary>
		[AjaxMethod]
		public bool DeleteAccount(string AccID, string dsName, string url, string accNum, string functionTag)
		{
			log.Warn((object)$"1.0DeleteAccount删除账套开始！账套编码：{accNum}，账套id：{AccID}");
			IMutex mutex = ServiceFactory.getService<IMutex>();
			bool isSuccess = true;
			string message = string.Empty;
			try
			{
				if (!(TPContext.Current.User as UserInfo).IsLogin)
				{
					throw new SessionException("会话超时，请重新登录");
				}
				log.Warn((object)"2.0DeleteAccount删除账套：获取上下文成功！");
				ServiceFactory.getService<ISMRetailAccountService>().DeleteCCAccount(AccID);
				log.Warn((object)"2.1DeleteAccount删除CC账套成功！");
				Ufida.T.EAP.DataStruct.Context.AccountStruct accountById = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>().GetAccountById(AccID);
				string accountName = accountById.AccountName;
				int accountNum = accountById.AccountNum;
				log.Warn((object)"3.0DeleteAccount删除账套：获取账套数据成功！");
				Ufida.T.SM.Interface.IAccountService accountService = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>();
				log.Warn((object)"3.0DeleteAccount删除账套：前置校验完成！");
				string response = accountService.DeleteCloudAccount(AccID);
				log.Warn((object)("4.0DeleteAccount删除账套：调用接口返回值：" + response));
				JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
				Dictionary<string, object> deleteResult = new Dictionary<string, object>();
				// The reply is expected as a JSON object; a missing "type" leaves the result as
				// success, and "type" equal to "1" means success.
				deleteResult = javaScriptSerializer.Deserialize(response, deleteResult.GetType()) as Dictionary<string, object>;
				if (deleteResult.ContainsKey("type"))
				{
					isSuccess = deleteResult["type"].ToString() == "1";
				}
				if (deleteResult.ContainsKey("message"))
				{
					message = deleteResult["message"].ToString();
				}
				if (!isSuccess)
				{
					throw new Exception(message);
				}
				log.Warn((object)"4.0DeleteAccount删除账套：返回值解析完成！");
				// The operation log is written only on success, since a failure throws before this
				// point.
				ServiceFactory.getService<Ufida.T.SM.CommonInterface.IOperationLogService>().AddLogInf(BringType.operationLog, "SYS", "SYS100020", "删除账套", isSuccess ? Status.OK : Status.Fail, "", $"删除账套  账套编码:{accountNum}，账套名称:{accountName}:" + message);
				log.Warn((object)"4.0DeleteAccount删除账套：记录操作日志！");
				return isSuccess;
			}
			catch (Exception ex2)
			{
				// The exception is logged with its stack trace and rethrown to the client.
				isSuccess = false;
				log.Warn((object)("DeleteAccount删除账套失败：" + ex2.Message + ex2.StackTrace));
				throw ex2;
			}
			finally
			{
				mutex.LogoutFunction(url, accNum, functionTag);
			}
		}

		[AjaxMethod]
		public bool GetIsUpdate(string isUninstall, string ver, string verNo)
		{
			string dBServerVersion = Account.GetDBServerVersion();
			string setupVersion = AccountManager.GetSetupVersion().ToString();
			bool uninstalled = false;
			try
			{
				// A value that is not a boolean string is logged and treated as not uninstalled.
				uninstalled = Convert.ToBoolean(isUninstall);
			}
			catch (Exception ex)
			{
				LogManager.GetLogger(typeof(OrgMaintenanceAccountController)).Error((object)ex.Message);
			}
			// True when an uninstalled account has another version than the setup, or when
			// versions match but the account's version number differs from the database server's.
			// With equal versions, "1" against "2" gives true.
			return uninstalled && string.Compare(ver, setupVersion, ignoreCase: false) != 0 || (string.Compare(ver, setupVersion, ignoreCase: false) == 0 && verNo != dBServerVersion);
		}

		[AjaxMethod]
		public string[] BackAccountForReal(string AccNum, string AccName, string AccYear, string backPath)
		{
			// An empty path is set to the absolute data folder, but BackAccount then replaces it
			// with the remote path when the configuration is not local.
			if (string.IsNullOrEmpty(backPath))
			{
				backPath = new DirectoryInfo(Constants.getAbsolutePath("../DBServer/data")).FullName;
			}
			// False from BackAccount (no configuration) becomes null.
			if (!BackAccount(AccNum, AccName, AccYear, backPath))
			{
				return null;
			}
			// Folder with a trailing backslash, the backup file name, and the same name
			// URL-encoded for a download link.
			return new string[3]
			{
				BackPathReturn.EndsWith("\\") ? BackPathReturn : (BackPathReturn + "\\"),
				BackFileName,
				base.Server.UrlEncode(BackFileName)
			};
		}

		[AjaxMethod]
		public string CheckUpgrade(string dsName)
		{
			try
			{
				// Returns the string "true" when the check passes, otherwise the error message;
				// the data source argument is not used.
				ServiceFactory.getService<Ufida.T.SM.Upgrade.Interface.IUpgrade>().VersionCheck();
				return "true";
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		/// <summary>
		/// Adds the cloud update tip label to the "tips" placeholder; the label does not keep view
		/// state.
		/// </summary>
		private void InitOnlineTipsControls()
		{
			Label label = new Label();
			((Control)label).EnableViewState = false;
			label.Text = ResourceHelper.GetResourceValue("Account", "CloudUpdateTip");
			((Control)tipContainer).Controls.Add((Control)(object)label);
		}

		[AjaxMethod]
		public string GetCurrentVersion()
		{
			try
			{
				VersionTypeEnum versionType = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().VersionType;
				return versionType.ToString();
			}
			catch (Exception ex)
			{
				return ex.Message;
			}
		}

		[AjaxMethod]
		public void SyncAccountUserToSysDB(string dsName)
		{
			ServiceFactory.getService<IAccount>().SyncAccountUserToSysDB(dsName);
		}

		[FeatureMethod("SM.CheckAccountCount2", "", OrderId = -1)]
		[AjaxMethod]
		public bool CheckAccountCount2()
		{
			return ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsAccountExcessive(hasCheckCard: false);
		}

		[AjaxMethod]
		public bool CheckAccountCount()
		{
			return ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().IsAccountExcessive(hasCheckCard: false);
		}

		[AjaxMethod]
		public object GetVersionInfo()
		{
			UserInfo userInfo = GetUserInfo();
			IBuildInfo buildInfo = ServiceFactory.getService<IBuildInfo>();
			VersionTypeEnum versionType = buildInfo.GetProductBuildInfo().VersionType;
			string versionNo = buildInfo.GetPatchBuildInfo().PatchVersion;
			// Enterprise deployments take the version type and number from the logged-in user
			// rather than from the build.
			if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Enterprise)
			{
				versionType = userInfo.VersionType;
				versionNo = base.UserInfo.VersionNo;
			}
			// BE is true only when the version type's numeric value is 150; VE carries the version
			// number text.
			return new
			{
				BE = ((int)versionType == 150),
				VE = versionNo
			};
		}

		[AjaxMethod]
		public object SendVerifyCode(string userName, string bus)
		{
			Ufida.T.SM.Interface.IAccountService accountService = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>();
			// A name containing "@" is treated as an email address; anything else gets an SMS
			// code.
			if (userName.Contains("@"))
			{
				return accountService.SendCustomEmailVerifyCode(userName, bus);
			}
			return accountService.SendCustomMobileVerifyCode(userName, bus);
		}

		[AjaxMethod]
		public object ValidVerifyCode(string userName, string code, string bus)
		{
			return ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().ValidVerifyCode(userName, code, bus);
		}

		[AjaxMethod]
		public object VerifyCodeTips()
		{
			string codeTypeName = string.Empty;
			string cdKey = (TPContext.Current.User as UserInfo).CDKey;
			// The buyer's active user decides the channel: containing "@" means email, otherwise
			// mobile.
			string verifyCodeType = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>().GetBuyInfo(cdKey)["ActiveUser"];
			if (verifyCodeType.Contains("@"))
			{
				codeTypeName = "邮箱";
			}
			else
			{
				codeTypeName = "手机";
			}
			CloudUserDTO currentUser = null;
			string cloudUserName = string.Empty;
			// When no cloud user is found, currentUser stays null and the tip shows an empty user
			// name.
			ServiceFactory.getService<ICloudService>().HasCloudUser(verifyCodeType, ref currentUser, false);
			if (currentUser != null)
			{
				cloudUserName = currentUser.UserName;
			}
			string verifyCodeTips = string.Format(ResourceHelper.GetResourceValue("Account", "VerifyCodeTips"), codeTypeName, verifyCodeType, cloudUserName);
			return new
			{
				VerifyCodeType = verifyCodeType,
				VerifyCodeTips = verifyCodeTips
			};
		}

		[AjaxMethod]
		public string CheckCarryForward(int caccNum)
		{
			try
			{
				// Errors are logged and their message returned, so the client gets either the
				// check result or the error text.
				return ServiceFactory.getService<Ufida.T.SM.CarryForward.Interface.ICarryForward>().CheckCarryForward(caccNum);
			}
			catch (Exception ex)
			{
				log.Warn((object)("CheckCarryForward结转前校验错误：" + ex.Message));
				log.Warn((object)("CheckCarryForward结转前校验错误：" + ex.StackTrace));
				return ex.Message;
			}
		}

		[AjaxMethod]
		public bool GetMinReserveCloudAccounts()
		{
			try
			{
				string versionMessage = string.Empty;
				string fullVersion = "15.000.000.0000";
				string reserveMessage = string.Empty;
				UserInfo userInfo = TPContext.Current.User as UserInfo;
				IAccount account = ServiceFactory.getService<IAccount>();
				ISaasAuthentication saasAuthentication = ServiceFactory.getService<ISaasAuthentication>();
				// If no version row is found, the default full version set above is kept.
				UFTable versionNoAndSIDByCardNo = ServiceFactory.getService<IAccount>().GetVersionNoAndSIDByCardNo(userInfo.CardNo, userInfo.CDKey);
				if (versionNoAndSIDByCardNo != null && versionNoAndSIDByCardNo.Count > 0)
				{
					fullVersion = versionNoAndSIDByCardNo.DataTable.Rows[0]["FullVersion"].ToString();
				}
				VersionTypeEnum versionType = saasAuthentication.GetVersionType(userInfo.CardNo, userInfo.CDKey, out versionMessage);
				Ufida.T.EAP.DataStruct.Context.AccountStruct minReserveRegionAccount = account.GetMinReserveRegionAccount((int)versionType, fullVersion, userInfo.CardNo, out reserveMessage);
				// A template without a data source name counts as not found and returns false.
				if (string.IsNullOrEmpty(minReserveRegionAccount.DsName) || string.IsNullOrEmpty(minReserveRegionAccount.AccountID.ToString()))
				{
					log.Warn((object)"GetMinReserveCloudAccounts新建账套未找到可用的模板库！");
					return false;
				}
				log.Warn((object)("GetMinReserveCloudAccounts新建账套获取模板库成功，账套为：" + minReserveRegionAccount.DsName));
				// The chosen template's id and data source are stored as JSON under "carryforward"
				// in a session-scoped memory cache, for later carry-forward steps to read.
				ICache memoryCache = CacheManager.getMemoryCache(TPContext.Current.User.SessionID + "_ReserveCloudAccounts");
				Dictionary<string, string> reservedAccount = new Dictionary<string, string>();
				reservedAccount.Add("accountId", minReserveRegionAccount.AccountID.ToString());
				reservedAccount.Add("dsName", minReserveRegionAccount.DsName);
				JavaScriptSerializer javaScriptSerializer = new JavaScriptSerializer();
				string json = javaScriptSerializer.Serialize(reservedAccount);
				memoryCache.Add("carryforward", json);
				return true;
			}
			catch (Exception ex)
			{
				log.Warn((object)("GetMinReserveCloudAccounts获取云主机模板库失败：" + ex.Message + ex.StackTrace));
				return false;
			}
		}

		[AjaxMethod]
		public EnumItem[] GetAccountCarryForwardPeriod(string dsName)
		{
			List<EnumItem> list = new List<EnumItem>();
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			// Requires a logged-in user with a current data source; otherwise a session exception
			// is thrown.
			if (userInfo.IsLogin && !string.IsNullOrWhiteSpace(userInfo.DataSource))
			{
				try
				{
					// The user's data source is switched to the target account so the period
					// service works against it; finally sets it to a fixed data source name even
					// if the lookup fails.
					userInfo.DataSource = dsName;
					log.Warn((object)("获取结转期间:GetAccountCarryForwardPeriod:DataSource" + userInfo.DataSource));
					var periods = ServiceFactory.getService<Ufida.T.SM.PeriodSetting.Interface.IPeriodService>().GetTerminalProcessedPeriods(dsName, GetPeriodType(dsName));
					log.Warn((object)("获取结转期间:GetAccountCarryForwardPeriod:pdsCount" + periods.Count));
					foreach (var period in periods)
					{
						EnumItem enumItem = new EnumItem();
						// Period names are year, a dot and a two-digit period, so year Y with
						// period 3 becomes "Y.03".
						string name = period.CurrentYear + "." + period.CurrentPeriod.ToString().PadLeft(2, '0');
						enumItem.Name = name;
						enumItem.Id = ((Ufida.T.EAP.Domains.DTO)period).ID.ToString();
						list.Add(enumItem);
					}
					log.Warn((object)("获取结转期间:GetAccountCarryForwardPeriod:enumsCount" + list.Count));
				}
				catch (Exception ex)
				{
					log.Warn((object)("获取结转期间出错：" + ex.Message));
					log.Warn((object)("获取结转期间出错：" + ex.StackTrace));
					throw ex;
				}
				finally
				{
					userInfo.DataSource = "CALVERIXCenter";
				}
				return list.ToArray();
			}
			throw new SessionException();
		}

		private string GetPeriodType(string dsName)
		{
			// Any of the five finance options set to "1" selects "FI" periods; otherwise "Biz"
			// periods are used.
			if (IsEnable(dsName, "StdAccount") || IsEnable(dsName, "Ledger") || IsEnable(dsName, "CS") || IsEnable(dsName, "Asset") || IsEnable(dsName, "Wages"))
			{
				log.Warn((object)"判断期间结转类型:GetPeriodType:FI");
				return "FI";
			}
			log.Warn((object)"判断期间结转类型:GetPeriodType:Biz");
			return "Biz";
		}

		private bool IsEnable(string dsName, string name)
		{
			// Only the value "1" counts as enabled; any other value, including empty, returns
			// false.
			if (ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().GetAccountInfoByName(dsName, name).Value == "1")
			{
				return true;
			}
			return false;
		}

		[AjaxMethod]
		public string IsLM(string dsName)
		{
			// A missing option row counts as not enabled, giving "0".
			Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInformationDTO = ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>().FindRowForAdmin(dsName, "LM");
			if (accInformationDTO != null && accInformationDTO.Value == "1")
			{
				return "1";
			}
			return "0";
		}

		[AjaxMethod]
		public string BuyCloudAccountInfo()
		{
			// Only enterprise deployments get a summary; other deployments get an empty string.
			if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Enterprise)
			{
				UserInfo userInfo = TPContext.Current.User as UserInfo;
				dynamic accountHasData = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().GetAccountHasData(userInfo.CardNo, userInfo.CDKey);
				int buyedCount = accountHasData.Item1;
				int createdCount = accountHasData.Item2;
				int queryBuyedCount = accountHasData.Item3;
				int queryUsedCount = accountHasData.Item4;
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append($"购买了{buyedCount}个使用账套,");
				// The used count shown is capped at the number bought: with 5 bought, 8 created, 3
				// query bought and 4 used, the text shows 8 - 3 = 5 created and 3 used.
				if (queryBuyedCount > 0)
				{
					if (queryBuyedCount != 0 && queryUsedCount >= queryBuyedCount)
					{
						stringBuilder.Append($"已建账{createdCount - queryBuyedCount};购买查询账套{queryBuyedCount}，已用{queryBuyedCount}");
					}
					else
					{
						stringBuilder.Append($"已建账{createdCount - queryUsedCount};购买查询账套{queryBuyedCount}，已用{queryUsedCount}");
					}
				}
				else
				{
					stringBuilder.Append($"已建账{createdCount}");
				}
				return stringBuilder.ToString();
			}
			return string.Empty;
		}

		[AjaxMethod]
		public string CheckBuyInfo()
		{
			if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Enterprise)
			{
				UserInfo userInfo = TPContext.Current.User as UserInfo;
				dynamic cardUsed = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().CheckCardUsed(userInfo.CardNo, userInfo.CDKey);
				int buyedCount = cardUsed.Item2;
				int usedCount = cardUsed.Item3;
				// "1" while purchased slots remain, for example 5 bought and 3 used gives 2 and
				// "1"; zero or negative gives "0".
				int remaining = buyedCount - usedCount;
				if (remaining > 0)
				{
					return "1";
				}
				return "0";
			}
			return "0";
		}

		[AjaxMethod]
		public string RecoverDeleteAccount(string dsName)
		{
			// Runs the activation steps first, then sets the account state to 1, clears the
			// uninstall flag and writes the operation log. Returns an empty string on success or
			// the error message.
			try
			{
				UserInfo user = TPContext.Current.User as UserInfo;
				IAccount account = ServiceFactory.getService<IAccount>();
				Ufida.T.EAP.DataStruct.Context.AccountStruct accountByDSName = account.GetAccountByDSName(dsName);
				BeforeRecoverDeleteAccount(accountByDSName);
				log.Warn((object)"RecoverDeleteAccount删除账套：删除完成！");
				account.UpdateAccountState(accountByDSName.AccountID.ToString(), 1);
				account.SetAccountIsUninstall(dsName, isuninstall: false);
				log.Warn((object)"RecoverDeleteAccount删除账套：删除完成！");
				ServiceFactory.getService<Ufida.T.SM.CommonInterface.IOperationLogService>().AddLogInf(BringType.operationLog, "SYS", "SYS100020", "恢复已删除账套", Status.OK, "", $"恢复删除账套  账套编码:{accountByDSName.AccountNum}，账套名称:{accountByDSName.AccountName}");
				log.Warn((object)"RecoverDeleteAccount删除账套：记录操作日志！");
				return "";
			}
			catch (Exception ex)
			{
				log.Warn((object)("恢复删除账套报错:RecoverDeleteAccount:" + ex.Message + "," + ex.StackTrace));
				return ex.Message;
			}
		}

		private void CreateAccountCloudAuth(string dsName)
		{
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			IAccount account = ServiceFactory.getService<IAccount>();
			Ufida.T.SM.Interface.IAccountService accountService = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>();
			DataTable saasAuthenticationInfo = ServiceFactory.getService<ISaasAuthentication>().GetSaasAuthenticationInfo(userInfo.CardNo, userInfo.CDKey);
			Ufida.T.EAP.DataStruct.Context.AccountStruct accountStruct = new Ufida.T.EAP.DataStruct.Context.AccountStruct();
			// The first authentication row whose account has a data source becomes the source of
			// the cloud authorisation; if none has one, the last struct looked up, or an empty one
			// when there are no rows, is passed on.
			foreach (DataRow row in saasAuthenticationInfo.Rows)
			{
				string value = row["accountid"].ToString();
				accountStruct = account.GetAccountById(value);
				if (!string.IsNullOrWhiteSpace(accountStruct.DsName))
				{
					break;
				}
			}
			accountService.CreateCloudAuthInfoByDsName(accountStruct.DsName, dsName);
		}

		/// <summary>
		/// Order: cloud authorisation, account activation, user sync into the system database, then
		/// adding the account to the default company class.
		/// </summary>
		private void BeforeRecoverDeleteAccount(Ufida.T.EAP.DataStruct.Context.AccountStruct account)
		{
			UserInfo user = TPContext.Current.User as UserInfo;
			CreateAccountCloudAuth(account.DsName);
			ActivateRecoverAccount(account);
			ServiceFactory.getService<IAccount>().SyncAccountUserToSysDB(account.DsName);
			log.Warn((object)("12.0 同步系统库User：dsName:" + account.DsName));
			ServiceFactory.getService<Ufida.T.SM.Interface.MultiCompany.IMultiCompanyClass>().AddToDefaultClass(account.AccountID.ToString(), account.AccountNum.ToString(), account.AccountName, user.CardNo);
			log.Warn((object)"13.0 激活 companySrv.AddToDefaultClass 结束");
		}

		private void ActivateRecoverAccount(Ufida.T.EAP.DataStruct.Context.AccountStruct account)
		{
			UserInfo user = TPContext.Current.User as UserInfo;
			Ufida.T.SM.DTO.ActivateContext activateContext = new Ufida.T.SM.DTO.ActivateContext();
			activateContext.busiInfo = new Ufida.T.SM.DTO.BusinessInfo();
			activateContext.dsName = account.DsName;
			activateContext.busiInfo.UserName = user.UserName;
			// Activation reuses the current user's stored MD5 password, which is why md5Password
			// is set below.
			object dynamicFieldValue = ((Ufida.T.EAP.Domains.DTO)user).GetDynamicFieldValue("_md5password");
			string busiInfo_Password = dynamicFieldValue.ToString();
			activateContext.busiInfo.Password = busiInfo_Password;
			activateContext.busiInfo.CloudUserId = user.CloudUserId;
			activateContext.VersionType = GetCurrentProduct();
			activateContext.md5Password = true;
			activateContext.isLogin = true;
			ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().ActivateAccount(activateContext);
		}

		private VersionTypeEnum GetCurrentProduct()
		{
			return ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo().CurrentProduct.VersionType;
		}

		[AjaxMethod]
		public void SetSearchAccount(string accountID)
		{
			ServiceFactory.getService<IAccount>().SetSearchAccount(accountID);
		}

		[AjaxMethod]
		public object GetSearchAccountNums()
		{
			try
			{
				UserInfo userInfo = TPContext.Current.User as UserInfo;
				dynamic accountHasData = ServiceFactory.getService<Ufida.T.SM.Interface.IAccountService>().GetAccountHasData(userInfo.CardNo, userInfo.CDKey);
				int usedCount = accountHasData.Item3;
				int allCount = accountHasData.Item4;
				ISaasAuthentication saasAuthentication = ServiceFactory.getService<ISaasAuthentication>();
				string cardNo = (TPContext.Current.User as UserInfo).CardNo;
				string orgid = saasAuthentication.GetOrderOrgIdByCardNo(cardNo).Item1;
				string productFlag = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().ProductFlag.ToLower();
				string productId = string.Empty;
				// Product flags other than the three listed leave the product id empty.
				switch (productFlag)
				{
				case "tplusstd":
					productId = "4278";
					break;
				case "tpluspro":
					productId = "4279";
					break;
				case "tplusprop":
					productId = "4277";
					break;
				}
				log.Warn((object)("购买buyURL参数：versionType=" + productFlag + ",productId=" + productId + ",orgId=" + orgid));
				string buyUrl = "https://tcloud.example/?a=&c=tcp57zd#buy-tcloud-div";
				// The default purchase page is used unless both the org id and the product flag
				// are present.
				if (!string.IsNullOrWhiteSpace(orgid) && !string.IsNullOrWhiteSpace(productFlag))
				{
					buyUrl = Ufida.T.EAP.Config.CloudInterface.domains.newstore.url + string.Format("?orgId={0}&buyAgain=1&csparam=&agentCode=&productId={1}&gId=GID_PLACEHOLDER&adAfterPay=true&channel=Tcloudweb&callback={2}", orgid, productId, HttpUtility.UrlEncode("https://app.example/tplus/view/login.html"));
				}
				return new
				{
					CanApply = true,
					Url = buyUrl,
					UsedCount = usedCount,
					AllCount = allCount
				};
			}
			catch (Exception)
			{
				// Any failure gives CanApply false with zero counts and no Url.
				return new
				{
					CanApply = false,
					UsedCount = 0,
					AllCount = 0
				};
			}
		}

		[AjaxMethod]
		public object VerifyIsActiveUser()
		{
			UserInfo userInfo = TPContext.Current.User as UserInfo;
			string cDKey = userInfo.CDKey;
			string activeUser = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>().GetBuyInfo(cDKey)["ActiveUser"];
			CloudUserDTO currentUser = null;
			string cloudUserName = string.Empty;
			ServiceFactory.getService<ICloudService>().HasCloudUser(activeUser, ref currentUser, false);
			if (currentUser != null)
			{
				cloudUserName = currentUser.UserName;
			}
			string tips = "请用激活卡的用户去登录购买！";
			return new
			{
				IsActiveUser = !string.IsNullOrWhiteSpace(cloudUserName),
				VerifyCodeType = activeUser,
				VerifyCodeTips = tips
			};
		}

		[AjaxMethod]
		public bool IsOpenBCRetail(string dsName)
		{
			return ServiceFactory.getService<ISMRetailService>().IsOpenBCRetailByDsName(dsName);
		}

		[AjaxMethod]
		public bool IsOpenCCApp(string dsName)
		{
			return ServiceFactory.getService<ISMRetailService>().IsOpenCCApp(dsName);
		}
	}
}
