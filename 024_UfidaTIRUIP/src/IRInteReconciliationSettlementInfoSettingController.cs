/*
 * Shows and saves the settlement info setting of a reconciliation scheme for the current user as a
 * card form. CollectControls takes the container and buttons from the view. InitVoucher then loads
 * the "IRSettlementInfoSetting" template into a new WebVoucher and fills it from GetCurDto, which
 * looks the setting up by the schemeCode request value. A "Load" ajax action returns the same
 * setting as dictionary data shaped by the "BEISettlementInfoSetting" template, and
 * SaveStateToView emits a $$Load() client call for that action. The Save ajax method passes the
 * edited DTO and scheme code to the settings service.
 */
using System;
using System.Collections.Generic;

using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Controller;
using Ufida.T.IR.Interface;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Voucher.WebController;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Aop;
using Ufida.T.IR.DTO;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using System.Web.UI.WebControls;
using System.Web.UI;
using AjaxPro;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.WebController;
using Ufida.T.BAP.Web.Voucher.VoucherView;

namespace Ufida.T.IR.UIP
{
    [ClientObjectAttribute("Ufida.T.IR.Client.IRInteReconciliationSettlementInfoSettingController")]
    public class IRInteReconciliationSettlementInfoSettingController : TemplateControllerBase
    {
        /// <summary>
        /// Resolved once when the controller is constructed and shared by Save, Load and GetCurDto.
        /// </summary>
        IIRInteReconciliationSettlementInfoSettingService settlementInfoSettingService = ServiceFactory.getService<IIRInteReconciliationSettlementInfoSettingService>();
        /// <summary>
        ///     渲染卡片的容器
        /// </summary>
        private Control voucherContainer;
        /// <summary>
        ///     *卡片相关 渲染卡片需要的卡片原始信息
        /// </summary>
        private VoucherInfo voucherInfo;
        /// <summary>
        /// 卡片查询相关   查询卡片原型数据的服务
        /// </summary>
        private IVoucherService _voucherInfoService;
        private System.Web.UI.WebControls.Button ok;
        private System.Web.UI.WebControls.Button cancel;
        protected Control VoucherContainer
        {
            get { return voucherContainer; }
            set { voucherContainer = value; }
        }
        /// <summary>
        /// 卡片相关 获取/设置 渲染卡片需要的卡片原始信息
        /// </summary>
        public VoucherInfo VoucherInfo
        {
            get { return voucherInfo; }
            set { voucherInfo = value; }
        }

        /// <summary>
        /// 卡片查询相关 获取获取请求卡片数据的服务
        /// </summary>
        public IVoucherService VoucherInfoService
        {
            get
            {
                // Resolved on first read and then reused for the life of this controller instance.
                if (_voucherInfoService == null)
                {
                    _voucherInfoService = ServiceFactory.getService<IVoucherService>();
                }
                return _voucherInfoService;
            }
        }
        /// <summary>
        ///     确定按钮
        /// </summary>
        public System.Web.UI.WebControls.Button Ok
        {
            get { return ok; }
        }
        /// <summary>
        ///     取消按钮
        /// </summary>
        public System.Web.UI.WebControls.Button Cancel
        {
            get { return cancel; }
        }
        public string VoucherTemplateName { get; set; }

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            // The keys must match control IDs in the view. A missing key makes the dictionary
            // indexer throw. A control that is not a Button leaves ok or cancel null through the
            // as cast, and InitCulture would then dereference that null.
            voucherContainer = viewControls["voucherContainer"];
            ok = viewControls["btnOK"] as System.Web.UI.WebControls.Button;
            cancel = viewControls["btnCancle"] as System.Web.UI.WebControls.Button;
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        protected override void InitControl()
        {
            InitVoucher();
        }

        /// <summary>
        /// Needs VoucherContainer set by CollectControls; if it is still null, adding the
        /// WebVoucher throws a NullReferenceException.
        /// </summary>
        protected virtual void InitVoucher()
        {
            this.VoucherTemplateName = "IRSettlementInfoSetting";
            voucherInfo = this.VoucherInfoService.getVoucherInfo(VoucherTemplateName);
            WebVoucher webVoucher = new WebVoucher();
            webVoucher.ID = "WebVoucher1";
            webVoucher.OnValueChange = "OnValueChangeHandler";
            webVoucher.OnRefChanged = "OnRefChangedHandler";
            // Each enum the voucher requests from the server is resolved by name and appended to
            // its list by WebVoucher_EnumServerRequest.
            webVoucher.EnumServerRequest += new EnumEventHandler(WebVoucher_EnumServerRequest);
            VoucherContainer.Controls.Add(webVoucher);
            // Both label settings are written into the template info before LoadVoucher reads it.
            VoucherInfo.FindLabelControl("SettleStyle").SetFieldValue("AllowAdd", false);
            VoucherInfo.FindLabelControl("BankAccount").SetFieldValue("AllowAdd", false);
            webVoucher.LoadVoucher(voucherInfo);
            // For an unknown scheme code, GetCurDto yields a new empty DTO, so the card opens with
            // no stored setting.
            webVoucher.SetDTO(GetCurDto());

        }
        void WebVoucher_EnumServerRequest(IList<EnumObj> EnumList, string EnumName)
        {
            EnumObj oneEnum = AjaxEnumService.getEnum(EnumName);
            EnumList.Add(oneEnum);
        }
        /// <summary>
        ///初始化文本数据  
        /// </summary>
        protected override void InitCulture()
        {
            // If a resource is missing or is not a string, the as cast gives null text.
            Ok.Text = GetGlobalResourceObject("UA", "btnOK") as string;
            Cancel.Text = GetGlobalResourceObject("UA", "btnCancel") as string;
            View.Title = GetGlobalResourceObject("IR", "IR_CheckAccountSettlementInfoSetting") as string;
        }

