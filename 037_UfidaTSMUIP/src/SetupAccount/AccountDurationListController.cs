/*
 * Shows a tree of accounting years beside a grid of that year's periods, and decides whether the
 * Edit and Delete buttons are enabled. The tree's root lists one leaf per year from GetYears.
 * Picking a year through AjaxClickEvent or LoadDataAction rebuilds the grid rows from
 * GetPeriodInfoList. The selected year is kept in currentYear and its periods in
 * currentPeriodList, which GetData(int) must fill before the edit and delete checks read them.
 * IsAllowDelete decides both the Delete button state and whether Delete runs. It refuses when
 * periods were carried forward, a matching online session's login falls in that year or later,
 * function references exist, any period is disabled or terminally closed, or the next year exists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.WebController;
using Ufida.T.SM.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.UIP.Common;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.SM.UIP.SetupAccount
{
    [ClientObject("Ufida.T.SM.Client.AccountDurationList")]
    public class AccountDurationListController : ReadonlyListController<IEntityService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>, ITree
    {
        private IPeriodService AP = ServiceFactory.getService<IPeriodService>();
        private IFunctionEnable functionEnableService = ServiceFactory.getService<IFunctionEnable>();
        private IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
        /// <summary>
        /// Year last chosen on the client; it stays 0 until a request supplies one, and GetData(0)
        /// returns null.
        /// </summary>
        private int currentYear;
        /// <summary>
        /// Filled only by GetData(int) with a nonzero year, so it holds the periods of the last
        /// year loaded by that method.
        /// </summary>
        private IList<PeriodDTO> currentPeriodList;

        /// <summary>
        /// The field list and filter are ignored; passing 0 makes GetData return null, so the grid
        /// has no rows until a year is picked.
        /// </summary>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {

            return GetData(0);
        }

        protected override int TreeSideWidth
        {
            get
            {
                return 150;
            }
        }

        protected override Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit GridHeight
        {
            get
            {
                return Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Parse("300");
            }
        }

        /// <summary>
        /// No entity service is used; the period rows are built in GetData(int) instead.
        /// </summary>
        public override IEntityService<Ufida.T.EAP.Domains.DTO> EntityService
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Year is optional here: if it is missing or null, currentYear keeps its previous value in
        /// this instance, which is 0 at first.
        /// </summary>
        public ResponseData AjaxClickEvent(Dictionary<String, object> data)
        {

            if (data.ContainsKey("Year") && data["Year"] != null)
            {
                currentYear = Convert.ToInt32(data["Year"].ToString());
            }

            // GetData runs before the checks because it refreshes currentPeriodList; with year 0
            // it returns null and leaves the list unchanged.
            ResponseData responseData = new ResponseData()
            {
                Data = GetData(currentYear)
            };

            bool canDelete = false;
            canDelete = IsAllowDelete(currentYear, currentPeriodList);
            // The client reads the CanDelete and CanEdit flags from Infomation to set its own
            // buttons.
            responseData.Infomation["CanDelete"] = canDelete;

            bool canEdit = false;
            canEdit = IsAllowEdit(currentYear, currentPeriodList);
            responseData.Infomation["CanEdit"] = canEdit;

            // Sets the server-side button states as well; this queries the year's periods again
            // instead of using the cached list.
            SetFunctionState(currentYear);

            return responseData;

        }

        /// <summary>
        /// Only the "root" node has children: one leaf per row of GetYears, with CurrentYear as
        /// both text and value (a row holding 2023 gives a node with text and value "2023"). Any
        /// other node value returns an empty list. The value must not be null, because ToString is
        /// called on it.
        /// </summary>
        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();
            if (value.ToString() == "root")
            {
                UFTable years = AP.GetYears();
                if (years != null && years.Count > 0)
                {
                    foreach (DataRow dr in years.DataTable.Rows)
                    {
                        TreeNodeInfo t = new TreeNodeInfo();
                        t.IsLeaf = true;
                        t.Text = dr["CurrentYear"].ToString();
                        t.Value = dr["CurrentYear"].ToString();
                        list.Add(t);
                    }
                }
            }
            return list;
        }

        public string RootName
        {
            get
            {
                return GetGlobalResourceObject("Account", "Account2027").ToString();
            }
        }

        public bool Visible
        {
            get
            {
                return true;
            }
        }

        public string AddUrl
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The node value is the year as text and is parsed with Convert.ToInt32, so non-numeric
        /// text throws. Deletion is checked again against a fresh period list, not
        /// currentPeriodList, and AjaxEnumService.Refresh runs only after a successful delete.
        /// </summary>
        public void Delete(object value, int level)
        {
            int year = Convert.ToInt32(value.ToString());
            if (!IsAllowDeletePeriod(year))
            {
                throw new Exception("当前期间已被使用，不能删除！");
            }
            AP.Delete(year);
            AjaxEnumService.Refresh();
        }

        public string FunctionCode
        {
            get
            {
                return string.Empty;
            }
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
        }

        /// <summary>
        /// On the first render currentYear is still 0, so the states reflect the periods that
        /// GetPeriodInfoList returns for year 0.
        /// </summary>
        protected override void SetState()
        {

            SetFunctionState(currentYear);
        }

        /// <summary>
        /// Always passes 0, so this and the export below return null; period rows reach the client
        /// only through the Ajax handlers.
        /// </summary>
        protected override UFTable GetGridData()
        {
            return GetData(0);
        }

        /// <summary>
        /// Unlike AjaxClickEvent, Year is read without a presence or null check, and only the grid
        /// data is returned, with no CanDelete or CanEdit flags.
        /// </summary>
        [AjaxActionAttribute]
        public void LoadDataAction(AjaxActionContext data)
        {
            currentYear = Convert.ToInt32(data.RequestData["Year"].ToString());

            data.ResponseData.Data = GetData(currentYear);
        }

        /// <summary>
        /// Builds one row per period: Caption is the period number as text, the dates are formatted
        /// by TPDateTime.ToString, and IsEnable is copied as a bool. A year whose list holds 12
        /// periods gives 12 rows; year 0 returns null before any query.
        /// </summary>
        private UFTable GetData(int year)
        {
            if (year == 0)
            {
                return null;
            }

            IList<PeriodDTO> PDS = AP.GetPeriodInfoList(year);
            currentPeriodList = PDS;
            
            System.Data.DataTable dt = new System.Data.DataTable();
            dt.Columns.Add("Caption", typeof(string));
            dt.Columns.Add("BeginDate", typeof(string));
            dt.Columns.Add("EndDate", typeof(string));
            dt.Columns.Add("IsEnable", typeof(bool));
            System.Data.DataRow dr;
            foreach (PeriodDTO pd in PDS)
            {
                dr = dt.NewRow();
                dr["Caption"] = pd.CurrentPeriod.ToString();
                dr["BeginDate"] = TPDateTime.ToString(pd.BeginDate);
                dr["EndDate"] = TPDateTime.ToString(pd.EndDate);
                dr["IsEnable"] = pd.IsEnable;
                dt.Rows.Add(dr);
            }
            return new UFTable() { DataTable = dt };
        }

        /// <summary>
        /// Hands the login's accountant year to the client object as the LoginYear parameter.
        /// </summary>
        protected override void SetRegisterClientObjectParam(Dictionary<string, string> param)
        {
            base.SetRegisterClientObjectParam(param);
            int year = BusinessContext.UserInfo.AccountantYear;
            param.Add("LoginYear", year.ToString());
        }

        /// <summary>
        /// The two headers show the values of GetEnableYear and GetEnablePeriod above the grid.
        /// </summary>
        protected override void LayoutControl()
        {
            AddHeader(GetGlobalResourceObject("Account", "Account2023").ToString(), AP.GetEnableYear().ToString());
            AddHeader(GetGlobalResourceObject("Account", "Account2024").ToString(), AP.GetEnablePeriod().ToString());
            Grid.IndentedStartIndex = 1;
        }

        [AjaxPro.AjaxMethodAttribute()]
        public string GetEnablePeriod()
        {
            return AP.GetEnablePeriod().ToString();
        }

        /// <summary>
        /// AfterGridLoad is a client callback, expected from the script added in ImportJsFile; row
        /// checkboxes are hidden because deletion goes through the year tree.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            Grid.AfterLoadGrid = "AfterGridLoad";
            Grid.ShowRowCheckBox = false;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("SM/SetupAccount/js/AccountDurationList.js");
        }

        protected override UFTable GetExportData(string selectFields, string whereOql)
        {
            return GetGridData();
        }

        /// <summary>
        /// After the base period-carry handling, Delete, Add and Edit are switched off together.
        /// </summary>
        public override void ProcessPeriodCarry()
        {
            //设定方法按钮控制权限
            base.ProcessPeriodCarry();
			UiFunction.SetFunction("Delete,Add,Edit", FunctionState.Lost);
        }

        /// <summary>
        /// Maps true to Available and false to Lost; it does nothing when UiFunction is null.
        /// </summary>
        private void SetFunctionState(string busName,bool isEnable) 
        {
            if (UiFunction != null) 
            {
                FunctionState state = isEnable ? FunctionState.Available : FunctionState.Lost;
                UiFunction.SetFunction(busName, state);
            }
        }

        /// <summary>
        /// Edit is only ever switched on here, when at least one period is enabled; otherwise its
        /// state is left unchanged. Delete is set both ways from IsAllowDelete.
        /// </summary>
        private void SetFunctionState(int currentYear) 
        {
            IList<PeriodDTO> PDS = AP.GetPeriodInfoList(currentYear);
            foreach (PeriodDTO pd in PDS) 
            {
                if (pd.IsEnable) 
                {
                    SetFunctionState("Edit", true);
                    break;
                }
            }

            SetFunctionState("Delete", IsAllowDelete(currentYear, PDS));

        }


        /// <summary>
        /// Returns false once any period has been carried forward; otherwise it returns true only
        /// if some period is enabled, so an empty list gives false.
        /// </summary>
        private bool IsAllowEdit(int currentYear, IList<PeriodDTO> PDS)
        {
            //已经执行月末结转过期间
            IAccount accountService = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
            IUser user = TPContext.Current.User;
            if (accountService.IsCarryPerioded(user.DataSource))
            {
                return false;
            }

            bool hasEnabledPeriod = false;
            foreach (PeriodDTO pd in PDS)
            {
                if (pd.IsEnable)
                {
                    hasEnabledPeriod = true;
                    break;
                }
            }
            return hasEnabledPeriod;
        }

        private bool IsAllowDeletePeriod(int currentYear)
        {
            IList<PeriodDTO> PDS = AP.GetPeriodInfoList(currentYear);
            return IsAllowDelete(currentYear, PDS);
        }

        /// <summary>
        /// The checks run in order and the first failure returns false; true comes back only when
        /// every check passes.
        /// </summary>
        private bool IsAllowDelete(int currentYear, IList<PeriodDTO> PDS) 
        {
            IAccount accountService = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
            IUser user = TPContext.Current.User;

            //已经执行月末结转过期间
            bool isCarryPerioded = accountService.IsCarryPerioded(user.DataSource);
            if (isCarryPerioded)
            {
                return false;
            }
            
            //存在现时的用户
            bool isUserOnline = false;
            if (!isCarryPerioded)
            {
                // Outside the online-service deployment, the online-user table is scanned for rows
                // with the current user's account name whose LoginTime maps to a period in a year
                // at or after the one being deleted. For example, such a session logged in on a
                // 2024 date blocks deleting 2023.
                if (Ufida.T.EAP.Aop.Server.ServerConstants.GetDeploymentType() != Ufida.T.EAP.DataStruct.Context.TPDeployment.DeploymentType.OnlineService)
                {
                    foreach (System.Data.DataRow dr in UserOnlineStatusHelp.GetAllUserOnlineInf().Rows)
                    {
                        if (dr["AccountName"].ToString() == user.Account && AP.GetPeriodInfo((DateTime)dr["LoginTime"]) != null && AP.GetPeriodInfo((DateTime)dr["LoginTime"]).CurrentYear >= currentYear)
                        {
                            isUserOnline = true;
                            break;
                        }
                    }
                }
                else
                {
                    // In the online-service deployment, each user matched by the isSystem=1 filter
                    // is looked up as an online user for the current account number. Users without
                    // a session are skipped, and the same year comparison on login time applies.
                    IUserService service = ServiceFactory.getService<IUserService>();
                    foreach (UserDTO u in service.FindList(" isSystem=1 ") as List<UserDTO>)
                    {
   
                        UserOnlineStatusInfo curUser = UserOnlineStatusHelp.GetCurrentOnlineUser(u.ID.ToString(), user.AccountNum);
                        if (curUser == null)
                        {
                            continue;
                        }

                        if (AP.GetPeriodInfo(((UserOnlineStatusInfo)curUser).LoginTime) != null)
                        {
                            if (AP.GetPeriodInfo(((UserOnlineStatusInfo)curUser).LoginTime).CurrentYear >= currentYear)
                            {
                                isUserOnline = true;
                                break;
                            }
                        }
                    }
                }
            }
            if (isUserOnline)
            {
                return false;
            }


            //非最后处理期间
            PeriodDTO lastYear = AP.GetFirstNoTerminalProcessedPeriod("all");
            // Deletion is refused when GetFirstNoTerminalProcessedPeriod reports year 0, or when
            // it reports the very year being deleted.
            if (lastYear.CurrentYear == 0 || lastYear.CurrentYear == currentYear)
            {
                return false;
            }

            
            //功能启用
            if (functionEnableService.HasFunctionRef(currentYear))
            {
                return false;
            }


            // Each period must be enabled and neither business nor financial terminal closing may
            // be set; an empty list passes this loop.
            foreach (PeriodDTO p in PDS)
            {
                if (!p.IsEnable || p.IsBizTerminalClosing || p.IsFITerminalClosing)
                {
                    return false;
                }
            }

            // If the following year exists, deletion is refused. For example, 2023 cannot be
            // deleted while 2024 is set up, so only the latest year can be removed.
            if (AP.IsExistAccountingYear(currentYear + 1))
            {
                return false;
            }
            return true;
        }
    }
}
