using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using AjaxPro;
using Aspose.Cells;
using Ufida.T.UIP.SM.MessageCenter;
using Ufida.T.BAP.Web.MVC;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Ufida.T.EAP.Web.UI.Util;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base.Util;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.VoucherExt.DTO;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.EAP.Excel;
using Ufida.T.EAP.DALREVIK.UIP;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DALREVIK.Import;
using Ufida.T.EAP.OSS.Interface;
using Ufida.T.EAP.DALREVIK.Interface;
using Ufida.T.EAP.MessageCenter;
using Ufida.T.EAP.UIP.Base;
using System.Collections;
using System.Web;
using System.Data;
using Ufida.T.EAP.Web.UI.Session;
using Ufida.T.SM.Interface;

namespace Ufida.T.SM.UIP
{
    [AjaxNamespace("MessageTemplate")]
    public abstract partial class MessageViewBase<I, M> : MessageViewBase where I : class where M : Domains.DTO, new()
    {
        /// <summary>
        /// Enum items here are looked up by id string (message type, priority, send time type)
        /// through this service.
        /// </summary>
        protected IEnumService enumService = ServiceFactory.getService<IEnumService>();
        protected IAccountOptionService accountOptionService = ServiceFactory.getService<IAccountOptionService>();
        /// <summary>
        /// Filled by InitBaseControls from page control IDs; a control missing from the page is
        /// stored as null, which is why several loaders check the entry before using it.
        /// </summary>
        private Dictionary<ControlType, Control> ctls = new Dictionary<ControlType, Control>();
        /// <summary>
        /// Both rights start as true and change only in InitPrivilege, and only when MenuCode is
        /// set; isHasUpdateOrAdd goes to the client as a script variable.
        /// </summary>
        protected bool isHasUpdate = true;
        protected bool isHasAdd = true;
        protected bool isHasUpdateOrAdd = true;
        protected bool IsHasSearchOption = true;
        protected bool IsHasSendTime = true;
        protected bool IsHasAssReceivers = true;
        protected bool IsRegisterMessageRule = true;

        /// <summary>
        /// Set by InitDomainType to typeof(I); InvokeMethod fills it lazily if it is still null.
        /// </summary>
        private System.Type interfaceType = null; //接口的类型名
        private System.Type modelType; // 实体类的类型名

        /// <summary>
        /// The DTO being edited: loaded by ID in LoadBaseInfo, or created in GetBaseDate for new
        /// and copied rules, then filled field by field before saving.
        /// </summary>
        private M currentDTO;
        /// <summary>
        /// Filter items taken from the session or the database by GetFilterItems and written back
        /// by SaveFilterItems after the rule is saved.
        /// </summary>
        private DataTable filterItemsDT = null;//筛选项

        private Ufida.T.EAP.DataStruct.Context.UserInfo userInfo;
        private string menuCode;
        /// <summary>
        /// The ID of the edited rule; LoadBaseInfo sets it to an empty string for new or copied
        /// rules so that saving creates a new record.
        /// </summary>
        private string messageRuleId;

        /// <summary>
        /// 当前正在进行编辑的DTO
        /// </summary>
        protected M CurrentDTO
        {
            get
            {
                return this.currentDTO;
            }
            set
            {
                this.currentDTO = value;
            }
        }

        public Ufida.T.EAP.DataStruct.Context.UserInfo _UserInfo
        {
            get
            {
                return this.userInfo;
            }
            set
            {
                this.userInfo = value;
            }
        }

        public string MenuCode
        {
            get
            {
                return this.menuCode;
            }
            set
            {
                this.menuCode = value;
            }
        }

        public Dictionary<ControlType, Control> Ctls
        {
            get
            {
                return this.ctls;
            }
            set
            {
                this.ctls = value;
            }
        }

        /// <summary>
        /// 发送优先级
        /// </summary>
        protected string Priority { get; set; }

        /// <summary>
        /// 消息规则ID
        /// </summary>
        protected string MessageRuleId
        {
            get
            {
                return this.messageRuleId;
            }
            set
            {
                this.messageRuleId = value;
            }
        }

        /// <summary>
        /// 收件人附属附件ID
        /// </summary>
        protected string ReceiversAttachmentId { get; set; }

