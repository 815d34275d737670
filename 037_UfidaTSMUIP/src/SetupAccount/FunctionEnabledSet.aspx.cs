/*
 * Runs a grid page where the user switches account functions on or off and picks the accounting
 * period each one starts in. Init sets the page context, InitView fills CurrPeriod, and InitGrid
 * and InitColumnSet build the editable columns. RegisterClientEvent then writes script variables
 * that read CurrPeriod and wires the period combo. FindPage builds one row per visible function
 * from the function-enable service, filtered by product line, edition and account options. Ajax
 * methods serve period lists, function metadata as hand-built JSON, purchase checks and period
 * checks. SaveAction registers the page with a mutex service, writes the changed rows, and
 * releases the registration when nothing was saved or a purchase check failed.
 */
using AjaxPro;
using Lanmeria.EAP.TSystem.SystemFunctionTool.Common;
using Lanmeria.EAP.TSystem.Web.UI;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web.Script.Serialization;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.ClientContext;
using Ufida.T.BAP.Web.Base.DTO;
using Ufida.T.BAP.Web.Base.Message.BOMessage;
using Ufida.T.BAP.Web.Base.ReadonlyList;
using Ufida.T.BAP.Web.Base.TextBoxAutoCompleteList;
using Ufida.T.BAP.Web.ExceptionHandler;
using Ufida.T.BAP.Web.PermissionPage;
using Ufida.T.BAP.Web.Util;
using Ufida.T.CodingRules.Framework;
using Ufida.T.CodingRules.ProxyFrame;
using Ufida.T.CodingRules.UserDefinedImplement.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Server;
using Ufida.T.EAP.ContextUtility;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.NetJoin.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.DTO.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.RedisTool.Interface;
using Ufida.T.EAP.TPTask.DTO;
using Ufida.T.EAP.TPTask.Interface;
using Ufida.T.EAP.Voucher.DTO;
using Ufida.T.EAP.Voucher.Interface;
using Ufida.T.EAP.Voucher.WebController;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AuxAccounting.DTO;
using Ufida.T.SM.AuxAccounting.Interface;
using Ufida.T.SM.FunctionEnable.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.SM.Login.DTO;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.MneAccountType.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.Upgrade.Interface;
using Ufida.T.UIP_RWS;

namespace Ufida.T.SM.UIP.SetupAccount
{
    /// <summary>
    /// Controller for the function-enable grid. EntityService returns null, so rows never come from
    /// a base entity query: FindPage builds them itself, and both FindPage and the Ajax methods
    /// call the services held in the fields below.
    /// </summary>
    [ClientObject("Ufida.T.SM.Client.FunctionEnabledSet")]
    public class FunctionEnabledSetController : ReadonlyListController<IEntityService<Ufida.T.EAP.Domains.DTO>, Ufida.T.EAP.Domains.DTO>
    {
        /// <summary>
        /// 菜单编码
        /// </summary>
        public string MenuCode = "SYS0400";

        /// <summary>
        /// 请求标识
        /// </summary>
        public string RequestUrl = "CommonPage/SetupAccount/FunctionEnabledSet.aspx#540:450";

        #region 服务

        /// <summary>
        /// Fetched once when the controller is created. It supplies the function metadata list
        /// (FindFunctionSetList), the per-account function rows (FindList), validation and the
        /// final UpdateFunctions call.
        /// </summary>
        FunctionEnableSetting.Interface.IFunctionEnable functionEnableService = Ufida.T.EAP.Aop.ServiceFactory.getService<FunctionEnableSetting.Interface.IFunctionEnable>();
        /// <summary>
        /// Period service used for the login period, the period lists shown in the combo, lookups
        /// by ID and the latest closed periods in PeriodValidate.
        /// </summary>
        PeriodSetting.Interface.IPeriodService periodServiceService = Ufida.T.EAP.Aop.ServiceFactory.getService<PeriodSetting.Interface.IPeriodService>();
        #endregion


        #region 控件变量
        /// <summary>
        /// 控件
        /// </summary>
        private DropDownComboList dropDownPanel;
       
        /// <summary>
        /// Set in CollectControls only when the view has a control named ButtonNext of this type.
        /// InitGrid and RegisterClientEvent use it without a null check, so the view must supply
        /// it.
        /// </summary>
        private Lanmeria.EAP.TSystem.Web.UI.WebControls.Button btnNext;
        /// <summary>
        /// Bound from ButtonCancel in CollectControls. It must be present for the same reason as
        /// btnNext.
        /// </summary>
        private Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton btnCancle;
      
        #endregion

        //默认的启用期间
        PeriodDTO CurrPeriod = null;

        #region 加载控件

        /// <summary>
        /// 加载控件列表
        /// </summary>
        /// <param name="viewControls">控件列表</param>
        protected override void CollectControls(Dictionary<string, Lanmeria.EAP.TSystem.Web.UI.Control> viewControls)
        {
            // The base collection runs first so base controls, such as the Grid used later, are
            // bound before this page picks out its own buttons and dropdown.
            base.CollectControls(viewControls);
            // Each control is looked up by its view ID. The `as` cast leaves the field null when
            // the control exists but has a different type.
            if (viewControls.ContainsKey("ButtonNext"))
            {
                this.btnNext = viewControls["ButtonNext"] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Button;
            }
            if (viewControls.ContainsKey("ButtonCancel"))
            {
                this.btnCancle = viewControls["ButtonCancel"] as Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton;
            }
          
            if (viewControls.ContainsKey("DropDownPanel"))
            {
                // The dropdown panel is renamed in RegisterClientEvent. It must be found here, or
                // that step fails.
                this.dropDownPanel = viewControls["DropDownPanel"] as DropDownComboList;
            }

           
        }



        /// <summary>
        /// Read-only access to the dropdown panel bound in CollectControls.
        /// </summary>
        public DropDownComboList DropDownPanel
        {
            get
            {
                return this.dropDownPanel;
            }
        }

       
        /// <summary>
        /// Exposes the Next button. Its caption is set in InitGrid and its click script in
        /// RegisterClientEvent.
        /// </summary>
        public Lanmeria.EAP.TSystem.Web.UI.WebControls.Button BtnNext
        {
            get
            {
                return this.btnNext;
            }
        }
        public Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton BtnCancle
        {
            get
            {
                return this.btnCancle;
            }
        }

        /// <summary>
        /// 功能集合
        /// </summary>
        public IList<FunctionSet> FunctionSetList { set; get; }
       #endregion

        /// <summary>
        /// 加载js等
        /// </summary>
        protected override void ImportJsFile()
        {
            // Keeps the base script files and adds the page's own script, which defines the client
            // functions this controller names by string (loadOperationPeriod, ComboClicked,
            // OnValueChanged, CancelButton).
            base.ImportJsFile();
            //自定义的script的js文件
            this.AddJsFile("SM/SetupAccount/js/FunctionEnabledSet.js");
        }

