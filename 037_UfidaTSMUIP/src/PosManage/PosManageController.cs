/*
 * Serves a read-only POS list page. The search combos for account, store and encryption status are
 * filled from the POS service or fixed values, and the grid columns and toolbar buttons are
 * defined once during page setup. Each Ajax action reads its filter values from the request data,
 * queries the same service and puts the resulting table into the response. The view control fields
 * and the POS service instance are shared state. CollectControls must fill the control fields
 * before InitSearchControls and InitCulture read them, and Init must assign UiFunction before
 * InitFunction casts it.
 */
using System.Collections.Generic;
#pragma warning disable 1591

namespace Ufida.T.SM.UIP.PosManage
{
    using System.Data;
    using Lanmeria.EAP.TSystem.Web.UI.WebControls;
    using Ufida.T.BAP.CommandArgs;
    using Ufida.T.BAP.Web;
    using Ufida.T.BAP.Web.Base;
    using Ufida.T.BAP.Web.Base.AjaxAction;
    using Ufida.T.BAP.Web.Base.Attribute;
    using Ufida.T.BAP.Web.Base.Command;
    using Ufida.T.BAP.Web.Base.Commons;
    using Ufida.T.BAP.Web.Base.ObjectInfo;
    using Ufida.T.BAP.Web.DataHandler;
    using Ufida.T.BAP.Web.Js;
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.EAP.WebControls.Grid;
    using Ufida.T.EAP.WebControls.Grid.ColumnTemplate;
    using Ufida.T.EAP.WebControls.Grid.RowTemplate;
    using Ufida.T.SM.PosManage.Interface;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Aop.Server;
    using Ufida.T.EAP.Data;
    using Ufida.T.BAP.Base;

    /// <summary>
    /// Rows never come through the generic entity service. EntityService returns null, and every
    /// query goes through _posSrv instead.
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.PosManage")]
    public class PosManageController : ReadonlyListController<IEntityService<DTO>, DTO>
    {
        /// <summary>
        /// These label and combo fields stay null until CollectControls copies them out of the
        /// view's control dictionary.
        /// </summary>
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Label _accountLabel;
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Label _storeLabel;
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Label _statusLabel;
        private RefComboBox _account;
        private RefComboBox _store;
        private RefComboBox _status;
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.PlaceHolder _tipContainer;
        /// <summary>
        /// The ID of this drop-down list is given to all three search combos as their shared
        /// drop-down panel.
        /// </summary>
        private DropDownComboList _dropDownList;

        /// <summary>
        /// Created once per controller instance. All account, store and POS queries and the logoff
        /// call use this one service object.
        /// </summary>
        private IPosManage _posSrv = ServiceFactory.getService<IPosManage>();


        #region 继承类或接口函数


        protected override string PageTitle
        {
            get
            {
                return "Pos管理";
            }
        }

        /// <summary>
        /// Returns PageTitle, so the menu and the page show the same caption.
        /// </summary>
        public override string MenuTitle
        {
            get
            {
                return PageTitle;
            }
        }