        /// <summary>
        ///     添加JavaScript文件引用
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("BAPView/js/Voucher-vsdoc.js");
            AddJsFile("FI/IR/IRInteReconciliation/JS/IRInteReconciliationSettlementInfoSetting-resx.js");
            AddJsFile("FI/IR/IRInteReconciliation/JS/IRInteReconciliationSettlementInfoSetting.js");
        }

        /// <summary>
        ///     初始化临时模板
        /// </summary>
        protected void InitStaticTemplate()
        {
        }

        /// <summary>
        ///     初始化功能
        /// </summary>
        protected override void InitFunction()
        {
        }

        /// <summary>
        ///     设置状态
        /// </summary>
        protected override void SetState()
        {
        }

        #region 处理AJAX动作

        /// <summary>
        ///     ajax方式查询
        /// </summary>
        /// <param name="ctx"></param>
        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            // Only the "Load" action is served here, and the return keeps the base handler from
            // also processing it. Every other action goes to the base.
            if ("Load".Equals(this.Action))
            {
                Load(ctx);
                return;
            }
            base.ExecuteAjaxAction(ctx);
        }

        /// <summary>
        /// This empty override replaces the base version, so no base view setup runs for this page.
        /// </summary>
        protected override void InitView(TongPage view)
        {
        }

        #endregion

        #region 控件初始化

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
        }

        #endregion

        #region ajax方法
        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool Save(IRInteReconciliationSettlementInfoSettingDTO dto, String schemeCode)
        {

            // Returns true whenever the service call completes; any exception it throws propagates
            // out of this method instead.
            settlementInfoSettingService.Save(dto, schemeCode);
            return true;
        }

        #endregion

        protected override void SaveStateToView()
        {
            base.SaveStateToView();
            // For the Load action, the rendered page also carries a $$Load() script call.
            if (this.Action == "Load")
            {
                JsRender.Add(@"$$Load();");
            }
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="context"></param>
        private void Load(AjaxActionContext context)
        {
            // This path shapes the returned data with the "BEISettlementInfoSetting" template, not
            // the "IRSettlementInfoSetting" one used by InitVoucher.
            VoucherTemplateName = "BEISettlementInfoSetting";
            // A null SchemeCode value makes ToString throw.
            string schemeCode = context.RequestData["SchemeCode"].ToString();
            IRReconciliationSchemeDTO plan = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode(schemeCode);
            IRInteReconciliationSettlementInfoSettingDTO settingDTO;
            if (plan != null)
            {
                // The setting is looked up by the scheme ID and the current user ID, both passed
                // as strings.
                settingDTO = settlementInfoSettingService.FindSettleInfo(plan.ID.ToString(), BusinessContext.Current.UserInfo.UserID.ToString());
            }
            else
            {
                // An unknown scheme code gives a new empty DTO instead of an error.
                settingDTO = new IRInteReconciliationSettlementInfoSettingDTO();
            }
            VoucherInfo voucherInfo = VoucherInfoService.getVoucherInfo(VoucherTemplateName);
            // The DTO is converted, using the template info, into a dictionary that becomes the
            // ajax response data.
            context.ResponseData.Data = VoucherHelper.getDictionayDTOByVoucherInfo(voucherInfo, settingDTO);
        }

        private IRInteReconciliationSettlementInfoSettingDTO GetCurDto()
        {
            // Read from the page request under "schemeCode", whereas Load reads "SchemeCode" from
            // the ajax request data. Otherwise the lookup and the empty-DTO fallback match Load.
            string schemeCode = Request["schemeCode"];
            IRReconciliationSchemeDTO plan = ServiceFactory.getService<IIRReconciliationSchemeService>().FindByCode(schemeCode);
            IRInteReconciliationSettlementInfoSettingDTO settingDTO;
            if (plan != null)
            {
                settingDTO = settlementInfoSettingService.FindSettleInfo(plan.ID.ToString(), BusinessContext.Current.UserInfo.UserID.ToString());
            }
            else
            {
                settingDTO = new IRInteReconciliationSettlementInfoSettingDTO();
            }
            return settingDTO;
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Relies on VoucherInfo having been loaded by InitVoucher, or this throws. These
            // handler names differ from the ones InitVoucher set on the WebVoucher itself.
            VoucherInfo.SetFieldValue("OnValueChange", "ValueChangedHandler");
            VoucherInfo.SetFieldValue("OnRefChanged", "RefChangedHandler");
        }
    }
}