        /// <summary>
        /// 把客户端的事件写成js，实现界面效果
        /// 这个方法里边，只实现那种 通过js来增加Attribute等可以通过js来代替的功能
        /// 事件只能绑定服务器端的方法
        /// </summary>
        protected override void RegisterClientEvent()
        {
            // CurrPeriod must already be set by initCurrentPeriod in InitView. Its ID is written
            // as a quoted global script string.
            base.RegisterClientEvent();
            JsRender.Add("var CurrPeriodID='" + this.CurrPeriod.ID + "';");

            // The service result is a bool. ToString().ToLower() turns True into true, so the
            // emitted line is a valid script boolean literal.
            var service = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccount>();
            JsRender.Add("var IsCarryPerioded=" + (service.IsCarryPerioded(UserInfo.DataSource)).ToString().ToLower() + ";");
           
            // The shared dropdown panel takes the default ID defined by RefComboBox.
            this.DropDownPanel.ID = RefComboBox.DefaultDropDownComboListID;//控件默认ID
            // Only the column whose ID is DropDownListPeriodID, added in InitColumnSet, becomes an
            // editable drop-down combo. It uses the OperationPeriod enum, loads its items through
            // the client function loadOperationPeriod before data load, calls ComboClicked on
            // change and loads data automatically.
            foreach (TongColumn col in this.Grid.Columns)
            {
                if (col.IDColumn == "DropDownListPeriodID")
                {
                     (col as RefComboColumn).DropDownStyle = EnumDropDownStyle.DropDown;
                     (col as RefComboColumn).ColumnType = "RefComboBox";
                     (col as RefComboColumn).EnumName = "OperationPeriod";
                     ((col as RefComboColumn).ControlEditor as RefComboBox).Attributes["BeforeDataLoad"] = "loadOperationPeriod";
                     (col as RefComboColumn).OnRefChanged = "ComboClicked";
                     (col as RefComboColumn).AutoLoadData = true;
                }
            }

            // Cell edits in the grid are reported to the client function OnValueChanged.
            this.Grid.OnValueChange = "OnValueChanged";
            // Cancel runs the client CancelButton function. Next posts the 'Save' server action,
            // and the click result is the value ServerExecute returns.
            BtnCancle.Attributes.Add("onclick", "CancelButton()");
            btnNext.Attributes.Add("onclick", "return $T.ServerExecute('Save');");
        }

        protected override void Init(ControllerContext context)
        {
            base.Init(context);
            // Replaces the base UI function and client context with page-specific ones after base
            // initialization, so the base defaults are overwritten rather than kept.
            this.UiFunction = new CustomItemUiFunction();
            this.ClientContext = new NonClientContext();

            this.ColumnSetName = string.Empty;
        }

        protected override void InitView(Ufida.T.BAP.Web.Base.TongPage view)
        {
            base.InitView(view);

            // Loads the current period during view setup, before RegisterClientEvent reads
            // CurrPeriod.ID.
            initCurrentPeriod();
        }

        protected override void InitGrid()
        {
            base.InitGrid();
            // The grid is editable and shows no row checkboxes. Selection is made through the
            // IsApply checkbox column instead.
            this.Grid.ShowRowCheckBox = false;
            this.Grid.ReadOnly = false;
            // Button captions come from resource keys. Both buttons are then forced visible.
            btnNext.Text = ResourceHelper.GetResourceValue("Account", "Account1293");
            BtnCancle.Value = ResourceHelper.GetResourceValue("Common", "CommonCancel");
          
            BtnCancle.Visible = true;
            btnNext.Visible = true;
        }

        protected override Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit GridHeight
        {
            get
            {
                // The grid height is fixed at 423 pixels and does not depend on the row count.
                return Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit.Pixel(423);
            }
        }

        protected override void InitColumnSet()
        {
            // Each ColumnName must match a DataTable column built in FindPage. Caption, IsApply
            // and the period combo are visible; IsEnable, InfoID, PeriodID and Name are hidden
            // columns the client script reads. Caption is read-only with width 110.
            this.AddColumn<TextBoxColumn>("LabelCaption", "Caption", ResourceHelper.GetResourceValue("Account", "Account2018"), true, true, false, 110);
            // Uses the five-argument overload, so AllowEdit and Width keep the column type's
            // defaults.
            this.AddColumn<CheckBoxColumn>("CheckBoxIsApply", "IsApply", ResourceHelper.GetResourceValue("Account", "Account2019"), true, false);
            this.AddColumn<RefComboColumn>("DropDownListPeriodID", "DropDownListPeriodID", ResourceHelper.GetResourceValue("Account", "Account2020"), true, false, false, 110);
            this.AddColumn<TextBoxColumn>("HiddenFieldIsEnable", "IsEnable", string.Empty, false, false);
            this.AddColumn<TextBoxColumn>("HiddenFieldInfoID", "InfoID", string.Empty, false, false);
            this.AddColumn<TextBoxColumn>("HiddenFieldPeriodID", "PeriodID", string.Empty, false, false);
            this.AddColumn<TextBoxColumn>("HiddenFieldName", "Name", string.Empty, false, false);
        }

        /// <summary>
        /// Shorter overload. It sets read-only, ID, data column, header, visibility, no sorting and
        /// top-centre alignment, but leaves AllowEdit and Width unset.
        /// </summary>
        private void AddColumn<C>(string id, string columnName, string headerText, bool isVisibility, bool readOnly)
            where C : TongColumn, new()
        {
            TongColumn col = new C();
            col.ReadOnly = readOnly;
            col.IDColumn = id;
            col.ColumnName = columnName;
            col.HeaderText = headerText;
            col.Visible = isVisibility;
            col.AllowSorting = false;
            col.HorizontalAlign = Lanmeria.EAP.TSystem.Web.UI.WebControls.HorizontalAlign.Center;
            col.VerticalAlign = Smart.Web.UI.WebControls.VerticalAlign.Top;
            this.Grid.Columns.Add(col);
        }

        /// <summary>
        /// Full overload that also sets AllowEdit and Width. Width defaults to 90 when omitted, as
        /// for every call here that passes no width.
        /// </summary>
        private void AddColumn<C>(string id, string columnName, string headerText, bool isVisibility, bool readOnly, bool allowEdit, int width = 90)
        where C : TongColumn, new()
        {
            TongColumn col = new C();
            col.ReadOnly = readOnly;
            col.AllowEdit = allowEdit;
            col.AllowSorting = false;
            col.IDColumn = id;
            col.ColumnName = columnName;
            col.HeaderText = headerText;
            col.Visible = isVisibility;
            col.HorizontalAlign = Lanmeria.EAP.TSystem.Web.UI.WebControls.HorizontalAlign.Center;
            col.VerticalAlign = Smart.Web.UI.WebControls.VerticalAlign.Top;
            col.Width = width;
            this.Grid.Columns.Add(col);
        }
        #region 读取运行时的列表方法

        #region Action

        /// <summary>
        /// 读取列表数据
        /// </summary>
        /// <param name="data"></param>
        [AjaxAction]
        public void LoadDataAction(AjaxActionContext data)
        {
            // FindPage ignores both arguments, so empty strings fetch the whole function list.
            data.ResponseData.Data = this.FindPage(string.Empty, string.Empty);
            IsKeepExecuting = false;
        }

        #endregion

