/*
 * Drives a web page that lists task and mutex records, filtered by account, user and state, and
 * lets an administrator unlock tasks, clear exception records and save the lock timeout.
 * CollectControls binds the page controls. InitTemplateInfo sets the isAdmin field, and
 * InitControl fills the filter lists from the IMutex service. The Ajax actions all funnel through
 * GetUFTable, which queries IMutex and adds display columns before the table goes back to the
 * client. The isAdmin field is set only in InitTemplateInfo, so any method on an instance where
 * that has not run sees false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Security.Cryptography;


using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

using Smart.Web.UI;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.WebControls;

using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.BAP.Web.Base.AjaxAction;

using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Logging;
using System.Resources;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;

using AjaxPro;
using Ufida.T.EAP.CommonException;
using Ufida.T.EAP.Mutex.DTO;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.UIP.TaskManage
{
    /// <summary>
    /// 任务管理控制器
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.TaskManage")]
    public class TaskManageController : ReadonlyListController<Ufida.T.BAP.Base.IEntityService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>
        /// Service proxies are resolved once per controller instance when it is constructed. Only
        /// SaveAction uses this one; GetLockTime resolves its own ITaskService.
        /// </summary>
        ITaskService taskService = ServiceFactory.getService<ITaskService>();
        /// <summary>
        /// Shared mutex service. It supplies the account, user and task tables and performs unlock
        /// and clear-exception operations.
        /// </summary>
        IMutex mutex = ServiceFactory.getService<IMutex>();

        /// <summary>
        /// Records an audit entry after each unlock and each clear-exception request.
        /// </summary>
        IOperationLogService oprtLog = ServiceFactory.getService<IOperationLogService>();

        /// <summary>
        /// Static logger shared by every instance. Only GetTimeOut writes to it.
        /// </summary>
        private static ILog logSrv = LogManager.GetLogger("TaskManageController");

        #region 成员变量
        /// <summary>
        /// 用户标签
        /// </summary>
        private Label userLabel;

        /// <summary>
        /// 帐套标签
        /// </summary>
        private Label accountLabel;

        /// <summary>
        /// 状态标签
        /// </summary>
        private Label statusLabel;

        /// <summary>
        /// 用户列表
        /// </summary>
        private RefComboBox user;

        /// <summary>
        /// 状态列表
        /// </summary>
        private RefComboBox status;

        /// <summary>
        /// 帐套列表
        /// </summary>
        private RefComboBox account;

        /// <summary>
        /// Receives the timeout prompt controls built in InitOnlineTipsControls.
        /// </summary>
        private PlaceHolder tipContainer;
        private Button save;
        /// <summary>
        /// A single drop-down panel that the account, user and status combos all point to through
        /// DropDownPanelID.
        /// </summary>
        DropDownComboList dropDownList = null;

        /// <summary>
        /// 是否为管理员
        /// </summary>
        private bool isAdmin = false;
        #endregion

        #region 页面初始化事件处理函数
        /// <summary>
        /// 获取页面标题。
        /// </summary>
        protected override string PageTitle
        {
            get { return "任务管理"; }
        }

        public override string MenuTitle
        {
            get
            {
                // The menu title reuses the page title, so both show the same text.
                return this.PageTitle;
            }
        }

        /// <summary>
        /// 收集页面控件。
        /// </summary>
        /// <param name="viewControls">控件集合。</param>
        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            // Each control is fetched by its view key with an "as" cast. A missing key or a
            // control of a different type leaves the field null, and later methods use these
            // fields without checking.
            base.CollectControls(viewControls);

            this.userLabel = viewControls["userLabel"] as Label;
            this.accountLabel = viewControls["accountLabel"] as Label;
            this.user = viewControls["user"] as RefComboBox;
            this.status = viewControls["status"] as RefComboBox;
            this.statusLabel = viewControls["statusLabel"] as Label;
            this.account = viewControls["account"] as RefComboBox;
            this.tipContainer = viewControls["tips"] as PlaceHolder;
            this.dropDownList = viewControls["dropDownList"] as DropDownComboList;
            this.save = viewControls["save"] as Button;

        }
        #endregion

        #region 初始化函数
        /// <summary>
        /// 初始化处理
        /// </summary>
        /// <param name="context">控制器上下文对象</param>
        protected override void Init(ControllerContext context)
        {
            base.Init(context);

            // InitFunction casts UiFunction back to CustomItemUiFunction, so it depends on this
            // assignment having run first.
            this.UiFunction = new CustomItemUiFunction();

            //关闭允许keep
            this.ClientContext = new NonClientContext();

        }

        /// <summary>
        /// 初始化页面信息
        /// </summary>
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();

            // Hides the help link for this page.
            this.HasHelpLink = false;

            if (this.UserInfo != null)
            {
                // When UserInfo is null, isAdmin keeps its false default, which puts the page in
                // its non-administrator paths.
                isAdmin = this.UserInfo.IsAdmin;
            }

        }

        /// <summary>
        /// 导入平台级脚本文件给页面
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // Adds the page's client script on top of the platform scripts loaded by the base
            // call.
            this.AddJsFile("SM/RunManage/js/TaskManage.js");
        }

        /// <summary>
        /// 初始化工具按钮事件
        /// </summary>
        protected override void InitFunction()
        {
            // Each item's Id ("Refresh", "Unlock", "ClearException", "Exit") pairs with an Ajax
            // action of the same stem in this class where one exists, such as RefreshAction and
            // UnlockAction.
            CustomItemUiFunction uiFunction = this.UiFunction as CustomItemUiFunction;

            //刷新
            uiFunction.AddItem(new ToolbarItemInfo()
            {
                Id = "Refresh",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = this.GetGlobalResourceObject("Common", "CommonFresh").ToString()
            });

            // Unlock is added for every user. UnlockAction itself does not check isAdmin.
            uiFunction.AddItem(new ToolbarItemInfo()
            {
                Id = "Unlock",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = this.GetGlobalResourceObject("SysManage", "SysManage2297").ToString()      // "解锁"
            });

            uiFunction.AddItem(new ToolbarItemInfo()
            {
                Id = "ClearException",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = this.GetGlobalResourceObject("SysManage", "SysManage2298").ToString()      // "清除异常"
            });

            uiFunction.AddItem(new ToolbarItemInfo()
            {
                Id = "Exit",
                Enable = true,
                Visible = true,
                HasEvent = true,
                Text = this.GetGlobalResourceObject("Common", "CommonExit").ToString()      //退出
            });
        }

        /// <summary>
        /// 初始化页面控件
        /// </summary>
        protected override void InitControl()
        {
            base.InitControl();

            //初始化查询栏相关控件
            InitSearchControls();

            // The lock-timeout prompt is built only when the product line is not NET. On NET it is
            // never added to the tips container.
            if (ServerConstants.GetProductlineType() != TPDeployment.ProductLine.NET)
            {
                //初始化联机用户控制项
                InitOnlineTipsControls();
            }

        }

        /// <summary>
        /// 初始化列表
        /// </summary>
        protected override void InitGrid()
        {

            // Row check boxes let the user pick several rows. UnlockAction expects those picks as
            // a comma-separated list.
            this.Grid.ShowRowCheckBox = true;
            this.Grid.RowHeaderVisible = true;
            this.Grid.ColumnSizeable = true;

            // Each column key must match a column name in the table GetUFTable returns. cacc_Num,
            // State1 and BeginTime1 are filled in there rather than by the query.
            TongColumn cacc_Num = new TongColumn("cacc_Num", this.GetGlobalResourceObject("Account", "Account1204").ToString());    //帐套号
            cacc_Num.Width = 100;
            this.Grid.Columns.Add(cacc_Num);

            TongColumn cacc_Name = new TongColumn("cacc_Name", this.GetGlobalResourceObject("SysManage", "SysManage2299").ToString());  //帐套名称
            cacc_Name.Width = 150;
            this.Grid.Columns.Add(cacc_Name);

            TongColumn HostName = new TongColumn("HostName", this.GetGlobalResourceObject("SysManage", "SysManage2303").ToString());    //主机
            this.Grid.Columns.Add(HostName);

            TongColumn UserName = new TongColumn("UserName", this.GetGlobalResourceObject("SysManage", "SysManage2372").ToString());    //用户名

            UserName.Width = 130;
            this.Grid.Columns.Add(UserName);

            TongColumn PersonName = new TongColumn("PersonName", this.GetGlobalResourceObject("SysManage", "SysManage2300").ToString());    //用户
            this.Grid.Columns.Add(PersonName);

            TongColumn FunctionName = new TongColumn("FunctionName", this.GetGlobalResourceObject("SysManage", "SysManage2304").ToString()); ; //功能
            FunctionName.Width = 130;
            this.Grid.Columns.Add(FunctionName);

            TongColumn State1 = new TongColumn("State1", this.GetGlobalResourceObject("SysManage", "SysManage2301").ToString());    //状态
            this.Grid.Columns.Add(State1);

            TongColumn BeginTime1 = new TongColumn("BeginTime1", this.GetGlobalResourceObject("SysManage", "SysManage2305").ToString()); //开始时间
            BeginTime1.Width = 140;
            this.Grid.Columns.Add(BeginTime1);

            TongColumn Description = new TongColumn("Description", this.GetGlobalResourceObject("SysManage", "SysManage2306").ToString()); // 描述
            Description.Width = 200;
            this.Grid.Columns.Add(Description);

            // These raw fields are added as hidden columns. State and BeginTime are the sources of
            // the visible State1 and BeginTime1 values.
            string[] columnNames = new string[] { "HostAddress", "State", "UseLogID", "BeginTime" };
            foreach (string name in columnNames)
            {
                TongColumn column = new TongColumn(name, name);
                column.Visible = false;
                this.Grid.Columns.Add(column);
            }

            // A hidden id column, kept at the end after the other hidden fields.
            TongColumn ID = new TongColumn("id", "ID");
            ID.Width = 100;
            ID.Visible = false;
            this.Grid.Columns.Add(ID);
        }

        /// <summary>
        /// Empty override, so this controller registers no client events here.
        /// </summary>
        protected override void RegisterClientEvent()
        {

        }

        public override void SetPageSize()
        {
        }

        /// <summary>
        /// 初始化联机用户控件
        /// </summary>
        private void InitOnlineTipsControls()
        {
            // The template is split on "{0}" into a prefix label and a suffix label, with the
            // timeout text box placed between them where the number would go.
            string lockTipText = "停止操作超出{0}分钟视为异常";

            Label prefixLab = new Label();
            prefixLab.EnableViewState = false;

            Label suffixLab = new Label();
            suffixLab.EnableViewState = false;

            TextBox tbTimeout = new TextBox();
            tbTimeout.ID = "TimeoutTextBox";
            tbTimeout.EnableViewState = false;


            // The split yields "停止操作超出" and "分钟视为异常". Indexes 0 and 1 rely on the placeholder
            // sitting strictly inside the text, because RemoveEmptyEntries would drop an empty
            // side.
            string[] lockTipTexts = lockTipText.Split(new string[] { "{0}" }, StringSplitOptions.RemoveEmptyEntries);

            prefixLab.Text = lockTipTexts[0];
            suffixLab.Text = lockTipTexts[1];
            // The box starts with the timeout found by GetLockTime, or "30" when no setting is
            // found.
            tbTimeout.Text = GetLockTime();

            this.tipContainer.Controls.Add(prefixLab);
            this.tipContainer.Controls.Add(tbTimeout);
            this.tipContainer.Controls.Add(suffixLab);

            // Non-administrators can see the timeout but cannot edit it. SaveAction also rejects
            // them on the server.
            if (!isAdmin)
            {
                tbTimeout.Enabled = false;
            }
        }

        /// <summary>
        /// Returns the lock timeout in minutes as text. The result is "30" unless a stored
        /// ScheduleLockTime is found.
        /// </summary>
        private string GetLockTime()
        {
            string key = "ScheduleLockTime";
            string defaultValue = "30";

            // In a Standard deployment the value is stored per account data source through
            // IAccountOptionService. Otherwise it comes from the task service as one setting.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Standard)
            {
                if (isAdmin)
                {
                    // An administrator gets the first data source in the account table's row order
                    // that has a non-empty value. With rows A (no value) and B ("45"), the result
                    // is "45".
                    UFTable accountTable = mutex.GetAccountAllCategory(isAdmin);
                    IAccountOptionService accountOption = ServiceFactory.getService<IAccountOptionService>();
                    if (accountTable != null && accountTable.DataTable != null)
                    {
                        foreach (DataRow row in accountTable.DataTable.Rows)
                        {
                            // dsName is the data source name used as the lookup key for account
                            // options.
                            string dsName = row["dsName"].ToString();
                            AccInformationDTO timeSet = accountOption.GetAccountInfoByName(dsName, key);
                            if (timeSet != null && !string.IsNullOrEmpty(timeSet.Value))
                            {
                                defaultValue = timeSet.Value;
                                break;
                            }
                        }
                    }

                }
                else
                {
                    //用户信息
                    UserInfo userInfo = TPContext.Current.User as UserInfo;
                    // A non-administrator reads the value only from the data source of the current
                    // user's context.
                    string dataSourceName = userInfo.DataSource;
                    IAccountOptionService accountOption = ServiceFactory.getService<IAccountOptionService>();
                    AccInformationDTO timeSet = accountOption.GetAccountInfoByName(dataSourceName, key);
                    if (timeSet != null && !string.IsNullOrEmpty(timeSet.Value))
                    {

                        defaultValue = timeSet.Value;
                    }
                }
            }
            else
            {
                ITaskService taskSrv = ServiceFactory.getService<ITaskService>();
                // Outside a Standard deployment the returned string is used directly, with no "30"
                // fallback.
                defaultValue = taskSrv.GetLockTimeSetting();
            }
            return defaultValue;
        }

        /// <summary>
        /// 初始化查询栏相关数据
        /// </summary>
        private void InitSearchControls()
        {
            // All three combos share one drop-down panel.
            status.DropDownPanelID = user.DropDownPanelID = this.dropDownList.ID;
            account.DropDownPanelID = this.dropDownList.ID;
            if (this.account != null)
                this.account.OnComboClick = "ComboClick()";

            //初始化帐套下拉列表数据
            UFTable tableAccount = mutex.GetAccountAllCategory(isAdmin);

            // Account items use cacc_Name as the text and acaa_Num as the value. SaveAction later
            // matches that value against acaa_Num.
            account.EnumItems = new List<EnumItem>();

            if (tableAccount.DataTable != null)
            {
                foreach (DataRow domain in tableAccount.DataTable.Rows)
                {

                    EnumItem item = new EnumItem();
                    item.Name = domain["cacc_Name"].ToString();
                    item.Id = domain["acaa_Num"].ToString();

                    account.EnumItems.Add(item);
                }
            }

            //如果是管理员 显示全部 非管理员不显示
            if (isAdmin)
            {
                // Inserted at index 0, so the "All" entry comes first. SaveAction, GetUFTable and
                // ClearExceptionAction treat its "All" id as "no account filter".
                EnumItem allItem = new EnumItem();
                allItem.Name = "全部";
                allItem.Id = "All";

                account.EnumItems.Insert(0, allItem);
            }
            else
            {
                // Non-administrators cannot change the account filter.
                account.Enabled = false;
            }

            account.EnumName = "AccountEnum"; //自定义枚举类型


            //初始化用户下拉列表数据
            UFTable tableUser = mutex.GetUserAllCategory(isAdmin);

            // The user list always starts with "All", which GetUFTable turns into a null user
            // filter.
            user.EnumItems = new List<EnumItem>();

            EnumItem itemAllUser = new EnumItem();
            itemAllUser.Name = "全部";
            itemAllUser.Id = "All";

            user.EnumItems.Add(itemAllUser);

            List<string> userSet = new List<string>();

            // Users are de-duplicated by UserName, because the same user can appear once per
            // account. For two rows with UserName "u1", only the first row's PersonName is shown.
            foreach (DataRow domain in tableUser.DataTable.Rows)
            {
                if (!userSet.Contains(domain["UserName"].ToString()))
                {
                    userSet.Add(domain["UserName"].ToString());

                    EnumItem item = new EnumItem();
                    item.Id = domain["UserName"].ToString();
                    item.Name = domain["PersonName"].ToString();

                    user.EnumItems.Add(item);
                }
            }

            user.EnumName = "userEnum"; // 自定义枚举类型


            //初始化状态下拉列表数据
            status.EnumItems = new List<EnumItem>();

            //记录状态
            string[] stateType = new string[] { "正常", "锁定", "异常", "全部" };
            // Names are paired with TaskStatus by position: the first enum name gets 正常 (normal),
            // the second 锁定 (locked), the third 异常 (exception) and the fourth 全部 (all). The enum's
            // declared order must match this array, and it must have at most four names.
            int index = 0;
            Type type = typeof(Ufida.T.EAP.CommonDTO.TaskStatus);

            EnumItem itemAllStatus = new EnumItem();
            itemAllStatus.Id = "All";
            itemAllStatus.Name = "全部";

            status.EnumItems.Add(itemAllStatus);

            // Item ids are the TaskStatus member names as strings.
            foreach (string state in System.Enum.GetNames(type))
            {
                EnumItem item = new EnumItem();
                item.Name = stateType[index];
                item.Id = state;

                status.EnumItems.Add(item);

                index++;
            }

            // The list ends up as the leading "All" item followed by one item per TaskStatus name.
            status.EnumName = "StatusEnum";
        }
        #endregion

        #region 国际化加载
        /// <summary>
        /// 国际化资源加载方法
        /// </summary>
        protected override void InitCulture()
        {
            // Labels take the same resource keys as the matching grid column headers, so a filter
            // and its column show the same caption.
            this.accountLabel.Text = this.GetGlobalResourceObject("SysManage", "SysManage2299").ToString();     //帐套
            this.userLabel.Text = this.GetGlobalResourceObject("SysManage", "SysManage2300").ToString();        //用户
            this.statusLabel.Text = this.GetGlobalResourceObject("SysManage", "SysManage2301").ToString();      //状态
            this.SearchButton.Text = this.GetGlobalResourceObject("SysManage", "SysManage2302").ToString();     //查询
            this.save.Text = this.GetGlobalResourceObject("Common", "CommonSave").ToString();

        }
        #endregion

        #region 设置显示列
        /// <summary>
        /// 初始化列显示
        /// </summary>
        protected override void InitColumnSet()
        {
        }

        #endregion

        #region 方法

        /// <summary>
        /// 刷新
        /// </summary>
        [AjaxAction]
        public void RefreshAction(AjaxActionContext data)
        {
            // Refresh is a plain re-query with the current request's filters.
            SearchAction(data);
        }

        /// <summary>
        /// 保存
        /// </summary>
        [AjaxAction]
        public void SaveAction( AjaxActionContext data )
        {
            // Only an administrator can save. For anyone else the action stops without writing
            // anything.
            if (this.UserInfo == null || !this.UserInfo.IsAdmin)
            {
                IsKeepExecuting = false;
                return;
            }
            // The timeout is passed on as text after Trim. Nothing here checks that it is a
            // number.
            string timeoutValue = data.RequestData["TimeoutValue"].ToString();
            string account = string.Empty;
            string id = string.Empty;
            if (data.RequestData.ContainsKey("account"))
            {
                account = data.RequestData["account"].ToString();
            }

            // "All" becomes an empty string, which the Standard branch below reads as "every
            // account".
            if (account == "All")
            {
                account = string.Empty;
            }

            UserInfo user = TPContext.Current.User as UserInfo;

            string hasFunction = string.Empty;

            // In a Standard deployment the timeout is written per data source. Otherwise one
            // task-wide setting is updated.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Standard)
            {
                string datasource = string.Empty;
                UFTable data1 = mutex.GetAccountAllCategory(isAdmin);
                IAccountOptionService accopService = ServiceFactory.getService<IAccountOptionService>();
                // Each account row gives its data source (dsName) and its number (acaa_Num). The
                // number is compared with the account id that was picked.
                foreach (DataRow row in data1.DataTable.Rows)
                {
                    datasource = row["dsName"].ToString();
                    id = row["acaa_Num"].ToString();
                    // With account "3", only the row whose acaa_Num is "3" gets updated. With an
                    // empty account, every data source in the table is updated.
                    if (!string.IsNullOrEmpty(account))
                    {
                        if (account == id)
                        {
                            accopService.UpdateOption(datasource, "ScheduleLockTime", timeoutValue.Trim(), "0", "1");
                        }
                    }
                    else
                    {
                        accopService.UpdateOption(datasource, "ScheduleLockTime", timeoutValue.Trim(), "0", "1");
                    }
                }
                // Every path that reaches the end of this method clears IsKeepExecuting, the same
                // way the early return for non-administrators does.
                IsKeepExecuting = false;
            }
            else
            {

                // The timeout is wrapped in a TaskSettingInf and saved through the task service.
                TaskSettingInf tsinf = new TaskSettingInf(timeoutValue.Trim());
                taskService.UpdateLockTimeSetting(tsinf, "0");
                IsKeepExecuting = false;
            }

        }

        /// <summary>
        /// 查询
        /// </summary>
        [AjaxAction]
        public void SearchAction(AjaxActionContext data)
        {
            // Search, next page and previous page all return the same GetUFTable result. Which
            // page comes back depends on the Action, lastId and pageSize values in the request.
            data.ResponseData.Data = this.GetUFTable(data);
        }

        /// <summary>
        /// 下一页
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void NextPageAction(AjaxActionContext data)
        {
            data.ResponseData.Data = this.GetUFTable(data);
        }

        /// <summary>
        /// 上一页
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void PrePageAction(AjaxActionContext data)
        {
            data.ResponseData.Data = this.GetUFTable(data);
        }

        /// <summary>
        /// 根据条件获取数据
        /// </summary>
        /// <param name="ctx"></param>
        /// <returns></returns>
        private UFTable GetUFTable(AjaxActionContext ctx)
        {
            // Reads the filter and paging values from the request, picks a mutex query by role and
            // deployment, and then adds the display columns State1, cacc_Num and BeginTime1 to the
            // returned table.
            DataTable dt = null;

            //获得帐套
            string account = null;
            // The account filter key here is "Account". SaveAction reads "account" instead.
            if (ctx.RequestData["Account"] != null)
            {
                account = ctx.RequestData["Account"].ToString();
                // "all" is matched case-insensitively here. The user filter below only matches
                // exactly "All".
                if (account.ToLower() == "all")
                {
                    account = null;
                }
            }

            //获得用户列表
            string userID = null;
            if (ctx.RequestData.ContainsKey("UserID"))
            {
                if (ctx.RequestData["UserID"] != null)
                {
                    userID = ctx.RequestData["UserID"].ToString();
                    if (userID == "All")
                    {
                        userID = null;
                    }
                }
            }

            //获得状态 默认为All
            TaskState status = TaskState.All;
            if (ctx.RequestData.ContainsKey("MutexState"))
            {
                if(ctx.RequestData["MutexState"] != null)
                {
                    // GetState maps "Normal", "Lock" and "Exception". Any other value gives
                    // TaskState.All.
                    status = GetState(ctx.RequestData["MutexState"].ToString());
                }
            }

            string action = string.Empty;

            if (ctx.RequestData.ContainsKey("Action"))
            {
                if (ctx.RequestData["Action"] != null)
                {
                    action = ctx.RequestData["Action"].ToString();
                }
            }

            /********************************分页相关参数********************************/
            string lastId = string.Empty;

            // lastId and pageSize are parsed leniently. Text that does not parse falls back to 0
            // and -1.
            int preLastId = 0;
            //添加分页相关
            if (ctx.RequestData.ContainsKey("lastId") && ctx.RequestData["lastId"] != null)
            {
                string sPreLastId = ctx.RequestData["lastId"].ToString();
                if(!int.TryParse(sPreLastId, out preLastId))
                {
                     preLastId = 0;
                }
            }

            //每页条目数
            int pageSize = -1;
            //添加分页相关
            if( ctx.RequestData.ContainsKey("pageSize") && ctx.RequestData["pageSize"] != null )
            {
                string sPageSize = ctx.RequestData["pageSize"].ToString();
                // A pageSize of -1 is what GetPagingTasks receives when no usable size was sent.
                if(!int.TryParse(sPageSize, out pageSize))
                {
                     pageSize = -1;
                }
            }

            /**********************************************************************************************/

            if ( !isAdmin )
            {
                // Non-administrators always get the unpaged GetTasks query with their filters.
                dt = mutex.GetTasks(true, account, userID, status, null, isAdmin).DataTable;
            }
            else if (isAdmin && ServerConstants.GetDeploymentType() != TPDeployment.DeploymentType.Standard)
            {
                // Administrators outside a Standard deployment also get the unpaged query. Paged
                // queries happen only for administrators in a Standard deployment.
                dt = mutex.GetTasks(true, account, userID, status, null, isAdmin).DataTable;
            }
            else
            {
                //打开界面初始化
                if (ctx == null)
                {
                    if (!isAdmin)
                    {
                        //如果你不是管理员 第一次打开界面需要加载所有数据//

                        dt = mutex.GetTasks(true, null, null, TaskState.All, null, isAdmin).DataTable;
                    }
                    else
                    {
                        // First-load paging starts at -1 with a page size of 100, with no filters
                        // and TaskState.All.
                        dt = mutex .GetPagingTasks(string.Empty, string.Empty, TaskState.All, string.Empty, -1, 100).DataTable;
                    }


                }

                    // REMARK
                    //   如果点击了排序，则再按排序的模式进行下一页、上一页查询
                    //   pagingAction情况
                    // 1. Sort [排序]
                    // 2. NP/PP [下一页/上一页]
                    // 3. Refresh / First_Init [刷新 / 第一次打开]
                    // 4. ChangeRowIndex [变更每行条目数]
                    //
                else if (!string.IsNullOrEmpty(action))
                {
                    // A non-empty Action (sort, next or previous page, refresh, row-count change)
                    // switches to the paged query. The lastId and pageSize parsed above are passed
                    // through.
                    dt = mutex.GetPagingTasks(account, userID, status, action, preLastId, pageSize).DataTable;

                }
                else
                {
                    // An administrator request with no Action falls back to the full unpaged
                    // query.
                    dt = mutex.GetTasks(true, account, userID, status, null, isAdmin).DataTable;
                }
            }


            // The query's DataTable is wrapped as-is, and the extra columns are added to it
            // directly.
            UFTable dataTable = new UFTable();
            dataTable.DataTable = dt;

            // The added columns must not already exist in the query result, because
            // DataColumnCollection.Add rejects a duplicate name.
            DataColumn dataColumn = new DataColumn("State1");
            DataColumn dataColumn1 = new DataColumn("cacc_Num");

            dataTable.DataTable.Columns.Add(dataColumn);
            dataTable.DataTable.Columns.Add(dataColumn1);

            DataColumn time = new DataColumn("BeginTime1");
            dataTable.DataTable.Columns.Add(time);

            UserInfo accountInfo = TPContext.Current.User as UserInfo;

            foreach (DataRow row in dataTable.DataTable.Rows)
            {
                // State codes "1", "2" and "3" become 正常, 锁定 and 异常 (normal, locked, exception).
                // Any other code leaves State1 empty.
                switch (row["State"].ToString())
                {
                    case "1":
                        row["State1"] = "正常";
                        break;
                    case "2":
                        row["State1"] = "锁定";
                        break;
                    case "3":
                        row["State1"] = "异常";
                        break;
                }
                // BeginTime is converted from its database value into a display string for
                // BeginTime1 using the Lunar string style.
                row["BeginTime1"] = TPDateTime.ToString(TPDateTime.DBToDateTime(row["BeginTime"]), TPDateTime.ToStringStyle.Lunar);

                // The account number is left-padded to six digits, so "3" becomes "000003". An
                // empty value or "000" leaves cacc_Num empty.
                if ( row[ "acaa_Num" ] != null && !string.IsNullOrEmpty( row[ "acaa_Num" ].ToString() ) && row[ "acaa_Num" ].ToString() != "000" )
                {
                    row[ "cacc_Num" ] = row[ "acaa_Num" ].ToString().PadLeft( 6, '0' );
                }

                // Writing TaskID requires the query result to have a TaskID column. The value is
                // cleared on every row.
                row["TaskID"] = string.Empty;
            }

            return dataTable;
        }

        /// <summary>
        /// Turns the client's state text into a TaskState. The text must match "Normal", "Lock" or
        /// "Exception" exactly, including case; anything else gives All.
        /// </summary>
        private TaskState GetState( string state )
        {
            TaskState taskState = TaskState.All ;

            switch ( state )
            {
                case "Normal": taskState = TaskState.Normal; break;
                case "Lock": taskState = TaskState.Locked; break;
                case "Exception": taskState = TaskState.Exception; break;
            }

            return taskState;
        }

        /// <summary>
        /// 清除异常
        /// </summary>
        [AjaxAction]
        public void ClearExceptionAction(AjaxActionContext data)
        {
            // An administrator clears exceptions by account: one account, or every account when
            // the id is "all" in any letter case. A non-administrator calls the version with no
            // arguments.
            String cacc_Num = null;
            if (isAdmin)
            {

                if (data.RequestData.ContainsKey("Account"))
                {
                    // A null Account value is treated as "all".
                    if (data.RequestData["Account"] == null)
                    {
                        data.RequestData["Account"] = "all";
                    }
                    cacc_Num = data.RequestData["Account"].ToString();
                    //清除指定帐套下的所有异常
                    if (string.Compare(cacc_Num, "all", true) == 0)
                    {
                        // In the "all" case, exceptions are cleared account by account over the
                        // acaa_Num values in the account table.
                        UFTable accountTable = mutex.GetAccountAllCategory(isAdmin);
                        if (accountTable == null || accountTable.DataTable == null)
                        {
                            // When the account table is missing, the method returns here without
                            // an audit entry and without writing response data.
                            return;
                        }
                        foreach (DataRow row in accountTable.DataTable.Rows)
                        {

                            mutex.ClearAllException(row["acaa_Num"].ToString() );
                        }
                    }
                    else
                    {
                        mutex.ClearAllException(cacc_Num);
                    }
                }
            }
            else
            {
                // A non-administrator's call passes no account number.
                mutex.ClearAllException();
            }
            // The audit entry is written after the clearing calls, including when an
            // administrator's request has no Account key and nothing was cleared.
            oprtLog.AddLog(BringType.OKCustomization, "SYS", "SYS0202", "清除异常", Status.OK, string.Empty, string.Empty);

            // Re-queries with the same request so the grid shows the records after clearing, and
            // tells the client whether the user is an administrator.
            this.ReGetdData(data);
        }

        /// <summary>
        /// Returns the total record count with empty filters. Any exception is swallowed and the
        /// fallback 50 is returned.
        /// </summary>
        [AjaxMethod]
        public int GetCount()
        {
            try
            {
                IMutex mutex = Ufida.T.EAP.Aop.ServiceFactory.getService<IMutex>();
                return mutex.GetTotalRecord(string.Empty, string.Empty , string.Empty);
            }
            catch (Exception)
            {
            }
            return 50;
        }

        /// <summary>
        /// Returns the lock timeout in minutes for one account number, defaulting to 30.
        /// </summary>
        [AjaxMethod]
        public int GetTimeOut(string cacc_num)
        {
            int time = 30;
            string key = "ScheduleLockTime";

            // An empty account number returns 30 without calling any service.
            if (string.IsNullOrEmpty(cacc_num))
            {
                return time;
            }

            try
            {
                if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Standard)
                {
                    //获得对应帐套源
                    IAccount accountSrv = ServiceFactory.getService<IAccount>();
                    // The account number is turned into its data source name, which is the key the
                    // option service stores ScheduleLockTime under.
                    string dataSourceName = accountSrv.GetAccountByAccNum(cacc_num).DsName;

                    //获得该帐套源的超时时间
                    IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
                    AccInformationDTO timeSet = service.GetAccountInfoByName(dataSourceName, key);
                    if (timeSet != null && !string.IsNullOrEmpty(timeSet.Value))
                    {
                        // A stored value that is not an integer throws here. The catch logs the
                        // account and the error, and the method returns 30.
                        time = Convert.ToInt32(timeSet.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                // Outside a Standard deployment nothing is looked up, so the result is always 30.
                logSrv.Warn("cacc_num:" + cacc_num);
                logSrv.Warn(ex.Message + ex.StackTrace);
            }
            return time;
        }



        #region 实现所有任务，即多添加1000条，把离线任务也添加进来
        /// <summary>
        /// Returns a fixed count to the client. The region heading describes it as adding 1000
        /// entries so offline tasks are included.
        /// </summary>
        [AjaxMethod]
        public int AllTask()
        {
            return 1000;
        }
        #endregion


        /// <summary>
        /// 根据帐套号获得当前帐套下的用户的用户名和姓名
        /// </summary>
        /// <param name="acc_num"></param>
        /// <returns></returns>
        [AjaxMethod]
        public List<string> GetAccountUserByAccountNum(string acc_num)
        {
            // Returns one "userName;PersonName" string per online user of the account, such as
            // "u1;Name1". The client has to split each entry on ';'.
            List<string> users = new List<string>();
            IMutex mutex = ServiceFactory.getService<IMutex>();
            int accNum = -1;
            // The account number must parse as an integer. "0003" becomes 3, and text that does
            // not parse returns an empty list.
            if (int.TryParse(acc_num, out accNum))
            {
                UFTable accUsers = mutex.GetOnlineUser(accNum);
                if (accUsers != null && accUsers.DataTable != null)
                {
                    foreach (DataRow row in accUsers.DataTable.Rows)
                    {
                        string user = row["userName"].ToString() + ";" + row["PersonName"].ToString();
                        users.Add(user);
                    }
                }
            }
            return users;
        }

        /// <summary>
        /// 检查是否是管理
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsAdmin()
        {
            // Reads UserInfo directly rather than the cached isAdmin field, so it does not depend
            // on InitTemplateInfo having run. It assumes UserInfo is not null.
            return this.UserInfo.IsAdmin;
        }


        /// <summary>
        /// 释放指定的锁，只用于WEB端。
        /// 如果没有选择任何锁，则按所有锁类型释放，否则只释放选择的锁类型
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void UnlockAction(AjaxActionContext data)
        {
            #region 获得选择的类型

            // UseLogID holds comma-separated "logId;functionNum" pairs, for example
            // "12;F01,15;F02".
            string useLogID = data.RequestData["UseLogID"].ToString();

            string id = null;

            List<string> logIds = new List<string>();

            // Each pair must contain a ';'. Without one, idWithUser[1] is out of range and the
            // action throws before any audit entry.
            string[] idWithUsers = useLogID.Split(new char[] { ',' });

            string[] idWithUser = new string[2];

            string functionNum = string.Empty;

            foreach (string idWithUser2 in idWithUsers)
            {
                idWithUser = idWithUser2.Split(';');
                id = idWithUser[0];
                functionNum = idWithUser[1];
                int logID = 0;
                // Only numeric log ids trigger unlock calls. A non-numeric id is skipped, and "0"
                // is recorded in logIds in its place.
                if (int.TryParse(id, out logID))
                {
                    //对用户解锁
                    if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Standard)
                    {
                        //清除所有redis相关锁
                        mutex.ClearMutexRedisToken(functionNum, logID);
                    }

                    //清除不包括自身的所有
                    mutex.ClearFunctionExceptSelf(functionNum, logID);

                }
                // logIds collects every parsed id, or "0" for ids that failed to parse. It is not
                // read later in this method.
                logIds.Add(logID.ToString());
            }
            #endregion

            #region 解锁后审计
            oprtLog.AddLog(BringType.OKCustomization, "SYS", "SYS0202", "解锁", Status.OK, string.Empty, string.Empty);
            #endregion

            // Like ClearExceptionAction, this writes one audit entry and then reloads the grid
            // with the same request's filters.
            ReGetdData(data);
        }

        /// <summary>
        /// 重新加载页面
        /// </summary>
        /// <param name="data"></param>
        private void ReGetdData(AjaxActionContext data)
        {
            // Fills the response with the re-queried table and the isAdmin flag for the client,
            // then clears IsKeepExecuting.
            UFTable uftable = this.GetUFTable(data);
            data.ResponseData.Data = uftable;
            data.ResponseData.Infomation["isAdmin"] = isAdmin;
            this.IsKeepExecuting = false;
        }

        /// <summary>
        /// BindDatas
        /// </summary>
        /// <param name="data">AjaxActionContext</param>
        private void RebindData(AjaxActionContext data)
        {
            // Does the same as ReGetdData. It is reached through LoadAction.
            UFTable dt = this.GetUFTable(data);
            data.ResponseData.Data = dt;
            data.ResponseData.Infomation["isAdmin"] = isAdmin;
            this.IsKeepExecuting = false;
        }

        /// <summary>
        /// The client's load request goes through RebindData, so it also receives the isAdmin flag.
        /// </summary>
        [AjaxAction]
        public void LoadAction(AjaxActionContext data)
        {
            this.RebindData(data);
        }
        #endregion

        #region 分页相关 暂不做
        /// <summary>
        /// Returns null. Paging for this page is handled in GetUFTable through GetPagingTasks, not
        /// through this override.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            return null;
        }

        protected override void RenderPagingControl()
        {

        }

        public override void UpdatePageSize()
        {
        }
        #endregion

        /// <summary>
        /// No entity service is supplied. All data comes from the IMutex service queried in
        /// GetUFTable.
        /// </summary>
        public override Ufida.T.BAP.Base.IEntityService<Ufida.T.EAP.Domains.DTO> EntityService
        {
            get { return null; }
        }

        /// <summary>
        /// Empty override, so this controller sets no page state here.
        /// </summary>
        protected override void SetState()
        {
        }
    }
}
