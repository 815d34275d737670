/*
 * Loads account option values from a service into page controls and records them in ViewState,
 * then compares the posted control states against those recorded values to collect changed options
 * for saving. Controls are found by a recursive walk of the page tree. Each control ID is split
 * into a three-letter prefix (chk, lst, rad, txt), which picks how the control is handled, and a
 * remainder that names the option. ReadOption and CheckOption store the loaded value and the
 * enabled flag in ViewState; SaveOption reads both on a later request, adds changed options to
 * dtoAccList, and adds matching entries to AccContrlList. GetInnerValue separately sets module and
 * display flags from individual option lookups.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Logging;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.WebController;
using Ufida.T.UIP;
using Ufida.T.UIP.Base.ExceptionHandler;

/// <summary>
/// Each member has an explicit value from 1 to 11, so its integer value does not depend on
/// declaration order.
/// </summary>
public enum AccountEnum
{
    BaseModel = 1,
    AccountDurationModel = 2,
    FunctionEnabledSetModel = 3,
    OptionsModel = 4,
    AccountOptionsModel = 5,
    BusinessProcessModel = 6,
    ManagerModel = 7,
    Money = 8,
    IndustryTypeDTO = 9,
    StartAccountDay = 10,
    BusiInfo = 11
}

namespace Ufida.T.SM.UIP.AccountOption
{
    /// <summary>
    /// Uses inherited page members such as ViewState, ClientScript and FindControl. All fields
    /// below are instance state, initialised when the page object is constructed.
    /// </summary>
    public class OptionSettingController : Ufida.T.SM.UIP.Base.BasePage
    {
        /// <summary>
        /// Used by SaveOption to trace each option it processes and to record failures of the
        /// decimal-change log and of ViewState restores.
        /// </summary>
        private ILog log = LogManager.GetLogger(typeof(OptionSettingController));

        #region WebForm登记控件

        /// <summary>
        /// Both services are obtained at construction. GetInnerValue fetches accOptionService again
        /// if it is null.
        /// </summary>
        protected IAccountOptionService accOptionService = ServiceFactory.getService<IAccountOptionService>();
        protected IVoucherTypeService voucherService = ServiceFactory.getService<IVoucherTypeService>();
        /// <summary>
        /// Holds the DTOs SaveOption has found changed. DoPriceOpportunity also adds to this list
        /// but not to AccContrlList, so the two lists are not index-aligned.
        /// </summary>
        protected List<AccInformationDTO> dtoAccList = new List<AccInformationDTO>();
        /// <summary>
        /// Holds one entry per changed checkbox, radio list, list box or text box. This is usually
        /// the control ID, but the option name for the mobile-receive date box.
        /// </summary>
        protected List<string> AccContrlList = new List<string>();
        /// <summary>
        /// Appended to an option name to form the ViewState key for its enabled flag. CheckOption
        /// writes the flag as "True" or "False", and SaveOption reads it back with bool.Parse.
        /// </summary>
        protected const string _AccVisibleSubfix = "_Visible";
        /// <summary>
        /// 是否显示多市场管理
        /// </summary>
        public bool isShowMarketingDiv = true;
        /// <summary>
        /// 是否显示审批流
        /// </summary>
        public bool isShowApprovalFlow = true;
        /// <summary>
        /// 是否显示使用运营店
        /// </summary>
        public bool isShowUseRunShop = true;
        /// <summary>
        /// 是否显示智能补货
        /// </summary>
        public bool isShowSmartReplenish = true;
        /// <summary>
        /// 是否显示加盟管理
        /// </summary>
        public bool isShowFranchise = true;
        /// <summary>
        /// 是否显示电子发票
        /// </summary>
        public bool isShowIsEInvoice = true;
        /// <summary>
        /// Like the flags above, it keeps its default of true unless ReadOption reads the matching
        /// checkbox option, which replaces it with that option's IsVisible.
        /// </summary>
        public bool isShowIsMarketingCanSale = true;
        /// <summary>
        /// Stays -1 until a radio list for PriceMode is read. It then holds that list's
        /// SelectedIndex, which is itself -1 when the stored value is empty.
        /// </summary>
        public int priceMode = -1;
        /// <summary>
        /// Takes the option's raw Value in GetInnerValue and stays empty when the option is absent.
        /// </summary>
        protected string isQualityPeriodConfirm = string.Empty;

        #region 控件
        /// <summary>
        /// ReadOption appends "name;" for every option whose IsVisible is false. Two hidden options
        /// A and B give "A;B;".
        /// </summary>
        protected Lanmeria.EAP.TSystem.Web.UI.WebControls.HiddenField _VisibleHidden;

        /// <summary>
        /// CheckOption appends "id;" using the control ID, not the option name, for every control
        /// whose option fails AccValidat.
        /// </summary>
        protected Lanmeria.EAP.TSystem.Web.UI.WebControls.HiddenField _EnableHidden;

        /// <summary>
        /// InitWebValue writes "name|value" pairs joined by ';'. SaveOption splits the returned
        /// value back into pairs and hands each to DoPriceOpportunity.
        /// </summary>
        protected Lanmeria.EAP.TSystem.Web.UI.WebControls.HiddenField _hidPriceOpportunity;

        //列表框中Disbaled
        protected int GradDisbaledRowNum;

        #endregion 控件
        private IOperationLogService logService = ServiceFactory.getService<IOperationLogService>();

        #endregion WebForm登记控件

        /// <summary>
        /// Set from the IsVisible of the IsSenderUseMobileReceive text option when ReadOption reads
        /// it.
        /// </summary>
        public bool isShowIsSenderUseMobileReceiveDiv = false;
        protected string senderUseMobileReceiveDate = string.Empty;
        #region 包含

        /// <summary>
        /// GetInnerValue sets each of these module flags to true only when its option exists with
        /// Value exactly "1". Nothing here sets them back to false.
        /// </summary>
        protected bool isSetupPS = false;//是否开通 PS:进销存

        protected bool isSetupStdIERP = false; //是否开通 StdIerp:财务

        protected bool isSetupCS = false;//是否开通 CS:物流

        protected bool isSetupRetail = false;//是否开通 RT:零售

        protected bool isSetupManufacture = false;//是否开通 MF:制造

        protected bool isSetupOutSource = false; //是否开通 OS:委外

        protected bool isSetupStock = false;//是否开通 ST:库存

        protected bool isSetupAsset = false;//是否开通 AM 固定资产

        protected bool isDisplayIsExceedingRequisitionWhenPU = false; // 是否是进销存，

        protected bool isSetupNewRetail = false; // 是否零售 RT:NewRetail

        protected bool isSetupMember = false; //是否开通 RT:Member
        /// <summary>
        /// Unlike the module flags, these display flags come from the option's IsVisible, not from
        /// its Value.
        /// </summary>
        protected bool isMemberByCardDisplay = false;
        protected bool isCanUseCardWhenOfflineDisplay = false;
        protected bool isCanDiscountAfterMemberDisplay = false;
        protected bool isMemberInputTypeDisplay = false;
        protected bool isShowDetaileMerge = false;
        protected bool isShowESOrderUsingQuantity = false;

        /// <summary>
        /// Filled from the voucher service's audit check for voucher type "SA03" rather than from
        /// an account option.
        /// </summary>
        protected bool isSaleOrderNeedAudit = false;//销售订货 是否需要审批

        protected bool isDisplaySaleOrder = false;//销售订货 是否显示

        protected bool isDisplayOrderUsingQuantityControlTime = false;

        #region  是否移动接单

        protected bool isShowSenderUseMobileReceive = false;

        #endregion

        protected bool isSetupDSTTWO = false;//是否开通 DST双端

        #endregion 包含

        #region 项目

        /// <summary>
		/// 显示项目存货辅助自动计算
		/// </summary>
		protected bool isDisplayIsSAInventoryAutoDragInProjectInfo = false;

        #endregion

        #region 初始化

        /// <summary>
        /// 初始化控件设置
        /// </summary>
        protected void InitWebControl()
        {
        }

        /// <summary>
        /// Reads every checkbox, list box, radio list, text box and label that has an ID.
        /// ReadOption has no branch for labels, so a label only gets the option lookup and the
        /// hidden-visibility record.
        /// </summary>
        protected void InitWebValue()
        {
            List<Lanmeria.EAP.TSystem.Web.UI.Control> mControls = new List<Lanmeria.EAP.TSystem.Web.UI.Control>();
            // The list is filled parent-first, so controls are read in page-tree order.
            GetControls(mControls, this);
            foreach (Lanmeria.EAP.TSystem.Web.UI.Control ctrl in mControls)
            {
                if (ctrl != null && !String.IsNullOrEmpty(ctrl.ID))
                {
                    if (ctrl is Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox
                        || ctrl is Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox
                        || ctrl is Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList
                        || ctrl is Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox
                        || ctrl is Lanmeria.EAP.TSystem.Web.UI.WebControls.Label
                        )
                    {
                        ReadOption(ctrl);
                    }
                }
            }

            // One query fetches both options. The filter string is passed to the service as
            // written.
            IList<AccInformationDTO> dtoPriceOpportunity = accOptionService.GetAccountInfoList("name in ('PriceOpportunity','IsTransVoucherRealCost')");
            string value = string.Empty;
            foreach (AccInformationDTO dto in dtoPriceOpportunity)
            {
                // With values 2 and 0, the loop yields
                // "PriceOpportunity|2;IsTransVoucherRealCost|0;". The trailing ';' is then
                // trimmed. With no rows, the field gets an empty string.
                value += dto.Name + "|" + dto.Value + ";";
            }
            value = value.TrimEnd(';');
            _hidPriceOpportunity.Value = value;
        }

        /// <summary>
        /// 获取Page 所有Control
        /// </summary>
        /// <param name="mControls"></param>
        /// <param name="baseControl"></param>
        protected void GetControls(List<Lanmeria.EAP.TSystem.Web.UI.Control> mControls, Lanmeria.EAP.TSystem.Web.UI.Control baseControl)
        {
            // Stops the recursion at leaf controls.
            if (baseControl.Controls == null || baseControl.Controls.Count == 0)
            {
                return;
            }
            // Pre-order depth-first walk: each child is added before its own children are visited.
            foreach (Lanmeria.EAP.TSystem.Web.UI.Control bCtrl in baseControl.Controls)
            {
                mControls.Add(bCtrl);
                GetControls(mControls, bCtrl);
            }
        }

        /// <summary>
        /// 根据账套选项隐藏TAB
        /// </summary>
        /// <param name="element"></param>
        protected void hiddenTab(Ufida.T.EAP.WebControls.TabStrip element)
        {
            // Each tab ID is used as an option name, and the lookup result is dereferenced without
            // a check, so every tab needs a matching option.
            foreach (Ufida.T.EAP.WebControls.Tab tab in element.Tabs)
            {
                var accOption = accOptionService.GetAccountInfo(string.Empty, tab.ID);
                tab.Visible = accOption.IsVisible;
            }
        }

        #endregion 初始化

        #region Events

        #region 内部使用

        /// <summary>
        /// 获取账套选项的值 Entity/Enum
        /// </summary>
        protected void GetInnerValue()
        {
            // Re-creates the service if it has become null, so later lookups in this method have a
            // service to call.
            if (accOptionService == null)
            {
                accOptionService = ServiceFactory.getService<IAccountOptionService>();
            }
            // The pattern from here on: look up the option by name and raise the flag only when
            // the option exists and its Value equals "1" exactly.
            AccInformationDTO accDto = accOptionService.GetAccountInfo("Retail"); ;
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupRetail = true;
            }

            if (accOptionService == null)
            {
                accOptionService = ServiceFactory.getService<IAccountOptionService>();
            }
            accDto = accOptionService.GetAccountInfo("Stock");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupStock = true;
            }
            accDto = accOptionService.GetAccountInfo("NewRetail");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupNewRetail = true;
            }
            accDto = accOptionService.GetAccountInfo("PS");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupPS = true;
            }
            accDto = accOptionService.GetAccountInfo("StdIERP");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupStdIERP = true;
            }
            accDto = accOptionService.GetAccountInfo("CS");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupCS = true;
            }
            accDto = accOptionService.GetAccountInfo("DSTTWO");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupDSTTWO = true;
            }

            if (accOptionService == null)
            {
                accOptionService = ServiceFactory.getService<IAccountOptionService>();
            }
            accDto = accOptionService.GetAccountInfo("Asset");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupAsset = true;
            }

           

            // The raw value is copied, not compared, so any string the option holds reaches the
            // field.
            accDto = accOptionService.GetAccountInfo("isQualityPeriodConfirm"); 
            if (accDto != null)
            {
                isQualityPeriodConfirm = accDto.Value;
            }
            
            accDto = accOptionService.GetAccountInfo("Member");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupMember = true;
            }

            // These four flags depend on visibility alone, so a hidden option leaves its flag
            // false whatever its Value.
            accDto = accOptionService.GetAccountInfo("idCanUseCardWhenOffline");
            if (accDto != null && accDto.IsVisible)
            {
                isCanUseCardWhenOfflineDisplay = true;
            }
            accDto = accOptionService.GetAccountInfo("isCanDiscountAfterMember");
            if (accDto != null && accDto.IsVisible)
            {
                isCanDiscountAfterMemberDisplay = true;
            }
            accDto = accOptionService.GetAccountInfo("isMemberByCard");
            if (accDto != null && accDto.IsVisible)
            {
                isMemberByCardDisplay = true;
            }
            accDto = accOptionService.GetAccountInfo("isMemberInputType");
            if (accDto != null && accDto.IsVisible)
            {
                isMemberInputTypeDisplay = true;
            }

            // This flag and the next two are assigned directly from IsVisible, so they can also
            // become false.
            accDto = accOptionService.GetAccountInfo("IsExceedingRequisitionWhenPU");
            if(accDto != null)
            {
                this.isDisplayIsExceedingRequisitionWhenPU = accDto.IsVisible;
            }

            // Asks the voucher service whether voucher type "SA03" needs audit.
            this.isSaleOrderNeedAudit = voucherService.IsNeedAudit("SA03");

            accDto = accOptionService.GetAccountInfo("IsSOAvilableControl");
            if (accDto != null)
            {
                
                this.isDisplaySaleOrder = accDto.IsVisible;
            }

            accDto = accOptionService.GetAccountInfo("OrderUsingQuantityControlTime");
            if (accDto != null)
            {

                this.isDisplayOrderUsingQuantityControlTime = accDto.IsVisible;
            }

            accDto = accOptionService.GetAccountInfo("SenderUseMobileReceiveDate");
            if (accDto != null)
            {
                this.senderUseMobileReceiveDate = accDto.Value;
            }
            // Decided by the service itself, not by a single option value.
            this.isShowSenderUseMobileReceive = accOptionService.IsShowSenderUseMobileReceive();


            accDto = accOptionService.GetAccountInfo("Manufacture");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupManufacture = true;
            }

            accDto = accOptionService.GetAccountInfo("OutSource");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                isSetupOutSource = true;
            }

            // Turns on the project-info auto-calculation display when project management is
            // enabled.
            accDto = accOptionService.GetAccountInfo("ARAPProjectManagement");
            if (accDto != null && accDto.Value.Equals("1"))
            {
                this.isDisplayIsSAInventoryAutoDragInProjectInfo = true;
            }

        }

        #endregion

        #region Access AccOption object

        /// <summary>
        /// 读项目
        /// </summary>
        /// <param name="control"></param>
        protected virtual bool ReadOption(Lanmeria.EAP.TSystem.Web.UI.Control control)
        {
            Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox chk = null;
            Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox lst = null;
            Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList rad = null;
            AccInformationDTO accInfo = null;
            Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox txt = null;

            // An ID of three characters or fewer has no option name after the prefix, so the
            // method returns false; InitWebValue ignores the result.
            if (string.IsNullOrEmpty(control.ID) || control.ID.Length <= 3)
            {
                return false;
            }
            // For example, "chkIsEInvoice" splits into prefix "chk" and option name "IsEInvoice".
            string prefix = control.ID.Substring(0, 3);
            string accName = control.ID.Substring(3);

            if (string.IsNullOrEmpty(accName) && control.ClientID == "txtSenderUseMobileReceiveDate_txt")
            {
                accName = "SenderUseMobileReceiveDate";
            }

            // Looks the option up by name only, passing an empty first argument.
            accInfo = accOptionService.GetAccountInfo(string.Empty, accName);


            // A control with no matching option is left untouched and gets no ViewState entry.
            if (accInfo == null || String.IsNullOrEmpty(accInfo.Name))
            {
                return false;
            }

            // Hidden options are still loaded into their controls below; they are only listed in
            // the hidden field.
            if (!accInfo.IsVisible)
            {
                _VisibleHidden.Value += accName + ";";
            }

            switch (prefix)
            {
                // Any value other than "0" checks the box, including "" and "2".
                case "chk":
                    chk = (Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)control;
                    chk.Checked = (accInfo.Value == "0" ? false : true);

                    if (accName.Equals("IsMultiMarketing"))
                    {
                        isShowMarketingDiv = accInfo.IsVisible;
                    }
                    if (accName.Equals("IsMarketingCanSale"))
                    {
                        isShowIsMarketingCanSale = accInfo.IsVisible;
                    }
                    // DetaileMerge is re-set to need exactly "1", so an empty value leaves this
                    // box unchecked, unlike the general rule above.
                    if (accName.Equals("DetaileMerge"))
                    {
                        isShowDetaileMerge = accInfo.IsVisible;
                        ((Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)control).Checked = (accInfo.Value == "1" ? true : false);
                    }
                    if (accName.Equals("App_lanmeria_ApprovalFlow"))
                    {
                        isShowApprovalFlow = accInfo.IsVisible;
                    }
                    if (accName.Equals("UseRunShop"))
                    {
                        isShowUseRunShop = accInfo.IsVisible;
                    }
                    if (accName.Equals("App_lanmeria_SmartReplenish"))
                    {
                        isShowSmartReplenish = accInfo.IsVisible;
                    }
                    if (accName.Equals("APP_Lanmeria_Franchise"))
                    {
                        isShowFranchise = accInfo.IsVisible;
                    }
                    if (accName.Equals("IsEInvoice"))
                    {
                        isShowIsEInvoice = accInfo.IsVisible;
                    }
                    // Stored as a bool; SaveOption later casts this entry straight to bool.
                    this.ViewState.Add(accName, chk.Checked);
                    break;
                case "lst":
                    {
                        lst = (Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox)control;

                        // The value is selected and stored only when it matches an item. Otherwise
                        // no ViewState entry is written, and SaveOption compares against null.
                        if (lst.Items.FindByValue(accInfo.Value) != null)
                        {
                            //we get a value from database
                            lst.SelectedValue = accInfo.Value;
                            this.ViewState.Add(accName, accInfo.Value);
                        }
                        break;
                    }
                case "rad":
                    {
                        rad = (Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList)control;
                        // These two options are stored by item value. All others store an item
                        // index parsed from Value, so "2" selects the third item. A non-numeric
                        // value makes Int32.Parse throw.
                        if (accInfo.Name == "IsAutoMerger" || accInfo.Name == "VisitFlow")
                        {
                            rad.SelectedValue = String.IsNullOrEmpty(accInfo.Value) ? string.Empty : accInfo.Value;

                            this.ViewState.Add(accName, rad.SelectedValue);
                        }
                        else
                        {
                            rad.SelectedIndex = String.IsNullOrEmpty(accInfo.Value) ? -1 : Int32.Parse(accInfo.Value);
                            this.ViewState.Add(accName, rad.SelectedIndex);
                        }

                        //price
                        if (accName.Equals("PriceMode"))
                        {
                            priceMode = rad.SelectedIndex;
                            this.ViewState.Add(accName, rad.SelectedIndex);
                        }
                        break;
                    }
                case "txt":
                    {
                        txt = (Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox)control;

                        // Both the server-side Text and the rendered value attribute get the
                        // stored value.
                        txt.Text = accInfo.Value;
                        txt.Attributes.Add("value", accInfo.Value);
                        if (accName.Equals("IsSenderUseMobileReceive"))
                        {
                            this.isShowIsSenderUseMobileReceiveDiv = accInfo.IsVisible;
                        }

                        // Stores the text so SaveOption can tell whether the user edited it.
                        this.ViewState.Add(accName, txt.Text);
                        break;
                    }
                default:
                    break;
            }
            return true;
        }

        /// <summary>
        /// 根据值，改变AccInformationDTO属性。
        /// </summary>
        /// <param name="control"></param>
        protected virtual bool SaveOption(Lanmeria.EAP.TSystem.Web.UI.Control control)
        {
            Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox chk = null;
            Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox lst = null;
            Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList rad = null;
            AccInformationDTO accInfo = null;
            Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox txt = null;

            // The hidden price field is accepted by ID alone. It matches none of the type branches
            // below and is handled only in the price section.
            if (control is Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox || control is Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox
                || control is Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList || control is Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox
                || control.ID == "hidPriceOpportunity"
                )
            {
                #region 根据类型处理

                // Skips IDs with no option name after the three-letter prefix, except the date
                // box, which is matched by ClientID.
                if (control.ID.Length < 4 && control.ClientID != "txtSenderUseMobileReceiveDate_txt")
                {
                    return true;
                }
                // For "hidPriceOpportunity" this yields "PriceOpportunity". That option must
                // exist, or the lookup below returns early and the hidden pairs are never
                // processed.
                string accName = control.ID.Substring(3);
                if (control.ClientID == "txtSenderUseMobileReceiveDate_txt")
                {
                    accName = "SenderUseMobileReceiveDate";
                }
                log.Warn("保存选项SaveOption:" + accName);
                accInfo = accOptionService.GetAccountInfo(string.Empty, accName);

                if (accInfo == null || accInfo.Name == string.Empty)
                {
                    return true;
                }

                // Prefers the enabled flag CheckOption stored on an earlier request and falls back
                // to the option's IsVisible when none was stored.
                bool AccVisible = ViewState[accName + _AccVisibleSubfix] == null ? accInfo.IsVisible : bool.Parse(ViewState[accName + _AccVisibleSubfix].ToString());

                if (control is Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)
                {
                    // A change is recorded only when the option is enabled and the box differs
                    // from the bool ReadOption stored. A disabled box is reset to that stored
                    // value, which discards the posted edit.
                    chk = (Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)control;

                    //没有如下判断时，不用更新DTO的状态，在账套表参数改变时，会自动更新为DBModify
                    if (AccVisible && chk.Checked != (bool)ViewState[accName])
                    {
                        accInfo.Value = chk.Checked ? "1" : "0";
                        VoucherHelper.Refresh();
                        dtoAccList.Add(accInfo);
                        AccContrlList.Add(control.ID);
                    }
                    else if (!AccVisible)
                    {
                        chk.Checked = (bool)ViewState[accName];
                    }
                }
                else if (control is Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList)
                {
                    rad = (Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList)control;

                    bool isUpdated = false;

                    //IsAutoMerger 是enum为了兼容之前的版本， 参数是bool
                    if (accInfo.Name == "IsAutoMerger" || accInfo.Name == "VisitFlow")
                    {
                        // The two value-based options compare by SelectedValue; all others compare
                        // SelectedIndex with the stored int.
                        isUpdated = rad.SelectedValue != ViewState[accName].ToString();
                    }
                    else
                    {
                        isUpdated = !(rad.SelectedIndex == (int)ViewState[accName]);
                    }

                    if (AccVisible && isUpdated)
                    {
                        // The saved Value uses the same form that ReadOption loads: an item value
                        // for the two named options, an index string for the rest.
                        if (accInfo.Name == "IsAutoMerger" || accInfo.Name == "VisitFlow")
                        {
                            accInfo.Value = rad.SelectedValue;
                        }
                        else
                        {
                            accInfo.Value = rad.SelectedIndex.ToString();
                        }

                        dtoAccList.Add(accInfo);
                        AccContrlList.Add(control.ID);

                        VoucherHelper.Refresh();
                    }
                    else if (!AccVisible)
                    {
                        // A disabled list is restored. VisitFlow and IsAutoMerger restore by
                        // value; other lists restore by index only when the index is below the
                        // item count. With 3 items, a stored index of 3 is skipped, while -1
                        // clears the selection.
                        if (accInfo.Name == "VisitFlow")
                        {
                            rad.SelectedValue = ViewState[accName].ToString();
                        }
                        else if (accInfo.Name == "IsAutoMerger" || rad.Items.Count > (int)ViewState[accName])
                        {
                            if (accInfo.Name == "IsAutoMerger")
                            {
                                rad.SelectedValue = ViewState[accName].ToString();
                            }
                            else
                            {
                                rad.SelectedIndex = (int)ViewState[accName];
                            }

                        }
                    }
                }
                else if (control is Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox)
                {
                    lst = (Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox)control;
                    // Compared against the string ReadOption stored. When ReadOption stored
                    // nothing, the cast yields null and any selection counts as a change.
                    if (AccVisible && lst.SelectedValue != (string)ViewState[accName])
                    {
                        accInfo.Value = lst.SelectedValue;

                        dtoAccList.Add(accInfo);
                        AccContrlList.Add(control.ID);

                        #region 小数位变化保存日志
                        try
                        {
                            // Changes to these precision and decimal-digit options also write an
                            // operation log entry with the caption and the old and new values.
                            bool isStrValueInArray = IsStringValueInArray(accName, new String[] {"ProductRateDecimalDigits", "ShrinkageRateDecimalDigits", 
								"ExchangeRatePrecision" , "ProportionRatePrecision", "QuantityPrecision","PricePrecision","InvoicePricePrecision",
								"PriceIntegeration","InvoicePriceIntegeration" });
                            if (isStrValueInArray)
                            {
                                string logContent = string.Format(ResourceHelper.GetResourceValue("SM", "SM_OptionSetting_DataDecimalChanged"),
                                    accInfo.Caption, (string)ViewState[accName], lst.SelectedValue);
                                logService.AddLog(Ufida.T.EAP.CommonDTO.BringType.By_System, "SYS",
                                    "SYS0404", logContent, Ufida.T.EAP.CommonDTO.Status.Success,
                                    string.Empty, logContent);
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Add log error:" + ex.Message);
                        }
                        #endregion

                        VoucherHelper.Refresh();
                    }
                    else if (!AccVisible && lst.Items.FindByValue((string)ViewState[accName]) != null)
                    {
                        lst.SelectedValue = (string)ViewState[accName];
                    }
                }
                else if (control is Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox)
                {
                    txt = (Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox)control;
                    if (AccVisible && txt.Text != (string)ViewState[accName])
                    {
                        // Password-mode boxes save a hash of the text, not the text itself.
                        if (txt.TextMode == Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBoxMode.Password)
                        {
                            accInfo.Value = EncryptToHash(txt.Text);
                        }
                        else
                        {
                            accInfo.Value = txt.Text;
                        }
                        dtoAccList.Add(accInfo);
                        // For the date box, the option name is recorded instead of its control ID.
                        if (control.ClientID == "txtSenderUseMobileReceiveDate_txt")
                        {
                            AccContrlList.Add("SenderUseMobileReceiveDate");
                        }
                        else
                        {
                            AccContrlList.Add(control.ID);
                        }
                    }
                    else if (!AccVisible)
                    {
                        txt.Text = (string)ViewState[accName];
                    }
                }
                #endregion
                #region 自定义打印及参数
                // The hidden field holds pairs such as "PriceOpportunity|2". Each ';'-separated
                // piece is applied on its own, so one bad pair does not stop the others.
                if (control.ID == "hidPriceOpportunity")
                {
                    string[] OptionsAndValue = ((Lanmeria.EAP.TSystem.Web.UI.WebControls.HiddenField)control).Value.Split(';');
                    foreach (string o in OptionsAndValue)
                    {
                        DoPriceOpportunity(o, ref dtoAccList);
                    }
                }
                #endregion

            }
            return true;
        }

        /// <summary>
        /// Adds an option to the save list only when it exists and its new value differs from the
        /// stored one. Unlike the other branches, it sets Status to Modify itself.
        /// </summary>
        private void DoPriceOpportunity(string value, ref List<AccInformationDTO> dtoAccList)
        {
            string name = string.Empty;
            string val = string.Empty;

            string[] optionAndVal = value.Split('|');
            // Skips pieces without a '|'. This covers the empty string produced when the hidden
            // field is empty.
            if (optionAndVal.Length < 2)
            {
                return;
            }
            // Anything after a second '|' is ignored; "A|1|x" gives name "A" and value "1".
            name = optionAndVal[0];
            val = optionAndVal[1];
            AccInformationDTO accInfoDTO = null;

            accInfoDTO = accOptionService.GetAccountInfo(string.Empty, name);
            if (accInfoDTO == null || accInfoDTO.Name == string.Empty || accInfoDTO.Value == val)
            //如果账套选项没有设置values中相应的选项信息或者 选项的值没有变化，则跳过本次更新
            {
                return;
            }
            accInfoDTO.Value = val;
            accInfoDTO.Status = DTOStatus.Modify;
            dtoAccList.Add(accInfoDTO);
        }

        /// <summary>
        /// 判断某value值是否存在字符数组中
        /// </summary>
        /// <param name="value">需要判断的值</param>
        /// <param name="arr">判断的数组</param>
        /// <returns>bool</returns>
        private bool IsStringValueInArray(string value, string[] arr)
        {
            // A null or empty array returns false without touching value.
            if (arr == null || arr.Length == 0)
            {
                return false;
            }

            bool internalReturn = false;
            for (int i = 0; i < arr.Length; i++)
            {
                // Uses string.Equals, which is ordinal and case-sensitive, so "pricePrecision"
                // does not match "PricePrecision".
                if (value.Equals(arr[i]))
                {
                    internalReturn = true;
                    break;
                }
            }
            return internalReturn;
        }

        /// <summary>
        /// Stores the enabled flag that SaveOption reads, under the option name plus "_Visible".
        /// The control ID must be at least three characters, or Substring throws.
        /// </summary>
        protected virtual void CheckOption(Lanmeria.EAP.TSystem.Web.UI.Control control)
        {
            string controlAccName = control.ID.Substring(3);
            bool bEnabled = AccValidat(controlAccName);
            if (!bEnabled)
            {
                _EnableHidden.Value += control.ID + ";";
            }


            // Stored as the string "True" or "False", which is why SaveOption parses it with
            // bool.Parse.
            this.ViewState.Add(controlAccName + _AccVisibleSubfix, bEnabled.ToString());
        }

        #endregion

        #region 共通

        /// <summary>
        /// Any exception from the service is treated the same as a failed check, so the option
        /// counts as disabled.
        /// </summary>
        protected bool AccValidat(string OptionName)
        {
            try
            {
                if (accOptionService.AccValidat(OptionName))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Hands the exception to the handler chosen by the factory for its type, passing this
        /// page.
        /// </summary>
        protected void HandleException(Exception e)
        {
            ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this);
        }

        /// <summary>
        /// Shows the exception's detail message through the client MyAlert function as a startup
        /// script under the key "error_js". A null exception does nothing.
        /// </summary>
        protected void HandleBusinessException(Ufida.T.EAP.ErrorInfo.BusinessException ex)
        {
            if (ex == null)
            {
                return;
            }
            BusinessExceptionHandler handler = new BusinessExceptionHandler(ex);
            ClientScript.RegisterStartupScript(this.GetType(), "error_js",
                    "MyAlert('" + handler.GetBusinessException().DetailMessage + "');", true);
        }

        /// <summary>
        /// Puts a control back to the value ReadOption stored in ViewState, choosing the control
        /// cast by the option's Type. The option must exist, because its Type is read without a
        /// check.
        /// </summary>
        protected void AssignPreValue(string ControlId)
        {

            Lanmeria.EAP.TSystem.Web.UI.Control _aCC = (Lanmeria.EAP.TSystem.Web.UI.Control)FindControl(ControlId);
            AccInformationDTO accInfo = accOptionService.GetAccountInfo(string.Empty, ControlId.Substring(3));
            if (accInfo.Type == "bool")
            {

                ((Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)_aCC).Checked = (bool)this.ViewState[accInfo.Name];

                #region 参数联动
                // For batch-number management, the quality-period and batch-price checkboxes are
                // restored together with it from their own ViewState entries.
                if (accInfo.Name == "IsBatchNumberManage")
                {
                    ((Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)FindControl("chkIsQualityPeriodManage")).Checked = (bool)this.ViewState["IsQualityPeriodManage"];
                    ((Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox)FindControl("chkIsBatchNumberWithPriceMode")).Checked = (bool)this.ViewState["IsBatchNumberWithPriceMode"];
                }
                #endregion

            }
            if (accInfo.Type == "enum")
            {
                // A missing or non-int ViewState entry makes the cast throw. The error is logged
                // and the selection is left as it was.
                try
                {
                    (
                    (Lanmeria.EAP.TSystem.Web.UI.WebControls.RadioButtonList)_aCC).SelectedIndex = (int)this.ViewState[accInfo.Name];
                }
                catch (Exception ex)
                {
                    log.Error("ViewState error:" + ex.Message);
                }
            }
            // The stored value is converted to an int and used as an index, so a stored "3"
            // selects the fourth item.
            if (accInfo.Type == "int")
            {
                (
                (Lanmeria.EAP.TSystem.Web.UI.WebControls.ListBox)_aCC).SelectedIndex = Convert.ToInt32(this.ViewState[accInfo.Name]);
            }
            if (accInfo.Type == "string")
            {
                (
                (Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox)_aCC).Text = (string)this.ViewState[accInfo.Name];
            }

        }

        /// <summary> 
        /// 使用MD5加密 
        /// </summary> 
        /// <param name="originalText"></param> 
        /// <returns></returns> 
        protected string EncryptToHash(string originalText)
        {
            // Hashes the text's bytes in the system default encoding with MD5. Each of the 16 hash
            // bytes is written as uppercase hex without zero padding, so 0x0A adds "A" and 0xFF
            // adds "FF", giving 16 to 32 characters.
            MD5 md5 = MD5.Create();
            string strEncrypt = string.Empty;
            byte[] bValue = md5.ComputeHash(Encoding.Default.GetBytes(originalText));
            for (int i = 0; i < bValue.Length; i++)
            {
                strEncrypt += bValue[i].ToString("X");
            }
            return strEncrypt;
        }

        #endregion


        #endregion

       
    }
}