        /// <summary>
        /// 查找列表数据
        /// </summary>
        /// <param name="selectedFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            //功能集合
            FunctionSetList = this.functionEnableService.FindFunctionSetList();
            //获取场景列表数据
            IList<AccInformationDTO> functionSetList = this.functionEnableService.FindList();
            // Holds the rows named PS and CashBankMoneyFlow. If a name appears more than once, the
            // last match in the list is kept.
            AccInformationDTO ps = null;
            AccInformationDTO cashBankMoneyFlow = null;
            if (functionSetList != null && functionSetList.Count > 0)
            {
                foreach (var acc in functionSetList)
                {
                    if (acc.Name == "PS")
                    {
                        ps = acc;
                    }
                    else if (acc.Name == "CashBankMoneyFlow")
                    {
                        cashBankMoneyFlow = acc;
                    }
                }
            }

            // When PS is enabled but CashBankMoneyFlow is not, PS is shown as not enabled. This
            // only changes the in-memory DTO used for this call.
            if (ps != null && cashBankMoneyFlow != null)
            {
                if (ps.IsEnable && !cashBankMoneyFlow.IsEnable)
                {
                    ps.IsEnable = cashBankMoneyFlow.IsEnable;
                }
            }

            //构造列表所需的DATATABLE
            DataTable dataTable = new DataTable();
            // Every column holds strings except IsEnable and IsApply, which are booleans.
            // EnablePeriodStartDate is never bound to a grid column.
            dataTable.Columns.Add("InfoID");
            dataTable.Columns.Add("Name");
            dataTable.Columns.Add("Caption");
            dataTable.Columns.Add("IsEnable", typeof(Boolean));
            dataTable.Columns.Add("IsApply", typeof(Boolean));
            dataTable.Columns.Add("PeriodID");
            dataTable.Columns.Add("DropDownListPeriodID");
            //启用期间开始日期应该隐藏
            dataTable.Columns.Add("EnablePeriodStartDate");

            // The login date picks the current period. Its label is the year, a dot, and the
            // period number padded to two digits, so period 3 gives year.03.
            var user = TPContext.Current.User;
            var period = periodServiceService.GetPeriodInfo(user.LoginDate);
            EnumItem currentPeriod = new EnumItem();
            currentPeriod.Name = period.CurrentYear + "." + period.CurrentPeriod.ToString().PadLeft(2, '0');
            currentPeriod.Id = period.ID.ToString();
          
            if (functionSetList != null)
            {
                // These values are computed once before the loop and then used to hide or skip
                // items.
                var ServerType = ServerConstants.GetProductlineType();
           
                var islogin = Ufida.T.EAP.Aop.ServiceFactory.getService<ILogin>();
                islogin.CheckBuyModel("AIMarketing");
                // True when any account row named NewRetail has Value "1", meaning chain retail is
                // applied.
                var ishasBuyBranchRetail = functionSetList.ToList().Any(m => m.Name == "NewRetail" && m.Value == "1");
                var systemForTM = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(@"isShowBCRetail");
                // The option counts as on only when it exists and its Value is "1". A missing
                // option reads as off.
                bool isShowBCRetail = systemForTM?.Value == "1" ? true : false;
                var isDalrevikType = ServiceFactory.getService<IAccountService>().IsDalrevikType("");
                // For each function row: AIMarketing is hidden on the KSserver and SF product
                // lines. NewRetail is hidden when isShowBCRetail is on and it is not applied. When
                // IsDalrevikType is true, rows named Retail, Member or NewRetail fall into the
                // empty branch and produce no grid row at all.
                foreach (var functionSet in functionSetList)
                {
                    // On these two product lines AIMarketing is hidden, so the IsVisible check
                    // below drops it.
                    if ((functionSet.Name == "AIMarketing" )
                           && (ServerType == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.KSserver
                        || ServerType == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.SF))
                    {
                        functionSet.IsVisible = false;
                    }
                      //由于网单隐藏连锁零售，导致在显示迭代的网单无法启用台账门店加工
                    if (isShowBCRetail && functionSet.Name == "NewRetail" && !ishasBuyBranchRetail )
                    {
                        functionSet.IsVisible = false;
                    }
                    //定制不需要去掉店铺通的权限
                    if (isDalrevikType && (functionSet.Name == "Retail"
                        || functionSet.Name == "Member" || functionSet.Name == "NewRetail"))
                    {
                    }
                    else
                    {
                        //电子版没有进销存解决方案和移动仓管和跑店
                        if(ServerConstants.GetEditionType() == Ufida.T.EAP.DataStruct.Context.SpecialEditionType.DigtalEdition)
                        {
                                // In the digital edition, rows whose name is StdIERP, PDA or
                                // CustomerManager are skipped. Only the dictionary keys are
                                // checked; the values are display labels.
                                if(new Dictionary<string, string>()
                                {
                                    {"StdIERP","普及进销存" },
                                    {"PDA","移动仓管"},
                                    {"CustomerManager","跑店管理" }
                                }.Keys.Contains(functionSet.Name))
                            {
                                continue;
                            }
                        }
                        // Only rows still visible after the checks above get a grid row.
                        if (functionSet.IsVisible)
                        {
                            // An empty string means the function has no stored enable period yet,
                            // which selects the default-period branch below.
                            string enablePeriodID = functionSet.idEnablePeriod.ToString();
                            EnumItem[] validatePeriodArray = null;
                            // The metadata entry is matched on InfoID, ignoring case, and the
                            // first match wins. Its PeriodStatusValidate decides which periods
                            // GetAllFunctionPeriod2 offers. If nothing matches, the array stays
                            // null.
                            foreach (var fun in this.FunctionSetList)
                            {
                                if (string.Compare(functionSet.InfoID, fun.accInfo.InfoID, true) == 0)
                                {
                                    validatePeriodArray = this.GetAllFunctionPeriod2(fun.PeriodStatusValidate, period.IYear.ToString());
                                    break;
                                }
                            }

                            EnumItem tmpDropDown = null;
                            // With no stored period, the current login period is used if it is in
                            // the valid list. Otherwise the first valid period is used. For
                            // example, with a valid list [P5, P6] and current P3, the row gets P5.
                            // With an empty list, PeriodID is P3 and no combo text is set.
                            if (enablePeriodID == string.Empty)
                            {
                                enablePeriodID = currentPeriod.Id;
                                //根据当前年份自动获取启用期间。
                                if (validatePeriodArray != null)
                                {
                                    foreach (var periodItem in validatePeriodArray)
                                    {
                                        if (enablePeriodID == periodItem.Id)
                                        {
                                            tmpDropDown = periodItem;
                                            break;
                                        }
                                    }
                                    if (tmpDropDown == null && validatePeriodArray.Length > 0)
                                    {
                                        enablePeriodID = validatePeriodArray[0].Id;
                                        tmpDropDown = validatePeriodArray[0];
                                    }
                                }
                            }
                            else
                            {
                                // With a stored period, the combo text is built from the stored
                                // year and month. Code receives that period's begin date, which
                                // fills EnablePeriodStartDate.
                                tmpDropDown = new EnumItem();
                                tmpDropDown.Id = enablePeriodID;
                                string enablePeriodMonth = functionSet.EnablePeriod.CurrentPeriod.ToString().PadLeft(2, '0');
                                tmpDropDown.Name = functionSet.EnablePeriod.CurrentYear.ToString() + "." + enablePeriodMonth;
                                PeriodDTO enableDTO = new PeriodDTO();
                                periodServiceService.GetPeriodInfo(functionSet.EnablePeriod.CurrentYear, Convert.ToInt32(enablePeriodMonth), ref enableDTO);
                                tmpDropDown.Code = enableDTO.BeginDate.ToString();
                            }
                            var dataRow = dataTable.NewRow();
                            dataRow["InfoID"] = functionSet.InfoID;
                            dataRow["Name"] = functionSet.Name;
                            dataRow["Caption"] = functionSet.Caption;
                            dataRow["IsEnable"] = functionSet.IsEnable;
                            dataRow["IsApply"] = functionSet.Value == "1" ? true : false;
                            // PeriodID keeps the stored ID when there is one. Otherwise it takes
                            // the default chosen above.
                            dataRow["PeriodID"] = functionSet.idEnablePeriod.ToString() == string.Empty ? enablePeriodID : functionSet.idEnablePeriod.ToString();
                            // When no period could be chosen, both display columns stay DBNull.
                            if (tmpDropDown != null)
                            {
                                dataRow["DropDownListPeriodID"] = tmpDropDown.Name;
                                dataRow["EnablePeriodStartDate"] = tmpDropDown.Code;
                            }
                            dataTable.Rows.Add(dataRow);
                        }
                    }
                }
            }
            // The table is returned wrapped in a UFTable. Ajax callers receive it through
            // LoadDataAction.
            return new UFTable() { DataTable = dataTable };
        }
        