        /// <summary>
        /// 判断页面是否是只读
        /// </summary>
        protected bool IsReadOnly
        {
            get
            {
                // Read-only when editing without the edit right, or adding without the add right.
                // Example: isUpdate = true and isHasUpdate = false gives true; isUpdate = false
                // and isHasAdd = true gives false.
                if (this.isUpdate && !this.isHasUpdate || !this.isUpdate && !this.isHasAdd)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Each page subclass supplies these: MessageType and RuleType are enum ids passed to
        /// enumService, RuleTypeId goes to FireMesssageRule and Title becomes the page title.
        /// </summary>
        protected abstract string MessageType { get; }
        protected abstract string MessageObject { get; }
        protected abstract string RuleType { get; }
        protected abstract string RuleTypeId { get; }
        protected abstract string Title { get; }

        /// <summary>
        /// Created in InitGrid over the Receivers control; GetReceiversList reads edited rows from
        /// it and LoadReceivers fills it.
        /// </summary>
        protected GridHelper gridHelper;

        /// <summary>
        /// True when the Action query value is "edit" in any case, as set in Init.
        /// </summary>
        protected bool isUpdate;

        private RequestContext context;//页面请求上下文
        public RequestContext Context { get { return this.context; } set { this.context = value; } }

        private Page curPage;
        public Page CurPage { get { return this.curPage; } set { this.curPage = value; } }
        
        private string idSMSTemplate;
        public string IdSMSTemplate { get { return this.idSMSTemplate; } set { this.idSMSTemplate = value; } }

        private string idDalrevikSendContent;
        public string IdDalrevikSendContent { get { return this.idDalrevikSendContent; } set { this.idDalrevikSendContent = value; } }

        /// <summary>
        /// The current skin name from the session, used to fill the {Theme} placeholder in
        /// AddStyleFile.
        /// </summary>
        protected string Skin
        {
            get
            {
                return SessionStateManager.GetSession<string>("Skin");
            }
        }
        #region page overrides

        /// <summary>
        /// Steps run in a fixed order: controls and grid first, because Init attaches to btnOK and
        /// LoadData fills the grid; ResponseJs and SetState run only on the first request, not on
        /// postbacks. Any exception becomes a client alert through HandleException.
        /// </summary>
        public override void Run(RequestContext requestContext)
        {
            try
            {
                // The request context and page are kept in fields because every later step reads
                // the controls and query string through them.
                this.context = requestContext;
                this.curPage = this.context.Page;
                this.InitControls();
                this.Init();
                this.LoadData();
                if (!this.curPage.IsPostBack)
                {
                    this.ResponseJs();
                    this.SetState();
                }

            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
            finally { }
        }
        #endregion page overrides

        #region init methods

        /// <summary>
        /// 响应页面
        /// </summary>
        protected virtual void ResponseJs()
        {
            // Writes page-level JavaScript variables that the client script uses; isUpdate is
            // always written as false here, whatever the Action is.
            StringBuilder builder = new StringBuilder();
            builder.Append("var isUpdate=false;")
                   .Append("var isHasUpdateOrAdd=" + this.isHasUpdateOrAdd.ToString().ToLower() + ";")
                   .Append("var isReadOnly=" + this.IsReadOnly.ToString().ToLower() + ";")
                   .Append("var messageRuleId='" + Ufida.T.EAP.Utils.Security.HttpInterceptor.HtmlEncode(this.messageRuleId) + "';");
                  
            // The attachment ID is written without HTML encoding, unlike messageRuleId above.
            if (this.ReceiversAttachmentId != null)
            {
                builder.Append("var receiversAttachmemtId='" + this.ReceiversAttachmentId.ToString() + "';");
            }
            
            // Each related DTO ID is written only when the field is set; DalrevikSendContent and
            // MessageContent are read as SMSTemplateDTO as well.
            if (this.currentDTO != null && this.currentDTO.GetFieldValue("SMSTemplateDTO") != null)
            {
                builder.Append("var sMSTemplateId='" + (this.currentDTO.GetFieldValue("SMSTemplateDTO") as SMSTemplateDTO).ID + "';");
            }
            if (this.currentDTO != null && this.currentDTO.GetFieldValue("DalrevikSendContent") != null)
            {
                builder.Append("var dalrevikSendContentId='" + (this.currentDTO.GetFieldValue("DalrevikSendContent") as SMSTemplateDTO).ID + "';");
            }
            if (this.currentDTO != null && this.currentDTO.GetFieldValue("MessageContent") != null)
            {
                builder.Append("var msgContentId='" + (this.currentDTO.GetFieldValue("MessageContent") as SMSTemplateDTO).ID + "';");
            }
            if (this.currentDTO != null && this.currentDTO.GetFieldValue("SendTimeRuleDTO") != null)
            {
                builder.Append("var sendTimeId='" + (this.currentDTO.GetFieldValue("SendTimeRuleDTO") as SendTimeRuleDTO).ID + "';");
            }
            // Registered once under the key "mc" as a client script block, with script tags added
            // by the final true argument.
            this.curPage.ClientScript.RegisterClientScriptBlock(this.CurPage.GetType(), "mc", builder.ToString(), true);
        }
        
        /// <summary>
        /// Runs only on the first request. It first locks every control when IsReadOnly, then
        /// applies fixed visibility that holds whatever the read-only state.
        /// </summary>
        protected virtual void SetState()
        {
            // SearchOption must be an HtmlInputButton; a missing or differently typed control
            // makes this cast yield null and the assignment throw.
            if (!this.IsHasSearchOption)
            {
                ((this.ctls[ControlType.SearchOption]) as HtmlInputButton).Visible = false;
            }
            // In read-only mode each control is disabled by its type; HTML and server buttons stay
            // usable only when their key is btnCancel, so the user can still leave the page.
            if (IsReadOnly)
            {
                gridHelper.TableInfo.ReadOnly = true;
                foreach (KeyValuePair<ControlType, Control> pair in this.ctls)
                {
                    if (pair.Value is RefComboBox)
                    {
                        (pair.Value as RefComboBox).Enabled = false;
                    }
                    else if (pair.Value is HtmlInputCheckBox)
                    {
                        (pair.Value as HtmlInputCheckBox).Disabled = true;
                    }
                    else if (pair.Value is TextBox)
                    {
                        (pair.Value as TextBox).Enabled = false;
                    }
                    else if (pair.Value is CheckBox)
                    {
                        (pair.Value as CheckBox).Enabled = false;
                    }
                    else if (pair.Value is RadioButtonList)
                    {
                        (pair.Value as RadioButtonList).Enabled = false;
                    }
                    else if (pair.Value is CheckBoxList)
                    {
                        (pair.Value as CheckBoxList).Enabled = false;
                    }
                    else if (pair.Key == ControlType.AssociateReceiver)
                    {
                        (pair.Value as CheckBoxList).Enabled = false;
                    }
                    else if (pair.Value is HtmlInputButton)
                    {
                        if (pair.Key != ControlType.btnCancel)
                        {
                            (pair.Value as HtmlInputButton).Disabled = true;
                        }
                    }
                    else if ((pair.Value is Button) && (pair.Key != ControlType.btnCancel))
                    {
                        (pair.Value as Button).Enabled = false;
                    }
                }
            }
            // 这个地方进行统一设置，由于底部工具栏上的按钮可能已经隐藏了的，所以
            // 上面设置显示属性之后，到这里全部设置非显示属性
            this.ctls[ControlType.divVoucherSendTime].Visible = false;
            // These settings run last so that any earlier show or hide is overridden: the
            // send-time block, receiver search, send-template block and message-content button are
            // hidden and the receivers grid is shown.
            this.ctls[ControlType.SearchReceivers].Visible = false;
            this.ctls[ControlType.Receivers].Visible = true;
            // 首先需要将“发送模板”隐藏
            this.ctls[ControlType.divPrintTemplate].Visible = false;
            this.ctls[ControlType.MessageContent].Visible = false;
        }

        /// <summary>
        /// 初始化控件
        /// </summary>
        protected virtual void Init()
        {
            // Reads the menu code and edit mode first, because InitPrivilege and IsReadOnly depend
            // on them.
            this.curPage.Title = Title;
            this.menuCode = this.curPage.Request.QueryString["MenuCode"];
            // A missing Action counts as not editing here, unlike the later ToLower() calls on the
            // same value, which need it to be present.
            this.isUpdate = string.Equals(this.curPage.Request.QueryString["Action"],"edit", StringComparison.OrdinalIgnoreCase);
            Ufida.T.UIP.Util.HelpControl.PutContainer(this.curPage.Form, context.HttpContext.Request.Url.ToString());
            (this.ctls[ControlType.btnOK] as Button).Click += new EventHandler(btnOK_Click);

            // Sets the types used by InvokeMethod before any reflective service call can happen.
            this.InitDomainType();
            this.InitPrivilege();
            // The grid was built in InitControls before privileges were known, when IsReadOnly was
            // still false, so read-only is applied again here after InitPrivilege.
            if (this.IsReadOnly)
            {
                gridHelper.TableInfo.ReadOnly = true;
            }
            this.RegisterJS();
            this.AddStyleFile2View();
           
        }
        
        /// <summary>
        /// Save handler. It builds the DTO, validates, saves, moves attachments and fires the rule
        /// in that order, then clears session state; any exception clears the session and is shown
        /// as an alert.
        /// </summary>
        protected virtual void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                bool hasSMessage = false;
                // A send time rule of type "994" in the session forces a full save even when the
                // client reports dtoState = "false".
                SendTimeRuleDTO sendTimeDTO = TPContext.Current.Session[TPContext.Current.User.UserID + "_SendTimeDTO"] as SendTimeRuleDTO;
                if (sendTimeDTO != null)
                {
                    if (null != sendTimeDTO.SendTimeType && sendTimeDTO.SendTimeType.Id == "994")
                    {
                        hasSMessage = true;
                    }
                }
                // When the client marks the form unchanged (dtoState "false") and no such send
                // time rule is set, only the success alert is shown and nothing is saved.
                if (!hasSMessage && this.curPage.Request.Form["dtoState"] == "false")
                {
                    MessageAlert(ResourceHelper.GetResourceValue("SM", "MC_SaveSuccess"));
                    return;
                }
                // GetDTOData must come before BeforeSave, because validation reads the receivers,
                // channels and associate receiver set on the DTO.
                GetDTOData();
                BeforeSave();
                // The ID is read before SaveData, because on edit SaveData may replace it;
                // UpdateAttachment needs the pre-save ID to find the existing attachment link.
                string oldDtoId = GetOldDtoId(this.CurrentDTO);
                SaveData();
                UpdateAttachment(oldDtoId, this.CurrentDTO);
                RegisterMessageRule();

                // Session data from popups (templates, send time, search plan, filters) is cleared
                // only after everything has been used to save.
                this.ClearSession();
                if(curPage.Request.QueryString["Action"].ToLower()=="edit")
                {
                    this.ClearEditSession();
                }
            }
            catch (Exception exc)
            {
                // The session is cleared on failure too, so popup selections made before the
                // failure are not kept for the next try.
                this.ClearSession();
                HandleException(exc);
            }
        }

        /// <summary>
        /// 如果是编辑，返回编辑之前的dtoID，用于更新附属附件与单据发送规则的关联
        /// </summary>
        /// <param name="dto"></param>
        private string GetOldDtoId(Domains.DTO dto)
        {
            // Edit mode returns the DTO's current ID; new and copied rules return an empty string,
            // which UpdateAttachment does not use.
            if (string.Equals(this.curPage.Request.QueryString["Action"].ToString(), "edit", StringComparison.OrdinalIgnoreCase))
            {
                return dto.ID.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Moves attachments to the saved rule's ID, and only for DTOs named IndMessageRuleDTO or
        /// VoucherMessageRuleDTO; other rule types are skipped.
        /// </summary>
        private void UpdateAttachment(string oldDtoId,Domains.DTO dto)
        {
            if (dto == null)
                return;
            if (dto.AliName=="IndMessageRuleDTO" || dto.AliName=="VoucherMessageRuleDTO")
            {
                IAttachmentService attachmentService = ServiceFactory.getService<IAttachmentService>();
                string menuCode = curPage.Request["MenuCode"];
                string dtoId = string.Empty;
                // On edit the old key is MenuCode plus the pre-save ID; a new rule uses MenuCode
                // plus the user ID and "-1". Example: menu "M1", user "u7", saved ID 42 moves
                // "M1_u7_-1" to "M1_42".
                if (string.Equals(this.curPage.Request.QueryString["Action"].ToString(), "edit", StringComparison.OrdinalIgnoreCase))
                {
                    dtoId = menuCode + "_" + oldDtoId;
                }
                else
                {
                    dtoId = menuCode + "_" + GetUserId() + "_-1";
                }
                attachmentService.UpdateAssociateID(dtoId, menuCode + "_" + dto.ID.ToString());
            }
        }

        /// <summary>
        /// Order matters: GetBaseDate creates the DTO when needed, so it runs first; GetSendTime
        /// reads the message type it sets, and GetFilterItems reads the search plan set by
        /// GetSearchPlan.
        /// </summary>
        protected virtual void GetDTOData()
        {
            // Base fields, then the associate receivers, channel flags, per-channel contents, send
            // time, search plan, grid receivers and filter items.
            this.GetBaseDate();
            this.GetAccReceivers();
            this.GetSendType();
            this.GetSMSTemplate();
            this.GetDalrevikSendContent();
            this.GetMessageContent();
            this.GetSendTime();
            this.GetSearchPlan();
            this.GetReceivers();
            this.GetFilterItems();
        }

        protected virtual void BeforeSave()
        {
            //检查必输项
            if (IsHasAssReceivers)
            {
                // A rule whose MessageObject enum id is "1565" skips the receiver check below.
                bool searchMsg = false;
                if (this.currentDTO.GetFieldValue("MessageObject") != null)
                {
                    EnumItem msgObj = this.currentDTO.GetFieldValue("MessageObject") as EnumItem;
                    if (msgObj != null)
                    {
                        searchMsg = string.Compare(msgObj.Id, "1565", true) == 0;
                    }
                }
                // Otherwise at least one receiver source is required: a grid receiver, a non-empty
                // associate receiver string, or the attachment checkbox ticked; with none, a
                // business error is thrown.
                if (!searchMsg && (this.currentDTO.GetFieldValue("MessageReceiversDTOs") as IList<MessageReceiversDTO>).Count == 0 
                    && (this.currentDTO.GetFieldValue("AssociateReceiver") == null || string.IsNullOrEmpty(this.currentDTO.GetFieldValue("AssociateReceiver").ToString())) 
                        && !((this.ctls[ControlType.receiversAttachmentsChk]) as CheckBox).Checked)
                {
                    throw new BusinessException("SM_MessageCenter_RecieverIsNotNull");
                }
            }
            else if ((this.currentDTO.GetFieldValue("MessageReceiversDTOs") as IList<MessageReceiversDTO>).Count == 0)
            {
                throw new BusinessException("SM_MessageCenter_RecieverIsNotNull");
            }
            //检查网之通连接
            IMessageCenterService service = ServiceFactory.getService<IMessageCenterService>();
            // An enabled channel without connection settings is turned off on the page before the
            // error is thrown, so the checkbox shows the unusable channel as cleared.
            if (Convert.ToBoolean(this.currentDTO.GetFieldValue("Mail")) && !service.CheckSettings(Ufida.T.EAP.MessageCenter.DTO.MessageType.Email))
            {
                ((this.ctls[ControlType.Mail] as CheckBox)).Checked = false;
                throw new BusinessException("SM_MC_EmailNoConnectionConfig");
            }
            if (Convert.ToBoolean(this.currentDTO.GetFieldValue("SMS")) && !service.CheckSettings(Ufida.T.EAP.MessageCenter.DTO.MessageType.SMS))
            {
                ((this.ctls[ControlType.SMS] as CheckBox)).Checked = false;
                throw new BusinessException("SM_MC_SMSNoConnectionConfig");
            }
        }

        /// <summary>
        /// Joins the selected list values, each followed by ";". Example: A and C selected gives
        /// "A;C;"; no selection gives "", which BeforeSave treats as no associate receiver.
        /// </summary>
        protected virtual void GetAccReceivers()
        {
            if (IsHasAssReceivers)
            {
                CheckBoxList accReceiversList = this.ctls[ControlType.AssociateReceiver] as CheckBoxList;
                StringBuilder accReceivers = new StringBuilder();
                foreach (ListItem li in accReceiversList.Items)
                {
                    if (li.Selected)
                    {
                        accReceivers.Append(li.Value + ";");
                    }
                }
                this.currentDTO.SetFieldValue("AssociateReceiver", accReceivers.ToString());
            }
        }

        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="exc"></param>
        protected virtual void HandleException(Exception exc)
        {
            //消息提示框
            string message = string.Empty;
            // Code "101" is set by GetFilterItems on any filter-loading failure and takes
            // precedence over all other handling.
            if (Convert.ToString(exc.Data["code"]) == "101")
            {
                message = "请设置发送条件！";
            }
            else if (exc.InnerException != null)
            {
                // A business exception's ErrorCode is looked up as a resource key in the "SM"
                // resources, whether it is the inner exception or the exception itself; the inner
                // exception is checked first.
                if (exc.InnerException is BusinessException)
                {
                    message = ResourceHelper.GetResourceValue("SM", (exc.InnerException as BusinessException).ErrorCode);
                }
                else
                {
                    message = exc.InnerException.Message;
                }

            }
            else if (exc is BusinessException)
            {
                message = ResourceHelper.GetResourceValue("SM", (exc as BusinessException).ErrorCode);
            }
            else
            {
                message = exc.Message;
            }
            MessageAlert(message);
        }

        /// <summary>
        /// Paths are relative to the application root; AddJsFile prefixes the application path and
        /// appends the tag to scriptContainer.
        /// </summary>
        protected virtual void AddJsFile2View()
        {
            AddJsFile("BAPView/js/Bap-vsdoc.js");
            AddJsFile("BAPView/js/Bap-resx.js");
            AddJsFile("CommonPage/printservices/js/temp.js");
            AddJsFile("SM/MessageCenter/Js/Card/Message-resx.js");
            AddJsFile("SM/MessageCenter/Js/Card/MessageViewBase.js");
        }

        protected virtual void AddStyleFile2View()
        {
            // A BasePage instance is created only to register its control stylesheets on the
            // current page.
            BasePage mbase = new BasePage();
            mbase.RegCtlCss(this.curPage);
            AddStyleFile("css/MessageCenter.css");
            AddStyleFile("css/RadComboBoxImageIE8.css");
        }

        /// <summary>
        /// AJAX proxies are registered before the script files are added.
        /// </summary>
        protected virtual void RegisterJS()
        {
            this.RegisterAjax2View();
            this.AddJsFile2View();
        }

        /// <summary>
        /// 将需要客户端调用的类型注册到客户端
        /// </summary>
        protected virtual void RegisterAjax2View()
        {
            // Registering the concrete page type exposes its [AjaxMethod] members to the client;
            // CardHelper is registered against the current page.
            AjaxPro.Utility_RWS.RegisterTypeForAjaxNonDefaultScript(this.GetType());
            AjaxPro.Utility_RWS.RegisterTypeForAjax(typeof(CardHelper), this.curPage);
        }

        /// <summary>
        /// 初始化基本的控件
        /// </summary>
        protected virtual void InitBaseControls()
        {
            //基本信息区域
            this.ctls.Add(ControlType.Code, this.curPage.FindControl("txtMessageCode"));
            // Dictionary.Add throws on a duplicate key, so this method can run only once per
            // instance; a control ID not found on the page is stored as null.
            this.ctls.Add(ControlType.Name, this.curPage.FindControl("txtMessageName"));
            this.ctls.Add(ControlType.divBaseInfo, this.curPage.FindControl("divBaseInfo"));
            this.ctls.Add(ControlType.MessageType, this.curPage.FindControl("rcbMessageType"));
            this.ctls.Add(ControlType.MessageObject, this.curPage.FindControl("rcbMessageObject"));
            //人员区域
            this.ctls.Add(ControlType.divAccRecievers, this.curPage.FindControl("fieldset_AccRecievers"));
            this.ctls.Add(ControlType.AssociateReceiver, this.curPage.FindControl("chkAssociateReceiver"));
            this.ctls.Add(ControlType.Receivers, this.curPage.FindControl("divReceivers"));
            this.ctls.Add(ControlType.SearchReceivers, this.curPage.FindControl("divSearchReceivers"));
            this.ctls.Add(ControlType.fieldset_Receivers, this.curPage.FindControl("fieldset_Receivers"));
            //发送方式区域
            this.ctls.Add(ControlType.SMS, this.curPage.FindControl("chkSMS"));
            this.ctls.Add(ControlType.SMSTemplate, this.curPage.FindControl("btnSetSMSTemplate"));
            this.ctls.Add(ControlType.Mail, this.curPage.FindControl("chkMail"));
            this.ctls.Add(ControlType.MailAttachment, this.curPage.FindControl("btnMail"));
            this.ctls.Add(ControlType.InterMessage, this.curPage.FindControl("chkInterMessage"));
            this.ctls.Add(ControlType.Dalrevik, this.curPage.FindControl("chkDalrevik"));
            this.ctls.Add(ControlType.Weixin, this.curPage.FindControl("chkWeixin"));
            this.ctls.Add(ControlType.DalrevikSendContent, this.curPage.FindControl("btnDalrevikSendContent"));
            this.ctls.Add(ControlType.MessageContent, this.curPage.FindControl("btnMessageContent"));
            this.ctls.Add(ControlType.Priority, this.curPage.FindControl("rcbPriority"));
            //发送模板区域
            this.ctls.Add(ControlType.divPrintTemplate, this.curPage.FindControl("divSendTemplate"));
            this.ctls.Add(ControlType.PrintTemplate, this.curPage.FindControl("rcbSentTemplate"));
            //发送时间区域
            this.ctls.Add(ControlType.divVoucherSendTime, this.curPage.FindControl("divSendTime"));
            this.ctls.Add(ControlType.VoucherSendTime, this.curPage.FindControl("rdoSendTime"));
            //消息标题与内容区域
            this.ctls.Add(ControlType.SendTitle, this.curPage.FindControl("txtSendTitle"));
            this.ctls.Add(ControlType.SendBody, this.curPage.FindControl("txtSendText"));
            //按钮区域
            this.ctls.Add(ControlType.SearchOption, this.curPage.FindControl("btnSearchOption"));
            this.ctls.Add(ControlType.SendTime, this.curPage.FindControl("btnSendTime"));
            this.ctls.Add(ControlType.scriptContainer, this.curPage.FindControl("scriptContainer"));
            this.ctls.Add(ControlType.btnOK, this.curPage.FindControl("btnOK"));
            this.ctls.Add(ControlType.btnCancel, this.curPage.FindControl("btn_Cancel"));
            this.ctls.Add(ControlType.divContent, this.curPage.FindControl("divContent"));
            //附属人员附件区域
            this.ctls.Add(ControlType.receiversAttachments, this.curPage.FindControl("btnReceiversAttachments"));
            this.ctls.Add(ControlType.receiversAttachmentsChk, this.curPage.FindControl("chkReceiversAttachments"));
            this.ctls.Add(ControlType.divReceiversAttachments, this.curPage.FindControl("divReceiversAttachments"));
            this.ctls.Add(ControlType.receiversAttachmentsId, this.curPage.FindControl("receiversAttachmentsId"));
            
            //模板区域
            this.ctls.Add(ControlType.btnRefTemplate, this.curPage.FindControl("btnRefTemplate"));
            this.ctls.Add(ControlType.lbReceiversAttachmentCounter, this.curPage.FindControl("lbReceiversAttachmentCounter"));
            this.ctls.Add(ControlType.Literal141, this.curPage.FindControl("Literal141"));
        }

        /// <summary>
        /// LoadBaseInfo runs on every request so messageRuleId and currentDTO are restored on
        /// postbacks too; the other loaders fill controls and session only on the first request.
        /// </summary>
        protected virtual void LoadData()
        {
            this.LoadBaseInfo();
            if (!this.curPage.IsPostBack)
            {
                this.LoadMessageType();
                LoadReceivers();
                LoadSendType();
                this.LoadSearchPlan();
                // The user is set here because the session keys below are built from UserID.
                if (this.userInfo == null || string.IsNullOrWhiteSpace(this.userInfo.UserID))
                {
                    this.userInfo = TPContext.Current.User as UserInfo;
                }
                // LoadSearchPlan above may have just placed this plan in the session; the filter
                // items are cached only for a filter-type plan.
                var searchPlan = TPContext.Current.Session[this.userInfo.UserID + "_MessageSearchPlan"] as SearchPlanInfo;
                this.LoadFilterItems(searchPlan);
                this.LoadSendTime();

            }
        }

        /// <summary>
        /// 加载附属人员控件
        /// 因为各个子消息接受者不一样，目前外部接受者只有【收发通知】使用
        /// </summary>
        protected virtual void LoadAssReceivers()
        {
        }

        /// <summary>
        /// 加载消息类型
        /// </summary>
        protected virtual void LoadMessageType()
        {
            // Pages without the message type control skip this step.
            if (this.ctls[ControlType.MessageType] == null)
            {
                return;
            }
            RefComboBox rcbMsgType = this.ctls[ControlType.MessageType] as RefComboBox;
            EnumItem enumItem = enumService.getEnumItem(MessageType);
            if (enumItem != null)
            {
                rcbMsgType.Value = enumItem.Id;
                rcbMsgType.Text = enumItem.Name;
                // Only the page's own message type is offered in the combo, so the user cannot
                // pick another type.
                rcbMsgType.EnumItems = new EnumItem[] { enumItem };
                rcbMsgType.EnumName = "MessageType";//需绑定枚举的名称
            }  
        }
        
        /// <summary>
        /// Runs only when the SMS channel is ticked: a template placed in the session by the
        /// editing popup is moved onto the DTO and the key is cleared so it is used once.
        /// </summary>
        protected virtual void GetSMSTemplate()
        {
            if (((this.ctls[ControlType.SMS]) as CheckBox).Checked)
            {
                // The key includes both the data source and the user ID, so two logins by the same
                // user on different data sources do not share the value.
                string sessionName = userInfo.DataSource + "_" + userInfo.UserID + "_SMSTemplateDTO";
                if (TPContext.Current.Session[sessionName] != null)
                {
                    SMSTemplateDTO tempDTO = TPContext.Current.Session[sessionName] as SMSTemplateDTO;
                    this.currentDTO.SetFieldValue("SMSTemplateDTO", tempDTO);
                    TPContext.Current.Session[sessionName] = null;
                }
                else if (this.curPage.Request.QueryString["Action"].ToLower() == "edit")
                {
                    // With no new template in the session, an edit keeps the existing one through
                    // SetDTOMsgTemplate, which does nothing here unless a subclass overrides it.
                    SetDTOMsgTemplate("SMSTemplateDTO");
                }
            }
        }

        /// <summary>
        /// Same one-time session transfer as GetSMSTemplate, for the Dalrevik send content when
        /// that channel is ticked.
        /// </summary>
        protected virtual void GetDalrevikSendContent()
        {
            if (((this.ctls[ControlType.Dalrevik]) as CheckBox).Checked)
            {
                string sessionName = userInfo.DataSource + "_" + userInfo.UserID + "_DalrevikSendContent";
                if (TPContext.Current.Session[sessionName] != null)
                {
                    SMSTemplateDTO tempDTO = TPContext.Current.Session[sessionName] as SMSTemplateDTO;
                    this.currentDTO.SetFieldValue("DalrevikSendContent", tempDTO);
                    TPContext.Current.Session[sessionName] = null;
                }
                else if (this.curPage.Request.QueryString["Action"].ToLower() == "edit")
                {
                    SetDTOMsgTemplate("DalrevikSendContent");
                }
            }
        }

        /// <summary>
        /// Hook for subclasses to restore a saved template field by name during edit; the base
        /// version leaves the DTO unchanged.
        /// </summary>
        public virtual void SetDTOMsgTemplate(string MsgTemplate)
        {

        }

        //清除编辑前放在缓存里的发送内容
        private void ClearEditSession()
        {
            // The key has the form UserID$DataSource$ID$Action, the same form
            // SetMsgObjectSwitchSession writes when its keyword starts with the ID and action.
            string sessionName = this.userInfo.UserID + "$" + this.userInfo.DataSource + "$" + curPage.Request.QueryString["ID"] + "$" + curPage.Request.QueryString["Action"];
            if (TPContext.Current.Session[sessionName] != null)
            {
                TPContext.Current.Session[sessionName] = null;
            }
        }

        /// <summary>
        /// Same one-time session transfer, for the internal message content when the internal
        /// message channel is ticked.
        /// </summary>
        protected virtual void GetMessageContent()
        {
            if (((this.ctls[ControlType.InterMessage]) as CheckBox).Checked)
            {
                string sessionName = userInfo.DataSource + "_" + userInfo.UserID + "_MessageContent";
                if (TPContext.Current.Session[sessionName] != null)
                {
                    SMSTemplateDTO tempDTO = TPContext.Current.Session[sessionName] as SMSTemplateDTO;
                    this.currentDTO.SetFieldValue("MessageContent", tempDTO);
                    TPContext.Current.Session[sessionName] = null;
                }
                else if (this.curPage.Request.QueryString["Action"].ToLower() == "edit")
                {
                    SetDTOMsgTemplate("MessageContent");
                }
            }
        }

        /// <summary>
        /// 获取当前DTO的基本属性的数据
        /// </summary>
        protected virtual void GetBaseDate()
        {
            // A new DTO is created for new and copied rules; in copy mode messageRuleId has been
            // emptied by LoadBaseInfo, so the new DTO has no ID and is saved as a new record.
            if (this.currentDTO == null || curPage.Request.QueryString["Action"].Equals("copy", StringComparison.OrdinalIgnoreCase))
            {
                this.currentDTO = new M();
                // Code and name are trimmed, so surrounding spaces are never stored.
                this.currentDTO.ID = messageRuleId;
            }
            this.currentDTO.Code = ((this.ctls[ControlType.Code] as TextBox).Text.Trim());
            this.currentDTO.Name = ((this.ctls[ControlType.Name] as TextBox).Text.Trim());
            // The message type is stored as an enum item; the message object is stored only as its
            // raw combo value in IdmessageObject.
            this.currentDTO.SetFieldValue("MessageType", enumService.getEnumItem((this.ctls[ControlType.MessageType] as RefComboBox).Value));
            this.currentDTO.SetFieldValue("IdmessageObject", (this.ctls[ControlType.MessageObject] as RefComboBox).Value);
            // When userInfo has not been set yet, it is taken from the context; a user who is not
            // logged in stops the save with a SessionException.
            if (this.userInfo == null)
            {
                this.userInfo = TPContext.Current.User as UserInfo;
                if (!userInfo.IsLogin)
                {
                    throw new SessionException();
                }
            }
            this.currentDTO.SetFieldValue("Iduser", this.userInfo.UserID);
        }

        /// <summary>
        /// 将当前消息保存
        /// </summary>
        protected virtual void SaveData()
        {
            // On edit the session key that LoadBaseInfo reads is replaced around the save, so the
            // next load of the page finds the rule's ID after CreateBeforeDelete.
            if (string.Equals(curPage.Request.QueryString["Action"].ToString(), "edit", StringComparison.OrdinalIgnoreCase))
            {
                // The key is UserID_MenuCode_ID, the same form LoadBaseInfo uses to find the
                // edited rule's ID.
                string key = GetUserId() + "_" + MenuCode + "_" + curPage.Request.QueryString["ID"];
                TPContext.Current.Session.Remove(key);
                this.InvokeMethod("CreateBeforeDelete", new object[] { this.currentDTO });
                // Stores the ID the DTO holds after the call under the same key, so a later edit
                // request resolves the rule by this ID.
                TPContext.Current.Session.Add(key, this.currentDTO.ID.ToString());
            }
            else
            {
                // New and copied rules are created directly.
                this.InvokeMethod("Create", new object[] { this.currentDTO });
            }

            // Filter items are saved after the rule so they are written for the plan attached to
            // the saved DTO; nothing is written when there is no plan or no filter table.
            var searchPlan = currentDTO.GetFieldValue("SearchPlan") as SearchPlanInfo;
            this.SaveFilterItems(searchPlan, filterItemsDT);
            // This alert is registered before UpdateAttachment and RegisterMessageRule run;
            // because startup scripts share the key "MC_Alert", a later alert in the same request
            // does not replace it.
            MessageAlert(ResourceHelper.GetResourceValue("SM", "MC_SaveSuccess"));
        }

        /// <summary>
        /// A send time rule from the session popup wins and is used once; otherwise a default is
        /// built from the message type.
        /// </summary>
        protected virtual void GetSendTime()
        {
            if (IsHasSendTime)
            {
                // The send time key is per user only, without the data source.
                if (TPContext.Current.Session[userInfo.UserID + "_SendTimeDTO"] != null)
                {
                    SendTimeRuleDTO sendTimeDTO = TPContext.Current.Session[userInfo.UserID + "_SendTimeDTO"] as SendTimeRuleDTO;
                    this.currentDTO.SetFieldValue("SendTimeRuleDTO", sendTimeDTO);
                    TPContext.Current.Session[userInfo.UserID + "_SendTimeDTO"] = null;
                }
                else
                {
                    EnumItem messageTypeEnum = this.currentDTO.GetFieldValue("MessageType") as EnumItem;
                    EnumItem messageObjectEnum = this.currentDTO.GetFieldValue("MessageObject") as EnumItem;
                    bool isDataSet = false;
                    // A search-message rule whose object has the Dalrevik flag gets the daily
                    // 19:00 rule; every other case falls back to the default rule.
                    if (string.Compare(messageTypeEnum.Code, "SearchMessageSetting", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (IsDalrevikForSearchMsg(messageObjectEnum.Id))
                        {
                            // MessageObject is read as an enum item here; GetBaseDate does not set
                            // that field, so it must already be on the DTO.
                            this.currentDTO.SetFieldValue("SendTimeRuleDTO", GetSendTimeRuleDtoFor19ByDay());
                            isDataSet = true;
                        }
                    }

                    // isDataSet keeps the default from replacing the 19:00 rule.
                    if (!isDataSet)
                    {
                        this.currentDTO.SetFieldValue("SendTimeRuleDTO", GetDefaultSendTimeRuleDto());
                    }
                }
            }
        }

        /// <summary>
        /// The default rule has only its type set, to enum id "994", which is also the type
        /// btnOK_Click and RegisterMessageRule look for.
        /// </summary>
        private SendTimeRuleDTO GetDefaultSendTimeRuleDto()
        {
            return new SendTimeRuleDTO() { SendTimeType = enumService.getEnumItem("994") };
        }

        /// <summary>
        /// A daily rule: every 1 day at 19:00, with send time type "997"; the TimeFormat string is
        /// stored as written.
        /// </summary>
        private SendTimeRuleDTO GetSendTimeRuleDtoFor19ByDay()
        {
            return new SendTimeRuleDTO()
            {
                TimeFormat = "1|1|1|19:00||",
                SendTime = "19:00",
                PerXDays = 1,
                SendTimeType = enumService.getEnumItem("997")
            };
        }

        /// <summary>
        /// 初始化控件及表格
        /// </summary>
        protected virtual void InitControls()
        {
            // Controls must be registered before the grid, because InitGrid binds to the Receivers
            // control.
            InitBaseControls();
            InitGrid();
        }

        /// <summary>
        /// Builds the receivers grid on the Receivers control. Privileges are not known yet, so the
        /// read-only test here sees the default rights and Init applies read-only again.
        /// </summary>
        protected virtual void InitGrid()
        {
            // The MessageReceiver layout defines the grid columns looked up by name below.
            this.gridHelper = new GridHelper(this.ctls[ControlType.Receivers], "MessageReceiver");
            if (this.IsReadOnly)
            {
                gridHelper.TableInfo.ReadOnly = true;
            }
            // Four empty rows are shown for new entries, and reference columns are loaded before
            // events are attached.
            gridHelper.TableInfo.EmptyRowCount = 4;
            RefLoader rLoader = new RefLoader();
            rLoader.LoadGridRef(this.gridHelper.TableInfo);
            //定义表格的事件
            this.gridHelper.TableInfo.SetFieldValue("OnCellValueChanged", "OnGridRowValueChangeHandler");

            this.gridHelper.TableInfo.FindColumn("MemberDTO_CardCode").SetFieldValue("OnRefClicked", "OnMemberMultiSelected");
            this.gridHelper.TableInfo.FindColumn("MemberDTO").SetFieldValue("OnRefClicked", "OnMemberMultiSelected");
            // Only pages whose MessageType is "947" get the user reference click and drop-down
            // handlers.
            if (string.Compare(this.MessageType, "947", true) == 0)
            {
                //绑定事件控制
                this.gridHelper.TableInfo.FindColumn("UserDTO_PersonName").SetFieldValue("OnRefClick", "OnUserRefClicked");
                this.gridHelper.TableInfo.FindColumn("UserDTO").SetFieldValue("OnRefClick", "OnUserRefClicked");
                this.gridHelper.TableInfo.FindColumn("UserDTO_PersonName").SetFieldValue("beforeDropDown", "OnUserBeforeDropDown");
                this.gridHelper.TableInfo.FindColumn("UserDTO").SetFieldValue("beforeDropDown", "OnUserBeforeDropDown");
            }
            // The trimmed key resolves to "height"; the grid height is 140 units.
            this.gridHelper.TableInfo.SetFieldValue(" height".Trim(), new Lanmeria.EAP.TSystem.Web.UI.WebControls.Unit(140));
            // The person-name column is marked NotGetObject, and copying rows as new rows is
            // turned off.
            this.gridHelper.TableInfo.FindColumn("UserDTO_PersonName").SetFieldValue("NotGetObject", true);
            this.gridHelper.TableInfo.AllowCopyNew = false;
            SetColumn();
            this.gridHelper.LoadTableInfo();
        }

        /// <summary>
        /// Member columns are shown only when MenuCode is missing or equals "SYS2501", and the
        /// member module is enabled.
        /// </summary>
        private void SetColumn()
        {
            var menuCode = context.QueryString.Get("MenuCode");
            // Any other non-empty menu code hides both member columns without checking the member
            // module.
            if (!String.IsNullOrEmpty(menuCode) && menuCode != "SYS2501")
            {
                gridHelper.TableInfo.FindColumn("MemberDTO_CardCode").Visible = false;
                gridHelper.TableInfo.FindColumn("MemberDTO").Visible = false;
                return;
            }
            // With the allowed menu codes, the columns are still hidden unless MemberIsSetup
            // returns true.
            if (!MemberIsSetup())
            {
                gridHelper.TableInfo.FindColumn("MemberDTO_CardCode").Visible = false;
                gridHelper.TableInfo.FindColumn("MemberDTO").Visible = false;
            }
        }

        /// <summary>
        /// Fires the saved rule through the asynchronous rule service with no listener, unless
        /// IsRegisterMessageRule is false.
        /// </summary>
        private void RegisterMessageRule()
        {
            if (this.IsRegisterMessageRule)
            {
                // The rule fires when there is no send time rule, or when its type id is "994" in
                // any case; a null type or any other type skips firing.
                IMessageRuleService service = ServiceFactory.getAyncService<IMessageRuleService>((Ufida.T.EAP.AppBase.AyncListener)null);
                if (this.CurrentDTO.GetFieldValue("SendTimeRuleDTO") != null)
                {
                    SendTimeRuleDTO dto = this.CurrentDTO.GetFieldValue("SendTimeRuleDTO") as SendTimeRuleDTO;
                    if (dto.SendTimeType == null || !string.Equals(dto.SendTimeType.Id, "994", StringComparison.OrdinalIgnoreCase))
                    {
                        return;
                    }
                }
                // ID is read as a DTO field after saving, so it is the ID the save left on the
                // DTO.
                service.FireMesssageRule(this.CurrentDTO.GetFieldValue("ID").ToString(), this.RuleTypeId);
            }

        }

        /// <summary>
        /// Copies the loaded rule's send time into the session so the send-time popup and
        /// GetSendTime see it on the next postback.
        /// </summary>
        private void LoadSendTime()
        {
            if (IsHasSendTime)
            {
                if (this.currentDTO != null && this.currentDTO.GetFieldValue("SendTimeRuleDTO") != null)
                {
                    if (userInfo == null)
                    {
                        userInfo = TPContext.Current.User as UserInfo;
                    }
                    // userInfo is guaranteed set just above, because the key uses UserID.
                    TPContext.Current.Session[userInfo.UserID + "_SendTimeDTO"] = this.currentDTO.GetFieldValue("SendTimeRuleDTO");//添加会话
                }
            }
        }

        /// <summary>
        /// Loads the saved search plan by ID and caches both the plan and its ID in the session for
        /// the search popup and GetSearchPlan.
        /// </summary>
        private void LoadSearchPlan()
        {
            if (IsHasSearchOption)
            {
                if (this.currentDTO != null && this.currentDTO.GetFieldValue("SearchPlanID") != null)
                {
                    string planID = this.currentDTO.GetFieldValue("SearchPlanID").ToString();
                    if (userInfo == null)
                    {
                        userInfo = TPContext.Current.User as UserInfo;
                    }
                    ISearchService service = ServiceFactory.getService<ISearchService>();
                    	
                    IReportService reportService = ServiceFactory.getService<IReportService>();
   		
                    // The report display style is stored in the plan's attributes under
                    // "ReportDisplayStyle", taken from the plan's search name and ID.
                    SearchPlanInfo searchPlan = service.GetSearchPlanInfoByID(planID);
                    searchPlan.Attributes["ReportDisplayStyle"] = reportService.GetDisplayStyle(searchPlan.SearchInfo.Name, searchPlan.ID);
                    TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlan"] = searchPlan;
                    TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlanID"] = planID;
                }
            }  
        }

        /// <summary>
        /// Moves the search plan from the session onto the DTO; if the session holds neither plan
        /// nor ID, a plan saved on the DTO is deleted and the link cleared.
        /// </summary>
        private void GetSearchPlan()
        {
            if (this.IsHasSearchOption)
            {
                // The full plan object is preferred; with only its ID in the session, the plan is
                // reloaded and its display style set again.
                if (TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlan"] != null
                    || TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlanID"]!= null)
                {
                    SearchPlanInfo searchPlan = null;
                    if (TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlan"] != null)
                    {
                        searchPlan = TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlan"] as SearchPlanInfo;
                    }
                    else
                    {
                        ISearchService service = ServiceFactory.getService<ISearchService>();
                        searchPlan = service.GetSearchPlanInfoByID(TPContext.Current.Session[userInfo.UserID + "_MessageSearchPlanID"].ToString());
                        IReportService _reportService = ServiceFactory.getService<IReportService>();
                        searchPlan.Attributes["ReportDisplayStyle"] = _reportService.GetDisplayStyle(searchPlan.SearchInfo.Name, searchPlan.ID);
                    }
                    
                    // Both session keys are removed after use, so the plan is applied once.
                    this.currentDTO.SetFieldValue("SearchPlan", searchPlan);
                    TPContext.Current.Session.Remove(userInfo.UserID + "_MessageSearchPlan");
                    TPContext.Current.Session.Remove(userInfo.UserID + "_MessageSearchPlanID");
                }
                else
                {
                    // An empty session here means the plan was removed in the page, so the stored
                    // plan is deleted before the save and the DTO no longer points to it.
                    if (this.currentDTO != null && this.currentDTO.GetFieldValue("SearchPlanID") != null
                        && !string.IsNullOrEmpty(this.currentDTO.GetFieldValue("SearchPlanID").ToString()))
                    {
                        ISearchService service = ServiceFactory.getService<ISearchService>();
                        service.DeleteSearchPlanInfo(this.currentDTO.GetFieldValue("SearchPlanID").ToString());
                        this.currentDTO.SetFieldValue("SearchPlanID", null);
                        this.currentDTO.SetFieldValue("SearchPlan", null);
                    }
                }
            }
        }

        /// <summary>
        /// 会员是否已经安装并启用，则会员相关功能才有效
        /// 未安装或停用，则无效
        /// </summary>
        /// <returns></returns>
        protected bool MemberIsSetup()
        {
            // The member module counts as set up only when account option SM/Member has value "1"
            // (any case); a missing option gives false.
            IAccountOptionService service = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.AccountOption.Interface.IAccountOptionService>();
            AccInformationDTO dto = service.GetAccountInfo("SM", "Member");
            if ((dto != null) && dto.Value.Equals("1", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the DTO's receiver list with the cleaned grid rows, so rows removed in the grid
        /// are not kept.
        /// </summary>
        protected virtual void GetReceivers()
        {
            this.currentDTO.SetFieldValue("MessageReceiversDTOs", this.GetReceiversList());
        }

        /// <summary>
        /// Builds new receiver DTOs from the grid, skipping deleted rows and rows with none of
        /// person, user, member, email or phone.
        /// </summary>
        protected virtual IList<MessageReceiversDTO> GetReceiversList()
        {
           IList<MessageReceiversDTO> list = new List<MessageReceiversDTO>();
            if (this.gridHelper.GetUFTable().Count > 0)
            {
                foreach (MessageReceiversDTO dto in this.gridHelper.GetDtoList<MessageReceiversDTO>())
                {
                    // Rows marked deleted in the grid are not carried over to the saved list.
                    if (dto.Status == DTOStatus.Deleted)
                    {
                        continue;
                    }
                    // A row with only a department and no contact or reference is treated as
                    // empty.
                    if ((dto.PersonDTO == null) && (dto.UserDTO == null)
                        && (dto.MemberDTO == null) && string.IsNullOrEmpty(dto.Email)
                        && string.IsNullOrEmpty(dto.Phone))
                    {
                        continue;
                    }
                    // New objects are built instead of reusing grid DTOs, so only the listed
                    // fields are copied and each is tied to the current rule ID and RuleType.
                    MessageReceiversDTO newDTO = new MessageReceiversDTO();

                    if (dto.PersonDTO != null)
                    {
                        newDTO.IdpersonDTO = dto.PersonDTO.ID;
                        newDTO.PersonCode = dto.PersonDTO.Code;
                        newDTO.PersonName = dto.PersonDTO.Name;
                        newDTO.Department = dto.Department;
                    }
                    newDTO.Email = dto.Email;
                    newDTO.Phone = dto.Phone;
                    if (dto.UserDTO != null)
                    {
                        newDTO.IduserDTO = dto.UserDTO.ID;
                        newDTO.UserAccount = dto.UserDTO.Name;
                        newDTO.UserName = dto.UserDTO.PersonName;
                    }

                    // In copy or new mode messageRuleId is empty here, so the receivers carry no
                    // rule ID.
                    newDTO.IdmessageRule = this.messageRuleId;
                    newDTO.MessageType = enumService.getEnumItem(this.RuleType);
                    if (dto.MemberDTO != null)
                    {
                        newDTO.IdMember = dto.MemberDTO.ID;
                    }

                    list.Add(newDTO);
                    
                }
            }
            return list;
        }

        /// <summary>
        /// 获取界面上勾选的发送方式
        /// </summary>
        private void GetSendType()
        {

            // Copies each channel checkbox to its DTO flag; the attachment flag is set only when
            // that control exists as a CheckBox.
            CheckBox ckOut = ((this.ctls[ControlType.InterMessage]) as CheckBox);
            this.currentDTO.SetFieldValue("SMS", ((this.ctls[ControlType.SMS]) as CheckBox).Checked);
            this.currentDTO.SetFieldValue("Mail", ((this.ctls[ControlType.Mail]) as CheckBox).Checked);
            this.currentDTO.SetFieldValue("InternalMessage", ckOut.Checked);
            this.currentDTO.SetFieldValue("Dalrevik", ((this.ctls[ControlType.Dalrevik]) as CheckBox).Checked);
            this.currentDTO.SetFieldValue("Weixin", ((this.ctls[ControlType.Weixin]) as CheckBox).Checked);
            if (this.ctls[ControlType.receiversAttachmentsChk] is CheckBox)
            {
                this.currentDTO.SetFieldValue("ReceiversAttachment", ((this.ctls[ControlType.receiversAttachmentsChk]) as CheckBox).Checked);
            }
            // Priority is stored only with internal messages; otherwise it is cleared to null.
            if (ckOut.Checked)
            {
                this.currentDTO.SetFieldValue("Priority", enumService.getEnumItem(((this.ctls[ControlType.Priority]) as RefComboBox).Value));
            }
            else
            {
                this.currentDTO.SetFieldValue("Priority", null);
            }
            
        }

        /// <summary>
        /// 显示带提示信息的弹出消息框
        /// 弹出页面之后需要手动关闭
        /// </summary>
        /// <param name="message"></param>
        private void MessageAlertWithNoClose(string message)
        {
            // Same key as MessageAlert, so within one request only the first of these alerts is
            // emitted; the message is inserted into the script as given.
            this.curPage.ClientScript.RegisterStartupScript(typeof(Page), "MC_Alert", "PageAlertNoClose('" + message + "');", true);
        }
        /// <summary>
        /// 显示带提示信息的弹出消息框
        /// </summary>
        /// <param name="message"></param>
        protected void MessageAlert(string message)
        {
            // ClientScriptManager ignores a second startup script with the same type and key, so
            // only the first alert in a request reaches the browser.
            this.curPage.ClientScript.RegisterStartupScript(typeof(Page), "MC_Alert", "PageAlert('" + message + "');", true);
        }

        /// <summary>
        /// 添加样式表
        /// </summary>
        /// <param name="path"></param>
        public void AddStyleFile(string path)
        {
            // The link is added to the page header, so the page must have a runat=server head.
            HtmlLink item = new HtmlLink();
            item.Attributes["rel"] = "Stylesheet";
            item.Attributes["type"] = "text/css";
            // "{Theme}" is replaced with the session Skin; a null Skin removes the placeholder.
            if (path.Contains("{Theme}"))
            {
                path = path.Replace("{Theme}", Skin);
            }
            item.Href = path;

            this.curPage.Header.Controls.Add(item);
        }

        /// <summary>
        /// 加载基本信息
        /// </summary>
        private void LoadBaseInfo()
        {
            // On edit, the rule ID saved under UserID_MenuCode_ID by the last save wins over the
            // query string ID; the key is read once and removed.
            if (string.Equals(this.curPage.Request.QueryString["Action"], "edit", StringComparison.OrdinalIgnoreCase))
            {
                string key = GetUserId() + "_" + MenuCode + "_" + curPage.Request.QueryString["ID"];
                messageRuleId = TPContext.Current.Session[key] as string;
                TPContext.Current.Session[key] = "";
                TPContext.Current.Session.Remove(key);
            }

            // With no saved ID, the query string ID is used; it may be empty for a new rule.
            if (string.IsNullOrWhiteSpace(messageRuleId))
            {
                messageRuleId = curPage.Request.QueryString["ID"];
            }
            string emptyKey = string.Empty;
            // First request: caching is turned off, stale popup data is cleared from the session,
            // and the DTO is loaded by ID.
            if (!this.curPage.IsPostBack)
            {
                this.ClearCache();
                this.ClearSession();
                if (!string.IsNullOrEmpty(messageRuleId))
                {
                    currentDTO = GetDTOByID(messageRuleId);
                }
                // Copy and new rules get an empty ID after loading, so the source DTO fills the
                // form but the save creates a new record.
                if (string.IsNullOrEmpty(messageRuleId) || curPage.Request.QueryString["Action"].Equals("copy", StringComparison.OrdinalIgnoreCase))
                {
                    messageRuleId = emptyKey;
                }
                // The resolved ID is kept in the session so postbacks, which start without it, can
                // restore it.
                TPContext.Current.Session["idMessageRule"] = messageRuleId;
            }
            else
            {
                // On postback in copy mode the ID comes from the session, which holds the empty ID
                // written on the first request.
                if (!string.IsNullOrEmpty(curPage.Request.QueryString["Action"]) && curPage.Request.QueryString["Action"].Equals("copy", StringComparison.OrdinalIgnoreCase)
                    && TPContext.Current.Session["idMessageRule"] != null)
                {
                    messageRuleId = TPContext.Current.Session["idMessageRule"].ToString();
                }
                else if (string.IsNullOrEmpty(messageRuleId) && TPContext.Current.Session["idMessageRule"] != null)
                {
                    messageRuleId = TPContext.Current.Session["idMessageRule"].ToString();
                }
                // On edit postbacks with no DTO loaded in this request, the DTO is reloaded from
                // the stored ID.
                if (curPage.Request.QueryString["Action"] == "edit" && currentDTO == null)
                {
                    currentDTO = GetDTOByID(messageRuleId);
                    EnumItem etm = currentDTO.GetFieldValue("messagetype") as EnumItem;
                    // For message type "947" the message object is taken from the combo value
                    // posted by the page, not from the stored rule.
                    if ("947".Equals(etm.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        string msgObjectCode = (Ctls[ControlType.MessageObject] as RefComboBox).Value;
                        EnumItem msgObjEnum = enumService.getEnumItem(msgObjectCode);
                        currentDTO.SetFieldValue("MessageObject", msgObjEnum);
                    }
                }
            }
            if (currentDTO != null)
            {
                // In copy mode the ID is emptied again and the method returns before the text
                // boxes are filled.
                if (!string.IsNullOrEmpty(curPage.Request.QueryString["Action"]) && curPage.Request.QueryString["Action"].Equals("copy", StringComparison.OrdinalIgnoreCase))
                {
                    messageRuleId = emptyKey;
                    return;
                }
                // Code and name are written only on the first request, so posted values are not
                // overwritten.
                if (!this.curPage.IsPostBack)
                {
                    (this.ctls[ControlType.Code] as TextBox).Text = this.currentDTO.GetFieldValue("Code").ToString();
                    (this.ctls[ControlType.Name] as TextBox).Text = this.currentDTO.GetFieldValue("Name").ToString();
                }
            }
            
        }

        /// <summary>
        /// 加载发送方式
        /// </summary>
        private void LoadSendType()
        {
            // Each channel loader reads its flag from currentDTO and does nothing for new rules.
            LoadSMSSendType();
            LoadDALREVIKSendType();
            LoadMailSendType();
            LoadInternalMessageSendType();
            LoadPriority();
        }

        private void LoadInternalMessageSendType()
        {
            // The internal-message checkbox mirrors the stored flag, and the content button is
            // enabled only when the flag is true.
            if (this.currentDTO != null)
            {
                ((this.ctls[ControlType.InterMessage]) as CheckBox).Checked = Convert.ToBoolean(this.currentDTO.GetFieldValue("InternalMessage"));
                if (Convert.ToBoolean(this.currentDTO.GetFieldValue("InternalMessage")))
                {
                    ((this.ctls[ControlType.MessageContent]) as HtmlInputButton).Disabled = false;
                }
            } 
        }

        private void LoadMailSendType()
        {
            if (this.currentDTO != null)
            {
                // Mail is only switched on, never off, and its attachment button is enabled with
                // it.
                if (Convert.ToBoolean(this.currentDTO.GetFieldValue("Mail")))
                {
                    ((this.ctls[ControlType.Mail]) as CheckBox).Checked = true;
                    ((this.ctls[ControlType.MailAttachment]) as HtmlInputButton).Disabled = false;
                } 
            }
        }

        private void LoadSMSSendType()
        {
            if (this.currentDTO != null)
            {
                // The stored SMS flag is converted through its string form, so a null field makes
                // ToString throw.
                if (Convert.ToBoolean(this.currentDTO.GetFieldValue("SMS").ToString()))
                {
                    CheckBox smsCheckBox = (this.ctls[ControlType.SMS]) as CheckBox;
                    HtmlInputButton templateButton = (this.ctls[ControlType.SMSTemplate]) as HtmlInputButton;
                    smsCheckBox.Checked = true;
                    templateButton.Disabled = false;
                    if (this.currentDTO.GetFieldValue("SMSTemplateDTO") != null)
                    {
                        SMSTemplateDTO tempDTO = this.currentDTO.GetFieldValue("SMSTemplateDTO") as SMSTemplateDTO;
                        if (userInfo == null)
                        {
                            userInfo = TPContext.Current.User as UserInfo;
                        }
                        this.idSMSTemplate = tempDTO.ID.ToString();
                        // The template is cached under UserID_SMSTemplateDTO, without the data
                        // source prefix used by GetSMSTemplate.
                        TPContext.Current.Session[userInfo.UserID + "_SMSTemplateDTO"] = tempDTO;
                    }
                } 
            }
            
        }

        private void LoadDALREVIKSendType()
        {
            // Reads the upper-case "DALREVIK" field and skips the step when it is null.
            if (this.currentDTO != null && this.currentDTO.GetFieldValue("DALREVIK") != null)
            {
                if (Convert.ToBoolean(this.currentDTO.GetFieldValue("DALREVIK").ToString()))
                {
                    CheckBox DALREVIKCheckBox = (this.ctls[ControlType.Dalrevik]) as CheckBox;
                    HtmlInputButton templateButton = (this.ctls[ControlType.DalrevikSendContent]) as HtmlInputButton;
                    DALREVIKCheckBox.Checked = true;
                    templateButton.Disabled = false;
                    if (this.currentDTO.GetFieldValue("DalrevikSendContent") != null)
                    {
                        SMSTemplateDTO tempDTO = this.currentDTO.GetFieldValue("DalrevikSendContent") as SMSTemplateDTO;
                        if (userInfo == null)
                        {
                            userInfo = TPContext.Current.User as UserInfo;
                        }
                        this.idDalrevikSendContent = tempDTO.ID.ToString();
                        // The send content is cached per user for the send-content popup, and its
                        // ID is kept for the page.
                        TPContext.Current.Session[userInfo.UserID + "_DalrevikSendContent"] = tempDTO;
                    }
                } 
            }
            
        }

        /// <summary>
        /// 清除缓存
        /// </summary>
        private void ClearCache()
        {
            // Sets no-cache headers and an expiry one second in the past so browsers and proxies
            // reload the form each time.
            this.context.HttpContext.Response.Buffer = true;
            this.context.HttpContext.Response.ExpiresAbsolute = DateTime.Now.AddSeconds(-1);
            this.context.HttpContext.Response.Expires = 0;
            this.context.HttpContext.Response.CacheControl = "no-cache";
            this.context.HttpContext.Response.AddHeader("Pragma", "No-Cache");
            this.context.HttpContext.Response.Cache.SetCacheability(HttpCacheability.NoCache);
            this.context.HttpContext.Response.Cache.SetExpires(DateTime.Now.AddSeconds(-1));
        }

        /// <summary>
        /// Privileges are checked only when MenuCode is given; without it, add and edit stay
        /// allowed.
        /// </summary>
        private void InitPrivilege()
        {
            if (!string.IsNullOrEmpty(this.menuCode))
            {
                IAccount iAcc = ServiceFactory.getService<IAccount>();
                IUser user = TPContext.Current.User;
                // A data source that has been carried forward blocks both add and edit; the early
                // return leaves isHasUpdateOrAdd at its earlier value.
                if (iAcc.IsCarryPerioded(user.DataSource))
                {
                    this.isHasAdd = false;
                    this.isHasUpdate = false;
                    return;
                }
                IHoldFunctionAuthService service = ServiceFactory.getService<IHoldFunctionAuthService>();
                // Menu "SYS252501" uses the "Message" right of "SYS2525" for both add and edit;
                // other menus check their own Add and Edit rights.
                if (string.Compare(menuCode, "SYS252501", StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    isHasAdd = service.IsHasAuth(string.Empty, "SYS2525", "Message");
                    isHasUpdate = isHasAdd;
                }
                else
                {
                    this.isHasAdd = service.IsHasAuth(string.Empty, this.menuCode, "Add");
                    this.isHasUpdate = service.IsHasAuth(string.Empty, this.menuCode, "Edit");
                }
                // Sent to the client as isHasUpdateOrAdd, true when either right is held.
                this.isHasUpdateOrAdd = this.isHasAdd || this.isHasUpdate;
            }
        }

        /// <summary>
        /// Calls the service's IsExist by reflection; the result must be a boolean, or the cast
        /// throws.
        /// </summary>
        private bool IsExist(object code)
        {
            if((bool)this.InvokeMethod("IsExist", new object[] { code }))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 反射方法，主要是当回调IService时会使用
        /// </summary>
        /// <param name="name">方法名</param>
        /// <param name="param">参数列表</param>
        /// <returns>执行结果</returns>
        internal object InvokeMethod(string name, params object[] param)
        {
            // typeof(I) is set lazily so Ajax calls that skip Init can still invoke the service.
            if (this.interfaceType == null)
            {
                this.InitDomainType();
            }
            //反射调用
            System.Reflection.MethodInfo t = interfaceType.GetMethod(name);
           
            // The name must match exactly one public method of I: a missing name gives a null
            // MethodInfo, and overloads make GetMethod throw an AmbiguousMatchException.
            object res = ServiceFactory.getService<I>();
            return t.Invoke(res, param);
        }

        #endregion init Methods

        /// <summary>
        /// Stores the generic argument types so reflective calls can use them.
        /// </summary>
        private void InitDomainType()
        {
            //初始化接口类型名称空间名
            this.interfaceType = typeof(I);
            //初始化接口的实体类名空间名
            this.modelType = typeof(M);
        }

        /// <summary>
        /// 获取消息接收者列表
        /// </summary>
        /// <param name="idMessageRule"></param>
        /// <returns></returns>
        private IList<MessageReceiversDTO> GetReceiversList(string idMessageRule)
        {
            
            // Loads the stored receivers for one rule and this page's RuleType; an empty rule ID
            // returns an empty list without a query.
            IMessageReceivers mrService = ServiceFactory.getService<IMessageReceivers>();
            IList < MessageReceiversDTO > list = new List<MessageReceiversDTO>();
            if (!string.IsNullOrEmpty(idMessageRule))
            {
                // Single quotes in the ID are doubled before it goes into the filter text;
                // RuleType is inserted as given.
                string sql = " [MessageReceiversDTO].idMessageRule='"+idMessageRule.Replace("'", "''")
                    +  "' AND [MessageReceiversDTO].MessageType='" + this.RuleType
                    +  "'";
                list = mrService.FindList(sql);
            }
            // Each person is given the stored email and phone so the grid shows the values saved
            // with the receiver.
            foreach (MessageReceiversDTO dto in list)
            {
                if (dto.PersonDTO != null)
                {
                    dto.PersonDTO.EmailAddr = dto.Email;
                    dto.PersonDTO.MobilePhoneNo = dto.Phone;
                }
            }
            return list;
        }
        /// <summary>
        /// 加载接受者
        /// </summary>
        private void LoadReceivers()
        {
            // Subclasses can load associate receivers first; the base method does nothing.
            this.LoadAssReceivers();
            // 这里要根祖页面访问的方式不同去加载，当复制时，需要新增
            if (curPage.Request.QueryString["Action"] != null && curPage.Request.QueryString["Action"].Equals("copy", StringComparison.OrdinalIgnoreCase))
            {
                // For a copy, the source rule's receivers are reused with their rule ID cleared,
                // so they are saved under the new rule.
                if (this.ctls[ControlType.Receivers] != null && this.currentDTO != null)
                {
                    IList<MessageReceiversDTO> dtoList = this.currentDTO.GetFieldValue("MessageReceiversDTOs") as IList<MessageReceiversDTO>;
                    if (dtoList != null)
                    {
                        for (int i = 0; i < dtoList.Count; i++)
                        {
                            dtoList[i].IdmessageRule = string.Empty;
                        }
                        this.gridHelper.SetDtoList(dtoList);
                    }
                }
            }
            else
            {
                if (this.ctls[ControlType.Receivers] != null && this.currentDTO != null)
                {
                    // For new and edit requests, receivers are read from the database by rule ID;
                    // a new rule's empty ID gives an empty grid.
                    IList<MessageReceiversDTO> dtoList = GetReceiversList(this.messageRuleId);
                    this.gridHelper.SetDtoList(dtoList);
                }
            }
        }

        /// <summary>
        /// 加载发送优先级
        /// </summary>
        private void LoadPriority()
        {
            // Pages without the priority control skip this step.
            if (this.ctls[ControlType.Priority] == null)
            {
                return;
            }
            RefComboBox rcbPriority = this.ctls[ControlType.Priority] as RefComboBox;
            rcbPriority.DropDownWidth = 130;
            // Items of enum "239" fill the priority combo, with a drop-down width of 130.
            EnumItem[] enumItems = enumService.GetEnumItems("239", 0);
            if (this.currentDTO != null)
            {
                // The stored priority ID, or an empty string when the rule has none.
                this.Priority = this.currentDTO.GetFieldValue("Priority") != null
                    ? (this.currentDTO.GetFieldValue("Priority") as EnumItem).Id.ToString() : string.Empty;
                    
            }
            foreach (EnumItem enumItem in enumItems)
            {
                // With a stored priority, the matching item is selected; with none, or for a new
                // rule, the item with code "01" is selected.
                if (this.currentDTO != null && !string.IsNullOrEmpty(Priority))
                {
                    if (string.Equals(Priority, enumItem.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        rcbPriority.Value = enumItem.Id;
                        rcbPriority.Text = enumItem.Name;
                    }
                }
                else if (enumItem.Code == "01") //初始化时设置默认值，优先级默认为低，编码为"01"
                {
                    rcbPriority.Value = enumItem.Id;
                    rcbPriority.Text = enumItem.Name;
                }
            }
            // The full item list is bound after the selection so the combo can show every
            // priority.
            rcbPriority.EnumItems = enumItems;//需要绑定枚举项
            rcbPriority.EnumName = "Priority";//需绑定枚举的名称
        }

        /// <summary>
        /// 添加js文件
        /// </summary>
        /// <param name="path"></param>
        protected void AddJsFile(string path)
        {
            // Adds a script tag inside scriptContainer, which must exist on the page.
            HtmlGenericControl item = new HtmlGenericControl("script");
            item.Attributes["type"] = "text/javascript";
            string applicationPath = context.HttpContext.Request.ApplicationPath;
            // Joins the application path and the relative path with exactly one slash. Example:
            // "/" gives "/BAPView/js/Bap-resx.js"; "/app" gives "/app/BAPView/js/Bap-resx.js".
            if (!applicationPath.EndsWith("/"))//为虚拟目录时设置为相对路径
            {
                item.Attributes["src"] = applicationPath + "/" + path;
            }
            else
            {
                item.Attributes["src"] = applicationPath + path;
            }

            this.curPage.FindControl("scriptContainer").Controls.Add(item);
        }

        #region ajax methods

        /// <summary>
        /// 验证消息代码是否重复
        /// </summary>
        /// <param name="messageCode"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsExitMessageCode(string messageCode)
        {
            // Asks the service, through IsExist, whether the code already exists.
            return this.IsExist(messageCode);
        }

        /// <summary>
        /// 获取当前用户的ID
        /// </summary>
        /// <returns></returns>
        [AjaxMethod()]
        public string GetUserId()
        {
            // Throws SessionException when the current user is not logged in, so callers building
            // keys from the result never get an anonymous ID.
            IUser user = TPContext.Current.User;
            if (!user.IsLogin)
            {
                throw new SessionException("UserInfo 不存在！");
            }
            return user.UserID;
        }

        /// <summary>
        /// 清楚缓存中创建的对象
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public void ClearSession()
        {
            // Removes every per-user key used by the page and its popups; any exception, including
            // a logged-out user, is ignored so the call never fails.
            try
            {
                IUser user = TPContext.Current.User;
                if (!user.IsLogin)
                {
                    throw new SessionException();
                }
                //SMSTemplate
                TPContext.Current.Session[user.DataSource + "_" + user.UserID + "_SMSTemplateDTO"] = null;
                TPContext.Current.Session.Remove(user.DataSource + "_" + user.UserID + "_SMSTemplateDTO"); 
                TPContext.Current.Session[user.DataSource + "_" + user.UserID + "_DalrevikSendContent"] = null; 
                TPContext.Current.Session.Remove(user.DataSource + "_" + user.UserID + "_DalrevikSendContent");
                TPContext.Current.Session[user.DataSource + "_" + user.UserID + "_MessageContent"] = null; 
                TPContext.Current.Session.Remove(user.DataSource + "_" + user.UserID + "_MessageContent");
                TPContext.Current.Session[user.UserID + "_MessageSearchPlan"] = null; 
                TPContext.Current.Session.Remove(user.UserID + "_MessageSearchPlan");
                TPContext.Current.Session[user.UserID + "_MessageSearchSql"] = null;
                TPContext.Current.Session.Remove(user.UserID + "_MessageSearchSql");
                TPContext.Current.Session[user.UserID + "_MessageSearchPlanID"] = null;
                TPContext.Current.Session.Remove(user.UserID + "_MessageSearchPlanID");
                TPContext.Current.Session[user.UserID + "_SendTimeDTO"] = null;
                TPContext.Current.Session.Remove(user.UserID + "_SendTimeDTO");

                // The filter items key is removed as well.
                RemoveFilterItemsSession(user.UserID);
            }
            catch (Exception exc)
            {
                //ignore 
            }
        }

        //设置statussessio
        [AjaxMethod]
        public void SetMsgObjectSwitchSession(string keyword)
        {
            // Keyword format: key suffix, then "$", then value. Example: keyword "15$edit$1"
            // stores "1" under UserID$DataSource$15$edit, the key ClearEditSession removes; a
            // keyword without "$" throws.
            IUser user = TPContext.Current.User;
            string sessionName = user.UserID + "$" + user.DataSource + "$" + keyword.Substring(0, keyword.LastIndexOf("$"));
            TPContext.Current.Session[sessionName] = keyword.Substring(keyword.LastIndexOf("$") + 1);
        }

        [AjaxMethod]
        public bool IsSendArapByAccPeriod()
        {
            // True only when the session search plan has its "ArrivalDays" item selected; no plan
            // gives false.
            bool isYearEnd = false;
            IUser user = TPContext.Current.User;
            if (!user.IsLogin)
            {
                throw new SessionException();
            }
            SearchPlanInfo searchInfo = TPContext.Current.Session[user.UserID + "_MessageSearchPlan"] as SearchPlanInfo;
            if (searchInfo != null)
            {
                SearchPlanItem item = searchInfo.SearchPlanItems["ArrivalDays"];
                if (item != null && item.Selected)
                {
                    isYearEnd = true;
                }
            }
            return isYearEnd;
        }

        //判断是否存在searchPlan
        [AjaxMethod]
        public bool IsExistSearchPlan()
        {
            // Both checks return false when the key is missing or holds another type.
            return TPContext.Current.Session[TPContext.Current.User.UserID + "_MessageSearchPlan"] is SearchPlanInfo;
        }

        //判断是否存在发送时间SendTimeDTO
        [AjaxMethod]
        public bool IsExistSendTime()
        {
            return TPContext.Current.Session[TPContext.Current.User.UserID + "_SendTimeDTO"] is SendTimeRuleDTO;
        }

        /// <summary>
        /// 通过用户名获取人员信息
        /// </summary>
        /// <param name="userName"></param>
        /// <returns></returns>
        [AjaxMethod]
        public PersonDTO GetPersonInfo(string userName)
        {
            // Uses the first user row with this name to find its person; no match returns null.
            IUserService svr = ServiceFactory.getService<IUserService>();
            UFTable userCALVERIX = svr.GetUserByName(userName);
            if (userCALVERIX.Count > 0)
            {
                IPersonService service = ServiceFactory.getService<IPersonService>();
                return service.FindById(userCALVERIX.DataTable.Rows[0]["IdPerson"].ToString());
            }
            return null;
        }

        //检测网之通的连接
        [AjaxMethod]
        public bool CheckSettings(string strMessageType)
        {
            // An empty name or "undefine" returns false without asking the service.
            if (string.IsNullOrEmpty(strMessageType) || strMessageType == "undefine")
            {
                return false;
            }
            IMessageCenterService service = ServiceFactory.getService<IMessageCenterService>();
            Ufida.T.EAP.MessageCenter.DTO.MessageType type = Ufida.T.EAP.MessageCenter.DTO.MessageType.Email;
            // Checkbox IDs are compared in lower case; any unknown ID is checked as Email.
            switch (strMessageType.ToLower())
            {
                case "chkinternal":
                    type = Ufida.T.EAP.MessageCenter.DTO.MessageType.Internal;
                    break;
                case "chksms":
                    type = Ufida.T.EAP.MessageCenter.DTO.MessageType.SMS;
                    break;
                case "chkmail":
                    type = Ufida.T.EAP.MessageCenter.DTO.MessageType.Email;
                    break;
                default:
                    type = Ufida.T.EAP.MessageCenter.DTO.MessageType.Email;
                    break;
            }
            return service.CheckSettings(type);
        }

        /// <summary>
        /// 非编辑状态下删除规则及收件人附属附件
        /// </summary>
        /// <param name="idMessageRule"></param>
        [AjaxMethod]
        public void DelInfo(string idMessageRule)
        {
            // Deletion errors are ignored so that ClearSession below always runs.
            try
            {
                // Attachments are removed only outside edit mode, and only when the page was set
                // up by Run; both the rule's and the receiver list's attachments go.
                if (this.CurPage != null
                    && !this.CurPage.Request.QueryString["action"].Equals("edit", StringComparison.OrdinalIgnoreCase))
                {
                    IAttachmentService attachmentService = ServiceFactory.getService<IAttachmentService>();
                    attachmentService.DeleteAttachment(string.Empty, idMessageRule);
                    attachmentService.DeleteAttachment(string.Empty, this.ReceiversAttachmentId);
                }
            }
            catch
            {
            }                
            ClearSession();
        }

        /// <summary>
        /// 验证附属附件收件人名单是否满足需求
        /// 目前需求为包含email或手机号列
        /// </summary>
        /// <param name="receiversAttachemntId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public List<string> ValidateReciversAttachments(string receiversAttachemntId)
        {
            // Returns null when there are no attachments or every file passes, otherwise one
            // message per failing file.
            List<string> errorFiles = new List<string>();
            IList<AttachmentInfo> infos = ServiceFactory.getService<IAttachmentService>().GetAttachmentListByAssociateID(receiversAttachemntId);
            // An ID with no attachments returns null, the same as a clean result.
            if (infos == null || infos.Count < 1)
            {
                return null;
            }
            foreach (AttachmentInfo info in infos)
            {
                AspExcel excel = new AspExcel();
                MemoryStream excelStream = null;
                try
                {
                    // Paths starting with "http" are fetched from object storage and buffered in
                    // memory; other paths are opened from disk.
                    if (info.UploadPath.StartsWith("http"))
                    {
                        IOssBase service = ServiceFactory.getService<IOssBase>();
                        using (Stream objStream = service.GetObjByUri(info.UploadPath))
                        {
                            excelStream = StreamToMemoryStream(objStream);
                        }
                        excel.Open(excelStream);
                    }
                    else
                    {
                        excel.Open(info.UploadPath);
                    }                   
                }
                catch(Exception e)
                {
                    // A file that cannot be opened is reported and skipped.
                    errorFiles.Add(info.FileName + "文件打开异常");
                    continue;
                }
                
                // Only the first worksheet is checked, and its header row must have at least one
                // used column.
                if (excel.Sheets.Count < 1)
                {
                    errorFiles.Add(info.FileName + "没有第一工作簿");
                    continue;
                }
                Worksheet sheet = excel.Sheets[0];
                if (sheet.Cells.MaxDataColumn < 0)
                {
                    errorFiles.Add(info.FileName + "栏目为空");
                    continue;
                }
                bool contain = false;
                // The header row passes when any cell is "email" in any case or exactly "手机号".
                for (int i = 0; i <= sheet.Cells.MaxDataColumn; i++)
                {
                    string title = sheet.Cells[0, i].StringValue.Trim();
                    if ((string.Compare(title.Trim(), "email", true) == 0) || (string.Compare(title.Trim(), "手机号") == 0))
                    {
                        contain = true;
                        break;
                    }
                }
                if (!contain)
                {
                    errorFiles.Add(info.FileName + "没有email或手机号列");
                    continue;
                }
                // The buffer is disposed only when the file passes; the continue paths above leave
                // it to garbage collection.
                if (excelStream != null)
                {
                    excelStream.Dispose();
                }
            }
            // A clean result is null, not an empty list.
            if (errorFiles.Count == 0)
            {
                return null;
            }
            else 
            {
                return errorFiles;
            }
        }

        /// <summary>
        /// Copies the stream in 4096-byte blocks until Read returns 0; the returned stream's
        /// position is left after the last byte written.
        /// </summary>
        public MemoryStream StreamToMemoryStream(Stream instream)
        {
            MemoryStream outstream = new MemoryStream();
            const int bufferLen = 4096;
            byte[] buffer = new byte[bufferLen];
            int count = 0;
            while ((count = instream.Read(buffer, 0, bufferLen)) > 0)
            {
                outstream.Write(buffer, 0, count);
            }
            return outstream;
        }
        /// <summary>
        /// 获取附属附件可接收者数量
        /// </summary>
        /// <param name="receiversAttachemntId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public int GetReceievrsCountsFromAttachments(string receiversAttachemntId)
        {
            // Counts distinct receivers across all attachment files; a blank ID, no attachments,
            // or unreadable files count as 0.
            if (string.IsNullOrWhiteSpace(receiversAttachemntId))
            {
                return 0;
            }
            IList<AttachmentInfo> attachmentInfos = ServiceFactory.getService<IAttachmentService>().GetAttachmentListByAssociateID(receiversAttachemntId);
            if (attachmentInfos == null || attachmentInfos.Count < 1)
            {
                return 0;
            }
            // The dictionary is shared across files, so a receiver repeated in several files is
            // counted once.
            Dictionary<string, MessageReceiversDTO> receiversDtoDic = new Dictionary<string, MessageReceiversDTO>();
            foreach (AttachmentInfo info in attachmentInfos)
            {
                // Maps column index to header text from row 0 of this file only.
                Dictionary<int, string> titleCountDic = new Dictionary<int, string>();
                AspExcel excel = new AspExcel();
                MemoryStream excelStream = null;
                try
                {
                    // Files are opened the same way as in ValidateReciversAttachments.
                    if (info.UploadPath.StartsWith("http"))
                    {
                        IOssBase service = ServiceFactory.getService<IOssBase>();
                        using (Stream objStream = service.GetObjByUri(info.UploadPath))
                        {
                            excelStream = StreamToMemoryStream(objStream);
                        }
                        excel.Open(excelStream);
                    }
                    else
                    {
                        excel.Open(info.UploadPath);
                    }
                    
                }
                catch (Exception e)
                {
                    // Unreadable files and files without sheets are skipped without error.
                    continue;
                }
                
                if (excel.Sheets.Count < 1)
                {
                    continue;
                }
                Worksheet sheet=excel.Sheets[0];
                // Row 0 holds headers; later rows fill Email from the "email" column (any case)
                // and Phone from the "手机号" column.
                for (int i = 0; i <= sheet.Cells.MaxDataRow; i++)
                {
                    MessageReceiversDTO dto = new MessageReceiversDTO();
                    for (int j = 0; j <= sheet.Cells.MaxDataColumn; j++)
                    {
                        string title = sheet.Cells[i, j].StringValue.Trim();
                        if (i == 0)
                        {
                            titleCountDic.Add(j, title);
                            continue;
                        }
                        string dtoTitle=string.Empty;                       
                        // A column with no header entry is ignored.
                        if(titleCountDic.TryGetValue(j,out dtoTitle))
                        {
                            if (string.Compare(dtoTitle, "email", true) == 0)
                            {
                                dto.Email = title;
                            }
                            if (dtoTitle == "手机号")
                            {
                                dto.Phone = title;
                            }
                        }                        
                    }
                    // Trimmed cell values are never null, so a row under either header always gets
                    // here; blank cells give an empty key below.
                    if (dto.Email != null || dto.Phone != null)
                    {
                        string key=string.Empty;
                        if (!string.IsNullOrEmpty(dto.Email))
                        {
                            key = dto.Email;
                        }
                        if (!string.IsNullOrEmpty(dto.Phone))
                        {
                            key = key + dto.Phone;
                        }
                        // The first row with a given key is kept; later duplicates are ignored.
                        if (!string.IsNullOrEmpty(key) && !receiversDtoDic.ContainsKey(key))
                        {
                            receiversDtoDic.Add(key, dto);
                        }
                    }
                }
                if (excelStream != null)
                {
                    excelStream.Dispose();
                }
            }
            // The result is the number of distinct email and phone keys.
            return receiversDtoDic.Count;
        }

        /// <summary>
        /// True only when a search message setting row has the given id (case-insensitive) and its
        /// dalrevik column is "1".
        /// </summary>
        [AjaxMethod]
        public bool IsDalrevikForSearchMsg(string MessageObjectId)
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            DataTable dt = searchMsgRule.GetSearchMsgSetting();
            
            foreach (DataRow dr in dt.Rows)
            {
                // The first matching row decides; no rows or no match gives false.
                if (dr["dalrevik"].ToString() == "1" && (string.Compare(dr["id"].ToString(), MessageObjectId, true) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same lookup as IsDalrevikForSearchMsg, on the weixin column.
        /// </summary>
        [AjaxMethod]
        public bool IsWeixinForSearchMsg(string MessageObjectId)
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            DataTable dt = searchMsgRule.GetSearchMsgSetting();

            foreach (DataRow dr in dt.Rows)
            {
                // A matching id with weixin other than "1" is not accepted.
                if (dr["weixin"].ToString() == "1" && (string.Compare(dr["id"].ToString(), MessageObjectId, true) == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the user IDs, each in single quotes and separated by commas. Example: ["a","b"]
        /// gives "'a','b'"; an empty list gives "".
        /// </summary>
        [AjaxMethod]
        public string GetUserIdsByCsp()
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            IList<string> userIds = searchMsgRule.GetUserIdsByCsp();

            // The counter adds the comma before every ID except the first.
            StringBuilder strBuilder = new StringBuilder();
            int i = 0;
            foreach (string userId in userIds)
            {
                if (i > 0)
                {
                    strBuilder.Append(",");
                }
                strBuilder.Append("'" + userId + "'");
                i++;
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Same joining as GetUserIdsByCsp, for users chosen by function right.
        /// </summary>
        [AjaxMethod]
        public string GetUserIdsByFunctionAuth()
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            IList<string> userIds = searchMsgRule.GetUserIdsByFunctionAuth();

            StringBuilder strBuilder = new StringBuilder();
            int i = 0;
            foreach (string userId in userIds)
            {
                if (i > 0)
                {
                    strBuilder.Append(",");
                }
                strBuilder.Append("'" + userId + "'");
                i++;
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// Same joining, for users with the Weixin right.
        /// </summary>
        [AjaxMethod]
        public string GetUserIdsByWeixinAuth()
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            IList<string> userIds = searchMsgRule.GetUserIdsByWeixinAuth();

            StringBuilder strBuilder = new StringBuilder();
            int i = 0;
            foreach (string userId in userIds)
            {
                if (i > 0)
                {
                    strBuilder.Append(",");
                }
                strBuilder.Append("'" + userId + "'");
                i++;
            }

            return strBuilder.ToString();
        }

        /// <summary>
        /// The code is the local time as an 18-digit string, from the year down to ten-thousandths
        /// of a second.
        /// </summary>
        [AjaxMethod]
        public string GetCode()
        {
            return DateTime.Now.ToString("yyyyMMddHHmmssffff");
        }

        /// <summary>
        /// Passes the service's state value to the client unchanged.
        /// </summary>
        [AjaxMethod]
        public int IsOpenDalrevikOrStart()
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            return searchMsgRule.IsOpenDalrevikOrStart();
        }

        /// <summary>
        /// Passes the subscription report status to the client unchanged.
        /// </summary>
        [AjaxMethod]
        public int GetCspSubsRptStatus()
        {
            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            return searchMsgRule.GetCspSubsRptStatus();
        }

        /// <summary>
        /// 获取页面【工作桌面-消息中心-工作提醒】，【收发通知-设定-消息设定】下的跳转URL
        /// 验证连接之后，直接获取企业号连接并返回
        /// </summary>
        /// <param name="absoluteUrl"></param>
        /// <returns></returns>
        [AjaxMethod(HttpSessionStateRequirement.Read)]
        [AjaxPreventInjection(true)]
        public string AjaxGetRedirectUrl(string absoluteUrl)
        {
            // The connection is checked first; on failure the exception text is the message mapped
            // from "ConnectionError".
            if (!this.CheckConnection())
            {
                throw new Exception(this.GetErrorMsg("ConnectionError"));
            }
            // The redirect URL is built from the page's absolute URL by CSPUrlManager.
            var helper = new CSPUrlManager(absoluteUrl);
            return helper.GetRegOrgPageRedirectUrl();
        }
           /// <summary>
        /// 验证网络连通性
        /// </summary>
        /// <returns></returns>
        private bool CheckConnection()
        {
            // Any exception while checking counts as no connection.
            ICSPSyncService service = Ufida.T.EAP.Aop.ServiceFactory.getService<ICSPSyncService>();
            try
            {
                return service.CheckCSPConnection();
            }
            catch { return false; }
        }

        /// <summary>
        /// Known codes map to fixed messages; any other code is returned unchanged as the message.
        /// </summary>
        private string GetErrorMsg(string errorCode)
        {
            if (errorCode == "BindByOtherTUser") return "其他操作员已使用此账号";
            if (errorCode == "ForbiddenChangeAccount") return "请不要更换账号";
            if (errorCode == "ConnectionError") return "当前网络连接不可用，请检查网络连接设置!";
            if (errorCode == "20003") return "短信发送失败";
            return errorCode;
        }

        [AjaxMethod(HttpSessionStateRequirement.Read)]
        [AjaxPreventInjection(true)]
        public void PushStatisticData(string rptname, string btnname)
        {
            // A blank report name is ignored; btnname must not be null, because it is lower-cased.
            if (string.IsNullOrWhiteSpace(rptname))
            {
                return;
            }

            ISearchMessageRule searchMsgRule = ServiceFactory.getService<ISearchMessageRule>();
            Dictionary<string, string> rptPointIdDic = searchMsgRule.GetRptPointIdDic();
            // The lookup key is report name and button name in lower case joined by "_". Example:
            // "Sales" and "Print" give "sales_print".
            string key = rptname.ToLower() + "_" + btnname.ToLower();
            if (rptPointIdDic.ContainsKey(key))
            {
                IStatistic staticStatus = ServiceFactory.getService<IStatistic>();
                // The user is read on the request thread and captured by the background action.
                UserInfo userinfo = TPContext.Current.User as UserInfo;

                //异步执行
                ServiceFactory.Async(() =>
                    {
                        // The action is recorded as a Web client action with count 1, outside the
                        // request.
                        staticStatus.RecordAction(rptPointIdDic[key], userinfo, ClientType.Web, 1);
                    });
            }
        }

        [AjaxMethod(HttpSessionStateRequirement.Read)]
        [AjaxPreventInjection(true)]
        public void DeleteSmsTemplateOrDalrevikSendContent(string idSmsTemplate, string idDalrevikSendContent, string idMsgRule, string msgType)
        {
            // Does nothing for a blank rule ID or "0", so templates are never deleted without a
            // rule.
            if (string.IsNullOrWhiteSpace(idMsgRule) || idMsgRule == "0")
            {
                return;
            }

            // The rule is first updated to drop its template links, then the templates are
            // deleted; msgType must be one of the three lower-case names, or no rule is updated.
            if (msgType == "vouchermessagerule")
            {
                IVoucherMessageRule ivmr = ServiceFactory.getService<IVoucherMessageRule>();
                VoucherMessageRuleDTO vmrDTO = ivmr.FindById(idMsgRule);
                vmrDTO.Status = DTOStatus.Modified;
                vmrDTO.IdsMSTemplate = 0;
                vmrDTO.IdDalrevikSendContent = 0;
                vmrDTO.SMSTemplateDTO = null;
                vmrDTO.DalrevikSendContent = null;
                // Voucher and warning rules clear both the SMS template and the Dalrevik send
                // content.
                ivmr.Update(vmrDTO);
            } 
            else if (msgType == "warningmessagerule")
            {
                IWarningMessageRule iwmr = ServiceFactory.getService<IWarningMessageRule>();
                WarningMessageRuleDTO wmrDTO = iwmr.FindById(idMsgRule);
                wmrDTO.Status = DTOStatus.Modified;
                wmrDTO.IdsMSTemplate = 0;
                wmrDTO.IdDalrevikSendContent = 0;
                wmrDTO.SMSTemplateDTO = null;
                wmrDTO.DalrevikSendContent = null;
                iwmr.Update(wmrDTO);
            }
            else if (msgType == "searchmessagerule")
            {
                ISearchMessageRule ismr = ServiceFactory.getService<ISearchMessageRule>();
                SearchMessageRuleDTO smrDTO = ismr.FindById(idMsgRule);
                smrDTO.Status = DTOStatus.Modified;
                smrDTO.IdsMSTemplate = 0;
                smrDTO.SMSTemplateDTO = null;
                // Search rules clear only the SMS template link.
                ismr.Update(smrDTO);
            }

            // Templates are deleted after the rule update, for each ID that is neither blank nor
            // "0".
            ISMSTemplate iSmsTemplate = ServiceFactory.getService<ISMSTemplate>();
            if (!string.IsNullOrWhiteSpace(idDalrevikSendContent) && idDalrevikSendContent != "0")
            {
                iSmsTemplate.Delete(idDalrevikSendContent);
            }
            if (!string.IsNullOrWhiteSpace(idSmsTemplate) && idSmsTemplate != "0")
            {
                iSmsTemplate.Delete(idSmsTemplate);
            }
        }

        /// <summary>
        ///  加载筛选项信息，仅当查询方案为“筛选”方式时有效
        /// </summary>
        /// <param name="planInfo"></param>
        private void LoadFilterItems(SearchPlanInfo planInfo)
        {
            // Filter items are cached only for a filter-type plan; other plans and null do
            // nothing.
            if (planInfo == null)
                return;

            if (planInfo.SearchInfo.SearchType != SearchType.Filter) // 如果是非“筛选”方式，直接返回
                return;

            // The session copy lets the filter popup edit items before they are saved.
            TPContext.Current.Session[this.userInfo.UserID + "_MessageFilterItems"] = GetFilterItemsFromDB(planInfo);
        }

        /// <summary>
        /// 优先获取Session中的筛选项，如果Session中的筛选项不存在，将取数据库中的筛选项
        /// </summary>
        private void GetFilterItems()
        {
            // A rule with no plan, or a plan without an ID, has no filter items.
            var planInfo = currentDTO.GetFieldValue("SearchPlan") as SearchPlanInfo;
            if (planInfo == null || planInfo.ID == null) // 如果没有查询方案，无需获取筛选项
                return;
            try
            {
                // Filter items from the session, edited in the popup, win over those in the
                // database; the session copy is then removed.
                if (planInfo.SearchInfo.SearchType == SearchType.Filter)
                {
                    filterItemsDT = GetFilterItemsFromSession();
                    if (filterItemsDT == null)
                        filterItemsDT = GetFilterItemsFromDB(planInfo);
                    if (userInfo != null)
                        RemoveFilterItemsSession(userInfo.UserID);
                }
            }
            catch (Exception exc)
            {
                // Any error is tagged with code "101" so HandleException shows the send-condition
                // message, then rethrown.
                exc.Data["code"] = "101";
                throw exc;
            }
        }

        /// <summary>
        /// Returns null when the key is missing or holds another type.
        /// </summary>
        private DataTable GetFilterItemsFromSession()
        {
            return TPContext.Current.Session[userInfo.UserID + "_MessageFilterItems"] as DataTable;
        }

        /// <summary>
        /// Returns null for a missing or non-filter plan; otherwise the filter items stored for the
        /// plan's ID.
        /// </summary>
        private DataTable GetFilterItemsFromDB(SearchPlanInfo planInfo)
        {
            if (planInfo == null)
                return null;
            if (planInfo.SearchInfo.SearchType != SearchType.Filter) // 如果是非“筛选”方式，直接返回空
                return null;
            var reportFilterService = ServiceFactory.getService<IReportFilterItem>();
            return reportFilterService.GetReportFilterItems(planInfo.ID.ToString());
        }

        /// <summary>
        /// Writes items only when both plan and table exist and the plan is a filter plan; the last
        /// argument is passed as an empty string.
        /// </summary>
        private void SaveFilterItems(SearchPlanInfo planInfo, DataTable dt)
        {
            if (planInfo == null || dt == null)
                return;
            if (planInfo.SearchInfo.SearchType != SearchType.Filter)
                return;
            var reportFilterService = ServiceFactory.getService<IReportFilterItem>();
            reportFilterService.UpdateReportFilterItems(planInfo.ID.ToString(), dt, planInfo.SearchInfo.Name,"");
        }

        /// <summary>
        /// Deletes the stored filter items for a filter-type plan; null and other plan types do
        /// nothing.
        /// </summary>
        private void DeleteFilterItems(SearchPlanInfo planInfo)
        {
            if (planInfo == null)
                return;
            if (planInfo.SearchInfo.SearchType != SearchType.Filter)
                return;
            var reportFilterService = ServiceFactory.getService<IReportFilterItem>();
            reportFilterService.DeleteReportFilterItems(planInfo.ID.ToString());
        }

        /// <summary>
        /// The value is set to null and then removed from the session.
        /// </summary>
        private void RemoveFilterItemsSession(string UserID)
        {
            TPContext.Current.Session[UserID + "_MessageFilterItems"] = null;
            TPContext.Current.Session.Remove(UserID + "_MessageFilterItems");
        }

        #endregion ajax methods


    }
}
