/*
 * Builds an admin-only read-only page that lists the tenant's accounts in a grid with two toolbar
 * items, and exposes AJAX calls that its client script uses. Init ends the response for non-admin
 * users. Otherwise it sets up the list template with a custom toolbar holder, which InitFunction
 * then fills. LoadDataAction returns FindPage's table. FindPage fetches every account for the
 * tenant and version type, lowercases the column names to match the grid keys, and adds derived
 * columns: a six-digit padded number, an upgrade flag from GetIsUpgrade, and the linked
 * multi-company text. The remaining AJAX methods check and release mutex locks on an account,
 * compare versions, and report the product version and account count.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Excel;
using Ufida.T.EAP.Exceptions;
using Ufida.T.EAP.HttpUtility;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Logging;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Voucher.WebComponent.Editor;
using Ufida.T.EAP.Voucher.WebController;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.Interface;
using Ufida.T.UIP.Base;
using Ufida.T.UIP.Base.UiDirector.Interface;
using Ufida.T.EAP.Mutex.DTO;
using AjaxPro;
using Ufida.T.EAP.Net;

namespace Ufida.T.SM.UIP
{
    [ClientObject("Ufida.T.SM.Client.MultiCompany")]
    public class MultiCompanyController
        : ReadonlyListController<IEntityService<Domains.DTO>, Domains.DTO>
    {
        bool isAdmin = false;

        /// <summary>
        /// 获取账套服务
        /// </summary>
        private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount Account = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.IAccount>();

        private Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo aInfo = ServiceFactory.getService<Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo>();

        private Ufida.T.EAP.Account.Interface.IBack back = ServiceFactory.getService<Ufida.T.EAP.Account.Interface.IBack>();

        /// <summary>
        /// 用户Service
        /// </summary>
        private IUserService user = ServiceFactory.getService<IUserService>();


        /// <summary>
        /// 日志对象
        /// </summary>
        ILog log = LogManager.GetLogger(typeof(MultiCompanyController));


        #region Template 必要属性

        private static string DBName = null;
        private static string BackPathReturn;
        private static string BackFileName;

        protected override string PageTitle
        {
            get
            {
                return ResourceHelper.GetResourceValue("Account", "Account1188");
            }
        }

        /// <summary>
        /// 菜单显示名称
        /// </summary>
        public override string MenuTitle
        {
            get
            {
                return this.PageTitle;
            }
        }

        /// <summary>
        /// 页面提示容器
        /// </summary>
        PlaceHolder tipContainer;

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);
            // The dictionary indexer throws if no control is registered under "tips", and the
            // as-cast leaves tipContainer null if that control is not a PlaceHolder.
            tipContainer = viewControls["tips"] as PlaceHolder;
        }

        protected override void Init(ControllerContext context)
        {
            // For non-admin users the response is ended before base.Init runs, so the page is
            // never initialised for them.
            if (TPContext.Current.User.IsAdmin)
            {
                base.Init(context);
                // InitFunction casts UiFunction back to CustomItemUiFunction with as, so this
                // assignment must happen before the toolbar is built, or that cast yields null.
                UiFunction = new CustomItemUiFunction();
                ClientContext = new Ufida.T.BAP.Web.Base.ClientContext.NonClientContext();
            }
            else
            {
                this.Response.End();
            }
        }

        static bool? _enableTenant = null;

        private bool EnableTenant
        {
            get
            {
                // The setting is read once and cached in a static field shared by every instance
                // in the process. Only the exact string "true" enables it, so "True" or a missing
                // key both give false.
                if (!_enableTenant.HasValue)
                {
                    _enableTenant = System.Web.Configuration.WebConfigurationManager.AppSettings["EnableTenant"] == "true";
                }
                return _enableTenant.Value;
            }
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/MultiCompany/js/MultiCompany.js");
            string[] moduleNames = new string[] { "Account" };
            // Registers the "Account" resource module so the client script can read the same
            // localized texts used for the grid and toolbar.
            ResourceHelper_RWS.RegisterJSResource(this.View, moduleNames);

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

        #endregion

        #region 重写父类Action事件

        /// <summary>
        /// 初始化工具栏按钮
        /// </summary>
        protected override void InitFunction()
        {
            // Relies on Init having assigned a CustomItemUiFunction; any other type makes function
            // null and the AddItem calls throw.
            CustomItemUiFunction function = this.UiFunction as CustomItemUiFunction;

            // GetGlobalResourceObject returns null for a missing resource key, so ToString would
            // throw here if the Account resource lacks the entry.
            function.AddItem(new ToolbarItemInfo() { UID = 1, Id = "Setting", Enable = true, Visible = true, HasEvent = true, Text = this.GetGlobalResourceObject("Account", "Account1481").ToString() }); //多账套设置

            function.AddItem(new ToolbarItemInfo() { UID = 2, Id = "Exit", Enable = true, Visible = true, HasEvent = true, Text = this.GetGlobalResourceObject("Account", "Account1272").ToString() }); //退出
        }

        #endregion

        #region Grid
        protected override void InitGrid()
        {
            this.Grid.RowHeaderVisible = true;
            this.Grid.ColumnSizeable = true;
            // Sorting is enabled on the grid, but every AddGridColumn overload turns it off on the
            // column itself.
            this.Grid.AllowSorting = true;
            // These strings name client-side handler functions, not server methods.
            this.Grid.AfterLoadGrid = "AfterGridLoad";//表格加载完成后
            this.Grid.OnRowClicked = "OnRowSelected";

            //账套编号
            this.AddGridColumn("accountnum", this.GetGlobalResourceObject("Account", "Account1258").ToString());

            //账套名称
            this.AddGridColumn("cacc_name", this.GetGlobalResourceObject("Account", "Account1259").ToString(), Unit.Parse("312"), true);

            //版本
            //云平台不显示
            bool ifvis = true;
            // In a cloud deployment the version column is still added, so its value stays in each
            // row, but it is hidden.
            if (ServerConstants.GetDeploymentType() == TPDeployment.DeploymentType.Cloud)
            {
                ifvis = false;
            }
            this.AddGridColumn("versionno", this.GetGlobalResourceObject("Account", "Account1068").ToString(), Unit.Parse("128"), ifvis);
            //账套管理员
            this.AddGridColumn("cacc_mastername", this.GetGlobalResourceObject("Account", "Account1276").ToString(), Unit.Parse("180"), true);
            //多账套管理列
            this.AddGridColumn("multicompany", this.GetGlobalResourceObject("Account", "Account1480").ToString(), Unit.Parse("500"), true);


            //服务端处理所需的隐藏字段
            //账套日期
            this.AddGridColumn("period", this.GetGlobalResourceObject("Account", "Account1192").ToString(), false);
            //账套号
            this.AddGridColumn("cacc_num", this.GetGlobalResourceObject("Account", "Account1258").ToString(), false); //账套编号
            //账套年份
            this.AddGridColumn("iyear", this.GetGlobalResourceObject("Account", "Account1277").ToString(), false);

            //账套ID
            this.AddGridColumn("id", this.GetGlobalResourceObject("Account", "Account1278").ToString(), false);

            // Hidden column keys must equal the lowercased column names produced in FindPage, or
            // those cells come back empty.
            this.AddGridColumn("dsname", "DsName", false);

            this.AddGridColumn("isuninstall", "IsUninstall", false);

            this.AddGridColumn("version", "Version", false);

            // Filled per row in FindPage from GetIsUpgrade.
            this.AddGridColumn("isupdate", "IsUpdate", false); //账套1--4升级 或者回退判断
        }

        /// <summary>
        /// 增加不排序网格列
        /// </summary>
        /// <param name="key">值</param>
        /// <param name="value">标题</param>
        private void AddGridColumn(string key, string value)
        {
            // All three overloads switch per-column sorting off; this one leaves visibility and
            // width at the TongColumn defaults.
            TongColumn column = new TongColumn(key, value);
            column.AllowSorting = false;
            this.Grid.Columns.Add(column);
        }
        /// <summary>
        /// 增加不排序网格列
        /// </summary>
        /// <param name="key">值</param>
        /// <param name="value">标题</param>
        private void AddGridColumn(string key, string value, bool visible)
        {
            TongColumn column = new TongColumn(key, value);
            column.Visible = visible;
            column.AllowSorting = false;

            this.Grid.Columns.Add(column);
        }

        /// <summary>
        /// 增加不排序网格列
        /// </summary>
        /// <param name="key">值</param>
        /// <param name="value">标题</param>
        private void AddGridColumn(string key, string value, Unit width, bool visible)
        {
            TongColumn column = new TongColumn(key, value);
            column.Visible = visible;
            column.Width = width;
            column.AllowSorting = false;

            this.Grid.Columns.Add(column);
        }

        /// <summary>
        /// Left empty; the grid's client hooks are assigned in InitGrid instead.
        /// </summary>
        protected override void RegisterClientEvent()
        {

        }

        /// <summary>
        /// 设置页面包含行数
        /// </summary>
        public override void SetPageSize()
        {
        }

        #endregion

        protected override void InitCulture()
        {
        }

        protected override void InitColumnSet()
        {
        }

        #region Ajax Action

        /// <summary>
        /// 保存账套
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void SaveAction(AjaxActionContext data)
        {

        }

        /// <summary>
        /// 加载账套
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            // Both arguments are empty, and FindPage ignores them anyway.
            data.ResponseData.Data = this.FindPage(String.Empty, String.Empty);
            this.IsKeepExecuting = false;
        }

        /// <summary>
        /// Ignores selectedFields and whereOql and always returns the tenant's full account list,
        /// filtered only by deployment type and card number.
        /// </summary>
        public override UFTable FindPage(String selectedFields, String whereOql)
        {
            string versionType = Convert.ToString(base.UserInfo.VersionType);
            string tenantID = base.UserInfo.TenantId;
            TPDeployment.DeploymentType type = ServerConstants.GetDeploymentType();
            DataTable dt = Account.GetTenantVersionAllAccount(tenantID, versionType, true).DataTable;//新建租户可以运行多账套修改

            // When the service returns no table, a UFTable wrapping null is returned.
            if (dt != null)
            {
                // Lowercasing lets the row lookups below, such as "id" and "cacc_num", and the
                // grid column keys match whatever casing the service returns.
                foreach (DataColumn item in dt.Columns)
                {
                    //数据行getdata变小写
                    item.ColumnName = item.ColumnName?.ToLower();
                }

                // The derived columns are added before the loop so each row can be filled in
                // place.
                dt.Columns.Add(new DataColumn("accountnum", typeof(System.String)));
                dt.Columns.Add("isupdate", typeof(System.Boolean));
                dt.Columns.Add("multicompany", typeof(System.String));


                //账套ID列表
                var accIdList = new List<string>();
                
                DataTable accDataTable = null;

                // 卡号存在，则按卡号搜索
                if (!string.IsNullOrEmpty(base.UserInfo.CardNo))
                {
                    accIdList = Account.GetAccountIdListByCardNo(base.UserInfo.CardNo);
                    accDataTable = Account.GetAllMultiCompany(base.UserInfo.CardNo).DataTable;
                }
                else
                {
                    accDataTable = Account.GetAllMultiCompany().DataTable;
                }

                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    if (type == TPDeployment.DeploymentType.Cloud && !accIdList.Contains(dt.Rows[i]["id"].ToString()))
                    {
                        // For rows not in the Added state, Delete only marks the row, so
                        // Rows.Count and index i stay stable. The continue is needed because
                        // reading a deleted row's values throws. AcceptChanges below removes the
                        // marked rows.
                        dt.Rows[i].Delete();
                        continue;
                    }

                    string val = dt.Rows[i]["cacc_num"].ToString();
                    // Pads to six digits, e.g. "12" becomes "000012"; values already six or more
                    // characters long are unchanged.
                    dt.Rows[i]["accountnum"] = val.PadLeft(6, '0');
                    // Convert.ToString turns DBNull into an empty string, so GetIsUpgrade never
                    // receives null here.
                    dt.Rows[i]["isupdate"] = GetIsUpgrade(Convert.ToString(dt.Rows[i]["version"]), Convert.ToString(dt.Rows[i]["versionno"]));//判断账套是否需要升级或者回退


                    // 简化多账套查询
                    if (accDataTable != null)
                    {
                        // Finds link rows whose parentaccid equals this account's id; only the
                        // first match supplies the multicompany text.
                        DataRow[] drs = accDataTable.Select("parentaccid='" + dt.Rows[i]["id"].ToString() + "'");
                        if (drs.Length > 0)
                        {
                            string v = drs[0]["multicompany"].ToString();
                            dt.Rows[i]["multicompany"] = v;
                        }
                    }
                }

                // Commits the deletions and the filled columns, so the returned table has no
                // pending changes.
                dt.AcceptChanges();
            }

            UFTable table = new UFTable();
            table.DataTable = dt;
            return table;
        }

        /// <summary>
        /// Returns true when the account's version flag differs from the product flag, or its
        /// version number differs from the installed patch version; both comparisons ignore case.
        /// For example, with the same flag, "12.0" against an installed "12.1" gives true. Build
        /// info is fetched on every call, which means once per row.
        /// </summary>
        private bool GetIsUpgrade(string ver, string verNo)
        {
            IBuildInfo ibi = ServiceFactory.getService<IBuildInfo>();
            PatchBuildInfo pbi = ibi.GetPatchBuildInfo();
            string cer = ibi.GetProductBuildInfo().ProductFlag;
            // 现有版本  cve5  cve4  ....
            string curverno = pbi.PatchVersion;
            ver = ver.ToLower();
            if (string.Compare(ver, cer, StringComparison.OrdinalIgnoreCase) != 0)//不相同  返回true
            { return true; }
            if (string.Compare(curverno, verNo, StringComparison.OrdinalIgnoreCase) != 0)
            {
                return true;
            }
            return false;
        }
        #endregion

        public override IEntityService<Domains.DTO> EntityService
        {
            get
            {
                return null;
            }
        }

        protected override void SetState()
        {
        }

        private UserInfo GetUserInfo()
        {
            return TPContext.Current.User as UserInfo;
        }

        #region Ajax 方法
        /// <summary>
        /// 2012.9.7  确认该账套是否被占用
        /// 交换账套时检查目标账套是否被占用 主要用于一体机操作
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public String CheckMutex(String url, String accNum, String functionTag)
        {
            // Returns an empty string on success and otherwise the error text, so no exception
            // reaches the client. The MutexException handler must stay before the general
            // Exception handler so that its MutexMessage is used.
            IMutex imutex = ServiceFactory.getService<IMutex>();
            try
            {
                // Only for function tag "SYS0104" is the user's function checked before
                // registering.
                if (functionTag == "SYS0104")
                {
                    //null  不返回任何异常  异常抛出后返回文字 并把账套解锁
                    imutex.CheckUserFunction(accNum);
                }
                imutex.RegisterFunction(url, accNum, functionTag);
            }
            catch (MutexException me)
            {
                return me.MutexMessage;

            }

            catch (Exception e)
            {
                return e.Message;

            }
            return String.Empty;

        }
        /// <summary>
        /// 2012.11.20  确认该账套是否被占用加删除功能
        /// 交换账套时检查目标账套是否被占用 主要用于一体机操作
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public String CheckMutexDelete(String url, String accNum, String functionTag,string dsName)
        {
            // Same flow as CheckMutex, but the lock is registered through RegisterMutex with the
            // account's data source name.
            IMutex imutex = ServiceFactory.getService<IMutex>();
            try
            {
                if (functionTag == "SYS0104")
                {
                    //null  不返回任何异常  异常抛出后返回文字 并把账套解锁
                    imutex.CheckUserFunction(accNum);
                }
                imutex.RegisterMutex(url, accNum, functionTag, dsName);
            }
            catch (MutexException me)
            {
                return me.MutexMessage;
            }
            catch (Exception e)
            {
                return e.Message;

            }
            return String.Empty;

        }
        /// <summary>
        /// 2012.9.7  当前账套释放 交换账套操作完成
        /// 2012.9.15  注销调用前台方法 当前账套释放 交换账套操作完成 
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public void LogOutFunction(String url, String accNum, String functionTag)
        {
            IMutex imutex = ServiceFactory.getService<IMutex>();
            // Returns nothing, so the client gets no signal if the service is missing; exceptions
            // thrown by LogoutFunction propagate.
            if (imutex != null)
            {
                imutex.LogoutFunction(url, accNum, functionTag);
            }
        }

        [AjaxMethod]
        public bool GetIsUpdate(string isUninstall, string ver, string verNo)
        {
            // The result is true when the account is marked uninstalled and its version differs
            // from the setup version, or when the versions match but verNo differs from the
            // database server version. For example, isUninstall "True", ver "A" and setup version
            // "B" give true. Both comparisons are case-sensitive.
            string curVerNo = Account.GetDBServerVersion();
            string curver = Ufida.T.EAP.Login.AccountManager.GetSetupVersion().ToString();
            bool uninstall = false;
            try
            {
                // Convert.ToBoolean accepts "true" or "false" in any case and returns false for
                // null. Other text throws, is logged, and leaves uninstall false.
                uninstall = Convert.ToBoolean(isUninstall);

            }
            catch (Exception e)
            {
                LogManager.GetLogger(typeof(MultiCompanyController)).Error(e.Message);
            }
            return (uninstall && string.Compare(ver, curver, false) != 0) || (string.Compare(ver, curver, false) == 0 && verNo != curVerNo);
        }
        [AjaxMethod]
        public string GetCurrentVersion()
        {
            try
            {
                // On failure the exception message is returned in place of the version name, so
                // the client receives a string either way.
                VersionTypeEnum verType = Ufida.T.EAP.Aop.ServiceFactory.getService<IBuildInfo>().GetProductBuildInfo().VersionType;
                return verType.ToString();
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }
        [AjaxMethod]
        public bool CheckAccountCount()
        {
            IAccountService accsvr = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountService>();
            // Passes through the account service's IsAccountExcessive result.
            return accsvr.IsAccountExcessive(false);
        }

        #endregion
    }
}