        #endregion

        #region Atcion区

        /// <summary>
        /// 初始化当前期间
        /// </summary>
        private void initCurrentPeriod()
        {
            //获取当前会计年和会计月
            if (this.CurrPeriod == null)
            {
                // Runs only while CurrPeriod is null. It uses the login-date period, and falls
                // back to the first period not closed for "all" when that lookup throws or there
                // is no user.
                if (UserInfo != null)
                {
                    try
                    {
                        this.CurrPeriod = periodServiceService.GetPeriodInfo(this.UserInfo.LoginDate);
                    }
                    catch (Exception)
                    {
                        this.CurrPeriod = periodServiceService.GetFirstNoTerminalProcessedPeriod("all");
                    }
                }
                else
                {
                    this.CurrPeriod = this.periodServiceService.GetFirstNoTerminalProcessedPeriod("all");
                }
            }
        }

        /// <summary>
        /// Passes both arguments unchanged to the period service. Each period becomes an item with
        /// the label year.MM and the period ID. Code is not set, unlike in GetAllFunctionPeriod2.
        /// </summary>
        [AjaxMethod]
        public EnumItem[] GetAllFunctionPeriod(string HiddenFieldName, string pariodId)
        {
            IList<PeriodDTO> periodList = this.periodServiceService.GetAllFunctionPeriod(HiddenFieldName, pariodId);
            var enumArr = new List<EnumItem>(periodList.Count);
            foreach (PeriodDTO dto in periodList)
            {
                EnumItem dropDto = new EnumItem();
                dropDto.Name = dto.CurrentYear + "." + dto.CurrentPeriod.ToString().PadLeft(2, '0');
                dropDto.Id = dto.ID.ToString();
                enumArr.Add(dropDto);
            }
            return enumArr.ToArray();
        }

        /// <summary>
        /// 获取当前功能启用前的会计月份
        /// </summary>
        /// <param name="PeriodStatusValidate"></param>
        /// <param name="pariod"></param>
        /// <returns></returns>
        [AjaxMethod]
        public EnumItem[] GetAllFunctionPeriod2(string PeriodStatusValidate, string pariod)
        {
            var user = TPContext.Current.User;
            IList<PeriodDTO> periodList = new List<PeriodDTO>();
            // The mode "BizTerminal" (any case) reads the business period list. Every other value
            // reads the financial one.
            if (string.Compare(PeriodStatusValidate, "BizTerminal", true) == 0)
            {
                periodList = this.periodServiceService.GetAllFunctionPeriod("Biz", null);
            }
            else
            {
                periodList = this.periodServiceService.GetAllFunctionPeriod("FI", null);
            }
            var enumArr = new List<EnumItem>();
            foreach (PeriodDTO dto in periodList)
            {
                // A period in state 1 for the chosen mode clears everything gathered so far. Only
                // periods after the last state-1 period can be offered. For example, BizTerminal
                // states 1,0,2,1,0 (with financial state 0) leave only the fifth period.
                if (string.Compare(PeriodStatusValidate, "BizTerminal", true) == 0 && dto.BizTerminalState == 1
                    || string.Compare(PeriodStatusValidate, "FITerminal", true) == 0 && dto.FiTerminalState == 1)
                {
                    enumArr.Clear();
                }
                // BizTerminal keeps periods whose business state is 0 or 2 and whose financial
                // state is 0. FITerminal keeps financial state 0 or 2. A state-1 period matches
                // neither, so it is never added.
                if ((
                   string.Compare(PeriodStatusValidate, "BizTerminal", true) == 0 &&
                   (dto.BizTerminalState == 0 || dto.BizTerminalState == 2) && dto.FiTerminalState == 0)
                   ||
                   (string.Compare(PeriodStatusValidate, "FITerminal", true) == 0 &&
                   (dto.FiTerminalState == 0 || dto.FiTerminalState == 2))
                   )
                {
                    // Code carries the begin date so that FindPage can fill EnablePeriodStartDate
                    // from the chosen item.
                    EnumItem dropDto = new EnumItem();
                    dropDto.Name = dto.CurrentYear + "." + dto.CurrentPeriod.ToString().PadLeft(2, '0');
                    dropDto.Id = dto.ID.ToString();
                    dropDto.Code = dto.BeginDate.ToString();
                    enumArr.Add(dropDto);
                }else if (string.Compare(PeriodStatusValidate, "BizTerminal", true) != 0 &&
                   string.Compare(PeriodStatusValidate, "FITerminal", true) != 0)
                {
                    // Any mode other than BizTerminal or FITerminal (compared ignoring case) keeps
                    // every period in the FI list.
                    EnumItem dropDto = new EnumItem();
                    dropDto.Name = dto.CurrentYear + "." + dto.CurrentPeriod.ToString().PadLeft(2, '0');
                    dropDto.Id = dto.ID.ToString();
                    dropDto.Code = dto.BeginDate.ToString();
                    enumArr.Add(dropDto);
                }
            }
            return enumArr.ToArray();
        }

       /// <summary>
       /// 根据功能判断是否购买，以及是不是零售还是进销存
       /// </summary>
       /// <param name="FunNm"></param>
       /// <returns></returns>
        [AjaxMethod]
        public object CheckBuyModel(string FunNm)
        {
            //判断是否同步
            var isSync = true;
            //是否是BS解决方案
            var isBS = false;
            //是否是在线版
            var isOnLine = false;
            //网络开关
            var isNet = true;
            //当前用户
            var user = TPContext.Current.User as UserInfo;
            // The returned object's shape depends on the deployment. Callers must read it by
            // property name, not by a fixed type.
            var islogin = Ufida.T.EAP.Aop.ServiceFactory.getService<ILogin>();
            TPDeployment.DeploymentType dType = OptionsPage.GetDeployment();


