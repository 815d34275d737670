using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Voucher.WebComponent;
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Reflection;
using AjaxPro;
using Ufida.T.EAP.Aop;
using Ufida.T.UIP.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.UIP.Base.Context;
using Ufida.T.BAP.Util;
using Ufida.T.UIP.Privilege;
using Ufida.T.EAP.WebControls.Controller;
using Ufida.T.UIP.Base.ExceptionHandler;

namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 基础档案单卡片模板
    /// </summary>
    public abstract partial class BaseInfoCardTemplate<I, M> : Page 
        where I : class
        where M : DTO, new()
    {
        /// <summary>
        /// 默认状态
        /// </summary>
        private string action = "Load";

        /// <summary>
        /// Set to "Refresh" after a successful save and written to the client as the script
        /// variable isSave when ExecuteAction finishes.
        /// </summary>
        private string isSave;

        protected string Action
        {
            get
            {
                return action;
            }
            private set
            {
                action = value;
            }
        }

        protected string IsSave
        {
            get
            {
                return isSave;
            }
            set
            {
                isSave = value;
            }
        }

        private Type interfaceType;
        private Type modelType;
        /// <summary>
        /// Function and control states that subclass hooks record during one request;
        /// TranslateState applies the control states to the voucher.
        /// </summary>
        private Dictionary<string, FunctionState> functionStateDic = new Dictionary<string, FunctionState>();
        private Dictionary<string, ControlState> controlStateDic = new Dictionary<string, ControlState>();

        protected VoucherHelper voucherHelper;
        private CardState cardState;

        /// <summary>
        /// When false, SetAllState skips SetDefaultProcess, so the privilege and account-transfer
        /// rules are not applied.
        /// </summary>
        private bool isUseDefaultProcess = true;
        private I currentService;

        /// <summary>
        /// Run is attached to Load here, so the whole lifecycle starts from construction.
        /// </summary>
        protected BaseInfoCardTemplate()
        {
            this.Load += this.Run;
            this.InitDomainType();
        }

        private void InitDomainType()
        {
            interfaceType = typeof(I);
            modelType = typeof(M);
        }

        #region abstract
        protected abstract void SetCard();
        protected abstract void SetCardControl();
        protected abstract void SetToolbar();
        protected abstract String CardName { get; }
        protected abstract String BusinessCode { get; }
        #endregion

        /// <summary>
        /// InitTemplate must come before InitControls because it assigns the voucher that
        /// VoucherHelper wraps. On postback ExecuteAction is skipped, so SetAllState does not run
        /// from that path. An exception whose message is "ShutDownProcess" returns silently,
        /// without handling and without setting state.
        /// </summary>
        protected void Run(object sender, EventArgs e)
        {
            try
            {
                //页面初始化
                InitTemplate();
                InitInfo();
                InitControls();
                //resume state
                ResumeState(true);
                if (!IsPostBack)
                {
                    ExecuteAction(action);
                }
            }
            catch (Exception ex)
            {
                if (ex.Message == "ShutDownProcess")
                {
                    return;
                }
                HandleException(ex);
                SetAllState();
            }
        }

        protected virtual void InitInfo()
        {
        }
        #region cardState

        /// <summary>
        /// Setting the same function again in one request replaces the earlier state.
        /// </summary>
        protected void SetCardFunction(string functionName, FunctionState state)
        {
            functionStateDic[functionName] = state;
        }

        /// <summary>
        /// Unset functions read as FunctionState.None.
        /// </summary>
        protected FunctionState GetCardFunction(string functionName)
        {
            if (functionStateDic.ContainsKey(functionName))
                return functionStateDic[functionName];
            return FunctionState.None;
        }

        /// <summary>
        /// Unlike SetCardFunction, this uses Add, so setting the same control ID twice in one
        /// request throws ArgumentException.
        /// </summary>
        protected void SetCardControlState(string controlID, ControlState state)
        {
            controlStateDic.Add(controlID, state);
        }

        /// <summary>
        /// Unset controls read as ControlState.None, which TranslateState ignores.
        /// </summary>
        protected ControlState GetCardControlState(string controlID)
        {
            if (controlStateDic.ContainsKey(controlID))
                return controlStateDic[controlID];
            return ControlState.None;
        }

        protected CardState CurrentCardState
        {
            get
            {
                return cardState;
            }
            set
            {
                cardState = value;
            }
        }

        private void ResumeState(Boolean isLoadAction)
        {
            // The EditState-to-CardState mapping runs only when isLoadAction is false; Run passes
            // true. Any EditState other than Add, Edit or Read leaves the card state as it was.
            if (!isLoadAction)
            {
                switch (voucher.EditState)
                {                   
                    case EnumEditState.Add:
                        CurrentCardState = CardState.New;
                        break;
                    case EnumEditState.Edit:
                        CurrentCardState = CardState.Edit;
                        break;
                    case EnumEditState.Read:
                        CurrentCardState = CardState.Read;
                        break;
                    default:
                        break;
                }
            }
        }

        private void PersistState() { }

        #endregion

        #region Service
        /// <summary>
        /// Every service lookup goes through ServiceFactory; CurrentService caches the one for I.
        /// </summary>
        protected T Service<T>() where T : class
        {
            return ServiceFactory.getService<T>();
        }

        protected I CurrentService
        {
            get
            {
                // The lookup is done once per page instance and reused.
                if (currentService == null)
                {
                    currentService = this.Service<I>();
                }
                return currentService;
            }
        }
        #endregion

        protected bool IsUseDefaultProcess
        {
            get
            {
                return isUseDefaultProcess;
            }
            set
            {
                isUseDefaultProcess = value;
            }
        }

        protected virtual String OrderSqlFromList
        {
            get
            {
                return "";
            }
        }

        private delegate void SetFunctionDelegate();
        private List<Exception> exceptionList = new List<Exception>();
        private bool isExistException;
        private bool isSetState = true;

        /// <summary>
        /// Failures are collected instead of thrown, so all three hooks still run when an earlier
        /// one fails.
        /// </summary>
        private void SetStateWithExceptionCatch(SetFunctionDelegate func)
        {
            try
            {
                func.Invoke();
            }
            catch (Exception exc)
            {
                exceptionList.Add(exc);
                isExistException = true;
            }
        }

        private void SetAllState()
        {
            // isSetState is cleared only by SaveAction's Close branch. That keeps the state pass
            // from touching a page that is exiting.
            if (!isSetState)
            {
                return;
            }

            SetStateWithExceptionCatch(SetCard);
            SetStateWithExceptionCatch(SetToolbar);
            SetStateWithExceptionCatch(SetCardControl);

            // Only the last collected exception is shown. For example, if SetCard and
            // SetCardControl both throw, only SetCardControl's error reaches the handler. The flag
            // is reset first because HandleException does nothing while it is true.
            if (isExistException)
            {
                isExistException = false;
                HandleException(exceptionList[exceptionList.Count - 1]);
            }

            if (isUseDefaultProcess)
            {
                // An exception from SetDefaultProcess is only recorded. isExistException then
                // stays true, and HandleException skips its handler for the rest of the request.
                SetStateWithExceptionCatch(SetDefaultProcess);
            }
            TranslateState();
        }

        private void TranslateState()
        {
            switch (CurrentCardState)
            {
                case CardState.Edit:
                    voucher.EditState = EnumEditState.Edit;
                    break;
                case CardState.New:
                    voucher.EditState = EnumEditState.Add;
                    break;
                case CardState.Read:
                    voucher.EditState = EnumEditState.Read;
                    break;
                default:
                    break;
            }

            foreach (KeyValuePair<string, FunctionState> pair in functionStateDic)
            {
                String functionName = pair.Key;
                FunctionState state = pair.Value;                
            }

            // Controls not found on the voucher are skipped.
            foreach (KeyValuePair<string, ControlState> pair in controlStateDic)
            {
                String controlID = pair.Key;
                ControlState state = pair.Value;
                LabelControl control = voucher.getLabelControl(controlID);
                if (control == null)
                    continue;
                switch (state)
                {
                    case ControlState.Unvisible:
                        control.Visible = false;
                        break;
                    case ControlState.Disable:
                        // Disable and Enable change read-only for both add and edit modes, and
                        // only on a control that is currently visible. For example, Disable on a
                        // hidden control has no effect.
                        if (control.Visible)
                        {
                            control.AddReadOnly = true;
                            control.EditReadOnly = true;
                        }
                        break;
                    case ControlState.Enable:
                        if (control.Visible)
                        {
                            control.AddReadOnly = false;
                            control.EditReadOnly = false;
                        }
                        break;
                    case ControlState.Visible:
                        control.Visible = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Runs after the subclass hooks, so its rules override them. An account transfer forces
        /// Read. Edit without edit privilege drops to Read. Read always disables btnSave.
        /// </summary>
        private void SetDefaultProcess()
        {
            Boolean isTransfer = GetSystemOption.IsCurrentAccountTransfer();

            //如果结账转移了，强制只读
            if (isTransfer)
            {
                CurrentCardState = CardState.Read;
                SetFunctionByAccountTransfer(isTransfer);
            }

            switch (CurrentCardState)
            {
                case CardState.Edit:
                    if (!PrivilegeManager.HasEditPrivilege)
                    {
                        CurrentCardState = CardState.Read;
                    }
                    break;
                default:
                    break;
            }

            if (CurrentCardState == CardState.Read)
            {
                SetCardFunction("btnSave", FunctionState.Disable);
            }

            if (CurrentCardState == CardState.New)
            {
                GetLastDTO(Activator.CreateInstance<M>());
            }
            else
            {
                // For non-navigation actions the index is realigned. With totalCount 10 and no
                // following record, currentIndex becomes 9; when a following record exists,
                // currentIndex is decremented by one.
                if (!(Action == "PrevPage" || Action == "NextPage"))
                {
                    if (GetNextDTO(CurrentDTO) == null)
                    {
                        currentIndex = totalCount - 1;
                    }
                    else
                    {
                        --currentIndex;
                    }
                }
            }
        }

        private void InitControls()
        {
            InitToolbar();
            InitCard();
        }

        /// <summary>
        /// Depends on voucher having been set by InitViewControls during InitTemplate.
        /// </summary>
        private void InitCard()
        {
            voucherHelper = new VoucherHelper(voucher, modelType);
            voucherHelper.LoadVoucher(CardName, BusinessCode);
            SetCardLayout();
        }

        /// <summary>
        /// Override to change the layout; the defaults are a 200px prompt, labels above fields and
        /// no footer.
        /// </summary>
        protected virtual void SetCardLayout()
        {
            voucherHelper.WebVoucher.PromptLayer.PromptWidth = "200px";
            Voucher.LabelAlignment = WebVoucher.EnumAlignment.Up;
            Voucher.ShowFoot = false;
        }

        private void InitToolbar()
        {
        }

        /// <summary>
        /// Called from SetDefaultProcess only when the account is transferred; subclasses override
        /// it to restrict functions.
        /// </summary>
        protected virtual void SetFunctionByAccountTransfer(bool isTransfer)
        {
            if (isTransfer)
            {
                if (isTransfer)
                {
                    Regex regEx = new Regex("^(PrevPage|NextPage|Close|Setting|Search|\\w*Export\\w*)$");
                    //基础资料接口较多，此处代码留出口供子类使用
                }
            }
        }

        protected virtual void HandleException(Exception exc)
        {
            // Create and Update go through MethodInfo.Invoke, which wraps service errors in
            // TargetInvocationException. One level is unwrapped so the handler sees the real
            // error.
            if (exc is System.Reflection.TargetInvocationException)
            {
                exc = exc.InnerException;
            }
            if (!isExistException)
            {
                ExceptionHandlerFactory.GetExceptionHandler(exc).Handle(Page);
            }
        }

        #region 页面初始化

        /// <summary>
        /// The order matters. RegisterEvent writes to voucher, which InitViewControls sets.
        /// AddControl creates the previousAction field that SetAction and ExecuteAction read.
        /// </summary>
        private void InitTemplate()
        {
            InitViewControls();
            InitContext();
            RegisterEvent();
            ResponseScript();
            HelpControl.PutContainer(Form, Request.Url.ToString());
            AddControl();
        }

        /// <summary>
        /// 给页面添加页面不可见的控件。目前主要是添加隐藏控件
        /// </summary>
        protected virtual void AddControl()
        {
            //添加hidden控件
            AddHiddenField();
        }
        //页面中添加隐藏控件
        private HiddenField previousActionControl;
        /// <summary>
        /// Overrides must call the base, because ExecuteAction's finally block writes to
        /// previousActionControl.
        /// </summary>
        protected virtual void AddHiddenField()
        {
            previousActionControl = new HiddenField();
            previousActionControl.ID = "previousAction";
            Form.Controls.Add(previousActionControl);
        }

        protected virtual void ResponseScript()
        {
            String ClientTip_Common_013 = GetGlobalResourceObject("AA", "ClientTip_Common_013").ToString();
            String ClientTip_Common_014 = GetGlobalResourceObject("AA", "ClientTip_Common_014").ToString();
            // The two resource texts are embedded inside single-quoted JavaScript literals.
            String script = "var setCtlError1='" + ClientTip_Common_013 + "' ;" + "var setCtlError2='" + ClientTip_Common_014 + "';";
            ClientScript.RegisterClientScriptBlock(GetType(), "_clientScript", script, true);
        }

        protected virtual void RegisterEvent()
        {
            //控件数据检查回调方法
            voucher.OnControlDataCheck = "CtlDataCheck";
        }

        private void SetAction(String action)
        {
            Action = action;
            // A posted previousAction value replaces the stored one only when it is non-empty.
            String oldAction = previousActionControl.Value;
            if (!String.IsNullOrEmpty(oldAction))
            {
                previousAction = oldAction;
            }
        }

        protected virtual void InitViewControls()
        {
            // Pages that do not implement IGetCardControl fail here with an exception.
            IGetCardControl view = this as IGetCardControl;
            if (view == null)
                throw new Exception("视图未实现IGetCardControl接口");
            voucher = view.CurrentVoucher;
        }

        private UserInfo userInfo;
        protected UserInfo UserInfo
        {
            get
            {
                // Read lazily from session once per page instance; AccountInfo is likewise created
                // on first use.
                if (userInfo == null)
                    userInfo = BAP.Util.SessionStateManager.GetSession<UserInfo>("UserInfo");
                return userInfo;
            }
        }

        private AccountInfo accountInfo;
        protected AccountInfo AccountInfo
        {
            get
            {
                if (accountInfo == null)
                    accountInfo = new AccountInfo();
                return accountInfo;
            }
        }

        private void InitContext() { }

        protected String PreviousAction
        {
            get
            {
                return previousAction;
            }
        }

        #endregion
        
        protected virtual void ExecuteAction(String action)
        {
            try
            {
                // Dispatches on the Action property. Unknown actions do nothing, and both "Save"
                // and "btnSave" save.
                switch (Action)
                {
                    case "Load":
                        LoadAction();
                        break;
                    case "PrevPage":
                        PrevPageAction();
                        break;
                    case "NextPage":
                        NextPageAction();
                        break;
                    //临时解决保存按钮执行不到Save分支代码问题
                    case "Save":
                    case "btnSave": 
                        SaveAction();
                        break;
                    case "Copy":
                        CopyAction();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exc)
            {
                HandleException(exc);
            }
            finally
            {
                // The finally block always runs. It emits isSave and clears the previous action in
                // both the field and the hidden control, so that action is not replayed on the
                // next postback. It also runs SetAllState even after a failure.
                ClientScript.RegisterStartupScript(this.GetType(), "_clientScript", "var isSave='" + IsSave + "';",true);

                previousActionControl.Value = previousAction = String.Empty;
                SetAllState();
            }
        }

        private String previousAction = String.Empty;

        private void CopyAction()
        {
            // The current record is re-read by ID before copying. The copy becomes a New card, and
            // DataChanged is set so it counts as unsaved.
            M md = Copy(GetDTOByID(CurrentDTO.ID));
            //设置当前DTO
            SetDTO(md);
            //设置卡片状态为CardState.New
            CurrentCardState = CardState.New;                   
            //复制前的DataChanged重置。复制后数据发生了变化，需要设置DataChanged为true
            voucher.DataChanged = true;
        }

        private void SaveAction()
        {
            // After a save the card is in Edit, then previousAction picks how to continue.
            SaveCard();
            CurrentCardState = CardState.Edit;

            switch (previousAction)
            {
                case "Close":
                    String script = "exitServer();";
                    // Clearing isSetState stops the state pass from running while the client
                    // closes through exitServer.
                    isSetState = false;
                    ClientScript.RegisterStartupScript(GetType(), "exitServer", script, true);
                    break;
                case "PrevPage":
                    //if user choose read and then choose previous
                    PrevPageAction();
                    break;
                case "NextPage":
                    NextPageAction();
                    break;
                case "Copy":
                    CopyAction();
                    break;
                default:
                    // With no pending action, the page starts a blank new card if the user may
                    // create. Otherwise it reloads the saved record.
                    M md;
                    //如果有新增权限，并点击新增，则继续新增一个空卡片，否则设置当前卡片状态为查看
                    if (PrivilegeManager.HasNewPrivilege)
                    {
                        md = GetInstance();
                        CurrentCardState = CardState.New;
                    }
                    else
                    {
                        md = GetDTOByID(CurrentDTO.ID);
                    }
                    SetDTO(md);
                    break;
            }
        }

        protected virtual void NextPageAction()
        {
            // currentDTO is refreshed from the service first, so navigation starts from the stored
            // record.
            currentDTO = GetDTOByID(CurrentDTO.ID);
            M md = GetNextDTO(CurrentDTO);
            md = CheckDto(md);
            SetDTO(md);
        }

        protected virtual void PrevPageAction()
        {
            M md = null;
            // From a New card, the previous page is the last record.
            if (CurrentCardState == CardState.New)
            {
                md = GetLastDTO(Activator.CreateInstance<M>());
            }
            else
            {
                currentDTO = GetDTOByID(CurrentDTO.ID);
                md = GetPrevDTO(CurrentDTO);
            }
            md = CheckDto(md);
            SetDTO(md);
        }

        /// <summary>
        /// A non-null DTO switches the card to Edit. When dto is null and the card is not New, it
        /// falls back to the last record. If that is also null, the user gets a blank new card when
        /// they have create privilege. Otherwise the response is replaced with an alert page that
        /// closes the window with returnValue 'Refresh', and the response is ended.
        /// </summary>
        private M CheckDto(M dto)
        {
            if (dto != null)
            {
                CurrentCardState = CardState.Edit;
                return dto;
            }
            if (CurrentCardState != CardState.New)
            {
                dto = GetLastDTO(Activator.CreateInstance<M>());
            }

            CurrentCardState = CardState.Edit;
            if (dto == null)
            {
                if (PrivilegeManager.HasNewPrivilege)
                {
                    dto = GetInstance();
                    CurrentCardState = CardState.New;
                }
                else
                {
                    Response.Clear();
                    StringBuilder sb = new StringBuilder();
                    String message = GetGlobalResourceObject("UA", "UA_Common_ClientTip_NoAuthOrData").ToString();
                    sb.Append("<html><head>");
                    sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + UrlInfo.GetRelationPath()+"App_Themes/" + Page.Theme + "/common.css\"></link>");
                    sb.Append("<script type='text/javascript' src='"+UrlInfo.GetRelationPath()+"UA/js/Common.js'></script>");
                    sb.Append("</head><body>");
                    sb.Append("<script type='text/javascript'>");
                    sb.Append("var UA_Common_ClientTip_OK='" + GetGlobalResourceObject("UA", "UA_Common_ClientTip_OK").ToString() + "';");
                    sb.Append("MessageBox.Alert('nothing','{message}',function(){returnValue='Refresh';window.close();});");
                    sb.Append("returnValue = 'Refresh';");
                    sb.Append("</script>");
                    sb.Append("</body>");
                    sb.Append("</html>");
                    // {message} in the alert script is replaced with the resource text before the
                    // page is written.
                    Response.Write(sb.Replace("{message}", message).ToString());
                    Response.End();
                }
            }

            return dto;
        }

        /// <summary>
        /// Raised only after Create or Update has returned without an exception.
        /// </summary>
        protected event EventHandler Post_Save;

        private void SaveCard()
        {
            // Saving from Read or any other state throws.
            switch (CurrentCardState)
            {
                case CardState.New:
                    Create(CurrentDTO);
                    break;
                case CardState.Edit:
                    Update(CurrentDTO);
                    break;                
                default:
                    throw new Exception("视图在卡片状态为查看状态下，保存卡片！");
            }

            // The save-success resource text is shown through the voucher's ErrorMessage.
            Voucher.ErrorMessage = GetGlobalResourceObject("UA", "UA_Common_ClientTip_002").ToString();

            isSave = "Refresh";

            if (Post_Save != null)
            {
                Post_Save.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Query values are compared in lower case. For example, "?Action=Edit&amp;ID=5" loads
        /// record "5" in Edit, and "IsFromRefPage=True" also starts a new card. refadd, addnew and
        /// copy require create privilege, and edit and copy require an ID; any other action throws
        /// with the URL.
        /// </summary>
        private void LoadAction()
        {
            string action = Request.QueryString["Action"];
            action = String.IsNullOrEmpty(action) ? "" : action.ToLower();

            string isFromRefPage = Request.QueryString["IsFromRefPage"];
            if (!String.IsNullOrEmpty(isFromRefPage))
                isFromRefPage = isFromRefPage.ToLower();
            M md = null;

            if (action == "refadd" || action == "addnew" || isFromRefPage == "true")
            {
                if (PrivilegeManager.HasNewPrivilege)
                {
                    md = GetInstance();
                    CurrentCardState = CardState.New;
                }
                else
                {
                    throw new Exception("无新增权限");
                }
            }
            else if (action == "edit")
            {
                string id = Request.QueryString["ID"];
                if (String.IsNullOrEmpty(id))
                {
                    throw new Exception("编辑或查看模式下 没有ID");
                }
                md = GetDTOByID(id);
                CurrentCardState = CardState.Edit;
            }
            else if (action == "copy")
            {
                string id = Request.QueryString["ID"];
                if (String.IsNullOrEmpty(id))
                {
                    throw new Exception("编辑或查看模式下 没有ID");
                }
                if (!PrivilegeManager.HasNewPrivilege)
                {
                    throw new Exception("无新增权限");
                }
                M oldDTO = GetDTOByID(id);
                md = Copy(oldDTO);
                //设置卡片状态为CardState.New
                CurrentCardState = CardState.New;                   
            }
            else
            {
                throw new Exception("无效的url" + Request.Url.ToString());
            }

            SetDTO(md);

            if (action == "copy")
            {
                // DataChanged is set after SetDTO so the copied card counts as unsaved.
                voucher.DataChanged = true;
            }
        }

        /// <summary>
        /// 默认的where条件，子类使用时重写此方法
        /// </summary>
        protected virtual String DefaultWhereSql
        {
            get
            {
                return " 1=1 ";
            }
        }

        internal object InvokeMethod(String name, Object[] param)
        {            
            // GetMethod matches by name only, so an overloaded service method raises
            // AmbiguousMatchException. The service is fetched from ServiceFactory on each call
            // rather than taken from CurrentService.
            MethodInfo method = interfaceType.GetMethod(name);
            object service = ServiceFactory.getService<I>();
            return method.Invoke(service, param);
        }

        #region 本来是公开接口，但由于泛型，不能使用动态代理调用
        protected virtual void Create(M dto)
        {
            this.InvokeMethod("Create", new Object[] { dto });
        }

        protected virtual void Update(M dto)
        {
            this.InvokeMethod("Update", new Object[] { dto });
        }
        #endregion

        protected virtual int GetTotalCount()
        {
            // The DTO from GetLastDTO is discarded; the result is totalCount as it stands after
            // that call.
            M md = GetLastDTO(Activator.CreateInstance<M>());
            return totalCount;
        }

        protected virtual void SetDTO(M dto)
        {
            // A null DTO is ignored, leaving both the card and currentDTO unchanged.
            if (dto != null)
            {
                voucherHelper.SetDTO(dto);
                currentDTO = dto;
            }
        }

        protected int totalCount = -1;//--最后item的位置，默认值为-1
        /// <summary>
        /// currentIndex starts at -1 like totalCount, and pageSize defaults to 100.
        /// </summary>
        protected int currentIndex = -1;
        protected int totalPage = -1;
        protected int pageSize = 100;

        protected M currentDTO;
        protected M CurrentDTO
        {
            get
            {
                // Loaded from GetDTO on first access; navigation and SetDTO assign the field
                // directly.
                if (currentDTO == null)
                    currentDTO = GetDTO();
                return currentDTO;
            }
        }

        private PrivilegeManager privilegeManager;
        protected PrivilegeManager PrivilegeManager
        {
            get
            {
                // Built from BusinessCode on first use, so that property must be valid by then.
                if (privilegeManager == null)
                    privilegeManager = new PrivilegeManager(BusinessCode);
                return privilegeManager;
            }
        }

        /// <summary>
        /// Assigned in InitViewControls from the page's IGetCardControl.CurrentVoucher.
        /// </summary>
        private WebVoucher voucher;
        protected WebVoucher Voucher
        {
            get
            {
                return voucher;
            }
        }
    }
}
