/*
 * Runs the administrator-only account maintenance screen. It builds the toolbar and a paged
 * account grid, and answers AJAX calls from the page script for backup, deletion, upgrade checks,
 * mutex registration, cloud-organisation activation and SMS verification. Grid data flows from
 * LoadDataAction through GetElementValue, which reads paging from the request, to FindPage, which
 * runs the service query and adds computed columns. A backup runs BackAccountForReal, then
 * BackAccount, which hands its path and file name back through thread-static fields. The result is
 * parked in the cache under "BackAccount_" plus the account number, so GetBackAccountResult can
 * poll for it when AsynBackAccountForReal runs the backup on a task. Most state-changing calls
 * first require a logged-in administrator through ChecksLoginAndAdmin.
 */
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Threading;
using System.Web;
using System.Web.Configuration;
using AjaxPro;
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
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Cache.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.DTO.AccountInfo;
using Ufida.T.Tool.InjectAttribute;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.Upgrade.Interface;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.Interface.CloudHost;
using Lanmeria.TP.EAP.Cloud.Interface;
using Lanmeria.TP.SM.Cluster.DTO;
using Lanmeria.TP.SM.Cluster.Interface;
using Lanmeria.TP.EAP.Cloud.DTO;
using System.Text.RegularExpressions;

namespace Ufida.T.SM.UIP
{

    /// <summary>
    /// Binds the controller to its client-side object. EntityService returns null, so list data
    /// never comes from a generic entity query: FindPage is overridden to build the page from the
    /// account service.
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.MaintenanceAccount")]
    public class MaintenanceAccountController : ReadonlyListController<IEntityService<EAP.Domains.DTO>, EAP.Domains.DTO>
    {
        /// <summary>
        /// Resolved once per controller instance. FindPage uses it for the paged account query, and
        /// GetIsUpdate uses it to read the database server version.
        /// </summary>
        private EAP.CommonInterface.SystemManagement.IAccount Account = ServiceFactory.getService<EAP.CommonInterface.SystemManagement.IAccount>();

        private EAP.CommonInterface.SystemManagement.AccountInfo aInfo = ServiceFactory.getService<EAP.CommonInterface.SystemManagement.AccountInfo>();

        /// <summary>
        /// Backup service used by BackAccount, both to read the backup configuration table and to
        /// record each finished backup.
        /// </summary>
        private Ufida.T.EAP.Account.Interface.IBack back = ServiceFactory.getService<Ufida.T.EAP.Account.Interface.IBack>();

        private IUserService user = ServiceFactory.getService<IUserService>();

        /// <summary>
        /// Shared logger for this controller. Backup, cloud and verification paths write warnings
        /// and errors here.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(MaintenanceAccountController));

        /// <summary>
        /// Filled from UserInfo in InitTemplateInfo; it stays false when no user info is available.
        /// </summary>
        private bool isAdmin = false;

        /// <summary>
        /// Static, so one value is shared by every instance and every request. BackAccount stores
        /// the data source name of the account it last backed up here.
        /// </summary>
        private static string DBName;

        /// <summary>
        /// Thread-static, so each thread sees only its own value, and a fresh thread sees null
        /// until something sets it. BackAccount sets it, and BackAccountForReal reads it right
        /// afterwards on the same thread, which is how the backup directory is passed back.
        /// </summary>
        [ThreadStatic]
        private static string BackPathReturn;

        /// <summary>
        /// Thread-static partner of BackPathReturn. It holds the generated backup file name (no
        /// extension) for the caller on the same thread.
        /// </summary>
        [ThreadStatic]
        private static string BackFileName;

        /// <summary>
        /// Set in CollectControls from the view's "tips" control. InitOnlineTipsControls adds its
        /// label here, so CollectControls must run first.
        /// </summary>
        PlaceHolder tipContainer;


        /// <summary>
        /// Page title text read from the "Account" resource group.
        /// </summary>
        protected override string PageTitle
        {
            get
            {
                return ResourceHelper.GetResourceValue("Account", "Account1188");
            }
        }
        /// <summary>
        /// The menu shows the same text as the page title.
        /// </summary>
        public override string MenuTitle
        {
            get
            {
                return PageTitle;
            }
        }
        /// <summary>
        /// The base call runs first, then the "tips" entry is looked up. A missing key makes the
        /// dictionary indexer throw, and a control that is not a PlaceHolder leaves tipContainer
        /// null because of the "as" cast.
        /// </summary>
        protected override void CollectControls(Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.Control> viewControls)
        {
            base.CollectControls(viewControls);
            this.tipContainer = viewControls["tips"] as PlaceHolder;
        }

        /// <summary>
        /// Only administrators get the base initialisation, the custom toolbar container and the
        /// non-client context. InitFunction later casts UiFunction to CustomItemUiFunction, so that
        /// assignment has to happen here.
        /// </summary>
        protected override void Init(ControllerContext context)
        {
            var context1 = TPContext.Current;
            if (context1.User.IsAdmin)
            {
                base.Init(context);
                this.UiFunction = new CustomItemUiFunction();
                this.ClientContext = new NonClientContext();
            }
            else
            {
                // Ends the response for non-administrators before any base initialisation, so none
                // of the grid or toolbar setup runs for them.
                Response.End();
            }
        }