            #region 线下版
            // On-premises path. With no user, it returns a boxed true instead of an object. BEI
            // (compared ignoring case) is always treated as synced. Any other name asks the login
            // service. The result carries only IsSync and DeploymentType.
            if (dType == TPDeployment.DeploymentType.OnPremises)
                {
                    //部署方式
                    if (user == null)
                    {
                        return true;
                    }
                    else if(FunNm.ToLower() == "BEI".ToLower())
                    {
                    	isSync = true;
                    }
                    else
                    {
                    	isSync = islogin.CheckBuyModel(FunNm);
                    }
                        return new { IsSync = isSync, DeploymentType = dType.ToString() };
                }
            #endregion

            #region Saas版
            //Saas 版
            if (user == null)
            {
                // Hosted path. With no user, IsSync starts as true, but it is overwritten by the
                // purchase check further down.
                isSync = true;
            }
            else
            {
                //判断是否开通
                if (user.OpenCloudAppState == 1)
                {
                    //有组织时为在线版
                    if (!string.IsNullOrEmpty(user.OrgId))
                    {
                        // Counts as online only when the cloud app state is 1 and the user has an
                        // organisation ID.
                        isOnLine = true;
                    }
                }
            }
                //判断是否购买
                if (FunNm.ToLower() == "BEI".ToLower())
                {
                	isSync = true;
                }
                else
                {
                	isSync = islogin.CheckBuyModel(FunNm);
                }
                //判断是否是BS解决方案
                if (FunNm == "CustomerManager" || FunNm == "PDA" ||FunNm == "NewRetail")
                {
                    // Only these three names are flagged as BS solutions.
                    isBS = true;
                }
                //判断netjoin开关是否开启
                if (!isOnLine)
                {
                    // The network switch is checked only when not online. Online users always get
                    // IsNet true.
                    isNet = GetNetJionState();
                }
                // ProductName is the product line enum name in lower case.
                return new { IsSync = isSync, IsBS = isBS, IsOnLine = isOnLine, IsNet = isNet,ProductName=ServerConstants.GetProductlineType().ToString().ToLower() };
            #endregion
        }

        //开关是否正常
        private bool GetNetJionState()
        {
            // Reports the result of the net-join service's network check.
            var service = Ufida.T.EAP.Aop.ServiceFactory.getService<INetJoinIPReporter>();
            return service.CheckNetWork();
        }

