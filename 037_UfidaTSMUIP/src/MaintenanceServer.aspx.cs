/*
 * Serves an admin-only page that lists cluster servers from IServerService in a sortable grid.
 * Init ends the response for non-admin users before any base setup, and InitFunction adds the New,
 * Modify, Delete, Fresh and Exit toolbar items. The client script loads rows through
 * LoadDataAction and edits them through Create, Update, FindById and DeleteAction. Each of these
 * passes straight to the server service with no checks of its own.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Smart.Web.UI.WebControls;
using AjaxPro;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.Login.Interface.SessionManage;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Logging;
using Ufida.T.BAP.Sev;
using Lanmeria.TP.SM.Cluster.Interface;
using Lanmeria.TP.SM.Cluster.DTO;

namespace Ufida.T.SM.UIP
{
    [ClientObject("Ufida.T.SM.Client.MaintenanceServer")]
    public class MaintenanceServerController : ReadonlyListController<IEntityService<Domains.DTO>, Domains.DTO>
    {
         /// <summary>
         /// Resolved once per controller instance and shared by every action below.
         /// </summary>
         IServerService server = ServiceFactory.getService<IServerService>();

         PlaceHolder tipContainer;

         protected override string PageTitle
         {
             get
             {
                 return "集群管理";
             }
         }
        public override string MenuTitle
        {
            get
            {
                return PageTitle;
            }
        }

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);
            this.tipContainer = viewControls["tips"] as PlaceHolder;
        }

        protected override void Init(ControllerContext context)
        {
            // For non-admins the response is ended before base.Init, so the UI function and client
            // context are never set up.
            if (TPContext.Current.User.IsAdmin)
            {
                base.Init(context);
                this.UiFunction = new CustomItemUiFunction();
                this.ClientContext = new ClientContext.NonClientContext();
            }
            else
            {
                Response.End();
            }
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            this.HasHelpLink = false;
        }

        /// <summary>
        /// 引入JS文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile("SM/Cluster/js/MaintenanceServer.js");
        }

        /// <summary>
        /// 初始化功能
        /// </summary>
        protected override void InitFunction()
        {
            // Init set UiFunction to a CustomItemUiFunction; the as cast would give null for any
            // other type. The shortcut keys are N, E, D and R, and Exit has none.
            CustomItemUiFunction IUiFunction = UiFunction as CustomItemUiFunction;
            IUiFunction.AddItem(new ToolbarItemInfo { Id = "New", Enable = true, Visible = true, HasEvent = true, ShortKey = "N", Text = this.GetGlobalResourceObject("Common", "CommonNewAdd").ToString() });//新增
            IUiFunction.AddItem(new ToolbarItemInfo { Id = "Modify", Enable = true, Visible = true, HasEvent = true, ShortKey = "E", Text = this.GetGlobalResourceObject("Common", "CommonModify").ToString() });//修改
            IUiFunction.AddItem(new ToolbarItemInfo { Id = "Delete", Enable = true, Visible = true, HasEvent = true, ShortKey = "D", Text = this.GetGlobalResourceObject("Common", "CommonDelete").ToString() });
            IUiFunction.AddItem(new ToolbarItemInfo { Id = "Fresh", Enable = true, Visible = true, HasEvent = true, ShortKey = "R", Text = this.GetGlobalResourceObject("Common", "CommonFresh").ToString() });//刷新
            IUiFunction.AddItem(new ToolbarItemInfo { Id = "Exit", Enable = true, Visible = true, HasEvent = true, Text = this.GetGlobalResourceObject("Account", "Account1272").ToString() });//退出
        }


        protected override void InitControl()
        {
            base.InitControl();
        }
        /// <summary>
        /// 初始化表格
        /// </summary>
        protected override void InitGrid()
        {
            this.Grid.RowHeaderVisible = true;
            //设置为自身数据源
            this.Grid.ProviderType = 0;
            this.Grid.AfterLoadGrid = "AfterGridLoad";
            this.Grid.OnRowClicked = "OnRowSelected";
            //可排序，可调整列宽
            this.Grid.ColumnSizeable = true;
            this.Grid.AllowSorting = true;

            //绑定“主键”，“名称”字段
            AddGridColumn("ID", "id", false);
            AddGridColumn("Name", "服务器名称", new Unit(120), true);
            AddGridColumn("IP", "内网IP", new Unit(120), true);
            AddGridColumn("ServiceType", "服务类型", new Unit(200), true);
            AddGridColumn("OutIP", "外网IP");
            AddGridColumn("CPU", "处理器");
            AddGridColumn("Memory", "内存");
            AddGridColumn("ServerStatus", "状态");
            AddGridColumn("Memo", "备注");
        }

        private void AddGridColumn(string key, string value)
        {
            TongColumn tc = new TongColumn(key, value);
            this.Grid.Columns.Add(tc);
        }
        private void AddGridColumn(string key, string value, bool visible)
        {
            TongColumn tc = new TongColumn(key, value);
            tc.Visible = visible;
            this.Grid.Columns.Add(tc);
        }
        private void AddGridColumn(string key, string value, Unit width, bool visible)
        {
            TongColumn tc = new TongColumn(key, value);
            tc.Visible = visible;
            tc.Width = width;
            this.Grid.Columns.Add(tc);
        }
        /// <summary>
        /// 前台要调用的方法
        /// </summary>
        protected override void RegisterClientEvent()
        {
        }
        /// <summary>
        /// Empty overrides replace the base page-size, culture and column-set setup without calling
        /// it.
        /// </summary>
        public override void SetPageSize() { }
        /// <summary>
        /// 初始化多语言资源
        /// </summary>
        protected override void InitCulture()
        {

        }

        /// <summary>
        /// 初始化columnset 控件
        /// </summary>
        protected override void InitColumnSet()
        {

        }
        #region Custom Controller Action
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void DeleteAction(AjaxActionContext data)
        {
            // Only ID is set on the DTO, taken from the request's ID field; its other fields stay
            // at their defaults.
            ServerDTO dto = new ServerDTO();
            dto.ID = data.RequestData["ID"];
            server.Delete(dto);
        }
        /// <summary>
        /// 加载表格数据
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            // Passes null to Query and returns its result unchanged as the grid data.
            data.ResponseData.Data = server.Query(null);
        }

        [AjaxMethod]
        public object Create(ServerDTO dto)
        {
            // Returns whatever value dto.ID holds after Create returns, wrapped in an anonymous
            // object.
            server.Create(dto);
            return new { ID = dto.ID};
        }
        [AjaxMethod]
        public void Update(ServerDTO dto)
        {
            server.Update(dto);
        }
        [AjaxMethod]
        public object FindById(string id)
        {
            // Returns the service result as it is, with no check here for an unknown ID.
            return server.FindById(id);
        }
        #endregion
        /// <summary>
        /// Null; data goes through IServerService instead of an entity service.
        /// </summary>
        override public IEntityService<Domains.DTO> EntityService
        {
            get { return null; }
        }
       
        override protected void SetState()
        {

        }

        private Ufida.T.EAP.DataStruct.Context.UserInfo GetUserInfo()
        {
            // Cast with as, so this returns null if the current user isn't this UserInfo type.
            return TPContext.Current.User as Ufida.T.EAP.DataStruct.Context.UserInfo;
        }
    }
}
