/*
 * Drives a card page that shows and edits one DTO of type M through a service of type I. On Load,
 * Run sets up the voucher view, the card and the hidden field. On the first request it then
 * dispatches an action that fills the card from the query string, pages between records or saves.
 * Subclasses supply the card name, the business code and the SetCard, SetToolbar and
 * SetCardControl hooks. Requested states collect in two dictionaries and CurrentCardState;
 * SetAllState then runs the hooks and applies privilege and account rules, and TranslateState
 * writes the result onto the voucher. Create and Update reach the service by name through
 * reflection on I.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.UIP;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebControls.Controller;
using Ufida.T.EAP.WebController;
using Ufida.T.UIP.Base.Context;
using Ufida.T.UIP.Privilege;
using Ufida.T.UIP.Util;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.UIP.Base.ExceptionHandler;


namespace Ufida.T.UIP.BaseInfo
{
    /// <summary>
    /// 基础模板页
    /// </summary>
    /// <typeparam name="M">DTO，模型类型</typeparam>
    /// <typeparam name="I">Service，提供服务对象的类型</typeparam>
    /// <remarks>
    /// 为了简化页面编写，提出模板页。模板页会提供基础数据，方便使用，模板页支持AOP，所以继承本类时，可以使用代理类生成的子类。使用子类的时候请注意子类的命名空间要与原始命名空间相同，类名不同
    /// </remarks>
    public abstract partial class BaseInfoCardTemplate<I, M> : Lanmeria.EAP.RWS.Base.Abstractions.PageAspx where M : DTO, new ()
        where I : class             //基础资料的Service对象
    {
        /// <summary>
        /// 构造方法
        /// </summary>
        protected BaseInfoCardTemplate()
        {
            // Run is attached to Load, so the whole template cycle starts in the page's Load
            // phase.
            this.Load += new EventHandler(this.Run);
            InitDomainType();
        }

        /*
         * 接口、模型的类型
         */
        private Type interfaceType;
        /// <summary>
        /// Captured once in the constructor: interfaceType is used by InvokeMethod, and modelType
        /// by the VoucherHelper built in InitCard.
        /// </summary>
        private Type modelType;

        //执行动作的结果
        private string isSave;

        //卡片帮助类
        protected VoucherHelper voucherHelper;

        private CardState cardState;
        /// <summary>
        /// Defaults to "Load"; Run passes it to ExecuteAction on the first request.
        /// </summary>
        private string action = "Load";
        /// <summary>
        /// Function states are only read back through GetCardFunction, while control states are
        /// applied to the voucher by TranslateState.
        /// </summary>
        private Dictionary<string, FunctionState> functionStateDic = new Dictionary<string, FunctionState>();
        private Dictionary<string, ControlState> controlStateDic = new Dictionary<string, ControlState>();
        private I currentService;
        private bool isUseDefaultProcess = true;
        /// <summary>
        /// Only SetStateWithExceptionCatch sets it, and only SetAllState clears it.
        /// </summary>
        private bool isExistException = false;
        private HiddenField previousActionControl;
        private UserInfo userInfo;
        private AccountInfo accountInfo;
        protected M currentDTO;
        private PrivilegeManager privilegeManager;
        private WebVoucher voucher;
        private List<Exception> exceptionList = new List<Exception>();
        private string previousAction = string.Empty;
        private bool isSetState = true;
        /// <summary>
        /// The paging counters start at -1; SetDefaultProcess either sets currentIndex from
        /// totalCount or steps it down by one.
        /// </summary>
        protected int totalCount = -1;
        protected int currentIndex = -1;
        protected int totalPage = -1;
        protected int pageSize = 100;

        protected abstract void SetCard();

        protected abstract void SetCardControl();

        protected abstract void SetToolbar();

        /// <summary>
        /// 业务编码
        /// </summary>
        protected abstract string BusinessCode { get; }

        /// <summary>
        /// 卡片命名
        /// </summary>
        protected abstract string CardName { get; }

        /// <summary>
        /// 初始化类型，主要用于反射
        /// </summary>
        private void InitDomainType()
        {
            interfaceType = typeof(I);
            modelType = typeof(M);
        }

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

        /// <summary>
        /// 执行保存动作后的动作保存变量
        /// </summary>
        protected string IsSave
        {
            get { return isSave; }
            set { isSave = value; }
        }

        /// <summary>
        /// 执行动作
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        protected void Run(object sender, EventArgs e)
        {
            // Setup order matters: InitTemplate resolves the voucher and adds the hidden field,
            // and both InitControls and ExecuteAction use them.
            try
            {
                InitTemplate();
                //扩展
                InitInfo();
                InitControls();
                // Passing true makes ResumeState leave CurrentCardState unchanged; only false
                // copies the voucher's edit state back.
                ResumeState(true);
                // Actions run only on the first request. Postbacks rebuild the template but do not
                // call ExecuteAction here.
                if (!Page.IsPostBack)
                {
                    ExecuteAction(action);
                }
            }
            catch (Exception ex)
            {
                // An exception whose message is exactly "ShutDownProcess" ends the handling
                // quietly, with no error display and no SetAllState.
                if (ex.Message == "ShutDownProcess")
                {
                    return;
                }
                HandleException(ex);
                // After any other failure, the error is shown first and the card state is then
                // still applied.
                SetAllState();
            }
        }

        /// <summary>
        /// 初始化用户信息，包括账套信息、用户信息等，此方法仅在页面初始化时调用
        /// </summary>
        protected virtual void InitInfo()
        {

        }

        /// <summary>
        /// 设置功能的可用状态
        /// </summary>
        /// <param name="functionName">功能名称</param>
        /// <param name="state">功能的可用状态</param>
        protected void SetCardFunction(string functionName, FunctionState state)
        {
            // Setting the same function again in one request replaces the earlier state.
            functionStateDic[functionName] = state;
        }

        /// <summary>
        /// 获取功能的可用状态
        /// </summary>
        /// <param name="functionName">功能名称</param>
        /// <returns>功能的可用状态</returns>
        protected FunctionState GetCardFunction(string functionName)
        {
            // Functions never set in this request report FunctionState.None.
            if (functionStateDic.ContainsKey(functionName))
                return functionStateDic[functionName];
            else
                return FunctionState.None;
        }

        /// <summary>
        /// 设置卡片控件状态
        /// </summary>
        /// <param name="controlID">控件编号</param>
        /// <param name="state">控件状态</param>
        protected void SetCardControlState(string controlID, ControlState state)
        {
            // Add throws ArgumentException when the same control ID is set twice in one request,
            // unlike SetCardFunction, which overwrites.
            controlStateDic.Add(controlID, state);
        }

        /// <summary>
        /// 获取卡片控件状态
        /// </summary>
        /// <param name="controlID">控件编号</param>
        /// <returns>控件状态</returns>
        protected ControlState GetCardControlState(string controlID)
        {
            // Controls without an entry report ControlState.None.
            if (controlStateDic.ContainsKey(controlID))
                return controlStateDic[controlID];
            else
                return ControlState.None;
        }

        /// <summary>
        /// 卡片状态
        /// </summary>
        protected CardState CurrentCardState
        {
            get { return cardState; }
            set { cardState = value; }
        }

        /// <summary>
        /// 回复视图状态
        /// </summary>
        /// <param name="isLoadAction">是否Load动作</param>
        private void ResumeState(bool isLoadAction)
        {
            if (!isLoadAction)
            {
                //恢复视图状态
                switch (voucher.EditState)
                {
                    // Maps the voucher's edit state to a CardState; any other edit state keeps the
                    // current card state.
                    case EnumEditState.New:
                        CurrentCardState = CardState.New;
                        break;
                    case EnumEditState.Edit:
                        CurrentCardState = CardState.Edit;
                        break;
                    case EnumEditState.View:
                        CurrentCardState = CardState.Read;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// 持久化视图状态，目前尚未实现此功能
        /// </summary>
        private void PersistState()
        {
        }

        /// <summary>
        /// 获取服务对象，服务对象会被AOP代理类代理
        /// </summary>
        /// <typeparam name="T">服务接口类型</typeparam>
        /// <returns>具体的服务对象</returns>
        protected T Service<T>() where T : class
        {
            return ServiceFactory.getService<T>();
        }

        /// <summary>
        /// 当前的服务对象
        /// </summary>
        protected I CurrentService
        {
            get
            {
                // Resolved once per page instance and reused for later calls.
                if (currentService == null)
                    currentService = Service<I>();
                return this.currentService;
            }
        }

        /// <summary>
        /// 是否使用默认的PostProcess方法
        /// </summary>
        protected bool IsUseDefaultProcess
        {
            get { return isUseDefaultProcess; }
            set { isUseDefaultProcess = value; }
        }
        /// <summary>
        /// 在子类里面使用过滤字段必须重写这个属性
        /// </summary>
        protected virtual string OrderSqlFromList
        {
            get
            {
                return "";
            }
        }

        private delegate void SetFunctionDelegate();

        /// <summary>
        /// 设置方法状态，捕获异常并记录到集合
        /// </summary>
        /// <param name="func">返回值为空并且无参数的方法</param>
        private void SetStateWithExceptionCatch(SetFunctionDelegate func)
        {
            // Catching each hook separately lets SetCard, SetToolbar and SetCardControl all run
            // even if an earlier one throws; every error is kept in exceptionList.
            try
            {
                func();
            }
            catch (Exception ex)
            {
                exceptionList.Add(ex);
                isExistException = true;
            }
        }

        /// <summary>
        /// 设置最终状态
        /// </summary>
        private void SetAllState()
        {
            // False only after a save followed by Close, where the page is exited and no state is
            // applied.
            if (!isSetState)
            {
                return;
            }
            // The subclass hooks run first, so SetDefaultProcess can override what they set, for
            // example by disabling btnSave on a read-only card.
            SetStateWithExceptionCatch(this.SetCard);
            SetStateWithExceptionCatch(this.SetToolbar);
            SetStateWithExceptionCatch(this.SetCardControl);
            if (isExistException)
            {
                // HandleException shows nothing while isExistException is true, so the flag is
                // cleared before the last recorded error is reported.
                isExistException = false;
                HandleException(exceptionList[exceptionList.Count - 1]);
            }
            if (isUseDefaultProcess)
            {
                SetStateWithExceptionCatch(SetDefaultProcess);
            }
            // TranslateState runs last, so the voucher receives the card state as adjusted by the
            // default process.
            TranslateState();
        }

        /// <summary>
        /// 回复设置的通用视图状态到通用控件视图
        /// </summary>
        private void TranslateState()
        {
            // Only Edit, New and Read are mapped; any other card state leaves the voucher's edit
            // state untouched.
            switch (CurrentCardState)
            {
                case CardState.Edit:
                    voucher.EditState = EnumEditState.Edit;
                    break;
                case CardState.New:
                    voucher.EditState = EnumEditState.New;
                    break;
                case CardState.Read:
                    voucher.EditState = EnumEditState.View;
                    break;
            }
            foreach (var kvp in this.controlStateDic)
            {
                var key = kvp.Key;
                var value = kvp.Value;
                LabelControl control = voucher.getLabelControl(key);
                // IDs the voucher does not know are skipped silently.
                if (control == null)
                {
                    continue;
                }
                switch (value)
                {
                    case ControlState.Unvisible:
                        control.Visible = false;
                        break;
                    case ControlState.Disable:
                        // Read-only flags change only on visible controls, so Disable or Enable on
                        // a hidden control has no effect, while Unvisible and Visible always
                        // apply.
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
                }
            }
        }

        /// <summary>
        /// 默认后置处理器
        /// </summary>
        private void SetDefaultProcess()
        {

            // The order decides the outcome. Account transfer forces Read first, missing edit
            // privilege turns Edit into Read, and Read then disables btnSave, overwriting whatever
            // SetToolbar set for it.
            if (GetSystemOption.IsCurrentAccountTransfer())
            {
                CurrentCardState = CardState.Read;
                SetFunctionByAccountTransfer(true);
            }
            if (CurrentCardState == CardState.Edit && !this.PrivilegeManager.HasEditPrivilege)
            {
                CurrentCardState = CardState.Read;
            }

            if (CurrentCardState == CardState.Read)
            {
                SetCardFunction("btnSave", FunctionState.Disable);
            }



            // A new card only calls GetLastDTO and returns, so the paging index is not adjusted.
            if (CurrentCardState == CardState.New)
            {
                GetLastDTO(new M());
                return;
            }

            // After any action other than paging, the index is derived from the current record.
            // With no next record it becomes the last position, so a totalCount of 10 gives a
            // currentIndex of 9; otherwise it is decreased by one.
            if (Action != "PrevPage" && Action != "NextPage")
            {
                if (GetNextDTO(CurrentDTO) == null)
                {
                    currentIndex = totalCount - 1;
                }
                else
                {
                    currentIndex--;
                }
            }
        }

        #region 初始化页面,控件等
        /// <summary>
        /// 初始化页面
        /// </summary>
        private void InitControls()
        {
            this.InitToolbar();
            this.InitCard();
        }

        /// <summary>
        /// 初始化卡片
        /// </summary>
        private void InitCard()
        {
            // Needs voucher, which InitViewControls assigns during InitTemplate, so InitTemplate
            // must run before InitControls.
            voucherHelper = new VoucherHelper(voucher, modelType);
            this.voucherHelper.LoadVoucher(this.CardName, BusinessCode);
            SetCardLayout();
        }

        /// <summary>
        /// Runs after LoadVoucher, so these layout settings apply to the card that was just loaded.
        /// </summary>
        protected virtual void SetCardLayout()
        {
            #region 提示信息的布局和位置
            this.voucherHelper.WebVoucher.PromptLayer.PromptWidth = "200px";

            #endregion
            //设置标签位置
            Voucher.LabelAlignment = WebVoucher.EnumAlignment.Right;
            Voucher.ShowFoot = false;
        }

        /// <summary>
        /// 初始化工具栏
        /// </summary>
        private void InitToolbar()
        {
        }
        /// <summary>
        /// 切换帐套，是否传递状态的方法
        /// </summary>
        /// <param name="isTransfer">是否帐套转换状态</param>
        protected virtual void SetFunctionByAccountTransfer(bool isTransfer)
        {
            if (isTransfer)
            {
                Regex reg = new Regex("^(PrevPage|NextPage|Close|Setting|Search|\\w*Export\\w*)$");
            }
        }
        #endregion
        /// <summary>
        /// 异常处理
        /// </summary>
        /// <param name="exc">异常</param>
        protected virtual void HandleException(Exception exc)
        {
            // Service calls made through reflection come wrapped in TargetInvocationException. One
            // level is unwrapped, so the handler sees the service's own exception.
            if (exc is System.Reflection.TargetInvocationException)
            {
                exc = exc.InnerException;
            }
            // ExceptionHandlerFactory chooses the handler for the exception's type, and that
            // handler writes to the page; nothing is shown while hook errors are still being
            // collected.
            if (isExistException == false)
            {
                BaseExceptionHandler exceptionObject = ExceptionHandlerFactory.GetExceptionHandler(exc);
                exceptionObject.Handle(this.Page);
            }
        }

        /// <summary>
        /// 初始化模板类环境
        /// </summary>
        private void InitTemplate()
        {
            // InitViewControls must come before RegisterEvent, which sets a property on the
            // voucher that InitViewControls resolves.
            InitViewControls();
            InitContext();
            RegisterEvent();
            ResponseScript();
            HelpControl.PutContainer(base.Form, base.Request.Url.ToString());
            // AddControl adds the previousAction hidden field, which SetAction reads and
            // ExecuteAction clears.
            AddControl();
        }

        /// <summary>
        /// 往页面中中添加需要的控件
        /// </summary>
        protected virtual void AddControl()
        {
            AddHiddenField();
        }

        /// <summary>
        /// 往页面中加入HiddenField
        /// </summary>
        protected virtual void AddHiddenField()
        {
            //添加保存隐藏域
            previousActionControl = new HiddenField();
            // Overrides of AddHiddenField must keep the base call, because ExecuteAction writes to
            // this field on every first request.
            previousActionControl.ID = "previousAction";
            base.Form.Controls.Add(previousActionControl);
        }

        /// <summary>
        /// 添加客户端脚本
        /// </summary>
        protected virtual void ResponseScript()
        {
            string setCtlError1 = GetGlobalResourceObject("AA", "ClientTip_Common_013").ToString();
            string setCtlError2 = GetGlobalResourceObject("AA", "ClientTip_Common_014").ToString();
            // Builds two global JavaScript string variables from AA resources; registering under a
            // fixed key for the page type adds the block once.
            string cScript = "var setCtlError1='" + setCtlError1 + "' ;var setCtlError2='" + setCtlError2 + "';";

            //对客户段脚本进行注册
            ClientScript.RegisterClientScriptBlock(this.GetType(), "_clientScript", cScript, true);
        }

        /// <summary>
        /// 订阅模板事件
        /// </summary>
        protected virtual void RegisterEvent()
        {
            // Sets the voucher's control data-check name to CtlDataCheck.
            voucher.OnControlDataCheck = "CtlDataCheck";
        }

        /// <summary>
        /// 设置动作
        /// </summary>
        /// <param name="action">可用动作名</param>
        private void SetAction(string action)
        {
            Action = action;
            string tempAction = this.previousActionControl.Value;
            // An empty posted value leaves the earlier previous action in place.
            if (!string.IsNullOrEmpty(tempAction))
            {
                previousAction = tempAction;
            }
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        protected virtual void InitViewControls()
        {
            // The concrete page must implement IGetCardControl, and the voucher it returns is the
            // one every later step works on.
            var ui = this as IGetCardControl;
            if (ui == null)
            {
                throw new Exception("视图未实现IGetCardControl接口");
            }
            voucher = ui.CurrentVoucher;
        }

        /// <summary>
        /// 获取当前Session信息
        /// </summary>
        protected UserInfo UserInfo
        {
            get
            {
                if (userInfo == null)
                {
                    // Read from the session key "UserInfo" on first access and cached; a missing
                    // session entry is looked up again on the next access.
                    userInfo = SessionStateManager.GetSession<UserInfo>("UserInfo");
                }
                return userInfo;
            }
        }

        /// <summary>
        /// 获取账套信息
        /// </summary>
        protected AccountInfo AccountInfo
        {
            get
            {
                if (accountInfo == null)
                {
                    // Built on first use, because constructing AccountInfo queries the account
                    // options through several service calls.
                    accountInfo = new AccountInfo();
                }
                return accountInfo;
            }
        }

        /// <summary>
        /// 初始化环境
        /// </summary>
        private void InitContext()
        {
            // 暂时没有上下文机制
        }

        /// <summary>
        /// 获取前一次执行动作
        /// </summary>
        protected string PreviousAction
        {
            get { return previousAction; }
        }

        /// <summary>
        /// 执行动作，支持动作列表:Load, NextPage, PrevPage, Save
        /// </summary>
        /// <param name="action">动作名</param>
        protected virtual void ExecuteAction(string action)
        {
            try
            {
                // Dispatches on the Action property. Names outside the list run nothing but still
                // reach the finally block.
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
                    case "Save":
                    case "btnSave":
                        SaveAction();
                        break;
                    case "Copy":
                        CopyAction();
                        break;
                }
            }
            catch (Exception ex)
            {
                // Action errors are shown here rather than passed on to Run, so the finally block
                // goes on to apply state.
                HandleException(ex);
            }
            finally
            {
                // Startup scripts are registered apart from the client script block in
                // ResponseScript, so reusing the key does not replace that block. SaveCard sets
                // isSave to "Refresh".
                ClientScript.RegisterStartupScript(this.GetType(), "_clientScript", "var isSave='" + this.IsSave + "';", true);
                // Clearing both the field and the hidden input means the next postback starts with
                // no previous action.
                this.previousActionControl.Value = this.previousAction = string.Empty;
                SetAllState();
            }
        }

        #region 动作
        private void CopyAction()
        {
            // Copies the record reloaded by ID, not the values currently on the card, then marks
            // the voucher as changed.
            M copyDto = Copy(GetDTOByID(this.CurrentDTO.ID));
            SetDTO(copyDto);
            CurrentCardState = CardState.New;
            voucher.DataChanged = true;
        }

        private void SaveAction()
        {
            // SaveCard throws on a Read card, which skips every follow-up step below.
            this.SaveCard();
            CurrentCardState = CardState.Edit;
            // The previous action decides what follows a save. Close registers exitServer() and
            // turns off SetAllState, while PrevPage, NextPage and Copy continue with that action.
            switch (previousAction)
            {
                case "Close":
                    string scriptStr = "exitServer();";
                    isSetState = false;
                    this.ClientScript.RegisterStartupScript(this.GetType(), "exitServer", scriptStr, true);
                    return;
                case "PrevPage":
                    PrevPageAction();
                    return;
                case "NextPage":
                    NextPageAction();
                    return;
                case "Copy":
                    CopyAction();
                    return;
            }
            M dto = default(M);
            // With no follow-up action, a user with new privilege gets a fresh card in New state;
            // otherwise the saved record is reloaded and stays in Edit.
            if (this.PrivilegeManager.HasNewPrivilege)
            {
                dto = GetInstance();
                CurrentCardState = CardState.New;
            }
            else
            {
                dto = GetDTOByID(this.CurrentDTO.ID);
            }
            SetDTO(dto);
        }

        /// <summary>
        /// 下一页动作，小心不要循环引用
        /// </summary>
        protected virtual void NextPageAction()
        {
            // Reloads the current record by ID into currentDTO before asking for the next one.
            currentDTO = GetDTOByID(this.CurrentDTO.ID);
            M dto = GetNextDTO(CurrentDTO);
            dto = CheckDto(dto);
            SetDTO(dto);
        }

        /// <summary>
        /// 上一页动作
        /// </summary>
        protected virtual void PrevPageAction()
        {
            M dto = default(M);
            // A new card has no position, so going back from a new card lands on the last record.
            if (CurrentCardState == CardState.New)
            {
                dto = GetLastDTO(new M());
            }
            else
            {
                currentDTO = GetDTOByID(this.CurrentDTO.ID);
                dto = GetPrevDTO(CurrentDTO);
            }
            // Both directions pass through CheckDto, which replaces a null neighbour and sets the
            // card state.
            dto = CheckDto(dto);
            SetDTO(dto);
        }

        /// <summary>
        /// Resolves a missing neighbour. A non-null DTO is shown in Edit; otherwise, outside New
        /// state, the last record is tried. If that also gives nothing, the user gets a new card,
        /// or, without new privilege, a separate message page.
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
                dto = GetLastDTO(new M());
            }
            // Set before the null check, so a last record that is found opens in Edit.
            CurrentCardState = CardState.Edit;
            if (dto == null)
            {
                if (this.PrivilegeManager.HasNewPrivilege)
                {
                    dto = GetInstance();
                    CurrentCardState = CardState.New;
                }
                else
                {
                    Response.Clear();
                    StringBuilder sb = new StringBuilder();

                    string message = GetGlobalResourceObject("UA", "UA_Common_ClientTip_NoAuthOrData").ToString();
                    sb.Append("<html><head>");
                    sb.Append("<link rel=\"stylesheet\" type=\"text/css\" href=\"" + UrlInfo.GetRelationPath() + "App_Themes/" + this.Theme + "/common.css\"></link>");
                    sb.Append("<script type='text/javascript' src='" + UrlInfo.GetRelationPath() + "UA/js/Common.js'></script>");
                    sb.Append("</head><body>");
                    sb.Append("<script type='text/javascript'>");
                    sb.Append("var UA_Common_ClientTip_OK='" + GetGlobalResourceObject("UA", "UA_Common_ClientTip_OK").ToString() + "';");
                    sb.Append("MessageBox.Alert('nothing','{message}',function(){returnValue='Refresh';window.close();});");
                    sb.Append("returnValue = 'Refresh';");
                    sb.Append("</script>");
                    sb.Append("</body>");
                    sb.Append("</html>");
                    // The {message} placeholder is replaced with the resource text. Both the
                    // message box callback and the line after it set returnValue to 'Refresh', and
                    // Response.End stops the page output.
                    Response.Write(sb.Replace("{message}", message).ToString());
                    Response.End();
                }
            }
            return dto;
        }
        /// <summary>
        /// 保存后
        /// </summary>
        protected event EventHandler Post_Save;

        /// <summary>
        /// 调用service的Update或者Create保存卡片
        /// </summary>
        private void SaveCard()
        {
            // Read, or any state other than New and Edit, throws, so Post_Save and the save
            // message only follow a Create or Update that returned.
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
            // On success, the voucher's message is set from a UA resource, and isSave becomes
            // "Refresh" for the startup script written in ExecuteAction.
            Voucher.ErrorMessage = GetGlobalResourceObject("UA", "UA_Common_ClientTip_002").ToString();
            isSave = "Refresh";
            // Handlers run only after a Create or Update that did not throw; GradeCardTemplate
            // uses this to store the parent ID.
            if (Post_Save != null)
            {
                Post_Save(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 装载动作
        /// </summary>
        private void LoadAction()
        {
            // The Action value is compared in lower case, so "Edit" and "edit" behave the same. An
            // absent value becomes empty and ends in the invalid-URL exception unless
            // IsFromRefPage is true.
            string action = Request.QueryString["Action"];
            action = String.IsNullOrEmpty(action) ? "" : action.ToLower();
            string isFromRef = Request.QueryString["IsFromRefPage"];
            if (!String.IsNullOrEmpty(isFromRef))
            {
                isFromRef = isFromRef.ToLower();
            }
            M dto = default(M);
            // Adding is chosen by Action refadd or addnew, or by IsFromRefPage=true with any
            // Action. Without new privilege it throws, and ExecuteAction's catch reports the
            // error.
            if (action == "refadd" || action == "addnew" || isFromRef == "true")//判断新增占开
            {
                if (this.PrivilegeManager.HasNewPrivilege)
                {
                    dto = GetInstance();
                    CurrentCardState = CardState.New;
                }
                else
                {
                    throw new Exception("无新增权限");
                }
            }
            else if (action == "edit")
            {
                //编辑
                string id = Request.QueryString["ID"];
                if (string.IsNullOrEmpty(id))
                {
                    throw new Exception("编辑或查看模式下 没有ID");
                }
                // For example, ?Action=Edit&ID=5 loads record "5" through GetDTOByID and opens it
                // in Edit.
                dto = GetDTOByID(id);
                CurrentCardState = CardState.Edit;
            }
            else if (action == "copy")
            {
                //拷贝
                string id = Request.QueryString["ID"];
                if (string.IsNullOrEmpty(id))
                {
                    throw new Exception("编辑或查看模式下 没有ID");
                }
                // Copy checks the ID before the privilege, so a missing ID is reported even to
                // users without new privilege.
                if (!this.PrivilegeManager.HasNewPrivilege)
                {
                    throw new Exception("无新增权限");
                }
                dto = this.Copy(GetDTOByID(id));
                CurrentCardState = CardState.New;
            }
            else
            {
                throw new Exception("无效的url" + Request.Url);
            }
            SetDTO(dto);
            // Only a copy marks the voucher as changed; new and edit loads do not.
            if (action == "copy")
            {
                voucher.DataChanged = true;
            }
        }
        #endregion
        /// <summary>
        /// 默认的列表WHERE sql过滤条件
        /// </summary>
        protected virtual string DefaultWhereSql
        {
            // An always-true condition, so the default filter matches every row.
            get { return " 1=1 "; }
        }
        /// <summary>
        /// 调用方法
        /// </summary>
        /// <param name="name">方法名</param>
        /// <param name="param">方法参数</param>
        /// <returns>返回值</returns>
        internal object InvokeMethod(string name, object[] param)
        {
            // Looks the method up by name on I, so an overloaded name makes GetMethod throw
            // AmbiguousMatchException. Exceptions from the service arrive wrapped in
            // TargetInvocationException, which HandleException unwraps.
            MethodInfo method = interfaceType.GetMethod(name);
            object service = ServiceFactory.getService();
            return method.Invoke(service, param);
        }
        /// <summary>
        /// 调用Service的Create方法
        /// </summary>
        /// <param name="dto">保存的DTO</param>
        protected virtual void Create(M dto)
        {
            InvokeMethod("Create", new object[] { dto });
        }

        /// <summary>
        /// 调用Service的Update方法
        /// </summary>
        /// <param name="dto">保存的DTO</param>
        protected virtual void Update(M dto)
        {
            InvokeMethod("Update", new object[] { dto });
        }

        /// <summary>
        /// 获取总记录数
        /// </summary>
        /// <returns>总记录数</returns>
        protected virtual int GetTotalCount()
        {
            // Returns totalCount as it stands after GetLastDTO runs; the field starts at -1.
            GetLastDTO(new M());
            return totalCount;
        }

        /// <summary>
        /// 设置DTO
        /// </summary>
        /// <returns>DTO</returns>
        protected virtual void SetDTO(M dto)
        {
            // A null DTO is ignored, so the card and currentDTO keep the previous record.
            if (dto != null)
            {
                voucherHelper.SetDTO(dto);
                currentDTO = dto;
            }
        }

        protected M CurrentDTO
        {
            get
            {
                // Falls back to GetDTO on first access when no DTO has been set.
                if (currentDTO == null)
                {
                    currentDTO = GetDTO();
                }
                return currentDTO;
            }
        }

        protected PrivilegeManager PrivilegeManager
        {
            get
            {
                if (privilegeManager == null)
                {
                    // Created on first use for this page's business code and reused afterwards.
                    privilegeManager = new PrivilegeManager(this.BusinessCode);
                }
                return privilegeManager;
            }
        }

        protected WebVoucher Voucher
        {
            get
            {
                return voucher;
            }
        }
    }
}