        /// <summary>
        /// Switches off the help link and caches the administrator flag when user info is present.
        /// </summary>
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            HasHelpLink = false;
            if (UserInfo != null)
            {
                isAdmin = UserInfo.IsAdmin;
            }

        }
        /// <summary>
        /// Adds the page's script file and registers the "Account" resource group, so the script
        /// can read the same localized texts.
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/SetupAccount/js/MaintenanceAccount.js");
            string[] resIds = { "Account" };
            ResourceHelper_RWS.RegisterJSResource(View, resIds);
        }

        /// <summary>
        /// Fills the toolbar in the order the items are added. Delete, BackUp and Restore are left
        /// out when IsDechRds reports true, and CreateCloudOrg is added only on the Dec or CCPlus
        /// product lines.
        /// </summary>
        protected override void InitFunction()
        {
            var items = this.UiFunction as CustomItemUiFunction;
            items.AddItem(new ToolbarItemInfo() { UID = 1, Id = "New", Enable = true, Visible = true, HasEvent = true, ShortKey = "N", Text = GetGlobalResourceObject("Account", "Account1269").ToString()});
            // Calls the account service each time the toolbar is built, so the button set follows
            // the current server answer.
            if (!IsDechRds())
            {
                items.AddItem(new ToolbarItemInfo() { UID = 2, Id = "Delete", Enable = true, Visible = true, HasEvent = true, ShortKey = "D", Text = GetGlobalResourceObject("Common", "CommonDelete").ToString()});
                items.AddItem(new ToolbarItemInfo() { UID = 3, Id = "BackUp", Enable = true, Visible = true, HasEvent = true, ShortKey = "B", Text = GetGlobalResourceObject("Account", "Account1270").ToString()});
                items.AddItem(new ToolbarItemInfo() { UID = 4, Id = "Restore", Enable = true, Visible = true, HasEvent = true, ShortKey = "R", Text = GetGlobalResourceObject("Account", "Account1271").ToString()});
            }
            items.AddItem(new ToolbarItemInfo() { UID = 5, Id = "Update", Enable = true, Visible = true, HasEvent = true,ShortKey = "U", Text = GetGlobalResourceObject("Account", "Account2011").ToString()});
            items.AddItem(new ToolbarItemInfo() { UID = 6, Id = "CarryForward", Enable = true, Visible = true, HasEvent = true, ShortKey = "C", Text = GetGlobalResourceObject("Account", "Account1273").ToString()});
            // The button caption is two resource strings joined with no separator.
            items.AddItem(new ToolbarItemInfo() { UID = 7, Id = "SyncUser", Enable = true, Visible = true, HasEvent = true, ShortKey = "S", Text = GetGlobalResourceObject("UA", "UA096107").ToString() + GetGlobalResourceObject("SysManage", "SysManage2275").ToString() });
            if (IsDec()|| IsDeCH())
            {
                items.AddItem(new ToolbarItemInfo() { UID = 6, Id = "CreateCloudOrg", Enable = true, Visible = true, HasEvent = true, ShortKey = "O", Text = GetGlobalResourceObject("Account", "AccountCreateCloudOrg").ToString()});
            }
            items.AddItem(new ToolbarItemInfo() { UID = 9, Id = "Search", Enable = true, Visible = true, HasEvent = true, Text = GetGlobalResourceObject("Account", "AccountSearch").ToString() });
            items.AddItem(new ToolbarItemInfo() { UID = 8, Id = "Exit", Enable = true, Visible = true, HasEvent = true, Text = GetGlobalResourceObject("Account", "Account1272").ToString()});
        }

        /// <summary>
        /// True only when the server product line is Dec.
        /// </summary>
        private bool IsDec()
        {
            return Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.Dec;
        }

        /// <summary>
        /// True only when the server product line is CCPlus.
        /// </summary>
        private bool IsDeCH()
        {
            return Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.CCPlus;

        }

        protected override void InitControl()
        {
            base.InitControl();
        }

        /// <summary>
        /// Cached in a static for the life of the application domain, after the first read of the
        /// "EnableTenant" app setting.
        /// </summary>
        static bool? _enableTenant;
        private bool EnableTenant
        {
            get
            {
                if (!_enableTenant.HasValue)
                {
                    // Only the exact lowercase text "true" enables tenancy. A missing key gives
                    // null, "True" does not match, and both yield false.
                    _enableTenant = WebConfigurationManager.AppSettings["EnableTenant"] == "true";
                }
                return _enableTenant.Value;
            }
        }

        /// <summary>
        /// Sets grid behaviour and names the script callbacks (AfterGridLoad, OnRowSelected), then
        /// adds visible columns followed by hidden ones, and finally applies the stored page size.
        /// </summary>
        protected override void InitGrid()
        { 

            #region grid 前特殊处理

            this.Grid.RowHeaderVisible = true;
            this.Grid.ColumnSizeable = true;
            this.Grid.AllowSorting = true;
            Grid.AfterLoadGrid = "AfterGridLoad";
            this.Grid.OnRowClicked = "OnRowSelected";

            #endregion grid 前特殊处理

            //设置表格中的列
            AddGridColumn("accountNum", GetGlobalResourceObject("Account", "Account1258").ToString());
            // Widths are given in grid units, here 512 for the name column; columns added without
            // a width keep the grid's default.
            AddGridColumn("cAcc_Name", GetGlobalResourceObject("Account", "Account1259").ToString(), (Unit)512, true);
            AddGridColumn("VersionNo", GetGlobalResourceObject("Account", "Account1068").ToString(), (Unit)128, true);
            AddGridColumn("cAcc_MasterName", GetGlobalResourceObject("Account", "Account1276").ToString(), (Unit)130, true);
            AddGridColumn("Period", GetGlobalResourceObject("Account", "Account1192").ToString(), true);
            AddGridColumn("IsCarryForward", GetGlobalResourceObject("Account", "Account4030").ToString(), true);

            //隐藏列
            AddGridColumn("cAcc_Num", GetGlobalResourceObject("Account", "Account1258").ToString(), false);
            AddGridColumn("iYear", GetGlobalResourceObject("Account", "Account1277").ToString(), false);
            AddGridColumn("ID", GetGlobalResourceObject("Account", "Account1278").ToString(), false);
            AddGridColumn("DsName", "DsName", false);
            AddGridColumn("IsUninstall", "IsUninstall", false);
            AddGridColumn("Version", "Version", false);
            AddGridColumn("IsUpdate", "IsUpdate", false);
            AddGridColumn("cState", "cState", false);
            AddGridColumn("WebServerIP", "WEB服务器IP", new Unit(120), false);
            AddGridColumn("DBServerIP", "数据库服务器IP", new Unit(120), false);
            // The tenant column is shown only when tenancy is enabled and the current user has no
            // domain of their own.
            if (EnableTenant && String.IsNullOrEmpty(UserInfo.Domain))
                AddGridColumn("Domain", "租户", true);

            this.SetPageSize();
        }

        /// <summary>
        /// Adds a column whose visibility is left at the column type's default.
        /// </summary>
        private void AddGridColumn(string key, string value)
        {
            TongColumn gridColumn = new TongColumn(key, value);
            Grid.Columns.Add(gridColumn);
        }

        /// <summary>
        /// Adds a column with an explicit visibility flag.
        /// </summary>
        private void AddGridColumn(string key, string value, bool visible)
        {
            TongColumn gridColumn = new TongColumn(key, value);
            gridColumn.Visible = visible;
            Grid.Columns.Add(gridColumn);
        }

        /// <summary>
        /// Adds a column with both a visibility flag and a fixed width.
        /// </summary>
        private void AddGridColumn(string key, string value, Unit width, bool visible)
        {
            TongColumn gridColumn = new TongColumn(key, value);
            gridColumn.Visible = visible;
            gridColumn.Width = width;
            Grid.Columns.Add(gridColumn);
        }

        protected override void RegisterClientEvent()
        {
        }

        /// <summary>
        /// Reads the "AccountPageSize" system option and falls back to 20 when it is blank or
        /// missing. For example, "50" gives 50 and "" gives 20, while a non-numeric text makes
        /// Convert.ToInt32 throw. It always resets to the first page.
        /// </summary>
        public override void SetPageSize()
        {
            var value = ServiceFactory.getService<ISystemOptionService>().GetValue("AccountPageSize");
            PageSize = 20; //默认值设置成 20
            if (!string.IsNullOrWhiteSpace(value))
            {
                PageSize = Convert.ToInt32(value);
            }
            PageIndex = 1;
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

        /// <summary>
        /// Applies paging from the request, then returns one page from FindPage. FindPage ignores
        /// both string arguments, so empty strings are passed. IsKeepExecuting is cleared once the
        /// response data is set.
        /// </summary>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            try
            {
                GetElementValue(data);
                data.ResponseData.Data = FindPage(String.Empty, String.Empty);
                IsKeepExecuting = false;
            }
            catch (Exception ex)
            {
                // Rethrows with the original stack trace intact; the catch adds no handling.
                throw;
            }
        }

        /// <summary>
        /// Takes PageIndex and PageSize from the request when present. PageIndex defaults to 1.
        /// PageSize falls back to the stored option, with 20 when that is blank.
        /// </summary>
        void  GetElementValue(AjaxActionContext ctx) 
        {
            #region 获取控件的值，包括Grid当前页面信息
            if (ctx.RequestData.ContainsKey("PageIndex"))
            {

                this.PageIndex = Convert.ToInt32(ctx.RequestData["PageIndex"]);
            }
            else
            {
                this.PageIndex = 1;
            }

            if (ctx.RequestData.ContainsKey("PageSize"))
            {
                this.PageSize = Convert.ToInt32(ctx.RequestData["PageSize"]);
                // When the client sends a page size, it is saved as the new "AccountPageSize"
                // option on a separate thread, so the next SetPageSize uses it. For example, a
                // request with PageSize=50 stores "50".
                Thread thread = new Thread(() => _thrmehtod());
                thread.Start();
            }
            else
            {
                var value = ServiceFactory.getService<ISystemOptionService>().GetValue("AccountPageSize");
                PageSize = 20; //默认值设置成 20
                if (!string.IsNullOrWhiteSpace(value))
                {
                    PageSize = Convert.ToInt32(value);
                }
            }
            #endregion
        }

        /// <summary>
        /// Writes this instance's current PageSize as the "AccountPageSize" system option.
        /// </summary>
        private void _thrmehtod()
        {
            ServiceFactory.getService<ISystemOptionService>().Update("AccountPageSize", PageSize.ToString());
        }

        /// <summary>
        /// Asks the account service for one page of the tenant's accounts at the installed setup
        /// version. It adds display columns computed per row and takes the total count from the
        /// "rowCount" column of the first row. A null table gives a result with no data and a total
        /// of 0.
        /// </summary>
        public override UFTable FindPage(String selectedFields, String whereOql)
        {
            
            var curVerIdStr = Convert.ToString(AccountManager.GetSetupVersion());
            var tenant = this.UserInfo.TenantId;
            DataTable table = Account.GetTenantVersionAllAccountPage(tenant, curVerIdStr, PageIndex, PageSize).DataTable;

            if (table != null)
            {
                // The four computed columns are added before the loop fills them. If the service
                // table already had a column of the same name, DataColumnCollection.Add would
                // throw.
                table.Columns.Add(new DataColumn("accountNum", typeof(string)));
                table.Columns.Add("IsUpdate", typeof(bool));
                table.Columns.Add("IsCarryForward", typeof(string));
                table.Columns.Add(new DataColumn("cAcc_Status", typeof(string)));
                for (var i = 0; i < table.Rows.Count; i++)
                {
                    string accNum = table.Rows[i]["cAcc_Num"].ToString();
                    // Pads the account number to six digits for display: "12" becomes "000012",
                    // while numbers of six or more digits are left unchanged.
                    table.Rows[i]["accountNum"] = accNum.PadLeft(6, '0');
                    // Convert.ToString turns DBNull into an empty string, so GetIsUpgrade never
                    // receives null from these cells.
                    table.Rows[i]["IsUpdate"] = GetIsUpgrade(Convert.ToString(table.Rows[i]["Version"]), Convert.ToString(table.Rows[i]["VersionNo"]));
                    string state = Convert.ToString(table.Rows[i]["cState"]);
                    // Only state "0" gets the first of the two fixed display texts; every other
                    // state, including "7", gets the second.
                    table.Rows[i]["IsCarryForward"] = state == "0" ? "是" : "否";
                    // Accounts in states "0" and "7" get a fixed suffix appended to their name.
                    // The lowercase "cacc_name" still finds the "cAcc_Name" column because
                    // DataTable column lookup falls back to a case-insensitive match.
                    if (state == "0" || state == "7")
                    {
                        table.Rows[i]["cacc_name"] = table.Rows[i]["cacc_name"] + "-查询账套";
                    }
                }
            }

            UFTable utable = new UFTable();
            utable.DataTable = table;
            if (table!=null && table.Rows.Count > 0)
            {
                // Every page row carries the overall count in "rowCount", so reading it from row 0
                // gives the total across all pages.
                utable.PagePara.TotalCount = Convert.ToInt32(table.Rows[0]["rowCount"]);
            }
            else {
                utable.PagePara.TotalCount = 0;
            }


            return utable;
        }

        /// <summary>
        /// Flags an account as needing an upgrade when its version type differs from the product
        /// flag, or its patch number differs from the installed patch version, both compared
        /// ignoring case. For example, ver "std" against flag "Std" matches, but verNo "15.0"
        /// against patch "16.0" returns true. The build info is fetched again on every call, so
        /// FindPage fetches it once per row.
        /// </summary>
        private bool GetIsUpgrade(string ver, string verNo)
        {
            var buildInfo = ServiceFactory.getService<IBuildInfo>();
            var patch = buildInfo.GetPatchBuildInfo();
            var curVer = buildInfo.GetProductBuildInfo();
            string curVersionType = curVer.ProductFlag;
            string patchVersion = patch.PatchVersion;
            ver = ver.ToLower();
            if (string.Compare(ver, curVersionType, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return true;
            }
            if (string.Compare(patchVersion, verNo, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// FindPage is overridden and does not go through an entity service, so none is supplied.
        /// </summary>
        public override IEntityService<EAP.Domains.DTO> EntityService
        {
            get
            {
                return null;
            }
        }

        protected override void SetState()
        {
        }



        /// <summary>
        /// Resolves the backup directory, backs up the account database, records the backup and, in
        /// cloud mode, uploads it. On success it returns true, leaves the directory and file name
        /// in the thread-static fields, and puts any user message in messages. It returns false
        /// only when there is no backup configuration. Failures are thrown as plain exceptions
        /// carrying a display message.
        /// </summary>
        public bool BackAccount(string AccNum, string AccName, string AccYear, string backPath, out string messages)
        {
            messages = string.Empty;
            var IsCloud = false;
            // A cloud flag may follow the path after a comma: "D:\\bak\\,1" gives path "D:\\bak\\"
            // with cloud mode on, while "D:\\bak\\,0" keeps cloud mode off. Only the first two
            // comma parts are read.
            if (backPath.Contains(","))
            {
                string[] backPathParts = backPath.Split(',');
                backPath = backPathParts[0];
                if (backPathParts[1].ToString() == "1")
                    IsCloud = true;
            }
            var context = TPContext.Current;
            // The login check comes after path parsing but before any service work. An expired
            // session throws SessionException.
            if (!context.User.IsLogin)
            {
                throw new SessionException();
            }
            DataTable backConfigDT = new DataTable();
            backConfigDT = back.GetConfigTable();
            var account = ServiceFactory.getService<IAccount>();
            // The first configuration row decides where backups go. A local server uses the
            // caller's path, or AccountManager.GPath when that is empty. A remote server always
            // uses the data path reported for that server, replacing whatever the caller passed.
            if (backConfigDT.Rows.Count > 0)
            {

                if (Convert.ToBoolean(backConfigDT.Rows[0]["IsLocal"]))
                {
                    if (string.IsNullOrEmpty(backPath))
                    {
                        backPath = AccountManager.GPath;
                    }
                }
                else
                {
                    string remoteServer = Convert.ToString(backConfigDT.Rows[0]["DatabaseServer"]);
                    backPath = account.GetRemoteDBDataPath(remoteServer);
                }
            }
            else
            {
                return false;
            }

            // The 14-digit timestamp makes each backup name unique per second. The full backup
            // path is backPath joined directly to the name with no separator added, so
            // "D:\\bak\\", "001" and "Demo" give "D:\\bak\\001Demo" followed by the stamp.
            var dateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            var BackPath = backPath+AccNum + AccName + dateTime;
            var FileName = AccNum + AccName + dateTime;

            AccountManager eAccount = new AccountManager();
            // Maps the account number to its data source name, which the backup, the backup record
            // and the cloud upload all use.
            string dsName = eAccount.GetDsName(AccNum);
            DBName = dsName;
            var backupDate = DateTime.Now;
            AccountManager.GetHostAndPort();
            IVersionUpdate mehtodProxy = 
                ServiceFactory.getService<IVersionUpdate>();
            try
            {
                // The version update service receives the current user before the backup starts.
                mehtodProxy.SetUserInfo(this.GetUserInfo());
                IBack backObj = ServiceFactory.getService<IBack>();
                string backupId = string.Empty;
                // In cloud mode a data id is obtained before the backup, so the same id can be
                // passed to the backup and later to the upload; otherwise an empty id is passed.
                if (IsCloud)
                {
                    backupId = backObj.GetDataId(string.Empty);
                }
                List<string> dsNameList = backObj.BackupDatabaseWithImpersonation(dsName, BackPath, FileName, backupId);
                // A non-empty returned list means some databases could not be backed up. Their
                // names are joined with no separator into a SpaceNotEnough exception, which the
                // PlatformException handler below turns into a plain exception with that list as
                // its message.
                if (dsNameList != null && dsNameList.Count > 0)
                {
                    string failList = string.Empty;
                    for (int i = 0; i < dsNameList.Count; i++)
                    {
                        failList += dsNameList[i];
                    }
                    throw new PlatformException()
                          {
                              ErrorCode = "SpaceNotEnough",
                              OperatingValue = failList
                          }; 
                }
                // The record stores the directory (backPath), not the full backup path, together
                // with the generated file name and the fixed "admin" type.
                back.InsertBackup(dsName, backupDate, AccName, FileName, backPath, "admin", 1);
                // Hands the directory and file name back to BackAccountForReal on this thread,
                // because the method's return value only signals success.
                BackPathReturn = backPath;
                BackFileName = FileName;
                if (IsCloud)
                {
                    string reslut = String.Empty;
                    CloudBackUpInfo backUpInfo = new CloudBackUpInfo();
                    backUpInfo.databaseName = dsName;
                    backUpInfo.AccNum = AccNum;
                    backUpInfo.AccName = AccName;
                    backUpInfo.backDate = backupDate;
                    backUpInfo.backPath = backPath;
                    backUpInfo.backFileName = FileName;
                    backUpInfo.backType = "admin";
                    backUpInfo.dataId = backupId;
                    // The local backup stays recorded whether or not the cloud upload succeeds. On
                    // success, messages holds the free-space tip for the uploaded zip. On failure,
                    // it holds a fixed text followed by the upload's error text.
                    if (account.CloudBackUpAndUpload(backUpInfo, ref reslut))
                    {
                        log.Warn("备份到云端成功");
                        string result = string.Empty;
                        // Makes sure exactly one backslash sits between directory and file:
                        // "D:\\bak" and "D:\\bak\\" both give "D:\\bak\\001Demo....zip".
                        string orgZip = (backPath.EndsWith("\\")? backUpInfo.backPath: backUpInfo.backPath+ "\\") + FileName + ".zip";
                        account.GetFreeSpaceTips(orgZip,out result);
                        messages = result;
                    }
                    else {
                        log.Warn("备份到本地成功，备份到云端失败：" + reslut);
                        messages = "备份到本地成功，备份到云端失败：" + reslut;
                    }
                }
            }
            catch (PlatformException pl)
            {
                // SpaceNotEnough passes the joined list of failed names straight through as the
                // message. Any other error code is used as a key into the "Account" resources to
                // get the display text.
                if (pl.ErrorCode.Equals("SpaceNotEnough"))
                { throw new Exception(pl.OperatingValue); }
                else
                    throw new Exception(ResourceHelper.GetResourceValue("Account", pl.ErrorCode));
            }
            catch (Exception ex)
            {
                // When the message contains a configured resource text, it is replaced by a
                // formatted message naming a fixed service. Otherwise the message and stack trace
                // are logged first, because "throw ex" restarts the stack trace from this point.
                if (ex.Message.Contains(ResourceHelper.GetResourceValue("Account", "AccountServerStr")))
                {
                    string starting = "Ufida_T_Tool_FENRERENServices";
                    throw new Exception(String.Format(ResourceHelper.GetResourceValue("Account", "AccountServerStart"), starting));
                }
                log.Error(ex.Message);
                log.Error(ex.StackTrace);
                throw ex;
            }
            return true;
        }
        /// <summary>
        /// Returns null when the current context user is not a UserInfo, because of the "as" cast.
        /// </summary>
        private UserInfo GetUserInfo() {

            return TPContext.Current.User as UserInfo;
        }

        /// <summary>
        /// Registers the current function for the account in the mutex service and returns an empty
        /// string on success, or the blocking message. For function tag "SYS0104", the per-user
        /// function check runs before registration. The registration is released later by
        /// LogOutFunction.
        /// </summary>
        [AjaxMethod]
        public string CheckMutex(string url, string accNum, string functionTag)
        {
            IMutex mt = ServiceFactory.getService<IMutex>();
            try
            {
                if (functionTag == "SYS0104")
                {
                    mt.CheckUserFunction(accNum);
                }
                mt.RegisterFunction(url, accNum, functionTag);
            }
            catch (MutexException mexep)
            {
                return mexep.MutexMessage;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return string.Empty;
        }

        /// <summary>
        /// Like CheckMutex, but registers a mutex tied to the data source name. DeleteAccount
        /// releases it in its finally block.
        /// </summary>
        [AjaxMethod]
        public string CheckMutexDelete(string url, string accNum, string functionTag, string dsName)
        {
            IMutex mt = ServiceFactory.getService<IMutex>();
            try
            {
                if (functionTag == "SYS0104")
                {
                    mt.CheckUserFunction(accNum);
                }
                mt.RegisterMutex(url, accNum, functionTag, dsName);
            }
            catch (MutexException mexep)
            {
                return mexep.MutexMessage;
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            return string.Empty;
        }
        /// <summary>
        /// Releases the function registration made by CheckMutex or CheckMutexDelete; it does
        /// nothing when no mutex service is available.
        /// </summary>
        [AjaxMethod]
        public void LogOutFunction(string url, string accNum, string functionTag)
        {
            IMutex mt = ServiceFactory.getService<IMutex>();
            if (mt != null)
            { mt.LogoutFunction(url, accNum, functionTag); }
        }

        /// <summary>
        /// Requires a logged-in administrator. It deletes the retail-side account first and then
        /// the account itself, and returns true once both succeed. Any exception is rethrown to the
        /// caller. The finally block releases the mutex registration for the function whether or
        /// not the deletion worked.
        /// </summary>
        [AjaxMethod]
        public bool DeleteAccount(string AccID, string dsName, string url, string accNum, string functionTag)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            var mt = ServiceFactory.getService<IMutex>();
            bool result = true;
            try
            {
                var context = TPContext.Current;
                if (!(context.User as Ufida.T.EAP.DataStruct.Context.UserInfo).IsLogin)
                {
                    throw new SessionException("会话超时，请重新登录");
                }
                ServiceFactory.getService<ISMRetailAccountService>().DeleteCCAccount(AccID);
                ServiceFactory.getService<IAccountService>().DeleteAccount(AccID);
            }
            catch (Exception ex) { result = false; throw (ex); }
            finally {
                mt.LogoutFunction(url, accNum, functionTag);
            }
                return result;

        }

        /// <summary>
        /// True when the account is flagged uninstalled and its version differs from the setup
        /// version, or when its version equals the setup version but its patch number differs from
        /// the database server version. For example, isUninstall "true", ver "A" and setup "B" give
        /// true. An unparsable isUninstall is logged and treated as false, and the version
        /// comparisons are case-sensitive.
        /// </summary>
        [AjaxMethod]
        public bool GetIsUpdate(string isUninstall, string ver, string verNo)
        {
            string ver1 = Account.GetDBServerVersion();
            string ver2 = AccountManager.GetSetupVersion().ToString();
            bool uninstall = false;
            try
            {
                uninstall = Convert.ToBoolean(isUninstall);
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(typeof(MaintenanceAccountController)).Error(ex.Message);
            }
            //若本版本与当前登陆本之间的版本相同时需比较环境库和数据服务器之间是否处于同事卸载或安装状态
            return (uninstall && (string.Compare(ver, ver2, false) != 0)) || (((string.Compare(ver, ver2, false) == 0) && (verNo != ver1)));
        }

        /// <summary>
        /// Starts the backup on a task and returns true at once, without waiting. The session id is
        /// read here, because the pool thread has no HttpContext. It is put in the call context
        /// under "c_u_i_d", so GetDechRdsToolUri can use it where no session exists. Results reach
        /// the client only through GetBackAccountResult.
        /// </summary>
        [AjaxMethod]
        public bool AsynBackAccountForReal(string AccNum, string AccName, string AccYear, string backPath)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            //协程
            string sessionid = HttpContext.Current.Session.SessionID;
            var task = System.Threading.Tasks.Task.Run(() =>
            {
                    System.Runtime.Remoting.Messaging.CallContext.SetData("c_u_i_d", sessionid);
                this.BackAccountForReal(AccNum, AccName, AccYear, backPath);
            });
            return true;
        }

        /// <summary>
        /// Runs a backup and publishes its outcome in the cache. When no path is given, it falls
        /// back to the DBServer data folder relative to the application. A "false" marker goes in
        /// first, so polling reports the backup as pending until the final array replaces it.
        /// </summary>
        [AjaxMethod]
        public string[] BackAccountForReal(string AccNum, string AccName, string AccYear, string backPath)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            if (string.IsNullOrEmpty(backPath))
            {
                //备份到log下相同根目录下
                DirectoryInfo dir = new DirectoryInfo(Constants.getAbsolutePath("../DBServer/data/"));
                backPath = dir.FullName;
            }
            string cacheKey = "BackAccount_" + AccNum;
            var cacheManager = ServiceFactory.getService<ICacheService>();
            cacheManager.Set(cacheKey, new string[]{ "false" }, DataType.Object);
            try
            {
                // The success array has four slots: the directory ending in a backslash, the file
                // name, the message followed by ";", and a URL-encoded GUID that keys the download
                // path.
                string[] msg = new string[4]; 
                string result=string.Empty;
                BackAccount(AccNum, AccName, AccYear, backPath,out result);
                // Relies on BackAccount having set the thread-static fields on this same thread
                // just before.
                msg[0] = BackPathReturn.EndsWith("\\") ? BackPathReturn : BackPathReturn + "\\";
                msg[1] = BackFileName;
                var backfilename = HttpUtility.UrlEncode(BackFileName);
                msg[2] = result+";";
                string UID = System.Guid.NewGuid().ToString();
                msg[3] = HttpUtility.UrlEncode(UID);
                // The cached zip path uses the URL-encoded file name. For example, directory
                // "D:\\bak\\" and file "001Demo" give "D:\\bak\\001Demo.zip", stored globally
                // under the new GUID.
                string path = msg[0] + backfilename + ".zip";
                cacheManager.Set(UID, path, DataType.String, EAP.VCache.CacheLevel.Global);
                cacheManager.Set(cacheKey, msg, DataType.Object);
                return msg;
            }
            catch (Exception e)
            {
                // A failure publishes a one-element array holding only the error message, so
                // clients can tell it from the four-element success array.
                string[] ret = new string[1];
                log.Warn("BackAccountForReal备份账套出错：" + e.Message);
                log.Warn("BackAccountForReal备份账套出错：" + e.StackTrace);
                ret[0] = e.Message;
                cacheManager.Set(cacheKey, ret, DataType.Object);
                return ret;
            }
        }

        /// <summary>
        /// Returns ["false"] while no result exists or the pending marker is still cached;
        /// otherwise it returns the cached array, with four entries on success and one on failure.
        /// </summary>
        [AjaxMethod]
        public string[] GetBackAccountResult(string AccNum)
        {
            string cacheKey = "BackAccount_" + AccNum;
            var cacheManager = ServiceFactory.getService<ICacheService>();
            var cacheValue = cacheManager.Get(cacheKey, DataType.Object) as string[];
            if (cacheValue==null||cacheValue.Length == 0 || cacheValue[0]== "false")
            {
                return new string[] { "false" };
            }
            return cacheValue;
        }

        /// <summary>
        /// Returns "true" when the upgrade version check passes, or the exception message when it
        /// fails, so the client shows the text directly.
        /// </summary>
        [AjaxMethod]
        public string CheckUpgrade(string dsName)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            try
            {
                ServiceFactory.getService<IUpgrade>().VersionCheck();
                return "true";
            }
            catch (Exception e)
            {
                return e.Message;
            }

        }

        /// <summary>
        /// Adds a label with the upgrade tip text to the "tips" placeholder. View state is off for
        /// the label, so it is not carried across postbacks.
        /// </summary>
        private void InitOnlineTipsControls()
        {
            var lbl = new Label();
            lbl.EnableViewState = false;
            lbl.Text = ResourceHelper.GetResourceValue("Account", "UpdateTip");
            this.tipContainer.Controls.Add(lbl);
        }

        /// <summary>
        /// Returns the installed product's version type name, or the exception message if build
        /// info cannot be read.
        /// </summary>
        [AjaxMethod]
        public string GetCurrentVersion()
        {
            try
            {
                var buildInfo = ServiceFactory.getService<IBuildInfo>();
                var product = buildInfo.GetProductBuildInfo();
                VersionTypeEnum curVersionType = product.VersionType;
                return curVersionType.ToString();
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Requires a logged-in administrator before asking the account service to sync the
        /// account's users to the system database.
        /// </summary>
        [AjaxMethod]
        public void SyncAccountUserToSysDB(string dsName)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            ServiceFactory.getService<IAccount>().SyncAccountUserToSysDB(dsName);
        }

        /// <summary>
        /// Gives the same answer as CheckAccountCount, but is also registered as feature method
        /// "SM.CheckAccountCount2" with order -1.
        /// </summary>
        [FeatureMethod("SM.CheckAccountCount2", OrderId = -1)]
        [AjaxMethod]
        public bool CheckAccountCount2()
        {
            return ServiceFactory.getService<IAccountService>().IsAccountExcessive();
        }

        [AjaxMethod]
        public bool CheckAccountCount()
        {
            return ServiceFactory.getService<IAccountService>().IsAccountExcessive();
        }

        /// <summary>
        /// Uses the server's build info, except in a Client deployment, where the logged-in user's
        /// version type and patch number are used. It returns an anonymous object with a flagship
        /// flag and the patch number for the client.
        /// </summary>
        [AjaxMethod]
        public object GetVersionInfo()
        {
            var curUserInfo = GetUserInfo();
            var buildInfo = ServiceFactory.getService<IBuildInfo>();
            var product = buildInfo.GetProductBuildInfo();
            var patch = buildInfo.GetPatchBuildInfo();
            var curVersionType = product.VersionType;
            var patchVersion = patch.PatchVersion;

            if (Ufida.T.EAP.Aop.Server.ServerConstants.GetDeploymentType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.Client)
            {
                curVersionType = curUserInfo.VersionType;
                patchVersion = UserInfo.VersionNo;
            }

            return new { isFlagshipEdition = curVersionType == VersionTypeEnum.FlagShip, patchNo = patchVersion };
        }

        /// <summary>
        /// True only on the GalvoRio product line.
        /// </summary>
        [AjaxMethod]
        public bool IsGalvoRioCloud()
        {
            if (Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.GalvoRio)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// On the Enterprise product line, no network connection gives false at once. Otherwise, an
        /// account whose version number differs from the installed patch is judged by IsOpenCloud,
        /// and an account at the current patch gives false.
        /// </summary>
        [AjaxMethod]
        public bool IsDecNotOpenedCloud(string dsName)
        {
            var accountInfo = ServiceFactory.getService<IAccount>().GetAccountByDSName(dsName);
            var patch = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo();
            var patchVersion = patch.PatchVersion;
            var isOfficalVersion = Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.Enterprise;
            INetJoinIPReporter reporter = ServiceFactory.getService<INetJoinIPReporter>();
            if (isOfficalVersion && reporter.CheckNetWork() == false)
            {
                return false;
            }
            if (accountInfo.VersionNum != patchVersion)
            {
                return IsOpenCloud(dsName);
            }
            return false;
        }

        /// <summary>
        /// True only on the Dec or CCPlus product lines, for an account at the installed patch
        /// version, when IsOpenCloud also holds. This is the current-patch counterpart of
        /// IsDecNotOpenedCloud.
        /// </summary>
        [AjaxMethod]
        public bool IsDecAccountNotOpenedCloud(string dsName)
        {
            var accountInfo = ServiceFactory.getService<IAccount>().GetAccountByDSName(dsName);
            var patch = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo();
            var patchVersion = patch.PatchVersion;
            var isDec = Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.Dec; 
            var isDeCH = Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.CCPlus;
            var productline = Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType();

            if ((isDec || isDeCH) && accountInfo.VersionNum == patchVersion && IsOpenCloud(dsName))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads the account's "CSPOrgState" option, ignoring case. A missing option or any value
        /// other than Opened or Stopped gives true, and Opened gives false. Stopped gives true only
        /// when the account has no administrator cloud user.
        /// </summary>
        private bool IsOpenCloud(string dsName)
        {
            AccInformationDTO accountOption = ServiceFactory.getService<IAccountOptionService>().GetAccountInfoByName(dsName, "CSPOrgState");
            if (accountOption == null || (accountOption.Value.ToString().ToLower() != "Opened".ToLower() && accountOption.Value.ToString().ToLower() != "Stopped".ToLower()))
            {
                return true;
            }
            else
            {
                return (accountOption.Value.ToString().ToLower() == "Stopped".ToLower() && !ServiceFactory.getService<IUserService>().IsHaveAdminCloudUser(dsName));
            }
        }

        /// <summary>
        /// 如果有企业云账户，返回成功0
        /// 如果没有企业云账户，返回失败1
        /// </summary>
        /// <param name="identify">"userName"/"phone"</param>
        [AjaxMethod]
        public object CheckCloudUser(string identify)
        {
            // Both exception kinds are swallowed and reported as status 1 with an empty message,
            // the same answer as a user that was not found.
            ICloudService cloudService = ServiceFactory.getService<ICloudService>();
            string errorMsg = string.Empty;
            CloudUserDTO cloudUser = null;
            try
            {
                cloudService.HasCloudUser(identify, ref cloudUser, false);
                if (cloudUser != null)
                {
                    return new { status = 0, message = "" };
                }
                else
                {
                    return new { status = 1, message = "" };
                }
            }
            catch (PlatformException pex)
            {
                return new { status = 1, message = "" };
            }
            catch (System.Exception ex)
            {
                return new { status = 1, message = "" };
            }
        }

        /// <summary>
        /// Checks cloud credentials. The password is MD5-encoded through the login service before
        /// the token request. Status 0 carries the cloud user id in message. Every other outcome,
        /// including exceptions (which are logged with their stack trace), gives status 1 with an
        /// empty message.
        /// </summary>
        [AjaxMethod]
        public object CheckCloudUserPassword(string userName, string passWord)
        {
            //如果密码不为null,那么进行企业云用户密码认证
            //从企业云用户获取token，并获取到企业云id
            ILogin am = ServiceFactory.getService<ILogin>();
            string name = userName;
            string psd = am.EncodeMD5(passWord);
            // An empty user name or an empty encoded password returns status 1 without calling the
            // cloud service.
            if (name.Length == 0 || psd.Length == 0)
            {
                return new { status = 1, message = "" };
            }
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string errorMessage = string.Empty;
            string exception = string.Empty;
            try
            {
                ICloudService cloudService = ServiceFactory.getService<ICloudService>();
                CloudUserCheckResultEnum cloudUserResult = new CloudUserCheckResultEnum();
                CloudUserTokenDTO cloudUserToken = null;
                cloudUserResult = cloudService.GetCloudUserToken(name, psd, ref cloudUserToken, true);
                if (cloudUserResult == CloudUserCheckResultEnum.UsernameEmpty)
                {
                    return new
                    {
                        status = 1,
                        message = ""
                    };
                }
                if (cloudUserResult == CloudUserCheckResultEnum.InvalidUser)
                {
                    return new
                    {
                        status = 1,
                        message = ""
                    };
                }
                if (cloudUserResult == CloudUserCheckResultEnum.PasswordEmpty)
                {
                    return new
                    {
                        status = 1,
                        message = ""
                    };
                }
                // Success needs both a returned token and the Sucess result; the token is then
                // exchanged for the user record to get its id.
                if (cloudUserToken != null && cloudUserResult == CloudUserCheckResultEnum.Sucess)
                {
                    CloudUserDTO cloudUserInfo = cloudService.GetCloudUserInfoByToken(cloudUserToken.AccessToken);

                    return new
                    {
                        status = 0,
                        message = cloudUserInfo.UserId
                    };
                }

                return new
                {
                    status = 1,
                    message = ""
                };
               
            }
            catch (PlatformException ex)
            {
                exception = "PlatformException: ErrorCode:" + ex.ErrorCode + "Message:" + ex.Message + "StackTrace:" + ex.StackTrace;
                log.Warn(exception);
                return new
                {
                    status = 1,
                    message = ""
                };
            }
            catch (System.Exception ex)
            {
                exception = "Exception: Message:" + ex.Message + "StackTrace:" + ex.StackTrace;
                log.Warn(exception);
                return new
                {
                    status = 1,
                    message = ""
                };
            }
        }

        /// <summary>
        /// Only on the Dec or CCPlus product lines, and only when a dongle for the installed
        /// version type is present, does this return a formatted summary. The summary gives the
        /// purchased account count, the count of accounts with state below 100 other than 0 and 7,
        /// and the count in states 0 or 7, both restricted to the installed version and patch. In
        /// every other case it returns an empty string.
        /// </summary>
        [AjaxMethod]
        public string BuyDecAccountInfo()
        {
            if (Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.Dec
                || Ufida.T.EAP.Aop.Server.ServerConstants.GetProductlineType() == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.CCPlus)
            {
                var acc = ServiceFactory.getService<IAccount>();
                var dogWrapper = ServiceFactory.getService<Ufida.T.SM.Login.Interface.IDogWrapper>();
                var userService = ServiceFactory.getService<Ufida.T.EAP.Privilege.Interface.IUserService>();
                var buildInfo = ServiceFactory.getService<Ufida.T.SM.Interface.IBuildInfo>();
                var info = buildInfo.GetProductBuildInfo();
                var hasDec = dogWrapper.IsHasDog(info.VersionType);
                if (hasDec)
                {
                    string str = "购买{0}个使用账套，已建{1}个使用账套，查询账套{2}";
                    int buyCount = dogWrapper.GetBuyAccountCount();
                    var patch = buildInfo.GetPatchBuildInfo();
                    var accountList = acc.GetAccountList(string.Format(" cState<100 and cState<>0 and cState<>7 and version='{0}' and versionno='{1}' ", info.VersionType, patch.PatchVersion));
                    int accountCount = accountList.Count;
                    var account7List = acc.GetAccountList(string.Format(" cState<100 and cState in (0, 7) and version='{0}' and versionno='{1}' ", info.VersionType, patch.PatchVersion));
                    var account7Count = account7List.Count;
                    return string.Format(str, buyCount, accountCount, account7Count);
                }
                return string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Also called server-side by InitFunction to decide whether the delete, backup and restore
        /// buttons appear.
        /// </summary>
        [AjaxMethod]
        public bool IsDechRds()
        {
            return ServiceFactory.getService<IAccountService>().IsDechRds();
        }

        /// <summary>
        /// Builds the next account number padded with zeros to the configured code length: number 7
        /// with length 3 gives "007".
        /// </summary>
        private string GetRdsAccountNewNum()
        {
            EAP.CommonInterface.SystemManagement.IAccount AccountService = ServiceFactory.getService<EAP.CommonInterface.SystemManagement.IAccount>();

            var rdsAccountNewNum = AccountService.BuildAccountNumb().ToString();
            var defualtLen = AccountService.GetAccountCodeLength();
            rdsAccountNewNum = rdsAccountNewNum.ToString().PadLeft(defualtLen, '0');
            return rdsAccountNewNum;
        }

        /// <summary>
        /// In RDS mode, picks a reserve account to build the new account from, or generates a fresh
        /// number and data source name when none is available. The choice is cached globally under
        /// the session id plus "_ReserveDechAccounts". Outside RDS mode it caches nothing and
        /// returns true; it returns false only when an exception occurs.
        /// </summary>
        [AjaxMethod]
        public bool GetMinReserveDechAccounts()
        {
            try
            {
                if (IsDechRds())
                {
                    string accountId = string.Empty;
                    string dsName = string.Empty;
                    string  rdsAccountNewNum = string.Empty;
                    var rdsService = ServiceFactory.getService<IAccount>();
                    var reserveAccount = rdsService.GetMinReserveDechAccounts();
                    // With no usable reserve account, accountId stays empty and caccNum holds the
                    // new number. With a reserve account, caccNum stays empty instead.
                    if (string.IsNullOrEmpty(reserveAccount.DsName) || string.IsNullOrEmpty(reserveAccount.AccountID.ToString()))
                    {
                        log.Warn("GetMinReserveDechAccounts新建账套未找到可用的模板库！");
                        rdsAccountNewNum = GetRdsAccountNewNum();
                        dsName = rdsService.CreateDsName(rdsAccountNewNum);
                        accountId = string.Empty;
                    }
                    else
                    {
                        log.Warn("GetMinReserveDechAccounts新建账套获取模板库成功，账套为：" + reserveAccount.DsName);
                        accountId = reserveAccount.AccountID.ToString();
                        dsName = reserveAccount.DsName;
                    }
                    var cacheMgt = ServiceFactory.getService<ICacheService>();
                    var key = TPContext.Current.User.SessionID + "_ReserveDechAccounts";
                    var value = new Dictionary<string,string>();
                    value.Add("accountId", accountId);
                    value.Add("dsName", dsName);
                    value.Add("caccNum", rdsAccountNewNum);
                    cacheMgt.Set(key, value, Ufida.T.EAP.Cache.Interface.DataType.String, EAP.VCache.CacheLevel.Global);
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Warn("GetMinReserveDechAccounts获取云主机模板库失败：" + ex.Message + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Requires a logged-in administrator. It backs up the account's additional XML into a
        /// time-stamped folder under the data directory, then returns four header slots followed by
        /// every entry the backup service returned.
        /// </summary>
        [AjaxMethod]
        public string[] BackupAdditionalXml(string dsName, string accNum, string accName)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            List<string> result = new List<string>();
            string BackPath = Server.MapPath("~/");
            // The data directory is the parent of the application root: "D:\\App\\Web\\" is
            // trimmed to "D:\\App\\Web", cut at its last backslash to "D:\\App", and extended to
            // "D:\\App\\DBServer\\data".
            int len = BackPath.TrimEnd('\\').LastIndexOf("\\");
            BackPath = BackPath.Substring(0, len);
            BackPath += "\\DBServer\\data";
            var dateTime = DateTime.Now.ToString("yyyyMMddHHmmss");
            var tempPath = BackPath + "\\" + accNum + accName + dateTime;
            var FileName = accNum + accName + dateTime;
            IBack backObj = ServiceFactory.getService<IBack>();
            result = backObj.BackupAdditionalXml(dsName, tempPath, FileName);
            
            BackPathReturn = BackPath;
            if (result == null)
            {
                result = new List<string>(1);
            }
            // The array is four slots longer than the result list; a null result becomes an empty
            // list, which gives a four-slot array.
            string[] strResult = new string[result.ToArray().Length + 4];
            // With more than one returned entry, the first three slots are empty strings and no
            // download key is made. Otherwise they hold the directory, the file name and its
            // encoded form, slot 3 holds an encoded GUID, and the zip path is cached globally
            // under that GUID.
            if (result.Count > 1)
            {
                strResult[0] = string.Empty;
                strResult[1] = string.Empty;
                strResult[2] = string.Empty;
            }else
            {
                strResult[0] = BackPathReturn.EndsWith("\\")? BackPathReturn: BackPathReturn + "\\";
                strResult[1] = FileName;
                strResult[2] = Server.UrlEncode(FileName);
                string UID = System.Guid.NewGuid().ToString();
                strResult[3] = Server.UrlEncode(UID);

                string path = strResult[0] + strResult[2] + ".zip";
                ServiceFactory.getService<Ufida.T.EAP.Cache.Interface.ICacheService>().Set(UID, path, Ufida.T.EAP.Cache.Interface.DataType.String, EAP.VCache.CacheLevel.Global);
            }

            int ind = 0;
            // Copies the service entries in order into slots 4 onward: the first entry goes to
            // slot 4, the second to slot 5, and so on.
            for (int i = 4; i < strResult.Length; i++)
            {
                strResult[i] = result[ind];
                ind++;
            }

            return strResult;
        }

        /// <summary>
        /// Builds a single sign-on URL for the RDS tool from the "cloudhost" option, the first DB
        /// instance's name and login, the org id (third item of the order info), the installed
        /// version type and patch, a task id and the request host. Values are appended without
        /// encoding, and errors are logged and rethrown.
        /// </summary>
        [AjaxMethod]
        public string GetDechRdsToolUri()
        {
            try
            {
                var registUrl = ServiceFactory.getService<ISystemOptionService>().GetValue("cloudhost");
                log.Warn("GetDechRdsToolUri获取registUrl：" + registUrl);
                DBInstanceDTO account = ServiceFactory.getService<IDBInstanceService>().GetFirstDBInstance();
                string userName = account.Name + "_" + account.LoginName;
                log.Warn("GetDechRdsToolUri获取userName：" + userName);
                string orgId = ServiceFactory.getService<IDeCloudHost>().GetOrderOrgInfo().Item3;
                log.Warn("GetDechRdsToolUri获取orgId：" + orgId);
                var patch = ServiceFactory.getService<IBuildInfo>().GetPatchBuildInfo();
                string verType = patch.CurrentProduct.VersionType.ToString();
                string verNo = patch.PatchVersion;
                log.Warn("GetDechRdsToolUri获取versionType：" + verType + "，versionNo：" + verNo);
                string taskid = string.Empty;
                // Without a session, as on the task started by AsynBackAccountForReal, the task id
                // comes from the call context value stored there.
                if (TPContext.Current.Session == null)
                {
                    taskid = System.Runtime.Remoting.Messaging.CallContext.GetData("c_u_i_d").ToString();
                }
                else
                {
                    taskid = TPContext.Current.User.SessionID;
                }
                string domain = Request.Url.Host;
                log.Warn("GetDechRdsToolUri获取domain：" + domain);
                return registUrl + "/#/SSO?username=" + userName + "&pwd=rds_token" +
                    "&orgid=" + orgId + "&versionType=" + verType + "&versionNo=" + verNo +
                    "&taskid=" + taskid + "&domain=" + domain;
            }catch(Exception ex)
            {
                log.Warn("GetDechRdsToolUri错误：" + ex.Message);
                log.Warn("GetDechRdsToolUri错误：" + ex.StackTrace);
                throw ex;
            }
        }

        /// <summary>
        /// Marked as needing no session state. It reads the cached "tctool_verify_taskid" entry,
        /// which it expects to be JSON with taskid and token members, and returns the token.
        /// </summary>
        [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.None)]
        public String GetTaskidToken()
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            string cacheKey = "tctool_verify_taskid";
            var cacheManager = ServiceFactory.getService<ICacheService>();
            var value = cacheManager.Get(cacheKey, DataType.String);
            if (value == null)
            {
                log.Warn("RdsAccountController:VerifyToken:ret is null");
            }
            else
            {
                log.Warn("RdsAccountController:VerifyToken:ret is not null");
            }
            dynamic cacheRet = Newtonsoft.Json.JsonConvert.DeserializeObject(value.ToString());
            log.Warn(string.Format("RdsAccountController:VerifyToken:cacheRet:{0}",
                    cacheRet.taskid));
            string taskid = cacheRet.taskid;
            string token = cacheRet.token;
            log.Warn("GetDechRdsToolUri获取taskid：" + taskid);
            return token;
        }

        /// <summary>
        /// One service entry point handles all the RDS verification steps, chosen by command text:
        /// "SendMessage" here, "VerifyMessage," plus the code in ValidVerifyCode, and
        /// "GetNodifyInfo" in VerifyCodeTips.
        /// </summary>
        [AjaxMethod]
        public object SendVerifyCode()
        {
            return ServiceFactory.getService<IAccountService>().DechVerifyCode("SendMessage");
        }

        [AjaxMethod]
        public void SendVerifyCodeForOss(string flag)
        {


            // Any casing of "ossdel" selects the delete code "D"; every other value, including an
            // unknown one, selects "R".
            if (flag.ToLower() == "ossdel")
            {
                flag = "D";
            }
            else { flag = "R"; }
            log.Warn("发送短信flag" + flag);
            ServiceFactory.getService<IAccount>().SendValidCode(flag);
        }

        /// <summary>
        /// Checks an SMS code for a cloud backup on behalf of the current user. Only the exact text
        /// "ossdel" checks a delete code; any other bus value checks a download code. It returns
        /// the result flag together with the service's message.
        /// </summary>
        [AjaxMethod]
        public object ValidVerifyCodeForOss(string code, string backupId, string bus)
        {
            log.Warn("开始验证短信");
            log.Warn("开始验证短信" + backupId);
            log.Warn("开始验证短信" + bus);
            string userName = (TPContext.Current.User as UserInfo).UserName;

            var account = ServiceFactory.getService<IAccount>();
            bool resul = false;
            string messages = String.Empty;
            if (bus == "ossdel")
            {
                log.Warn("发送删除云备份短信！");
                resul = account.ValidDeleteCode(code, backupId, userName, out messages);
            }
            else
            {
                log.Warn("发送下载云备份短信！");
                resul = account.ValidDownloadCode(code, backupId, userName, out messages);
            }
            return new { result = resul, msg = messages };
        }

        /// <summary>
        /// The code is appended after a comma to the "VerifyMessage" command.
        /// </summary>
        [AjaxMethod]
        public object ValidVerifyCode(string code)
        {

           
            return ServiceFactory.getService<IAccountService>().DechVerifyCode("VerifyMessage," + code);
        }

        /// <summary>
        /// Asks the same verification entry point for the notice text shown before a code is sent.
        /// </summary>
        [AjaxMethod]
        public object VerifyCodeTips()
        {
            return ServiceFactory.getService<IAccountService>().DechVerifyCode("GetNodifyInfo");
        }

        /// <summary>
        /// On the GalvorioActive edition the phone number comes from the dongle's cloud info;
        /// otherwise it comes from the buying org lookup. The number is masked and returned both on
        /// its own and inside the resource-formatted tip.
        /// </summary>
        [AjaxMethod]
        public object VerifyCodeTipsForOss()
        {
            string userName = string.Empty;
            var account = ServiceFactory.getService<IAccount>();
            string returnData;
            if (Ufida.T.EAP.Aop.Server.ServerConstants.GetEditionType() == SpecialEditionType.GalvorioActive)
            {
                dynamic ciaInfo = ServiceFactory.getService<IDogWrapper>().GetCloudInfo();
                userName = ciaInfo.value.ciaInfo.mobile.phoneNo;
            }
            else { 
            account.GetBuyOrgId(ref userName);
            }
            // Keeps the first three and last four digits of each 11-digit run: "12345678901"
            // becomes "123****8901". Text without such a run is returned unchanged.
            userName = Regex.Replace(userName, @"(\d{3})\d{4}(\d{4})", "$1****$2");
            returnData = String.Format(ResourceHelper.GetResourceValue("Account", "VerifyCodeTipsOss"), "手机",userName);
            return new { phone = userName, msg = returnData };
        }

        /// <summary>
        /// 购买云服务
        /// </summary>
        [AjaxMethod]
        public bool CreateCloudOrg(string CloudUserName, string CloudPassword, string CloudUserId, string dsName)
        {
            // Requires a logged-in administrator. A blank cloud user name does nothing and still
            // returns true; exceptions are rethrown after result is set.
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            bool result = true;
            try
            {
                if (!string.IsNullOrWhiteSpace(CloudUserName))
                {
                    BusinessInfo info = new BusinessInfo();
                    info.UserName = CloudUserName;
                    info.Password = CloudPassword;
                    info.CloudUserId = CloudUserId;

                    // Uses the same "CSPOrgState" test as IsOpenCloud. A missing option or a state
                    // other than Opened or Stopped sets Users to 0 and activates the account.
                    // Opened or Stopped sets Users to 1 and creates a cloud user instead.
                    AccInformationDTO accountOption = ServiceFactory.getService<IAccountOptionService>().GetAccountInfoByName(dsName, "CSPOrgState");
                    if (accountOption == null || (accountOption.Value.ToString().ToLower() != "Opened".ToLower() && accountOption.Value.ToString().ToLower() != "Stopped".ToLower()))
                    {
                        info.Users = 0;
                    }
                    else
                    {
                        info.Users = 1;
                    }


                    var curVer = ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo();
                    VersionTypeEnum curVersionType = curVer.VersionType;
                    var context = new DTO.ActivateContext()
                    {
                        dsName = dsName,
                        busiInfo = info,
                        VersionType = curVersionType
                    };
                    var accountService = ServiceFactory.getService<IAccountService>();
                    if (info.Users == 1)
                    {
                        accountService.CreateCloudUser(context);
                    }
                    else
                    {
                        accountService.ActivateAccount(context);
                    }
                }
            }
            catch (Exception ex)
            {
                result = false;
                throw ex;
            }
            return result;
        }

        /// <summary>
        /// An empty string means carry-forward may proceed. An account with the retail apps enabled
        /// gets a fixed refusal text, and any exception is logged and its message returned.
        /// </summary>
        [AjaxMethod]
        public string CheckCarryForward(string dsName)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            try
            {
                if (ServiceFactory.getService<ISMRetailService>().IsOpenCCApp(dsName))
                {
                    return "启用智慧零售、小畅报销或自配送的账套暂不支持期间结转！";
                }
                return string.Empty;
            }
            catch (Exception e)
            {
                log.Warn("CheckCarryForward结转前校验错误：" + e.Message);
                log.Warn("CheckCarryForward结转前校验错误：" + e.StackTrace);
                return e.Message;
            }
        }

        /// <summary>
        /// Requires a logged-in administrator before marking the account as a search account
        /// through the account service.
        /// </summary>
        [AjaxMethod]
        public void SetSearchAccount(string accountID)
        {
            if (!ChecksLoginAndAdmin())
            {
                throw new SessionException();
            }
            ServiceFactory.getService<IAccount>().SetSearchAccount(accountID);
        }


        /// <summary>
        /// False for a missing user, a user who is not logged in, or a non-administrator. Every
        /// caller turns false into a SessionException.
        /// </summary>
        private bool ChecksLoginAndAdmin()
        {
            var user = TPContext.Current.User;
            if (user == null || !user.IsLogin || !user.IsAdmin)
                return false;
            return true;
        }

    }


}
