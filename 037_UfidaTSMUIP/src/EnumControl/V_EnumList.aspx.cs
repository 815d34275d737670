/*
 * Serves an ASP.NET page that shows enum archives in a tree and edits their values in a grid, and
 * most of its work is exposed as AjaxPro methods that client script calls under the EnumPage
 * namespace. Page_Load checks the user context, registers the page for Ajax and loads message
 * resources. It builds the grid columns only on the first request, then draws the menu and
 * toolbar, hides three grid buttons and wires the grid's client events; PreRender then injects
 * pager and loading HTML read from disk. The Ajax methods mostly delegate to the shared static
 * IEnumService for tree nodes, paged values, counts, duplicate checks and delete checks.
 * SubmitData is the save path: it parses JSON rows, passes them through the Quick sort on
 * Position, renumbers positions from a base, drops blank rows, writes to the service, logs, clears
 * the privilege cache and starts archive sync. Titles and values reach the client escaped by
 * HtmlChange, and ChangeHtml turns them back before the service checks.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Generic;

using AjaxPro;

using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.UIP.Base;

using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Voucher.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface.BasicInfo;
using Ufida.T.EAP.Utilities;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.CommonInterface;
using Ufida.T.UIP.Base.ExceptionHandler;
using Ufida.T.EAP;
using Ufida.T.EAP.DataStruct;
using TPContext = Ufida.T.EAP.DataStruct.Context.TPContext;
using Unit = Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit;
using Ufida.T.Resources;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.ClientComponent;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base.ObjectInfo;

namespace Ufida.T.SM.UIP.EnumControl
{
	/// <summary>
	/// V_EnumList 的摘要说明。
	///
	/// </summary>
	[AjaxNamespace("EnumPage")]
	public class EnumListController : BasePage
	{
		/// <summary>
		/// Account service, read only by PeriodCarryForward.
		/// </summary>
		private IAccount account = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
        /// <summary>
        /// Static logger shared by every instance; the catch blocks write only the exception
        /// message to it, not the stack.
        /// </summary>
        private static ILog log = LogManager.GetLogger(typeof(EnumListController));
        /// <summary>
        /// Public XML string holding an empty selection root element; it is public so page markup
        /// or script can read it.
        /// </summary>
        public string strReturnValue = "<?xml version=\"1.0\"?><selection></selection>";
        /// <summary>
        /// Holds the client script that Page_Load registers when the user context is missing.
        /// </summary>
        public string strRunScript = string.Empty;
        private IOperationLogService logService = Ufida.T.EAP.Aop.ServiceFactory.getService<IOperationLogService>();
        private IHoldRowAuthService holdRowAuthService = Ufida.T.EAP.Aop.ServiceFactory.getService<IHoldRowAuthService>();
        /// <summary>
        /// Static, so one service reference is shared by every page instance and every Ajax call;
        /// most Ajax methods here are thin wrappers over it.
        /// </summary>
        public static IEnumService myEnumService = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>();
        /// <summary>
        /// Message texts filled by ReadResources; a failed resource lookup overwrites the initial
        /// value with an empty string.
        /// </summary>
        private string NameNoRepeatReEnter = "NameNoRepeatReEnter";
        private string FielUsedNoDel = string.Empty;
        private string ValueNoRepeatReEnter = string.Empty;

        /// <summary>
        /// Passed as the enabled flag to every toolbar and menu item; nothing in this class changes
        /// it, so all items are built enabled.
        /// </summary>
        private bool isEnable = true;

        /// <summary>
        /// Controls this class writes to: InitGrid and BindStruct configure EnumGrid, and InitPager
        /// fills PagerGrid and LoadingTip.
        /// </summary>
        protected virtual Ufida.T.EAP.WebControls.Grid.TongGrid EnumGrid { get; }
        protected virtual Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl PagerGrid { get; }
        protected virtual Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlContainerControl LoadingTip { get; }

        //读取资源
        public static string ReadResource(string strPre, string strKey)
        {
            // Returns an empty string on any failure, so callers never get null from here.
            string strReturn = string.Empty;

            try
            {
                // The lookup is tried when either argument is non-empty, not only when both are
                // set.
                if (!string.IsNullOrEmpty(strKey) || !string.IsNullOrEmpty(strPre))
                {
                    // If the resource is missing the lookup yields null, and ToString then throws;
                    // the catch logs that and the method returns empty.
                    strReturn = System.Web.HttpContext.GetGlobalResourceObject(strPre, strKey).ToString();
                }
                else
                {
                    strReturn = string.Empty;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            return strReturn;
        }

        void ReadResources()
        {
            // SaveEnum and DelEnum call this themselves before they use the messages, so that the
            // fields are filled on those Ajax calls as well.
            NameNoRepeatReEnter = ReadResource("Account", "NameNoRepeatReEnter");//枚举档案名称不能重复,请重新录入
            FielUsedNoDel = ReadResource("Account", "FielUsedNoDel");//该档案被使用,不能删除
            ValueNoRepeatReEnter = ReadResource("Account", "ValueNoRepeatReEnter");//该值不能重复，请重新录入 
        }

        private void Page_PreRender(object sender, EventArgs e)
        {
            // Runs on every request, postbacks included, after Page_Load, so the pager and loading
            // markup are always re-injected.
            InitPager();
        }

        private void InitPager()
        {
            // The physical path is built from the mapped application root and a
            // backslash-separated relative path.
            string path = Request.MapPath("~") + "\\SM\\PublicFile\\Pager.html";

            // If the file is missing, PagerGrid is left as it is and no page-size lookup happens.
            if (File.Exists(path))
            {
                // The template is decoded as GB2312, so the file on disk must use that encoding.
                PagerGrid.InnerHtml = File.ReadAllText(path, System.Text.Encoding.GetEncoding("gb2312"));
                //增加动态分页显示条数功能。
                string userId = TPContext.Current.User.UserID;
                string dtoName = typeof(EnumObj).Name;
                // Reads the size that GetEnumItemList last stored for this user and the EnumObj
                // key, so a reload reopens with the size the user last picked.
                int pageSize = GetPageSize(userId, dtoName);
                // Plain text replacement: every "100" in the template becomes the stored size, for
                // example 50; when the stored size is 100 the markup is unchanged.
                this.PagerGrid.InnerHtml = this.PagerGrid.InnerHtml.Replace("100", pageSize.ToString());
            }

            path = Request.MapPath("~") + "\\SM\\PublicFile\\Loading.html";

            if (File.Exists(path))
            {
                LoadingTip.InnerHtml = File.ReadAllText(path, System.Text.Encoding.GetEncoding("gb2312"));
            }
        }

        //增加动态分页显示条数功能。
        private int GetPageSize(string userId, string dtoName)
        {
            IFindDataService bft = Ufida.T.EAP.Aop.ServiceFactory.getService<IFindDataService>();
            // Same user and dtoName key that UpdatePageSize writes; 100 is passed as the fallback
            // when no size is stored yet.
            return bft.GetGridPageSizeParam(userId, dtoName, 100);
        }

        //当月结转检查 
        protected void PeriodCarryForward()
        {
            string sDateSource = TPContext.Current.User.DataSource;
            // The return value is discarded; the call is made only for its side effect. Page_Load
            // and InitGrid both call this, so a first load runs it twice.
            this.account.IsCarryPerioded(sDateSource);//调用结转资源
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                // Without a user the page only shows an alert and stops: no Ajax registration, no
                // grid, no toolbar.
                if (TPContext.Current.User == null)
                {//备份恢复上下文丢失提示
                    this.strRunScript = "Talert('" + ResourceHelper.GetResourceValue("Common", "Common1005") + "',5);";
                    // A null key is passed, so the block is registered under the page type with a
                    // null key.
                    ClientScript.RegisterClientScriptBlock(GetType(), null, strRunScript, true);
                    return;
                }
                // Registration comes first so the client proxy exists even when a later step
                // throws into the catch.
                this.InitAjax();
                this.ReadResources();
                // Columns and grid flags are set only on the first GET; postbacks keep whatever
                // state the grid control carries.
                if (!IsPostBack)
                {
                    BindStruct();
                }
                //当月结转检查
                this.PeriodCarryForward();
                this.InitMenu();
                this.InitToolBar();
                // Buttons are matched by caption text against three Voucher resources in the
                // current language; Voucher8075 is also the Position column title in InitGrid.
                foreach (Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton inputButton in this.EnumGrid.Buttons)
                {
                    if (inputButton.Value == ResourceHelper.GetResourceValue("Voucher", "Voucher8075")
                        || inputButton.Value == ResourceHelper.GetResourceValue("Voucher", "Voucher8076")
                        || inputButton.Value == ResourceHelper.GetResourceValue("Voucher", "Voucher8077")) //功能、一级权限和二级权限判断
                    {
                        inputButton.Visible = false;
                    }
                }
                // Client event names are assigned on every load, not only the first.
                this.InitGridFeatrue();
            }
            catch (Exception exception)
            {
                // Any failure above is passed to the exception handler for this page instead of
                // being rethrown.
                ExceptionHandlerFactory.GetExceptionHandler(exception).Handle(this.Page);
            }
        }

        //初始化ajax
        private void InitAjax()
        {
            // Generates the client proxy for every AjaxMethod here; the AjaxNamespace attribute
            // makes client script reach them as EnumPage.MethodName.
            AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(EnumListController));
        }

        //初始化工具栏
        private void InitToolBar()
        {
            // ClickEvent names the same client function that InitMenu passes to the script
            // toolbar, so both toolbars route clicks to one handler.
            ImageToolbar imageToolbar = new ImageToolbar(new PageClientComponentContainer(this))
            {
                ClickEvent = "Radtoolbar_Click_Handler",
                ImageUrl = "../../BAPView/style/Ufida/images/toolbar.png",
                RenderTo = "imageToolbarContainer"
            };

            // The item ids rpNewAdd, rpModify and rpDelete are what the client handler receives; a
            // missing Common resource makes ToString throw, which Page_Load's catch handles.
            var itemAdd = new ImageToolbarItem(this.GetGlobalResourceObject("Common", "CommonNewAdd").ToString(), "rpNewAdd", isEnable, isEnable);
            var itemModify = new ImageToolbarItem(this.GetGlobalResourceObject("Common", "CommonModify").ToString(), "rpModify", isEnable, isEnable);
            var itemDelete = new ImageToolbarItem(this.GetGlobalResourceObject("Common", "CommonDelete").ToString(), "rpDelete", isEnable, isEnable);

            imageToolbar.Items.Add(itemAdd);
            imageToolbar.Items.Add(itemModify);
            imageToolbar.Items.Add(itemDelete);
            // Render must come after all items are added; later additions would not be drawn.
            imageToolbar.Render();
        }

        //初始化菜单
        private void InitMenu()
        {
            // Variable names do not match the ids (modifyMenu is UpMove, viewMenu is DownMove);
            // the Id string is what the client handler switches on.
            CustomItemUiFunction customItemFunction = new CustomItemUiFunction();

            ToolbarItemInfo newMenu = new ToolbarItemInfo();
            newMenu.Enable = this.isEnable;
            newMenu.HasEvent = true;
            newMenu.Id = "Save";
            // Menu captions are fixed Chinese literals, unlike the toolbar, which reads its
            // captions from resources.
            newMenu.Text = "保存";
            newMenu.ShortKey = "S";
            newMenu.Visible = true;

            ToolbarItemInfo modifyMenu = new ToolbarItemInfo();
            modifyMenu.Enable = this.isEnable;
            modifyMenu.HasEvent = true;
            modifyMenu.Id = "UpMove";
            modifyMenu.Text = "上移";
            modifyMenu.Visible = true;

            ToolbarItemInfo viewMenu = new ToolbarItemInfo();
            viewMenu.Enable = this.isEnable;
            viewMenu.HasEvent = true;
            viewMenu.Id = "DownMove";
            viewMenu.Text = "下移";
            viewMenu.Visible = true;

            ToolbarItemInfo addRowMenu = new ToolbarItemInfo();
            addRowMenu.Enable = this.isEnable;
            addRowMenu.HasEvent = true;
            addRowMenu.Id = "AddRow";
            addRowMenu.Text = "增行";
            addRowMenu.ShortKey = "N";
            addRowMenu.Visible = true;

            ToolbarItemInfo delRowMenu = new ToolbarItemInfo();
            delRowMenu.Enable = this.isEnable;
            delRowMenu.HasEvent = true;
            delRowMenu.Id = "DelRow";
            delRowMenu.Text = "删行";
            delRowMenu.ShortKey = "4";
            delRowMenu.Visible = true;


            ToolbarItemInfo exitMenu = new ToolbarItemInfo();
            exitMenu.Enable = this.isEnable;
            exitMenu.HasEvent = true;
            exitMenu.Id = "Exit";
            exitMenu.Text = "退出";
            exitMenu.Visible = true;

            // The order of AddItem calls sets display order, AddRow, DelRow, Save, UpMove,
            // DownMove, Exit, which differs from the order the items are built in.
            customItemFunction.AddItem(addRowMenu);
            customItemFunction.AddItem(delRowMenu);
            customItemFunction.AddItem(newMenu);
            customItemFunction.AddItem(modifyMenu);
            customItemFunction.AddItem(viewMenu);
            customItemFunction.AddItem(exitMenu);

            string strMenu = customItemFunction.GetScript();
            // The placeholder {0} receives the menu script array; because of the braces, no other
            // format braces may be added to this string.
            string customtoolbar = "$T.Bap.UI.Toolbar.Create('toolbarContainer','Radtoolbar_Click_Handler',{0});";

            customtoolbar = string.Format(customtoolbar, strMenu);

            // Registered under the key "__toolbar"; ASP.NET ignores a second registration with the
            // same type and key on one page.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "__toolbar", customtoolbar, true);
        }

        private void InitGridFeatrue()
        {
            // Each value names a client-side JavaScript function that the page script must define;
            // AfterLoadGrid calls SetGridReadOnly once the grid has loaded.
            this.EnumGrid.OnRowDeleting = "myRowDeleting";
            this.EnumGrid.OnRowDeleted = "myRowDeleted";
            this.EnumGrid.OnValueChange = "myValueChange";
            this.EnumGrid.OnCellDataCheck = "myCellDataCheck";
            this.EnumGrid.OnEnterRow = "myEnterRow";
            this.EnumGrid.AfterLoadGrid = "SetGridReadOnly";
            this.EnumGrid.OnRowAdded = "myRowAdded";
            // Turns off the grid's copy-as-new behaviour for enum rows.
            this.EnumGrid.AllowCopyNew = false;
        }

        //为了解决有特殊字符的串在数据库存储进行的处理
        [AjaxMethod]
        public string HtmlChange(string html)
        {
            // Only these three characters are escaped, and without a trailing semicolon: a"<b>
            // becomes a&quot&ltb&gt, and ChangeHtml turns it back. GetEnumItems uses this for tree
            // node text.
            html = html.Replace("\"", "&quot");
            html = html.Replace("<", "&lt");
            html = html.Replace(">", "&gt");
            return html;
        }

        //ajax 为了解决转义字符串， html解析失败
        [AjaxMethod]
        public string ChangeHtml(string html)
        {
            // Exact inverse of HtmlChange for its three markers; an ampersand is not touched, so
            // text that already held "&lt" also comes back as "<".
            html = html.Replace("&quot", "\"");
            html = html.Replace("&lt", "<");
            html = html.Replace("&gt", ">");
            return html;
        }

        [AjaxMethod]
        public List<string> GetAllEnumItemCodeByEnumId(string enumId)
        {
            // Thin wrapper that exposes the service lookup to client script.
            return myEnumService.GetAllEnumItemCodeByEnumId(enumId);
        }

        /// <summary>
        /// 初始化枚举值
        /// </summary>
        /// <param name="grid"></param>
        private void InitGrid(TongGrid grid)
        {
            // Clearing first keeps a rebuild from adding duplicate columns.
            grid.Clear();
            //当月结转检查
            this.PeriodCarryForward();

            // Hidden column that carries each item's id to the client, so SubmitData can tell
            // existing rows, which have an Id, from new ones.
            TextBoxColumn IDCol = new TextBoxColumn("ID", "ID");
            IDCol.Width = new Unit(30);
            IDCol.Visible = false;
            grid.AddColumn(IDCol);

            // The column is named EnumCode because GetEnumItemList renames its Code column to
            // EnumCode before returning.
            TextBoxColumn codeCol = new TextBoxColumn("EnumCode", ResourceHelper.GetResourceValue("Voucher", "Voucher8078"));//编码
            codeCol.Width = new Unit(200);
            codeCol.MaxLength = 50;
            grid.AddColumn(codeCol);

            // Set after AddColumn, which works because the grid keeps the same column object.
            codeCol.Visible = true;

            // MaxLength 300 equals the default that GetMaxNameLength returns for enums that are
            // not free items.
            TextBoxColumn nameCol = new TextBoxColumn("Name", ResourceHelper.GetResourceValue("Voucher", "Voucher8021"));//枚举值
            nameCol.MaxLength = 300;
            nameCol.Width = new Unit(144);
            nameCol.Sizeable = true;
            // Name is the only column marked non-null; SubmitData drops rows whose name is empty.
            nameCol.AllowNull = false;
            grid.AddColumn(nameCol);

            TextBoxColumn defaultValueCol = new TextBoxColumn("DefaultValue", ResourceHelper.GetResourceValue("Voucher", "Voucher8206"));//默认值
            defaultValueCol.MaxLength = 50;
            defaultValueCol.Width = new Unit(100);
            defaultValueCol.Sizeable = true;
            defaultValueCol.AllowNull = true;
            grid.AddColumn(defaultValueCol);

            CheckBoxColumn bUsedCol = new CheckBoxColumn();
            bUsedCol.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8079");//已使用
            bUsedCol.Name = "bUsed";
            bUsedCol.Sizeable = true;
            bUsedCol.Width = new Unit(70);
            grid.AddColumn(bUsedCol);

            TextBoxColumn remarkCol = new TextBoxColumn("Remark", ResourceHelper.GetResourceValue("Voucher", "Voucher8205"));//备注
            // Remark is shown but cannot be edited in the grid.
            remarkCol.ReadOnly = true;
            remarkCol.MaxLength = 500;
            remarkCol.Width = new Unit(350);
            remarkCol.Sizeable = true;
            remarkCol.AllowNull = true;
            grid.AddColumn(remarkCol);

            // Hidden flag columns that keep the extend and delete state through client edits.
            CheckBoxColumn extendCol = new CheckBoxColumn();
            extendCol.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8080");//新值
            extendCol.Name = "IsExtend";
            extendCol.Width = new Unit(20);
            extendCol.Visible = false;
            grid.AddColumn(extendCol);

            CheckBoxColumn deleteCol = new CheckBoxColumn();
            deleteCol.Title = ResourceHelper.GetResourceValue("Common", "CommonDelete");//删除
            deleteCol.Name = "IsDelete";
            deleteCol.Width = new Unit(20);
            deleteCol.Visible = false;
            grid.AddColumn(deleteCol);

            // Client-side edit marker with default "EMPTY"; SubmitData looks for the value
            // "DELETED" in the matching CEnumItem field.
            TextBoxColumn editStateCol = new TextBoxColumn("EditState", "EditState");
            editStateCol.DataType = "System.String";
            editStateCol.ReadOnly = false;
            editStateCol.Visible = false;
            editStateCol.DefaultValue = "EMPTY";
            grid.AddColumn(editStateCol);


            // Hidden; SubmitData does not use these values as they are but renumbers positions
            // itself.
            TextBoxColumn positionCol = new TextBoxColumn("Position", ResourceHelper.GetResourceValue("Voucher", "Voucher8075"));
            //位置
            positionCol.Visible = false;
            positionCol.Width = new Unit(60);
            grid.AddColumn(positionCol);


            grid.AllowSorting = true;
        }

        /// <summary>
        /// 初始化单据中节点信息
        /// </summary>
        /// <returns></returns>
        private DataTable newValueTable()
        {
            // Column order matters: insertData fills rows by position in the order ID, Code, Name,
            // Position, bUsed, IsExtend, IsDelete, Remark, DefaultValue.
            DataTable dt = new DataTable();

            DataColumn dc = new DataColumn("ID", typeof(String));
            dt.Columns.Add(dc);

            dc = new DataColumn("Code", typeof(String));
            dt.Columns.Add(dc);

            dc = new DataColumn("Name", typeof(String));
            dt.Columns.Add(dc);

            // Position is a string column, so insertData converts the integer position to text.
            dc = new DataColumn("Position", typeof(String));
            dt.Columns.Add(dc);

            dc = new DataColumn("bUsed", typeof(Boolean));
            dt.Columns.Add(dc);

            dc = new DataColumn("IsExtend", typeof(Boolean));
            dt.Columns.Add(dc);

            dc = new DataColumn("IsDelete", typeof(Boolean));
            dt.Columns.Add(dc);

            dc = new DataColumn("Remark", typeof(String));
            dt.Columns.Add(dc);

            dc = new DataColumn("DefaultValue", typeof(String));
            dt.Columns.Add(dc);
            return dt;
        }

        //往枚举表中添加数据
        private void insertData(DataTable dt, EnumItem[] ps)
        {
            // One row per item, in array order, so the grid shows values in the order the service
            // returned them.
            for (int i = 0; i < ps.Length && ps.Length != 0; i++)
            {
                EnumItem item = new EnumItem();
                item = ps[i];

                // Values line up with newValueTable's columns by index; CustomUse lands in bUsed
                // and remark in Remark.
                dt.Rows.Add(new object[]{
                    item.Id,
                    item.Code,
                    item.Name, 
                    item.Position.ToString(),
                    item.CustomUse,
                    item.IsExtend,
                    item.IsDelete,
                        item.remark,
                    item.DefaultValue});
            }
        }

        private ArrayList GetDeleteRow(DataTable dataTable)
        {
            ArrayList rtnArray = new ArrayList();
            // Select with DataViewRowState.Deleted returns only rows marked deleted that have not
            // yet been accepted.
            DataRow[] drs = dataTable.Select(string.Empty, string.Empty, DataViewRowState.Deleted);

            for (int i = 0; i < drs.Length; i++)
            {
                rtnArray.Add(drs[i]);
            }

            return rtnArray;
        }

        /// <summary>
        /// 查看用户自定义的枚举档案在被单据使用下能否删除
        /// </summary>
        /// <param name="title"></param>
        /// <param name="enumid"></param>
        /// <param name="strEnum"></param>
        /// <returns></returns>
        /// 
        [AjaxMethod]
        public int GetCustom(string title, string enumid, string strEnum)
        {
            // Defaults to 1, allowed; it becomes 0 only when strEnum is non-blank and the service
            // refuses. A blank or whitespace strEnum skips the check and returns 1.
            int bOk = 1;
            try
            {
                if (strEnum.Trim() != string.Empty)
                {
                    // The title arrives escaped by HtmlChange and must be restored before the
                    // service compares it.
                    title = ChangeHtml(title);
                    //用户设置的枚举档案在被单据使用下不能删除(自由态 1.作为流入单据的nl 2.下推到其他单据并提交保存了)
                    if (!myEnumService.IsCanDeleteEnum(title, enumid, strEnum))
                        bOk = 0;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bOk;
        }

        /// <summary>
        /// 判断是否存在标题
        /// </summary>
        /// <param name="title"></param>
        /// <param name="enumid"></param>
        /// <returns>标题在枚举中不存在，返回true，否则返回false</returns>
        [AjaxMethod]
        public bool IsExisted(string title, string enumid)
        {
            // Returns the service result for the restored title as is; on an exception the handler
            // runs and false comes back.
            bool isExisted = false;
            try
            {
                title = ChangeHtml(title);
                isExisted = myEnumService.IsExitedRecord(title, enumid);
            }
            catch (Exception ex)
            {
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }
            return isExisted;
        }

        [AjaxMethod]
        public string IsExistedWF(string id)
        {
            // Only items whose EnumId is the literal "47" are checked against the workflow audit
            // service; all others return null.
            EnumItem item = myEnumService.getEnumItem(id);
            if (item.EnumId == "47")//检查是否已存在职务archivesType
            {
                string systemName = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.WF.Interface.IWFAuditService>().DeletePosition(item.Id);
                // A non-empty system name means the item is still referenced there, so a blocking
                // message naming it is returned; null tells the client it may proceed.
                if (!string.IsNullOrEmpty(systemName))
                {
                    return "【" + systemName + "】审批流设置中审批人已使用该职务档案，请在审批人设置中删除该职务后再来进行删除操作。";
                }
            }
            return null;
        }

        /// <summary>
        /// 判断枚举值是否存在
        /// </summary>
        /// <param name="enumValue"></param>
        /// <param name="enumid"></param>
        /// <returns>枚举值在枚举中不存在，返回true，否则返回false</returns>
        /// 
        [AjaxMethod]
        public bool IsExistValue(string enumValue, string enumid)
        {
            bool isExisted = false;
            try
            {
                string strFiterValue = string.Empty;
                enumValue = ChangeHtml(enumValue);
                // The filter is text sent to the service: quotes are doubled and the value is
                // wrapped in an N prefix, so O'Neil becomes [Name]=N'O''Neil'; only rows with
                // isDeleted=0 are counted.
                strFiterValue = " [Name]=N'" + enumValue.Replace("'", "''") + "'  and isDeleted=0 ";
                EnumItem[] eItems = myEnumService.getEnumValues(enumid, strFiterValue);

                // True when at least one live item has this exact name; null and empty results
                // both give false.
                if ((eItems != null) && (eItems.Length != 0))
                {
                    isExisted = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure reports the value as not existing, so the client will not block on
                // it.
                isExisted = false;
            }
            return isExisted;
        }

        /// <summary>
        /// 判断枚举值是否存在(更新)
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsExistItemValue(string enumValue, string enumid, string itemid)
        {
            bool isExisted = false;
            try
            {
                string strFiterValue = string.Empty;
                enumValue = ChangeHtml(enumValue);
                // When an item id is given, that row is excluded, so saving an item under its own
                // name is not a duplicate; the id is quote-doubled like the value.
                if (itemid != null && !string.IsNullOrWhiteSpace(itemid))
                {
                    strFiterValue = " [Name]=N'" + enumValue.Replace("'", "''") + "'  and isDeleted=0 and id <> '" + itemid.Replace("'", "''") + "' ";
                }
                else
                {
                    strFiterValue = " [Name]=N'" + enumValue.Replace("'", "''") + "'  and isDeleted=0 ";
                }
                EnumItem[] eItems = myEnumService.getEnumValues(enumid, strFiterValue);

                if ((eItems != null) && (eItems.Length != 0))
                {
                    isExisted = true;
                }
            }
            catch (Exception ex)
            {
                isExisted = false;
            }
            return isExisted;
        }
        [AjaxMethod]
        public int GetDeleteFlag(string itemName, string enumid)
        {
            // Free-item enums always return 1 without asking the service; for others, 1 means the
            // service allows deleting the value, and 0 means it does not.
            int bOk = 0;
            try
            {
                itemName = ChangeHtml(itemName);
                // Free-item enums are detected by id through the service, the same check
                // GetIsPresetFlag and GetMaxNameLength use.
                if (!myEnumService.IsFreeValuebyEnumId(enumid))//判断是否为自由项对应的枚举档案
                {

                    if (!myEnumService.IsCanDeleteEnumValue(itemName, enumid))//判断枚举档案的枚举值除预置值外能否被删除
                        bOk = 0;
                    else
                        bOk = 1;
                }
                else
                {
                    bOk = 1;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bOk;
        }

        /// <summary>
        /// 获取枚举值的预置情况
        /// </summary>
        /// <param name="itemName"></param>
        /// <param name="enumid"></param>
        /// <returns></returns>
        /// 
        [AjaxMethod]
        public int GetIsPresetFlag(string itemName, string enumid)
        {
            int isPresetFlag = 0;
            try
            {
                itemName = ChangeHtml(itemName);
                if (!myEnumService.IsFreeValuebyEnumId(enumid))
                {
                    // 1 marks a preset value; free-item enums always report 0, because their
                    // values are free-item names and not presets.
                    isPresetFlag = myEnumService.IsPresetEnumValue(itemName, enumid) ? 1 : 0;
                }
                else//判断是否为自由项对应的枚举档案,及枚举档案中存的是自由项名称
                {
                    isPresetFlag = 0;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return isPresetFlag;
        }

        /// <summary>
        /// 动态构造自定义枚举值的文本框长度
        /// 如果该枚举档案是自由项，则获取动态长度
        /// </summary>
        /// <param name="enumid"></param>
        /// <returns></returns>
        [AjaxMethod]
        public int GetMaxNameLength(string enumid)
        {
            // 300 matches the Name column's MaxLength in InitGrid.
            int maxLength = 300;
            if (myEnumService.IsFreeValuebyEnumId(enumid))//是自由项
            {
                // Substring(4) drops the first four characters of the enum Name, so
                // "enumfreeitem1" gives "freeitem1"; a name shorter than four characters throws.
                string freeName = myEnumService.getEnum(enumid).Name.Substring(4);
                maxLength = Ufida.T.EAP.Aop.ServiceFactory.getService<IVoucherDesignService>().GetFreeItemInfoByName(freeName).MaxLength;
            }

            return maxLength;
        }

        /// <summary>
        /// 检查枚举值能否删除
        /// </summary>
        /// <param name="itemId"></param>
        /// <param name="enumName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string CheckEnumItemDelete(string itemId, string enumName)
        {
            // Returns the service's message string directly to client script.
            return myEnumService.CheckEnumItemDelete(itemId, enumName);
        }

        /// <summary>
        /// 单据状态档案和单据类型档案不做枚举配置
        /// </summary>
        /// <param name="enumId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string CheckEnumItemDeleteByID(string itemId, string enumID)
        {
            return myEnumService.CheckEnumItemDeleteByID(itemId, enumID);
        }
        /// <summary>
        /// 删除枚举值
        /// 修改是否可以删除的判断之后在调用此方法
        /// </summary>
        /// <param name="itemid"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool DeleteEnumValue(String itemid, bool isFreeItem,string enumName)
        {
            try
            {
                // isFreeItem comes from the client. Free-item values are only marked deleted: the
                // item is loaded, IsDelete set to 1 and written back, so the row stays.
                if (isFreeItem)//是自由项枚举值,做逻辑删除
                {
                    EnumItem item = myEnumService.getEnumItem(itemid);
                    item.IsDelete = 1;
                    myEnumService.updateEnumValue(itemid, item);
                }
                else
                {
                    // Other values are removed outright.
                    myEnumService.delEnumValue(itemid);
                    //删除操作员档案时联动删除操作员列权限数据
                    if (string.Compare(enumName, "CorpBrand", true) == 0)//行权限
                    {
                        holdRowAuthService.Delete(itemid, ArchivesEnum.Enum, ClassTypeEnum.BizControl);
                    }
                }
            }
            catch
            {
                // Every failure becomes false, so the client learns only that the delete did not
                // happen, not why.
                return false;
            }
            return true;
        }

        /// <summary>
        /// 未使用，始终返回false
        /// </summary>
        /// <param name="dt"></param>
        /// <returns></returns>
        /// 
        public bool SaveEnumItemList(DataTable dt)
        {
            return false;
        }

        /// <summary>
        /// 把ajax传过来的对象转换为datatable
        /// 要求传来的对象和datatable的列数相等且后面的格式一致
        /// </summary>
        /// <param name="dtAjax"></param>
        /// <returns></returns>
        private DataTable ConvertJSONObjectToDataTable(JavaScriptObject dtAjax)
        {
            DataTable dt = null;
            try
            {
                JavaScriptArray ja = dtAjax["Rows"] as JavaScriptArray;

                foreach (JavaScriptObject arrayObj in (ArrayList)ja)
                {
                    DataRow row = dt.NewRow();
                    foreach (DataColumn col in dt.Columns)
                    {
                        string strTemp = null;
                        if (col.ColumnName == "AllowUserDef")
                        {
                            strTemp = arrayObj["DynamicPropertyValues"].Value;
                            strTemp = strTemp.Substring(1, strTemp.Length - 2);
                        }
                        else
                        {
                            strTemp = arrayObj[col.ColumnName].Value;
                        }
                        strTemp = strTemp.Substring(1, strTemp.Length - 2);

                        if (col.DataType.ToString() == "System.Guid")
                        {
                            row[col.ColumnName] = new Guid(strTemp);
                        }
                        else
                        {
                            row[col.ColumnName] = Convert.ChangeType(strTemp, col.DataType);
                        }
                    }

                    dt.Rows.Add(row);
                }
            }
            catch (Exception e)
            {
                log.Error(e.Message);
            }

            return dt;
        }

        /// <summary>
        /// 分页获取枚举值
        /// </summary>
        /// <param name="enumId"></param>
        /// <param name="pageSize"></param>
        /// <param name="pageNumb"></param>
        /// <param name="beginId"></param>
        /// <param name="flag"></param>
        /// <returns></returns>
        [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
        /*
         增加当前列表分页大小存储功能。分页尺寸存储在EAP_Finddata-GridPageSize  funcName(GridName)=10001   .key=用户.paramValue=分页尺寸
        */
        public DataTable GetEnumItemList(string enumId, int pageSize, int pageNumb, int beginId, int flag, string filterValue)//pageNumb为页号
        {
            // Starts from the nine-column schema so the grid gets the same columns even when no
            // items come back.
            DataTable dt = newValueTable();//获取所有单据的模型
            if (!string.IsNullOrEmpty(enumId))
            {
                EnumItem[] Items = null;
                // The service gets the paging arguments as sent by the client plus filterValue;
                // the 0 argument is passed through unchanged.
                Items = myEnumService.GetEnumItems(enumId, 0, pageSize, pageNumb, beginId, flag, filterValue);         

                if (Items != null)
                {
                    insertData(dt, Items);
                }
            }

            // An empty result becomes one row with every field null.
            if (dt.Rows.Count == 0)
            {
                DataRow dtRow = dt.NewRow();
                dt.Rows.Add(dtRow);
            }
            if (dt != null && dt.Columns.Count > 0)
            {
                // DataColumnCollection lookup ignores case when there is no exact match, so "code"
                // finds the Code column; the new name matches the grid's EnumCode column.
                dt.Columns["code"].ColumnName = "EnumCode";
            }

            //增加动态分页显示条数功能。
            string userId = TPContext.Current.User.UserID;
            string dtoName = typeof(EnumObj).Name;
            // Each page fetch stores the requested size, which InitPager reads back on the next
            // full page load.
            UpdatePageSize(userId, dtoName, pageSize);
            return dt;
        }

        //增加动态分页显示条数功能。
        public void UpdatePageSize(string userId, string dtoName, int pageSize)
        {
            IFindDataService bft = Ufida.T.EAP.Aop.ServiceFactory.getService<IFindDataService>();
            bft.UpdateGridPageSizeParam(userId, dtoName, pageSize);
        }

        /// <summary>
        /// 获取枚举值总数
        /// </summary>
        /// <param name="enumId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public int GetEnumItemCount(string enumId)
        {
            int nRowCount = 0;
            if (!string.IsNullOrEmpty(enumId))
            {
                // An empty enumId gives 0 without calling the service.
                nRowCount = myEnumService.GetEnumValueCount(enumId, 0);
            }

            return nRowCount;
        }

        //枚举值的查询
        [AjaxMethod]
        public int GetEnumItemCountByFilterValue(string enumId, string filterValue)
        {
            int nRowCount = 0;
            if (!string.IsNullOrEmpty(enumId))
            {
                // Same as GetEnumItemCount, but the service also applies filterValue, so the pager
                // can count search results.
                nRowCount = myEnumService.GetEnumValueCount(enumId, 0, filterValue);
            }

            return nRowCount;
        }

        [AjaxMethod]
        public string GetVersion()
        {
            // Returns the version type of the current user as text.
            return (TPContext.Current.User as UserInfo).VersionType.ToString();
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        private void BindStruct()
        {
            #region 初始化grid
            // Columns must exist before the grid flags below are applied.
            InitGrid(this.EnumGrid);
            #endregion

            #region 注册Grid测控点
            // Turns on editing, adding and deleting rows, row headers and the popup toolbar for
            // the grid.
            this.EnumGrid.ReadOnly = false;
            this.EnumGrid.Enabled = true;
            this.EnumGrid.AllowAdd = true;
            this.EnumGrid.RowHeaderVisible = true;
            this.EnumGrid.AllowDelete = true;
            this.EnumGrid.ShowPopToolBar = true;
            // Row clicks go to the client function myOnRowClicked.
            this.EnumGrid.OnRowClicked = "myOnRowClicked";
            #endregion

        }

        /// <summary>
        /// 对于插入获取最小顺序数
        /// </summary>
        private CEnumItem[] GetMinPosition(CEnumItem[] itemList)
        {
            // Sorts in place with Quick and returns the same array; SubmitData then reads element
            // 0 as the smallest Position.
            int itemCount = itemList.Length - 1;
            int startIndex = 0;

            // An empty array is returned at once; itemCount is already -1 here but is not used on
            // this path.
            if (itemList.Length < 1)
            {
                return itemList;
            }

            try
            {
                Quick(startIndex, itemCount, itemList);
            }
            catch (Exception exception)
            {
                // A failure inside Quick is logged and the array is returned in whatever order it
                // had reached.
                log.Error(exception.Message);
            }

            return itemList;
        }

        /// <summary>
        /// 对value属性进行排序
        /// </summary>
        /// <param name="s">起始编号</param>
        /// <param name="e">结束编号</param>
        /// <param name="itemList">待排序数组</param>
        private void Quick(int s, int e, CEnumItem[] itemList)
        {
            // Partition sort on Position: the first element is the pivot, the right end moves left
            // past larger or equal values, the left end moves right past smaller or equal values,
            // each fills the gap the other left, and the pivot goes into the last gap.
            int i = 0;
            int j = 0;
            CEnumItem temp = itemList[s];
            i = s;
            j = e;

            // A range of one element or an empty range is already sorted.
            if (i >= j)
            {
                return;
            }

            while (i < j)
            {
                while (i < j && itemList[j].Position >= temp.Position)
                {
                    j--;
                }

                itemList[i] = itemList[j];

                while (i < j && itemList[i].Position <= temp.Position)
                {
                    i++;
                }

                itemList[j] = itemList[i];
            }

            // Trace for positions [5,2,8]: pivot 5, j stops at 2, which moves to slot 0, i meets j
            // at 1, and 5 goes there, giving [2,5,8]; then both halves have one element.
            itemList[j] = temp;
            // Recursion depth grows with the length of already-ordered runs, because the first
            // element is always the pivot.
            Quick(s, j - 1, itemList);
            Quick(j + 1, e, itemList);
        }

        /// <summary>
        /// 插入或更新用户自定义定义枚举
        /// </summary>
        /// <param name="data">枚举值DTO</param>
        /// <param name="enumId">枚举的ID</param>
        /// <param name="pageNumber">当前页码</param>
        /// <returns>是否保存成功</returns>
        [AjaxMethod]
        public bool SubmitData(object data, string enumId, int pageSize, int pageNumber, int preyingzi, int yingzi)
        {
            // cenumItem stays empty when data is too short to parse, so the method returns true
            // further down without saving anything.
            List<CEnumItem> cenumItem = new List<CEnumItem>();
            List<EnumItem> enumItem = new List<EnumItem>();
            // data's string form is the JSON array text from the client; one character or less is
            // treated as no rows.
            string strTemp = data.ToString();
            if (strTemp.Length > 1)
            {
                try
                {
                    cenumItem = JavaScriptDeserializer.DeserializeFromJson(strTemp, typeof(List<CEnumItem>)) as List<CEnumItem>;
                }
                catch (Exception e)
                {
                    // A JSON format error is reported through the handler and ends the save with
                    // false.
                    ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this);
                    return false;
                }
            }

            CEnumItem[] allCenumitem = new CEnumItem[cenumItem.Count];
            // The array holds the same objects as the list, so sorting reorders only the array
            // while changes made through Min also show in the list.
            cenumItem.CopyTo(allCenumitem);
            // No rows means nothing to save, which counts as success.
            if (allCenumitem.Length == 0)
            {
                return true;
            }
            GetMinPosition(allCenumitem);   //获取最小顺序号       

            // After the sort, element 0 carries the smallest position, which becomes the base for
            // renumbering.
            CEnumItem Min = allCenumitem[0];
            CEnumItem Max = allCenumitem[allCenumitem.Length - 1];

            int preyingziPos = 0;
            //为前印子内插入数据时使用
            if (Min.Position <= preyingzi && preyingzi > 0)//前印子大于零表示有数据 
            {
                Min.Position = preyingzi + 1;
            }
            else
            {
                // preyingziPos is 0 on both paths, so it adds nothing to the computed positions.
                preyingziPos = 0;
            }

            //因为修改最大顺序号时后台不能提交故此段代码涉及到修改序号的编辑行后台此时已经为被删除行rowstate deleted
            //枚举删除空行处理  枚举界面上如果出现空行，将会导致数据数据保存异常，故保存前过滤为空的行
            for (int i = 0; i < cenumItem.Count; i++)
            {
                // An empty row that the client marked DELETED gets a non-empty placeholder name,
                // so it survives the blank-row filter below.
                if (cenumItem[i].Name.Length < 1 && cenumItem[i].EditState == "DELETED")
                {
                    cenumItem[i].Name = "@#$";
                }
                if (cenumItem[i].Name.Length < 1 )
                {
                    // Setting i to -1 restarts the scan at index 0 after each removal, so no row
                    // is skipped when the list shifts left.
                    cenumItem.RemoveAt(i);
                    i = -1;
                }
            }

            try
            {
                DataTable newDt = newValueTable();
                int j = 0;
                int k = 0;
                // Sized before the loop removes whitespace-only names; each such removal leaves
                // one trailing null slot, which the Items pass below treats as a blank row.
                EnumItem[] allEnumItem = new EnumItem[cenumItem.Count];//新增记录条数相同的数组            
                for (int nIntRowCounter = 0; nIntRowCounter < cenumItem.Count; nIntRowCounter++)//循环解析修改记录
                {
                    EnumItem itemSingle = new EnumItem();//新建记录值单装对象            
                    itemSingle.EnumId = enumId;

                    //将已经得到的最小顺序和原来循环次数加在一起得到实际位置已经更新后的随机位置
                    if (cenumItem[nIntRowCounter].Name.Length > 0)
                    {
                        // Names made only of whitespace are dropped from the list, and the index
                        // steps back so the row that moved into this slot is still processed.
                        if (string.IsNullOrEmpty(cenumItem[nIntRowCounter].Name.Trim()))
                        {
                            itemSingle.IsDelete = 1;
                            cenumItem.RemoveAt(nIntRowCounter);
                            nIntRowCounter--;
                            continue;
                        }
                        itemSingle.IsDelete = 0;
                        itemSingle.Id = cenumItem[nIntRowCounter].Id;

                        //枚举Code未从页面传入时为该跳行赋值为行位置+1
                        if (string.IsNullOrEmpty(cenumItem[nIntRowCounter].Code))
                        {
                            // A missing code becomes the 1-based count of rows kept so far, padded
                            // to four digits: the third kept row gets "0003".
                            itemSingle.Code = (j + 1).ToString().PadLeft(4, '0');
                        }
                        else
                        {
                            itemSingle.Code = cenumItem[nIntRowCounter].Code;
                        }

                        itemSingle.Name = cenumItem[nIntRowCounter].Name;
                        // Positions run from the base in the list's order, not in sorted order:
                        // base 21 with three kept rows gives 21, 22 and 23.
                        itemSingle.Position = preyingziPos + Min.Position + nIntRowCounter;
                        itemSingle.CustomUse = cenumItem[nIntRowCounter].CustomUse;
                        // A row with no Id is new, so it is always flagged as an extension value.
                        if (itemSingle.Id == null)
                        {
                            itemSingle.IsExtend = 1;
                        }
                        else
                        {
                            itemSingle.IsExtend = cenumItem[nIntRowCounter].IsExtend;
                        }
                        // RowState is compared ignoring case; a deleted row keeps its slot and
                        // position but is sent with IsDelete 1.
                        if (cenumItem[nIntRowCounter].RowState.ToLower() == "deleted")
                        {
                            itemSingle.IsDelete = 1;
                        }
                        itemSingle.DefaultValue = cenumItem[nIntRowCounter].DefaultValue;
                        itemSingle.remark = cenumItem[nIntRowCounter].Remark;
                        #region 将传过来的枚举值数据值放在单据datatable中
                        // Copies the values sent to the service into a table with newValueTable's
                        // schema.
                        DataRow valueRow = newDt.NewRow();
                        valueRow["ID"] = itemSingle.Id;
                        valueRow["IsDelete"] = itemSingle.IsDelete;
                        valueRow["Code"] = itemSingle.Code;
                        valueRow["Name"] = itemSingle.Name;
                        valueRow["Position"] = itemSingle.Position;
                        valueRow["bUsed"] = itemSingle.CustomUse;
                        valueRow["IsExtend"] = itemSingle.IsExtend;
                        valueRow["DefaultValue"] = itemSingle.DefaultValue;
                        valueRow["Remark"] = itemSingle.remark;
                        newDt.Rows.Add(valueRow);
                        #endregion
                        k++;
                    }
                    enumItem.Add(itemSingle);
                    allEnumItem[j] = itemSingle;
                    j++;
                }
                // oldData is static, so after this line it holds the rows of the most recent save
                // from any user.
                oldData = newDt;

                //过滤掉空行

                EnumItem[] Items = new EnumItem[k];
                int m = 0;
                for (int v = 0; v < allEnumItem.Length; v++)
                {
                    if (allEnumItem[v] != null)
                    {
                        // Fresh copies are made, so changes inside the service cannot affect
                        // allEnumItem or enumItem.
                        Items[m] = new EnumItem();
                        Items[m].EnumId = allEnumItem[v].EnumId;
                        Items[m].Id = allEnumItem[v].Id;
                        Items[m].Code = allEnumItem[v].Code;
                        Items[m].CustomUse = allEnumItem[v].CustomUse;
                        Items[m].IsDelete = allEnumItem[v].IsDelete;
                        Items[m].IsExtend = allEnumItem[v].IsExtend;
                        Items[m].Name = allEnumItem[v].Name;
                        Items[m].Position = allEnumItem[v].Position;
                        Items[m].DefaultValue = allEnumItem[v].DefaultValue;
                        Items[m].remark = allEnumItem[v].remark;
                        m++;
                    }
                    else
                    {
                        //处理枚举空行数据 解决空行保存导致异常
                        myEnumService.DelSpaceItem(Items, this.ID);
                    }
                }
                // When the last row ends at or after the trailing marker yingzi, and yingzi is
                // positive, existing items are shifted first: last position 23 with yingzi 20
                // sends a count of 4, positions 20 through 23.
                if (allEnumItem[allEnumItem.Length - 1].Position >= yingzi && yingzi > 0)
                {
                    int temp1 = allEnumItem[allEnumItem.Length - 1].Position - yingzi + 1;
                    myEnumService.UpdateEnumItemPosition(temp1, yingzi, enumId);/////若要将yingzi之后的所有记录顺序号加1那么函数中yingzi值应为yingzi的前一条记录顺序号应减1          
                }         
               // Positions are shifted before the items are written, so new positions do not clash
               // with old ones.
               myEnumService.UpdateEnumItem(Items);//处理新增记录后再插入数据
               // Receives the full list built in the loop, deleted rows included, not the copied
               // Items.
               myEnumService.EnumOperators(enumId, enumItem);
               logService.AddLog(BringType.Operate, "SYS", "SYS0801", "更新枚举档案的枚举值", Status.Success, string.Empty, "枚举档案");

                //清除缓存的权限数据
                UserInfo session = (UserInfo)TPContext.Current.User;
               // Cached permission data for the user's data source is cleared, since enum values
               // may be used in permission checks.
               Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService>().ClearPrivilegeCache(session.DataSource);

                //修改档案后进行档案同步
               Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.AA.Interface.ISyncDataCommonService>().NewSingleArchiveSyncTableAllSolution("Eap_EnumItemDTO");
            }

            catch (Exception exception)
            {
                // Service calls that already succeeded are not undone here; the client only gets
                // false.
                ExceptionHandlerFactory.GetExceptionHandler(exception).Handle(this);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 获取和当前行交换的Enumid和最大Num的记录
        /// </summary>
        /// <param name="firstIndex">和当前行交换的Enumid</param>
        /// <param name="lastIndex">和当前行交换的最大Num</param>
        /// <param name="enumId">枚举ID</param>
        /// <returns></returns>
        [AjaxMethod]
        public string[] GetYinZiEnumIds(int firstIndex, int lastIndex, string enumId)
        {
            // Asks the service for the two records next to the given indexes.
            DataTable dt = myEnumService.GetYinZiEnumIds(firstIndex, lastIndex, enumId);

            // Only a result of exactly two rows replaces the inputs; the first column of each row
            // is read, with DBNull read as 0. Any other result sends the inputs back as strings,
            // for example {"3","7"}.
            if (dt != null && dt.Rows.Count == 2)
            {
                firstIndex = Convert.ToInt32(dt.Rows[0][0] == DBNull.Value ? 0 : dt.Rows[0][0]);
                lastIndex = Convert.ToInt32(dt.Rows[1][0] == DBNull.Value ? 0 : dt.Rows[1][0]);
            }

            return new string[] { firstIndex.ToString(), lastIndex.ToString() };
        }


        /// <summary>
        /// 加载树节点
        /// </summary>
        /// <param name="value">值</param>
        /// <returns></returns>
        [AjaxMethod]
        public List<TreeNodeInfo> LoadTreeNodes(string value)
        {
            // "root" returns category nodes: SysEnum always, FreeEnum and UserEnum only when the
            // service reports enums of that kind.
            if (value == "root")
            {
                List<TreeNodeInfo> treeNodes = new List<TreeNodeInfo>();

                IEnumService service = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>();

                TreeNodeInfo node1 = new TreeNodeInfo();
                node1.Value = "SysEnum";
                node1.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8169");
                treeNodes.Add(node1);
                if (service.IsExistedFreeEnum())
                {
                    TreeNodeInfo node2 = new TreeNodeInfo();
                    node2.Value = "FreeEnum";
                    node2.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8170");
                    treeNodes.Add(node2);
                }
                if (service.IsExistedUserCreateEnum())
                {
                    TreeNodeInfo node3 = new TreeNodeInfo();
                    node3.Value = "UserEnum";
                    node3.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8171");
                    treeNodes.Add(node3);
                }
                return treeNodes;
            }
            else
            {
                // Any other value is taken as a category name; a name GetEnumItems does not
                // recognise gives an empty list.
                return GetEnumItems(value);
            }
        }

        /// <summary>
        /// 查询枚举档案项信息
        /// </summary>
        /// <param name="enumType">枚举档案分类</param>
        ///
        /// <returns>枚举档案数组</returns>
        private List<TreeNodeInfo> GetEnumItems(string enumType)
        {
            List<TreeNodeInfo> treeNodes = new List<TreeNodeInfo>();

            // All shown enums are fetched on every call and filtered here by category.
            EnumObj[] enums = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>().getShowEnums();

            DataTable dt = new DataTable("elst");
            // Columns are added without a type, so they hold strings and Showindex sorts as text:
            // "10" comes before "9".
            dt.Columns.Add("Id");
            dt.Columns.Add("Title");
            dt.Columns.Add("Name");
            dt.Columns.Add("CustomFlag");
            dt.Columns.Add("EnumType");
            dt.Columns.Add("Showcode");
            dt.Columns.Add("Showremark");
            dt.Columns.Add("Showindex");


            if ((enums != null) && (enums.Length != 0))
            {
                foreach (EnumObj enm in enums)
                {
                    dt.Rows.Add(new object[]{           
                                enm.Id, 
                                enm.Title,
                                enm.Name,
                                enm.Custom,
                                enm.EnumType,
                                enm.Showcode,
                                enm.Showremark,
                                enm.ShowIndex});
                }
            }
            // Order comes from DefaultView, so the loop reads rows through the view and not
            // through dt.Rows.
            dt.DefaultView.Sort = "Showindex,Title";
            if (dt.Rows.Count > 0)
            {
                for (int i = 0; i < dt.DefaultView.Count; i++)
                {
                    DataRowView drv = dt.DefaultView[i];

                    switch (enumType)
                    {
                        case "SysEnum":
                            // System category: EnumType "1" or one of the listed names, excluding
                            // any name that starts with EnumFreeItem in any letter case.
                            if ((drv["EnumType"].ToString().ToLower() == "1" || drv["Name"].ToString() == "PurchaseInvoiceType"
                                || drv["Name"].ToString() == "ExpenseVoucherBillType"
                                || drv["Name"].ToString() == "IncomeVoucherBillType"
                                || drv["Name"].ToString() == "IncomeVoucherBillType"
                                || drv["Name"].ToString() == "SaleInvoiceType"
                                || drv["Name"].ToString().ToLower() == "pricegrade"
                                || drv["Name"].ToString() == "SaleRevenueType"
                                || drv["Name"].ToString() == "InspectResult")
                                && !drv["Name"].ToString().StartsWith("EnumFreeItem", StringComparison.CurrentCultureIgnoreCase))
                            {
                                TreeNodeInfo node = new TreeNodeInfo();
                                // The title is escaped for the tree; the client has to restore it
                                // with ChangeHtml before sending it back.
                                node.Text = HtmlChange(drv["Title"].ToString());
                                // Four fields joined with '#', as id#name#showcode#showremark,
                                // which the client splits apart again.
                                node.Value = drv["Id"].ToString() + "#" + drv["Name"].ToString() + "#" + drv["Showcode"].ToString() + "#" + drv["Showremark"].ToString();
                                treeNodes.Add(node);
                            }
                            break;
                        case "UserEnum":
                            // User-created category: EnumType "2", excluding free-item names;
                            // value is id#name.
                            if ((drv["EnumType"].ToString().ToLower() == "2"
                                ) && !drv["Name"].ToString().StartsWith("EnumFreeItem", StringComparison.CurrentCultureIgnoreCase))
                            {
                                TreeNodeInfo node = new TreeNodeInfo();
                                node.Text = HtmlChange(drv["Title"].ToString());
                                node.Value = drv["Id"].ToString() + "#" + drv["Name"].ToString();
                                treeNodes.Add(node);
                            }
                            break;
                        case "FreeEnum":
                            // Free-item category: at least 13 characters, with the first 12 equal
                            // to lowercase "enumfreeitem". This test is case-sensitive, while the
                            // exclusions above ignore case; value is id#1.
                            if (drv["Name"].ToString().Length >= 13 && drv["Name"].ToString().Substring(0, 12) == "enumfreeitem")
                            {
                                TreeNodeInfo node = new TreeNodeInfo();
                                node.Text = HtmlChange(drv["Title"].ToString());
                                node.Value = drv["Id"].ToString() + "#1";
                                treeNodes.Add(node);
                            }
                            break;

                    }
                }
            }

            return treeNodes;
        }

        /// <summary>
        /// 保存枚举档案
        /// </summary>
        /// <param name="enumName">枚举名称</param>
        /// <param name="enumId">枚举编号</param>
        /// <param name="enumTitle">枚举标题</param>
        /// <param name="operate">操作类型</param>
        /// <returns></returns>
        /// <summary>
        /// 枚举档案修改的时候被单据使用不可修改
        ///  允许引用档案但是不允许修改档案
        /// </summary>
        /// <param name="enumName"></param>
        /// <param name="enumId"></param>
        /// <param name="enumTitle"></param>
        /// <param name="operate"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string SaveEnum(string enumName, string enumId, string enumTitle, int operate)
        {
            string strReturn = string.Empty;
            // Reloaded here so that the messages used below are filled on this Ajax call.
            ReadResources();
            try
            {
                // operate 2 renames an existing enum; any other value adds a new one.
                if (operate == 2)//修改档案(注意系统预置的枚举档案不允许修改档案)
                {
                    // An empty enumId saves nothing; only the cache is cleared and an empty string
                    // is returned.
                    if (enumId != string.Empty)
                    {
                        // 检查档案是否已存在
                        EnumObj existEnum = myEnumService.GetEnumByTitle(enumTitle);
                        // Another enum with the same title blocks the rename; the same enum
                        // keeping its own title does not.
                        if (existEnum != null && existEnum.Id != enumId)//已存在重名档案
                        {
                            strReturn = NameNoRepeatReEnter;
                        }
                        else
                        {
                            EnumObj eObj = new EnumObj();
                            eObj.Custom = true;
                            eObj.Id = enumId;
                            eObj.Title = enumTitle;
                            eObj.Name = enumName;
                            try
                            {
                                // Both service calls must succeed for the success message; a
                                // failure in either is logged as failed and returns the
                                // duplicate-name message.
                                myEnumService.updateEnum(eObj);
                                myEnumService.updatUserCreateEnum(enumId);
                                logService.AddLog(BringType.Operate, "SYS", "SYS0801", "修改枚举档案名称", Status.Success, string.Empty, enumTitle);
                                strReturn = ResourceHelper.GetResourceValue("Common", "CommonSaveSuccess");
                            }
                            catch (Exception ex)
                            {
                                logService.AddLog(BringType.Operate, "SYS", "SYS0801", "修改枚举档案名称", Status.Failed, string.Empty, " 改为 " + enumTitle + " " + ValueNoRepeatReEnter);
                                strReturn = NameNoRepeatReEnter;
                            }
                        }
                    }
                    //清理缓存
                    Ufida.T.EAP.VCache.CacheInstance.EnumCache.Clear();
                }
                else//新增档案
                {
                    // Single quotes are removed before the duplicate lookup, so a'b'c is checked
                    // as abc, while the new enum keeps the original title.
                    EnumObj eObj = myEnumService.GetEnumByTitle(enumTitle.Replace("'", string.Empty));//a'b'c 按照"" 查找和 $ 查找含义相同
                    if ( null == eObj  )
                    {
                        eObj = new EnumObj();
                        eObj.Custom = true;
                        eObj.Name = string.Empty;
                        eObj.Title = enumTitle;
                        eObj.CustomUser = 0;
                        // The new enum gets an empty Name and CustomUser 0; the next call then
                        // uses the Id found on eObj after the add.
                        myEnumService.addEnumWithEmptyName(eObj);
                        myEnumService.updatUserCreateEnum(eObj.Id);
                        logService.AddLog(BringType.Operate, "SYS", "SYS0801", "新增枚举档案", Status.Success, string.Empty, string.Empty + eObj.Title);
                        strReturn = ResourceHelper.GetResourceValue("Common", "CommonSaveSuccess");
                    }
                    else
                    {
                        logService.AddLog(BringType.Operate, "SYS", "SYS0801", "新增枚举档案", Status.Failed, string.Empty, string.Empty + eObj.Title);
                        strReturn = NameNoRepeatReEnter;
                    }
                    //清理缓存
                    Ufida.T.EAP.VCache.CacheInstance.EnumCache.Clear();
                }
            }
            catch (Exception e)
            {
                // Unexpected failures return the exception text as the message for the client.
                return e.Message.ToString();
            }

            return strReturn;
        }


        /// <summary>
        /// 删除枚举档案
        /// </summary>
        /// <param name="enumId">枚举编号</param>
        /// <param name="enumTitle">枚举标题</param>
        /// <param name="enumType">枚举类型</param>
        /// <returns></returns>
        [AjaxMethod]
        public string DelEnum(string enumId, string enumTitle, string enumType)
        {
            string strReturn = string.Empty;
            string strEnumId = string.Empty;
            string strEnumTitle = string.Empty;
            string strenumtype = string.Empty;
            try
            {
                // ChangeHtml on a null title throws here; the error is logged, and the method goes
                // on with the title still empty.
                try
                {
                    strEnumId = enumId;
                    strEnumTitle = enumTitle;
                    strEnumTitle = ChangeHtml(strEnumTitle);
                    strenumtype = enumType;

                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }

                // An empty id does nothing and returns an empty string.
                if (strEnumId != string.Empty)
                {
                    // The service decides whether a user-defined or free-item enum may be deleted,
                    // using the restored title and the type.
                    bool boKey = myEnumService.IsCanDeleteEnum(strEnumTitle, strEnumId, strenumtype);//判断用户自定义档案或自由项档案是否能删除

                    // Fills FielUsedNoDel, which both failure logs below append.
                    ReadResources();
                    if (boKey)
                    {
                        try
                        {
                            myEnumService.delEnum(strEnumId, strEnumTitle);

                            strReturn = ResourceHelper.GetResourceValue("Common", "CommonDelSuccess");
                            logService.AddLog(BringType.Operate, "SYS", "SYS0801", ResourceHelper.GetResourceValue("Voucher", "Voucher8130"), Status.Success, string.Empty, string.Empty + strEnumTitle);
                        }
                        catch (Exception ex)
                        {
                            // A failed delete returns the exception text itself as the message.
                            strReturn = ex.Message;
                            logService.AddLog(BringType.Operate, "SYS", "SYS0801", ResourceHelper.GetResourceValue("Voucher", "Voucher8130"), Status.Failed, string.Empty, string.Empty + strEnumTitle + " " + FielUsedNoDel);
                        }
                    }
                    else
                    {
                        // A refused delete returns the Voucher8082 message and is logged as
                        // failed.
                        strReturn = ResourceHelper.GetResourceValue("Voucher", "Voucher8082");
                        logService.AddLog(BringType.Operate, "SYS", "SYS0801", ResourceHelper.GetResourceValue("Voucher", "Voucher8130"), Status.Failed, string.Empty, string.Empty + strEnumTitle + " " + FielUsedNoDel);
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this.Page);
            }

            return strReturn;
        }

        /// <summary>
        /// 校验是否存在重复的枚举值Code
        /// </summary>
        /// <param name="strCode">Code值</param>
        /// <returns></returns>
        /// <param name="enumId">枚举Id</param>
        /// <returns></returns>
        [AjaxMethod]
        public bool ValidateEnumItemCode(string enumId, string enumItemId, string enumItemCode)
        {
            // Passes the item id along with the code, so the service can tell a row from its own
            // code.
            return myEnumService.ValidateEnumItemCode(enumId, enumItemId, enumItemCode);
        }

        /// <summary>
        /// 合作伙伴使用了的枚举项不可停用
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsCanStopEnumItem(string itemId)
        {
            // Negated: true when no partner invoice type uses this enum item.
            return !Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.AA.Interface.IPartnerService>().IsEnumItemUsedByPartnerInvoiceType(itemId);
        }

        //根据自由项名称查找对应的最大长度
        [AjaxMethod]
        public int GetFreeItemMaxLengthByName(string enumId)
        {
            IVoucherDesignService service = Ufida.T.EAP.Aop.ServiceFactory.getService<IVoucherDesignService>();
            // Replace removes every case-sensitive "enum" in the Name, unlike GetMaxNameLength's
            // Substring(4); for "enumfreeitem1" both give "freeitem1".
            string freeItemName = Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>().getEnum(enumId).Name.Replace("enum", "");
            return service.GetFreeItemInfoByName(freeItemName).MaxLength;
        }

        //枚举Code重复性的时候返回可用的Code
        [AjaxMethod]
        public string GetRepeatItemCodeByEnumId(string enumId)
        {
            // Service answer to a duplicate code: an enum item code that is still free.
            return Ufida.T.EAP.Aop.ServiceFactory.getService<IEnumService>().GetRepeatItemCodeByEnumId(enumId);
        }

        /// <summary>
        /// Target type for the JSON rows that SubmitData deserialises; each row of the client grid
        /// becomes one instance.
        /// </summary>
        private class CEnumItem
        {
            public string Code;
            public bool CustomUse;
            public string EnumId;
            public string Id;
            public int IsDelete;
            public int IsExtend;
            public string Name;
            /// <summary>
            /// Sort key for Quick; SubmitData sets the smallest one to its base and writes new
            /// positions on the EnumItem copies.
            /// </summary>
            public int Position;
            public int Index;
            public string DefaultValue;
            public string Remark;

            /// <summary>
            /// Both default to empty so the comparisons in SubmitData work when the JSON leaves
            /// them out.
            /// </summary>
            public string RowState = string.Empty;
            public string EditState = string.Empty;
        }


        /// <summary>
        /// Static, so one table is shared across requests; SubmitData replaces it on each save.
        /// </summary>
        static DataTable oldData = new DataTable();
    }
}