        //获取模块信息
        [AjaxMethod]
        public string GetFunctionSetList()
        {
            //获取实体类
            var buff = new StringBuilder();
            // IntOrderNo numbers the emitted items from 1, counting only items that pass the
            // filters.
            int count = 1;
            buff.Append("[");
            // Reuses the list when FindPage already filled it on this controller instance.
            // Otherwise it loads it here.
            if (FunctionSetList == null)
            {
                FunctionSetList = this.functionEnableService.FindFunctionSetList();
            }
            var ServerType = ServerConstants.GetProductlineType();
            
            var islogin = Ufida.T.EAP.Aop.ServiceFactory.getService<ILogin>();
            islogin.CheckBuyModel("AIMarketing");
            // Unlike FindPage, this always calls FindList again to decide whether NewRetail is
            // applied.
            var ishasBuyBranchRetail = functionEnableService.FindList().ToList().Any(m => m.Name == "NewRetail" && m.Value == "1");
            var systemForTM = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(@"isShowBCRetail");
            bool isShowBCRetail = systemForTM?.Value == "1" ? true : false;
            var isDalrevikType = ServiceFactory.getService<IAccountService>().IsDalrevikType("");
            foreach (var functionItem in FunctionSetList)
            {
                // Skipping here, rather than hiding as in FindPage, keeps AIMarketing out of the
                // JSON on the SF and KSserver product lines.
                if ((functionItem.Name == "AIMarketing")
                    && (ServerType == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.SF
                    || ServerType == Ufida.T.EAP.DataStruct.Context.TPDeployment.ProductLine.KSserver))
                {
                    continue;
                }
                //由于网单隐藏连锁零售，导致在显示迭代的网单无法启用台账门店加工
                if (isShowBCRetail && functionItem.Name == "NewRetail" &&!ishasBuyBranchRetail )
                {
                    // Same rule as FindPage: NewRetail is left out when isShowBCRetail is on and
                    // it is not applied.
                    continue;
                }
                //定制不需要去掉店铺通的权限
                if (!isDalrevikType || (functionItem.Name != "Retail"
                    && functionItem.Name != "Member" && functionItem.Name != "NewRetail"))
                {
                    //电子版没有进销存解决方案和移动仓管和跑店
                    if (ServerConstants.GetEditionType() == Ufida.T.EAP.DataStruct.Context.SpecialEditionType.DigtalEdition)
                    {
                            // Digital edition: StdIERP, PDA and CustomerManager are left out,
                            // matching the FindPage filter.
                            if (new Dictionary<string, string>()
                                 {
                                    {"StdIERP","普及进销存" },
                                    {"PDA","移动仓管"},
                                    {"CustomerManager","跑店管理" }
                                 }.Keys.Contains(functionItem.Name))
                            continue;
                    }
                    // Reached only when IsDalrevikType is false or the name is not Retail, Member
                    // or NewRetail. This is the same filter FindPage applies through its empty
                    // branch. Values are inserted into the text as they are.
                    buff.Append("{");
                    buff.Append(string.Format(@"""IntOrderNo"":""{0}"",", count++));
                    // The InfoID key is filled from the Info property.
                    buff.Append(string.Format(@"""InfoID"":""{0}"",", functionItem.Info));
                    buff.Append(string.Format(@"""Caption"":""{0}"",", functionItem.Caption));
                    buff.Append(string.Format(@"""Name"":""{0}"",", functionItem.Name));
                    // The comparison yields a bool, which string.Format writes as True or False
                    // inside quotes. The client receives "True" or "False" as a string.
                    buff.Append(string.Format(@"""IsApply"":""{0}"",", functionItem.accInfo.Value == "1"));
                    buff.Append(string.Format(@"""IsDefaultFunction"":""{0}"",", functionItem.IsDefaultFunction));
                    // This field has no trailing comma because each optional section below starts
                    // with its own leading comma.
                    buff.Append(string.Format(@"""HasVoucherData"":""{0}""", functionItem.hasVoucherData));
                    if (functionItem.PreFunctionValidate != null)
                    {
                        // Builds an array of arrays, trimming the trailing comma after each inner
                        // list and after the outer one. For example, [["A","B"],["C"]].
                        buff.Append(",\"PreFunctionValidate\":[");
                        foreach (string[] items in functionItem.PreFunctionValidate)
                        {
                            buff.Append("[");
                            foreach (string item in items)
                            {
                                buff.Append(string.Format("\"{0}\",", item));
                            }
                            buff.Remove(buff.Length - 1, 1);
                            buff.Append("],");
                        }
                        buff.Remove(buff.Length - 1, 1);
                        buff.Append("]");
                    }
                    else
                    {
                        // A missing prerequisite list is sent as [[]], one empty inner array. The
                        // other lists use [] when missing.
                        buff.Append(",\"PreFunctionValidate\":[[]]");
                    }
                    if (functionItem.MutexFunctionValidate != null)
                    {
                        buff.Append(",\"MutexFunctionValidate\":[");
                        foreach (string item in functionItem.MutexFunctionValidate)
                        {
                            buff.Append(string.Format("\"{0}\",", item));
                        }
                        buff.Remove(buff.Length - 1, 1);
                        buff.Append("]");
                    }
                    else
                    {
                        buff.Append(",\"MutexFunctionValidate\":[]");
                    }
                    if (functionItem.FunctionEnableConsistentOperator != null)
                    {
                        buff.Append(",\"FunctionEnableConsistentOperator\":[");
                        foreach (string item in functionItem.FunctionEnableConsistentOperator)
                        {
                            buff.Append(string.Format("\"{0}\",", item));
                        }
                        buff.Remove(buff.Length - 1, 1);
                        buff.Append("]");
                    }
                    else
                    {
                        buff.Append(",\"FunctionEnableConsistentOperator\":[]");
                    }
                    if (functionItem.PeriodConsistentOperator != null)
                    {
                        buff.Append(",\"PeriodConsistentOperator\":[");
                        foreach (string item in functionItem.PeriodConsistentOperator)
                        {
                            buff.Append(string.Format("\"{0}\",", item));
                        }
                        buff.Remove(buff.Length - 1, 1);
                        buff.Append("]");
                    }
                    else
                    {
                        buff.Append(",\"PeriodConsistentOperator\":[]");
                    }
                    // Null strings are sent as empty strings, so both keys are always present.
                    buff.Append(string.Format(",\"FunctionUpgradeValidate\":\"{0}\"",
                        functionItem.FunctionUpgradeValidate == null ? String.Empty : functionItem.FunctionUpgradeValidate));
                    buff.Append(string.Format(@",""PeriodStatusValidate"":""{0}""",
                        functionItem.PeriodStatusValidate == null ? String.Empty : functionItem.PeriodStatusValidate));
                    // Every emitted object ends with "},". The Remove after the loop drops the
                    // comma after the last one.
                    buff.Append("},");
                }
            }

            buff.Remove(buff.Length - 1, 1);
            buff.Append("]");
            return buff.ToString();
        }

        [AjaxMethod]
        public string GetPeriodStatus(string strPeriod)
        {
            // strPeriod must have the form year.period, for example year.04, which splits into the
            // year and period 4. Other forms throw from Convert or from the index.
            IPeriodService iPeriodService = Ufida.T.EAP.Aop.ServiceFactory.getService<IPeriodService>();
            // 查看当前期间是否处于业务和财务的结账状态
            PeriodDTO currentDto = new PeriodDTO();
            PeriodDTO prevDto = new PeriodDTO();


            int startYear = Convert.ToInt32(strPeriod.Split('.')[0]);
            int startPeriod = Convert.ToInt32(strPeriod.Split('.')[1]);

            iPeriodService.GetPeriodInfo(startYear, startPeriod, ref currentDto);
            // 上一个期间
            var prevPeriod = iPeriodService.GetPrevPeriodInfo(currentDto);

            // 业务是否结账
            bool bizTerminal = currentDto.IsBizTerminalClosing;
            // 财务是否结账
            bool fiTerminal = currentDto.IsFITerminalClosing;
            // 上期业务是否结账
            bool bizPrevTerminal = prevPeriod.IsBizTerminalClosing;
            // 上期财务是否结账
            bool fiPrevTerminal = prevPeriod.IsFITerminalClosing;

            // Returns single-quoted pseudo-JSON, one object in an array. The booleans are written
            // by string.Format as True or False.
            string periodTemplate = "\r\n'BizTerminal':'{0}',\r\n'FITerminal':'{1}',\r\n'PrevBizTerminal':'{2}',\r\n'PrevFITerminal':'{3}'\r\n";

            string strResult = string.Format(periodTemplate, bizTerminal, fiTerminal, bizPrevTerminal, fiPrevTerminal);
            return "[{" + strResult + "}]";
        }

        [AjaxMethod]
        public string CanStdAccountReStart()
        {
            // An empty string means either no business error occurred or no check ran.
            string errorCode = string.Empty;
            // The StdAccount check runs only when FunctionSetList is still null. If FindPage or
            // GetFunctionSetList already filled it on this instance, the method returns an empty
            // string without validating.
            if (FunctionSetList == null)
            {
                FunctionSetList = this.functionEnableService.FindFunctionSetList();
                foreach (FunctionSet function in FunctionSetList)
                {
                    if (function.Name == "StdAccount")
                    {
                        try
                        {
                            // Asks the service to validate StdAccount with operation code 11. A
                            // BusinessException reports the outcome.
                            this.functionEnableService.FunctionValidator(function.accInfo, 11);
                        }
                        catch (Exception e)
                        {
                            // A BusinessException carrying errorCode in its Data is turned into
                            // the return value. Any other exception is rethrown unchanged.
                            if (e is BusinessException)
                            {
                                if (e.Data != null)
                                    if (e.Data["errorCode"] != null)
                                    {
                                        errorCode = e.Data["errorCode"].ToString();
                                    }
                            }
                            else
                            {
                                throw;
                            }
                        }
                        // Stops after the first StdAccount entry, whether or not it raised an
                        // error.
                        break;
                    }
                }
            }
            return errorCode;
        }

        [AjaxMethod]
        public string CheckAuxiliaryAccount()
        {
            // Message template: the user must remove the extra auxiliary accounting items named in
            // {0} from the account setup before switching to 普及账表.
            string resMsg = "请先取消基础档案设置-科目-辅助核算设置多余的项“{0}”，才可以切换到普及账表。";
            string otherAuxiliary = string.Empty;
            IList<AuxiliaryAccountingDTO> list = Ufida.T.EAP.Aop.ServiceFactory.getService<IAuxiliaryAcconting>().GetAuxiliaryAccounts(true);
            foreach (AuxiliaryAccountingDTO dto in list)
            {
                // Only department, person and customer auxiliary accounting are allowed. Every
                // other title is collected, followed by '、'.
                if (dto.Name != "AuxAccDepartment" && dto.Name != "AuxAccPerson" && dto.Name != "AuxAccCustomer")
                {
                    otherAuxiliary += (dto.Title) + "、";
                }
            }
            if (otherAuxiliary.Length > 0)
            {
                // The trailing '、' is removed, so titles A and B read A、B in the message.
                otherAuxiliary = otherAuxiliary.EndsWith("、") ? otherAuxiliary.Substring(0, otherAuxiliary.Length - 1) : otherAuxiliary;
                resMsg = string.Format(resMsg, otherAuxiliary);
            }
            else
            {
                // An empty string tells the client no extra auxiliary items exist.
                resMsg = string.Empty;
            }
            return resMsg;
        }

        private AccInformationDTO GetAccInformationDTOByID(string InfoID)
        {
            // Looks up the account option row by the InfoID passed from the client rows.
            return Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(InfoID);
        }

        /// <summary>
        /// 注册方法到redis
        /// </summary>
        private void RegisterFunction(string url, string code)
        {
            // Registers the page's RequestUrl under BusinessCode with the mutex service.
            // SaveAction releases it with RequestUrl and MenuCode.
            var redisMutex = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>();
            var user = TPContext.Current.User;
            redisMutex.RegisterFunction(this.RequestUrl, BusinessCode);
        }

        [AjaxAction]
        public void SaveAction(AjaxActionContext ctx)
        {
            //添加对网单的校验
            string isbuybuss = string.Empty;
            // Collects only rows whose value or enable period changed. Its count also decides the
            // release in the finally block.
            IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> needUpdateData = new List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>();
            var ProductType=OptionsPage.GetDeployment();
            // Each client row is a string of the form applied#InfoID#periodID. For example,
            // true#X#P2 asks to enable function X from period P2.
            string[] listValue = ((string[])JsonHelper.AjaxProDeSerialize(ctx.RequestData["DataList"].ToString(), typeof(string[])));
                //如果当前是SaaS版或电子版，保存前需要检查是否有场景台账记录，没有则添加
            AccountValue.SaveAccount(AccountEnum.FunctionEnabledSetModel, null);
            try
            {
                // Registration happens before any row is processed. Every exit path below depends
                // on it having run.
                this.RegisterFunction(RequestUrl, MenuCode);
                foreach (string row in listValue)
                {
                    // Rows that do not split into exactly three parts are ignored.
                    string[] tmpArray = row.Split('#');
                    if (tmpArray.Length == 3)
                    {
                        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInfo = GetAccInformationDTOByID(tmpArray[1]);
                        // Only "true", in any case, enables. Any other text counts as off.
                        string tmpValue = tmpArray[0].ToString().ToLower() == "true" ? "1" : "0";

                        // A row is saved when its on/off value changes, or when it stays on with a
                        // different period. For example, stored "1" with P1 and row true#X#P2 is
                        // saved; stored "1" with P1 and row true#X#P1 is skipped.
                        if (accInfo.Value != tmpValue || (tmpValue == "1" && !(tmpArray[2].ToString().Equals(accInfo.idEnablePeriod.ToString()))))
                        {
                            accInfo.Value = tmpValue;

                            if (tmpValue == "1")
                            {
                                // The purchase check runs only on-premises and never for
                                // CashBankMoneyFlow. Captions of functions not bought are
                                // gathered, joined by '、'.
                                if (ProductType == TPDeployment.DeploymentType.OnPremises)
                                {
                                    //如果是线下版，判断是不是购买了对应权限
                                    if (accInfo.Name != "CashBankMoneyFlow")
                                    {
                                        dynamic result = this.CheckBuyModel(accInfo.Name);
                                        if (!result.isBuy)
                                        {
                                            isbuybuss = isbuybuss + accInfo.Caption + "、";
                                        }
                                    }
                                }
                                accInfo.idEnablePeriod = tmpArray[2];  //设置启用期间
                            }
                            else
                            {
                                // Turning a function off also clears its enable period.
                                accInfo.idEnablePeriod = string.Empty; //设置启用期间
                            }
                            needUpdateData.Add(accInfo);
                        }
                    }
                }
                // If any function was not bought, the mutex registration is released and nothing
                // is saved. The thrown message reads that the listed functions were not purchased
                // and cannot be enabled.
                if (!string.IsNullOrEmpty(isbuybuss))
                {
                    var redisMutex = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>();
                    redisMutex.LogoutFunction(this.RequestUrl, MenuCode);
                    isbuybuss = isbuybuss.TrimEnd('、').ToString();
                    throw new Exception(string.Format("没有购买{0}，不能启用该功能。", isbuybuss));
                }
                // The changes are recorded through AccountValue first and then applied by the
                // function-enable service for the user's data source.
                AccountValue.SaveAccount(AccountEnum.FunctionEnabledSetModel, needUpdateData);
                this.functionEnableService.UpdateFunctions(TPContext.Current.User.DataSource, needUpdateData);
            }

            catch (Exception ex)
            {
                // Every failure, including the purchase message above, is rethrown as a plain
                // Exception whose text comes from the exception handler engine. The original
                // exception type is not kept.
                throw new Exception(ExceptionHandlerEngine.GetMessage(ex));
            }
            finally
            {
                // The registration is released here only when nothing was collected for update.
                // When rows were collected, it stays registered after this method.
                if (needUpdateData.Count == 0)
                {
                    var redisMutex = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.EAP.Mutex.Interface.IMutex>();
                    redisMutex.LogoutFunction(this.RequestUrl, MenuCode);
                }
            }

        }


        /// <summary>
        /// 校验功能启用期间
        /// </summary>
        /// <param name="listValue"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string PeriodValidate(string listValue)
        {
            // Replies are single-quoted pseudo-JSON: Result is written as True or False, and Data
            // holds the message text.
            string responseFormat = "'Result':{0},'Data':'{1}'";
            string[] funtionArr = ((string[])JsonHelper.AjaxProDeSerialize(
                 listValue,
                 typeof(string[])));
            IList<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO> list = new List<Ufida.T.SM.AccountInfo.DTO.AccInformationDTO>();

            // Names in this set count as financial functions. Every other name counts as a
            // business function.
            HashSet<String> priorityValues = new HashSet<string>()
            {
                "StdAccount","Asset","Ledger"
                , "TUFO" , "CS","Wages"
            };

            //一个是业务有，一个是非业务有
            DateTime leastBizPeriod = DateTime.MaxValue;
            // hasBiz and hasMonth look at every enabled row. hasFi looks only at changed enabled
            // financial rows. The two minimum dates start at MaxValue so any real period is
            // smaller.
            bool hasBiz = false;
            DateTime leastFiPeriod = DateTime.MaxValue;
            bool hasFi = false;
            bool hasMonth = false;

            var notifyMessage = string.Empty;

            try
            {
                foreach (string tmpRow in funtionArr)
                {
                    string[] tmpArray = tmpRow.Split('#');
                    if (tmpArray.Length == 3)
                    {
                        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInfo = GetAccInformationDTOByID(tmpArray[1]);
                        //业务期初试算平衡 控制不明原因
                        if (accInfo.Name.Equals("CashBankMoneyFlow"))
                        {
                            // CashBankMoneyFlow rows take no part in the check.
                            continue;
                        }
                        //出纳、资金管理期初试算平衡 控制无法明明原因
                        if (accInfo.Name.Equals("CS") == true && GetAccInformationDTOByID("CashBankMoneyFlow").Value == "1")
                        {
                            // CS is skipped when CashBankMoneyFlow is already stored as on.
                            continue;
                        }
                        string tmpValue = tmpArray[0].ToString().ToLower() == "true" ? "1" : "0";
                        // Any enabled business row sets hasBiz, whether or not it changed.
                        if (hasBiz == false && !priorityValues.Contains(accInfo.Name) && tmpValue == "1")
                        {
                            hasBiz = true;
                        }

                        // Any enabled financial row sets hasMonth, whether or not it changed.
                        if (hasMonth == false && priorityValues.Contains(accInfo.Name) && tmpValue == "1")
                        {
                            hasMonth = true;
                        }

                        // Same change rule as SaveAction. The DTOs are only updated in memory to
                        // gather the periods; nothing is saved here.
                        if (accInfo.Value != tmpValue || (tmpValue == "1" && !(tmpArray[2].ToString().Equals(accInfo.idEnablePeriod.ToString()))))
                        {
                            accInfo.Value = tmpValue;
                            if (tmpValue == "1")
                            {
                                accInfo.idEnablePeriod = tmpArray[2];  //设置启用期间
                            }
                            else
                            {
                                accInfo.idEnablePeriod = string.Empty; //设置启用期间
                            }
                            list.Add(accInfo);
                        }
                    }
                }
                bool isCheckPeriod = false;
                if (list.Count > 0)
                {
                    foreach (var accInfo in list)
                    {

                        // Only changed rows that are on and have a period are looked up. A missing
                        // period DTO compares as DateTime.MinValue.
                        if (accInfo.Value == "1" && !string.IsNullOrEmpty(accInfo.idEnablePeriod.ToString()))
                        {
                            var period = periodServiceService.FindDTOByID(accInfo.idEnablePeriod.ToString());
                            if (priorityValues.Contains(accInfo.Name))
                            {
                                // Tracks the earliest begin date among the financial functions
                                // being enabled.
                                hasFi = true;
                                //得到期间的比较值  ; 
                                if ( GetComparePeriod(period) < leastFiPeriod)
                                {
                                    //找出最小的期间值，如果出现小于业务的期间值，提示用户
                                    leastFiPeriod = GetComparePeriod(period);
                                    string messge = period.Name; 
                                }
                            }
                            else
                            {
                                //如果是云账通，这个进销存的是业务的,
                                if(accInfo.Name== "Stock")
                                {
                                    // When Stock is enabled while StdIERP is stored as on,
                                    // isCheckPeriod becomes true. It stays true for the rest of
                                    // the loop, so later business rows no longer lower
                                    // leastBizPeriod, and both checks below are skipped.
                                    var accountOptionService = ServiceFactory.getService<IAccountOptionService>();
                                    if(accountOptionService.GetAccountInfo(@"SM", "StdIERP").Value == "1")
                                    {
                                        isCheckPeriod = true;
                                    }
                                }
                                if (isCheckPeriod == false && GetComparePeriod(period) < leastBizPeriod)
                                {
                                    leastBizPeriod = GetComparePeriod(period);
                                }
                            }
                        }
                    }

                    //判断业务是否终结。
                    if (ValidateWhetherSetupFI()) //，如果设置了财务的，跳过
                    {
                        // When any financial function is already stored as on, the financial
                        // minimum is replaced by the begin date of the latest closed financial
                        // period, if there is one.
                        PeriodDTO terminalProcessedPeriod = periodServiceService.GetLatestTerminalProcessedPeriod("fi");
                        if (terminalProcessedPeriod != null)
                        {
                            leastFiPeriod = GetComparePeriod(terminalProcessedPeriod);
                        }
                    }
                }
                else
                {
                    // No changed rows means nothing to check, so the reply is success.
                    return "{" + string.Format(responseFormat, true, string.Empty) + "}";
                }
                if (hasBiz & hasFi)
                {
                    // Business and financial functions are being enabled together. The comparison
                    // point is the month after the latest closed business period; with none, it is
                    // the month after DateTime.MinValue.
                    PeriodDTO selectTerminalProcessedPeriodByCurrentTerminal = periodServiceService.GetLatestTerminalProcessedPeriod("biz");
                    DateTime nextPeriod = GetNextMonth(selectTerminalProcessedPeriodByCurrentTerminal);

                    if (isCheckPeriod == false && ValidateWhetherSetupFI() == false) //  //如果设置了财务的，跳过
                    {
                        // Fails when there is no business closing and the earliest business period
                        // starts before the earliest financial one, or when the month after the
                        // last business closing still starts before it. The message asks the user
                        // to close business up to the month before the financial enable period.
                        if ((selectTerminalProcessedPeriodByCurrentTerminal == null && leastBizPeriod < leastFiPeriod) ||
                      (selectTerminalProcessedPeriodByCurrentTerminal != null && nextPeriod < leastFiPeriod))
                            return "{" + string.Format(responseFormat, false, "请先业务结账到财务功能启用期间的前一个月！") + "}";

                    }
                    return "{" + string.Format(responseFormat, true, string.Empty) + "}";

                }
                else if ((hasBiz && (!hasFi)) & hasMonth)//比较当前业务期间最小的和财务结账期间的最大的。
                {
                    // Business functions are enabled and a financial function is on, but none of
                    // the changed rows enables a financial function.
                    PeriodDTO selectTerminalProcessedPeriodByCurrentTerminal = periodServiceService.GetLatestTerminalProcessedPeriod("fi");

                    if (isCheckPeriod == false && selectTerminalProcessedPeriodByCurrentTerminal != null)
                    {
                        // Fails when the month after the last financial closing starts after the
                        // earliest business period. For example, if finance is closed through
                        // month M and business starts at M, then M+1 > M fails.
                        if (GetComparePeriod(selectTerminalProcessedPeriodByCurrentTerminal).AddMonths(1) > leastBizPeriod)
                        {
                            return "{" + string.Format(responseFormat, false, "业务功能启用期间不能小于财务未结账期间！") + "}";
                        }
                    }

                    return "{" + string.Format(responseFormat, true, string.Empty) + "}";
                }
                else
                {
                    return "{" + string.Format(responseFormat, true, string.Empty) + "}";
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        private DateTime GetNextMonth(PeriodDTO currentPeriod)
        {
            //找到最大的业务结账期间
            DateTime last = DateTime.MinValue;
            // With no period, the base is DateTime.MinValue, so the result is one month after it.
            if (currentPeriod != null)
            {
                last = currentPeriod.BeginDate;
            }
            DateTime nextBegin = last.AddMonths(1);
            //下月不存在同一日期时，改用加一个月再加一天
            int year = last.Year;
            int month = last.Month + 1;
            if (month > 12)
            {
                year += 1;
                month = 1;
            }
            // Builds the same day in the next month, rolling December into January of the next
            // year. If that day does not exist (day 31 before a 30-day month), it uses
            // AddMonths(1), which clamps to the 30th, plus one day.
            if (!DateTime.TryParse(year + "-" + month + "-" + last.Day, out nextBegin))
                nextBegin = last.AddMonths(1).AddDays(1);
            return nextBegin;
        }
        private DateTime GetComparePeriod(PeriodDTO dto)
        {
            // A null period maps to MinValue, so it compares as earlier than any real period.
            if(dto == null)
            {
                return DateTime.MinValue;
            }
            return dto.BeginDate;
        }
        /// <summary>
        /// 检查是否启用过财务
        /// </summary>
        /// <returns></returns>
        private bool ValidateWhetherSetupFI()
        {
            //查询是否有财务的台账
            IAccountOptionService iAccountOptionService = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>();
            // Unlike the set in PeriodValidate, this list has no CS. Returns true at the first of
            // these functions whose stored Value is "1".
            var priorityValues = new List<string>() { "StdAccount", "Asset", "Ledger"
                , "TUFO","Wages" };

            for (int i = 0; i < priorityValues.Count; i++)
            {
                if (iAccountOptionService.GetAccountInfo("SM", priorityValues[i]).Value == "1")
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        /// <summary>
        /// 获取服务
        /// </summary>
        public override IEntityService<Ufida.T.EAP.Domains.DTO> EntityService
        {
            // Null because FindPage supplies all rows itself and no entity is edited through the
            // base service.
            get { return null; }
        }

        /// <summary>
        /// Overridden with an empty body, so this page applies no state changes here.
        /// </summary>
        protected override void SetState()
        {
        }

        [AjaxMethod]
        public string GetAccInfoValueBySysIDAndName(string sysId, string name)
        {
            // Returns the stored Value for the system ID and name, or null when no option row
            // exists.
            AccInformationDTO dto = Ufida.T.EAP.Aop.ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(sysId, name);
            if (dto == null)
                return null;
            return dto.Value;
        }
    }

}