        protected override void CollectControls(Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.Control> viewControls)
        {
            base.CollectControls(viewControls);
            var accountLabelControl = viewControls["accountLabel"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Label;
            var storeLabelControl = viewControls["storeLabel"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Label;
            var statusLabelControl = viewControls["statusLabel"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Label;
            var accountControl = viewControls["account"] as RefComboBox;
            var storeControl = viewControls["store"] as RefComboBox;
            var statusControl = viewControls["status"] as RefComboBox;
            var dropDownListControl = viewControls["dropDownList"] as DropDownComboList;

            this._accountLabel = accountLabelControl;
            this._storeLabel = storeLabelControl;
            this._statusLabel = statusLabelControl;
            this._account = accountControl;
            this._store = storeControl;
            this._status = statusControl;
            this._dropDownList = dropDownListControl;
        }

        protected override void Init(ControllerContext context)
        {
            // Runs the base setup first and then replaces UiFunction. InitFunction depends on
            // UiFunction being a CustomItemUiFunction.
            base.Init(context);

            UiFunction = new CustomItemUiFunction();
            ClientContext = new Ufida.T.BAP.Web.Base.ClientContext.NonClientContext();
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            // Set after the base call so the base template setup cannot turn the help link back
            // on.
            HasHelpLink = false;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();

            // 引入js文件
            AddJsFile("SM/PosManage/js/PosManage.js");
        }

        protected override void InitFunction()
        {
            // The as-cast gives null, and AddItem then throws, if Init has not assigned a
            // CustomItemUiFunction.
            CustomItemUiFunction uiFunction = this.UiFunction as CustomItemUiFunction;

            var logoff = new ToolbarItemInfo
            {
                Id = "Logoff",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = "注销"
            };

            var refresh = new ToolbarItemInfo
            {
                Id = "Refresh",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = "刷新"
            };

            var exit = new ToolbarItemInfo
            {
                Id = "Exit",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = "退出"
            };

            uiFunction.AddItem(logoff);
            uiFunction.AddItem(refresh);
            uiFunction.AddItem(exit);
        }

        protected override void InitControl()
        {
            base.InitControl();

            this.InitSearchControls();
        }
       
        private void InitSearchControls()
        {
            // The chained assignment gives the status, store and account combos the same panel ID.
            this._status.DropDownPanelID = this._store.DropDownPanelID =this._account.DropDownPanelID= this._dropDownList.ID;

            #region 帐套初始化
            // A fresh list is assigned first. If the service returns null, no table or no rows,
            // the combo keeps an empty list and shows only its empty row.
            this._account.EnumItems = new List<EnumItem>();
            var accounts = this._posSrv.GetAccounts();
            if (accounts != null && accounts.DataTable != null && accounts.DataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in accounts.DataTable.Rows)
                {
                    var item = new EnumItem();
                    // The account number becomes the item id and the account name becomes its
                    // display text.
                    item.Id = dr["AccountNum"].ToString();
                    item.Name = dr["AccountName"].ToString();
                    this._account.EnumItems.Add(item);
                }
            }
            this._account.EnumName = "AccountEnum";
            this._account.AllowEdit = false;
            this._account.ShowEmptyRow = true;
            #endregion

            #region 门店初始化
            this._store.EnumItems = new List<EnumItem>();
            // An empty account is passed here to get the initial store list. GetStoresAction later
            // passes the account chosen on the client.
            var stores = this._posSrv.GetStores(string.Empty);
            if (stores != null && stores.DataTable != null && stores.DataTable.Rows.Count > 0)
            {
                foreach (DataRow dr in stores.DataTable.Rows)
                {
                    var item = new EnumItem();
                    item.Code = dr["Code"].ToString();
                    item.Id = dr["Id"].ToString();
                    item.Name = dr["Name"].ToString();
                    this._store.EnumItems.Add(item);
                }
            }
            this._store.EnumName = "StoreEnum";
            this._store.AllowEdit = false;
            this._store.ShowEmptyRow = true;
            #endregion

            #region 加密状态初始化
            // Status options are fixed rather than loaded from the service: one for encrypted and
            // one for logged-off terminals.
            this._status.EnumItems = new List<EnumItem>();
            var now = new EnumItem();
            now.Id = "Encrypted";
            now.Name = "已加密";
            this._status.EnumItems.Add(now);
            now = new EnumItem();
            now.Id = "Logoffed";
            now.Name = "已注销";
            this._status.EnumItems.Add(now);
            this._status.AllowEdit = false;
            this._status.ShowEmptyRow = true;
            this._status.EnumName = "StatusEnum";
            #endregion
        }


        protected override void InitGrid()
        {
            // Each row gets a checkbox. LogoffAction expects the client to send the ids of the
            // selected rows.
            this.Grid.ShowRowCheckBox = true;
            //表头
            Grid.RowHeaderVisible = true;
            Grid.ColumnSizeable = true;
            Grid.AllowSorting = true;

            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add("AccountName", "帐套名称");
            // In an online deployment no visible store-name column is added. The store name is
            // then carried only by the hidden column added below.
            var isOnline = ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Online;
            if (!isOnline)
            {
                fields.Add("StoreName", "门店名称");
            }
            fields.Add("PosCode", "POS编码");
            fields.Add("Status", "加密状态");
            fields.Add("Updated", "操作时间");

            // These columns are added with Visible set to false, so their values are in the grid
            // data without being shown.
            string[] hideFields = new string[] { "StoreName", "ActivateCode", "ID" };

            foreach (var item in fields)
            {
                TongColumn col = new TongColumn(item.Key, item.Value);
                // Each visible column gets a fixed width of 200.
                col.Width = new Unit(200);
                Grid.Columns.Add(col);
            }

            foreach (var item in hideFields)
            {
                TongColumn col = new TongColumn(item, item);
                col.Visible = false;
                Grid.Columns.Add(col);
            }
        }

        protected override void RegisterClientEvent()
        {
        }

        /// <summary>
        /// Left empty. FindPage returns whatever GetPoss yields, and no page size or page index is
        /// passed to it.
        /// </summary>
        public override void SetPageSize()
        {
        }
        protected override void InitCulture()
        {
            // Reads the label fields, so CollectControls must already have run.
            _accountLabel.Text = "帐套名称";
            _storeLabel.Text = "门店名称";
            _statusLabel.Text = "加密状态";

            this.SearchButton.Text = GetGlobalResourceObject("SysManage", "SysManage2302").ToString();
        }



        protected override void InitColumnSet()
        {

        }

        #endregion

        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            return GetUFTable(null);
        }


        /// <summary>
        /// Each filter stays an empty string when the context is null, the key is absent or its
        /// value is null. For example, RequestData {Account: "001", Status: null} leads to
        /// GetPoss("001", "", "").
        /// </summary>
        UFTable GetUFTable(AjaxActionContext ctx)
        {
            string account = string.Empty;
            string store = string.Empty;
            string status = string.Empty;

            if (ctx != null)
            {
                if (ctx.RequestData.ContainsKey("Account") && ctx.RequestData["Account"] != null)
                {
                    account = ctx.RequestData["Account"].ToString();
                }

                if (ctx.RequestData.ContainsKey("Store") && ctx.RequestData["Store"] != null)
                {
                    store = ctx.RequestData["Store"].ToString();
                }

                if (ctx.RequestData.ContainsKey("Status") && ctx.RequestData["Status"] != null)
                {
                    status = ctx.RequestData["Status"].ToString();
                }
            }

            return this._posSrv.GetPoss(account, store, status);
        }


        protected override void RenderPagingControl()
        {
        }

        public override void UpdatePageSize()
        {
        }

        /// <summary>
        /// 服务对象。
        /// </summary>
        public override IEntityService<DTO> EntityService
        {
            // Returning null means nothing reaches the base controller's entity service.
            get { return null; }
        }

        protected override void SetState()
        {
        }

        [AjaxAction]
        public void LoadAction(AjaxActionContext data)
        {
            // Loads the unfiltered list through RebindData. Any filter values in the request are
            // ignored.
            this.RebindData(data);
        }


        [AjaxAction]
        public void LogoffAction(AjaxActionContext data)
        {
            // When Ids is absent or null, nothing is logged off and no response data is set.
            if (data.RequestData.ContainsKey("Ids") && data.RequestData["Ids"] != null)
            {
                // The ids are passed on as one string, in whatever format the client sends.
                string ids = data.RequestData["Ids"].ToString();

                this._posSrv.Logoff(ids);

                // Re-queries with the filters from the same request, so the reply shows the list
                // as filtered on the client after logoff.
                data.ResponseData.Data = GetUFTable(data);
            }
        }

        [AjaxAction]
        public void SearchAction(AjaxActionContext data)
        {
            // Applies the Account, Store and Status values from the request, with empty strings
            // where a value is missing.
            data.ResponseData.Data = GetUFTable(data);
        }

        [AjaxAction]
        public void GetStoresAction(AjaxActionContext data)
        {
            // Without an Account value the empty string is passed. This gives the same query
            // InitSearchControls uses for the initial store list.
            var account = string.Empty;

            if (data.RequestData.ContainsKey("Account") && data.RequestData["Account"] != null)
            {
                account = data.RequestData["Account"].ToString();
            }

            data.ResponseData.Data =  this._posSrv.GetStores(account);
        }

        #region 内部函数
        /// <summary>
        /// 重新执行数据绑定
        /// </summary>
        /// <param name="data">返回数据的容器</param>
        private void RebindData(AjaxActionContext data)
        {
            // The empty arguments have no effect, because FindPage ignores them and queries with
            // no filters.
            var result = FindPage(string.Empty, string.Empty);
            data.ResponseData.Data = result;
            //设置一个标志，表示不再继续往下执行
            IsKeepExecuting = false;
        }

        #endregion

    }
}
