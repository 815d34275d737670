/*
 * Base for message-rule card pages that load one rule of type M, show its recipients in an
 * editable grid, and allow or block editing based on menu rights. Each request goes through Run
 * when the page loads. Run checks privileges, reads the query-string state, emits client script
 * and wires the controls. On the first request only, it also fills the combos and the grid.
 * Derived pages supply the controls through IMessageCenterControl, the rule lookup through
 * GetDTOByID, and the rights key through MenuCode. State kept across postbacks lives in the
 * TPContext session: the rule id, plus several per-user keys that ClearSession drops on a fresh
 * visit.
 */
namespace Ufida.T.SM.UIP
{
  using System;
  using System.Collections.Generic;
  using System.Web;
  using AjaxPro;
  using Lanmeria.EAP.TSystem.Web.UI;
  using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
  using Lanmeria.EAP.TSystem.Web.UI.WebControls;
  using Ufida.T.BAP.Web.Util;
  using Ufida.T.EAP.Aop;
  using Ufida.T.EAP.CommonInterface.SystemManagement;
  using Ufida.T.EAP.DataStruct.Context;
  using Ufida.T.EAP.Domains;
  using Ufida.T.EAP.ErrorInfo;
  using Ufida.T.EAP.Interface;
  using Ufida.T.EAP.Privilege.Interface;
  using Ufida.T.EAP.WebController;
  using Ufida.T.EAP.WebControls;
  using Ufida.T.SM.MessageCenter.DTO;
  using Ufida.T.SM.MessageCenter.Interface;
  using Ufida.T.SM.UIP.Base;
  using Ufida.T.EAP.Privilege.DTO;
using System.Reflection;

  [AjaxNamespace("MessageCenterCardTemplate")]
  public abstract partial class MessageCenterCardTemplate<I,M> : BasePage
    where I : class
    where M : DTO, new()
  {
    #region 成员变量
    /// <summary>
    /// Set once in the constructor from I; InvokeMethod resolves service methods on it by name.
    /// </summary>
    private  Type interfaceType;

    /// <summary>
    /// 具体类的类型
    /// </summary>
    private  Type modelType;

    /// <summary>
    /// The rule being shown. Fields do not survive between requests, so InitDate reloads it on
    /// every edit postback.
    /// </summary>
    private M currentDTO;

    private RefComboBox messageTypeControl;

    /// <summary>
    /// Enum key for the message type; GetReceivers resolves it through enumService to stamp each
    /// outgoing receiver.
    /// </summary>
    private string idMessageType;

    private string idMessageObject;

    /// <summary>
    /// Key handed over by IMessageCenterControl; InitMessageType turns it into the single entry of
    /// the type combo.
    /// </summary>
    private string messageTypeEnum;

    private RefComboBox messageObjectControl;

    private HtmlGenericControl gridContainer;

    private HtmlInputButton btnSetSMSTemplateControl;

    private HtmlInputButton btnSearchOptionControl;

    private HtmlGenericControl accReceiversContainer;

    private CheckBoxList accReceiversControl;
    private RefComboBox priorityControl;

    /// <summary>
    /// Compared case-insensitively with priority enum ids in InitPriority; stays null unless a
    /// subclass sets IdPriority.
    /// </summary>
    private string idPriority;

    /// <summary>
    /// Rule id from the query string. It is kept in session under "idMessageRule" so postbacks,
    /// which carry no ID, can recover it. Empty means a new or copied rule.
    /// </summary>
    private string idMessageRule;

    /// <summary>
    /// Recreated in InitGrid on every request, so it is only usable after InitControls has run.
    /// </summary>
    protected GridHelper gh;

    private HtmlInputButton sendTimeControl;

    /// <summary>
    /// True when the query string Action equals "edit" ignoring case; set by InitDate and read by
    /// IsReadOnly.
    /// </summary>
    protected bool isUpdate;
    #endregion
    // 按钮是否可见
    private IEnumService enumService = ServiceFactory.getService<IEnumService>();
    /// <summary>
    /// All three rights start true, so pages whose MenuCode GetPrivilege does not check keep full
    /// add and edit rights.
    /// </summary>
    protected bool isHasUpdate = true; 
    protected bool isHasAdd = true;
    protected bool isHasUpdateOrAdd = true;
    #region 属性

    /// <summary>
    /// 获取菜单编码
    /// </summary>
    protected abstract string MenuCode { get; }

    protected M CurrentDTO
    {
      get { return currentDTO; }
      set { currentDTO = value; }
    }

    protected RefComboBox MessageTypeControl
    {
      get { return messageTypeControl; }
    }

    protected virtual string IdMessageType
    {
      get { return idMessageType; }
      set { idMessageType = value; }
    }

    protected virtual string IdMessageObject
    {
      get { return idMessageObject; }
      set { idMessageObject = value; }
    }

    protected string MessageTypeEnum
    {
      get { return messageTypeEnum; }
      set { messageTypeEnum = value; }
    }

    protected RefComboBox MessageObjectControl
    {
      get { return messageObjectControl; }
    }

    protected HtmlGenericControl GridContainer
    {
      get { return gridContainer; }
      set { gridContainer = value; }
    }

    protected HtmlInputButton BtnSetSMSTemplateControl
    {
      get { return btnSetSMSTemplateControl; }
    }

    protected HtmlInputButton BtnSearchOptionControl
    {
      get { return btnSearchOptionControl; }
      set { btnSearchOptionControl = value; }
    }

    protected HtmlGenericControl AccReceiversContainer
    {
      get { return accReceiversContainer; }
      set { accReceiversContainer = value; }
    }

    protected CheckBoxList AccReceiversControl
    {
      get { return accReceiversControl; }
    }

    protected RefComboBox PriorityControl
    {
      get { return priorityControl; }
    }

    protected string IdPriority
    {
      get { return idPriority; }
      set { idPriority = value; }
    }

    protected string IdMessageRule
    {
      get { return idMessageRule; }
      set { idMessageRule = value; }
    }

    public HtmlInputButton SendTimeControl
    {
      get { return sendTimeControl; }
    }
    #endregion

    #region    构造函数
    /// <summary>
    /// Initializes a new instance of the <see cref="T:MessageCenterCardTemplate&lt;I,M&gt;"/> class.
    /// 初始化类型<typeparam name="I">接口类型</typeparam>
    /// </summary>
    protected MessageCenterCardTemplate()
    {
      // Run is hooked to Load here, so every derived page runs the whole pipeline without
      // overriding anything.
      Load += Run;
      InitDomainType();
    }
    #endregion

    protected bool IsReadOnly
    {
      // && binds before ||, so the page is read-only when editing without the Edit right or
      // creating without the Add right. Example: isUpdate true and isHasUpdate false gives true
      // even when isHasAdd is true.
      get { return isUpdate && !isHasUpdate || !isUpdate && !isHasAdd; }
    }

    /// <summary>
    /// Runs the specified sender.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    protected void Run(object sender, EventArgs e)
    {
      try
      {
        // These headers set the expiry in the past and disable caching, so going back or reloading
        // requests the card again instead of showing a stale form.
        HttpContext.Current.Response.Buffer = true;
        HttpContext.Current.Response.ExpiresAbsolute = DateTime.Now.AddSeconds(-1);
        HttpContext.Current.Response.Expires = 0;
        HttpContext.Current.Response.CacheControl = "no-cache";
        HttpContext.Current.Response.AddHeader("Pragma", "No-Cache");
        HttpContext.Current.Response.Cache.SetCacheability(HttpCacheability.NoCache);
        HttpContext.Current.Response.Cache.SetExpires(DateTime.Now.AddSeconds(-1));
        if (!IsPostBack)
        {
          // Only a fresh GET drops the leftover per-user session keys; postbacks keep them for the
          // page in progress.
          ClearSession();
        }
        // 增加按钮是否可见
        GetPrivilege();
        // GetPrivilege and InitDate must both run before RegisterJS and InitControls, because
        // IsReadOnly reads the rights flags and isUpdate that those two set.
        InitDate();
        RegisterJS();
        InitControls();
        if (!IsPostBack)
        {
          // Combo values and grid rows are filled only on the first request; postbacks do not
          // reload them from the services.
          InitControlData();
        }
      }
      catch (Exception ex)
      {
        // Any failure in the pipeline, including a page that lacks IMessageCenterControl, ends up
        // as a client alert rather than an error page.
        HandleException(ex);
      }
    }

    protected virtual void InitDate()
    {
      // This comparison ignores case, while the reload check further down compares Action with
      // "edit" exactly.
      isUpdate = string.Equals(Request.QueryString["Action"], "edit", StringComparison.OrdinalIgnoreCase);
      if (!IsPostBack)
      {
        // Only the first request reads ID. A copy still loads the source rule into currentDTO so
        // the form starts from it, but the id is blanked below so the page no longer refers to the
        // source rule.
        idMessageRule = this.Request.QueryString["ID"];
        if (!string.IsNullOrEmpty(idMessageRule))
        {
          currentDTO = GetDTOByID(idMessageRule);
        }
        // 复制时，重置ID变量
        if (string.IsNullOrEmpty(idMessageRule) || string.Equals(this.Request.QueryString["Action"], "copy", StringComparison.OrdinalIgnoreCase))
        {
          idMessageRule = string.Empty;
        }
        // An empty id is stored too, so a new card overwrites any id left by an earlier card in
        // the same session.
        TPContext.Current.Session["idMessageRule"] = idMessageRule;
      }
      // On postback the field starts empty and is restored from session here.
      if (string.IsNullOrEmpty(idMessageRule) && TPContext.Current.Session["idMessageRule"] != null)
      {
        idMessageRule = TPContext.Current.Session["idMessageRule"].ToString();
      }
      // 修改时，带出DTO
      if (Request.QueryString["Action"] == "edit" && currentDTO == null)
      {
        // Needed on postbacks, where currentDTO is null because the first-request load happened on
        // another page instance.
        currentDTO = GetDTOByID(idMessageRule);
      }
    }

    private void GetPrivilege()
    {
      // MenuCode is tested as a substring of this comma-separated string; codes not found leave
      // the rights at their defaults.
      string menus = "SYS2501,SYS2510,SYS2515,SYS2520,SYS2525";
      // 统计分析的菜单预置电子传递没有MenuCode
      if (!string.IsNullOrEmpty(MenuCode) && menus.Contains(MenuCode))
      {
        IAccount account = ServiceFactory.getService<IAccount>();
        IUser user = TPContext.Current.User;
        // When the account's period is carried, both rights and isHasUpdateOrAdd are cleared and
        // the method returns early.
        if (account.IsCarryPerioded(user.DataSource))
        {
          isHasAdd = false;
          isHasUpdate = false;
          isHasUpdateOrAdd = false;
          return;
        }
        IHoldFunctionAuthService service = ServiceFactory.getService<IHoldFunctionAuthService>();
        // Rights are checked per menu code with the action names "Add" and "Edit"; the first
        // argument is passed empty.
        isHasAdd = service.IsHasAuth(string.Empty, MenuCode, "Add");
        isHasUpdate = service.IsHasAuth(string.Empty, MenuCode, "Edit");
        // Feeds the client variable isHasUpdateOrAdd emitted by RegisterJS.
        isHasUpdateOrAdd = isHasAdd || isHasUpdate;
      }
    }

    /// <summary>
    /// Handles the exception.
    /// </summary>
    /// <param name="exc">The exc.</param>
    protected virtual void HandleException(Exception exc)
    {
      // 此处需要判断异常是否是业务内部异常，如果是，获取异常信息国际化；如果不是，则获取消息提示框的方法
      string msg = string.Empty;
      // 判断异常是否有内部异常
      if (exc.InnerException != null)
      {
        // 判断是否是业务内部异常；如果是，则取出业务内部异常，根据其异常编码， 获取异常信息
        if (exc.InnerException is BusinessException)
        {
          // Business errors become text by looking up their ErrorCode in the "SM" resources; other
          // exceptions show their raw Message.
          msg = ResourceHelper.GetResourceValue("SM", ((BusinessException)exc.InnerException).ErrorCode);
        }
        else
        {
          msg = exc.InnerException.Message;
        }
      }// 如果没有内部异常，也需要区分异常是否是业务异常；如果是，则取出异常编码，获取异常信息；如果不是，则直接获取异常信息。
      else
      {
        // 如果是业务异常
        if (exc is BusinessException)
        {
          msg = ResourceHelper.GetResourceValue("SM", ((BusinessException)exc).ErrorCode);
        }
        else
        {
          msg = exc.Message;
        }
      }

      // The message is JavaScript-encoded before it is placed inside the single-quoted PageAlert
      // call.
      Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "MC_Alert",
                                                  "<script type='text/javascript' language='javascript'>PageAlert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");
    }

    /// <summary>
    /// Registers the event.
    /// </summary>
    protected virtual void RegisterEvent()
    {
      // Each button is optional; only those the derived page exposes get client click handlers.
      if (btnSetSMSTemplateControl != null)
      {
        btnSetSMSTemplateControl.Attributes["onclick"] = "OpenSMSTemplate();";
      }
      if (btnSearchOptionControl != null)
      {
        btnSearchOptionControl.Attributes["onclick"] = "OpenSearch();";
      }

      if (sendTimeControl != null)
      {
        sendTimeControl.Attributes["onclick"] = "SendTime();";
      }
    }

    /// <summary>
    /// Registers the JS.
    /// </summary>
    protected virtual void RegisterJS()
    {
      // Publishes localized texts and the rights as global script variables, which is why it runs
      // after GetPrivilege. Boolean ToString gives "True" or "False", so ToLower turns them into
      // JavaScript literals.
      Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "mc", "<script type='text/javascript' language='javascript'>" +
                                                                      "var ClientTip_Common_Information='" + ResourceHelper.GetResourceValue("SM", "MC_Common_Information") + "';" +
                                                                      "var isUpdate=false;var isSave='" + ResourceHelper.GetResourceValue("SM", "MC_IsChanged") + "';" +
                                                                      "var TipsTemplate='" + ResourceHelper.GetResourceValue("SM", "MC_Text_Tips") + "';" +
                                                                      "var TipsMessageObjectNotNull='" + ResourceHelper.GetResourceValue("SM", "MC_MessageObjectNotNull") + "';" +
                                                                      "var menuCode='" + MenuCode + "'; var isHasUpdateOrAdd=" + this.isHasUpdateOrAdd.ToString().ToLower() + ";" +
                                                                      "var isReadOnly=" + IsReadOnly.ToString().ToLower() + ";var UASessionException = '" + ResourceHelper.GetResourceValue("UA", "UASessionException") + "';" +
                                                                      "</script>");
    }

    /// <summary>
    /// Initializes the type of the domain.
    /// 实例化类型
    /// </summary>
    private void InitDomainType()
    {
      // Called from the constructor, so both types are known before any request handling.
      interfaceType = typeof(I);
      modelType = typeof(M);
    }

    /// <summary>
    /// 获取接收人表中的数据
    /// </summary>
    /// <param name="idMessageRule"></param>
    /// <returns></returns>
    private IList<MessageReceiversDTO> GetReceiversList(string idMessageRule)
    {
      // When idMessageRule is null or empty, no query runs and an empty list is returned.
      IMessageReceivers receivers = ServiceFactory.getService<IMessageReceivers>();
      IList<MessageReceiversDTO> receiversList = new List<MessageReceiversDTO>();
      if (!string.IsNullOrEmpty(idMessageRule))
      {
        // Doubling single quotes keeps the id inside the quoted literal of the filter string.
        string safeIdMessageRule = idMessageRule.Replace("'", "''");
        string filterStr = " [MessageReceiversDTO].idMessageRule='" + safeIdMessageRule + "'";
        // The filter depends on the rule kind. Report manual-send rules also match message type
        // "949"; voucher rules match the type given by their Category id.
        if (currentDTO != null && currentDTO.AliName == "ReportManualSendRuleDTO")
        {
          filterStr = string.Format("idmessagerule='{0}' and messageType={1}", safeIdMessageRule, "949");
        }
        else if (currentDTO != null && currentDTO.AliName == "VoucherMessageRuleDTO")
        {
          VoucherMessageRuleDTO tempRuleDTO = currentDTO as VoucherMessageRuleDTO;
          if (tempRuleDTO.Category != null)
          {
            filterStr = string.Format("idmessagerule='{0}' and messageType={1}", safeIdMessageRule, tempRuleDTO.Category.Id);
          }
          else
          {
            // A filter that matches no row, so a voucher rule without a category shows no
            // receivers.
            filterStr = "1<>1";
          }
        }
        receiversList = receivers.FindList(filterStr);
      }
      // Each row's own Email and Phone are copied onto its PersonDTO, so the grid shows the
      // addresses stored with the rule rather than those of the person record.
      foreach (MessageReceiversDTO dto in receiversList)
      {
        if (dto.PersonDTO != null)
        {
          dto.PersonDTO.EmailAddr = dto.Email;
          dto.PersonDTO.MobilePhoneNo = dto.Phone;
        }
      }
      return receiversList;
    }

    /// <summary>
    /// 获取DataGrid中收件人的列表
    /// </summary>
    /// <returns></returns>
    private IList<MessageReceiversDTO> GetReceivers()
    {
      // Returns null when the grid has no rows, but an empty list when rows exist and all are
      // blank.
      var dtoTable = gh.GetUFTable();
      if (dtoTable.Count > 0)
      {
        List<MessageReceiversDTO> tempReceivers = gh.GetDtoList<MessageReceiversDTO>();
        IList<MessageReceiversDTO> receiversList = new List<MessageReceiversDTO>();

        //必须将参照或者下拉选择的收件人！！
        foreach (MessageReceiversDTO receiver in tempReceivers)
        {
          //消息明细表中得数据需要加上员工和人员信息
          if (receiver.PersonDTO != null || receiver.UserDTO != null || !string.IsNullOrEmpty(receiver.Email) || !string.IsNullOrEmpty(receiver.Phone))
          {
            // A row is kept when it has a person, a user, an email or a phone; blank grid rows are
            // skipped. Values go into a fresh DTO instead of reusing the grid's object.
            MessageReceiversDTO tempMReceiver = new MessageReceiversDTO();
            if (receiver.PersonDTO != null)
            {
              tempMReceiver.IdpersonDTO = receiver.PersonDTO.ID;
              tempMReceiver.PersonCode = receiver.PersonDTO.Code;
              tempMReceiver.PersonName = receiver.PersonDTO.Name;
              tempMReceiver.Department = receiver.Department;
            }
            tempMReceiver.Email = receiver.Email;
            tempMReceiver.Phone = receiver.Phone;
            if (receiver.UserDTO != null)
            {
              tempMReceiver.IduserDTO = receiver.UserDTO.ID;
              tempMReceiver.UserAccount = receiver.UserDTO.Name;
              tempMReceiver.UserName = ((UserDTO)receiver.UserDTO).PersonName;
            }
            // Every kept receiver is tied to the current rule id and the page's message type,
            // whatever the row held.
            tempMReceiver.IdmessageRule = idMessageRule;
            tempMReceiver.MessageType = enumService.getEnumItem(idMessageType);
            receiversList.Add(tempMReceiver);
          }
        }
        return receiversList;
      }
      return null;
    }

    /// <summary>
    /// Initializes the controls.
    /// </summary>
    private void InitControls()
    {
      InitViewControls();
      InitGrid();
      RegisterEvent();
    }

    /// <summary>
    /// Initializes the view controls.
    /// </summary>
    protected virtual void InitViewControls()
    {
      // Derived pages must implement IMessageCenterControl; otherwise this throws and Run shows
      // the error as an alert.
      IMessageCenterControl controls = this as IMessageCenterControl;
      if (controls == null)
      {
        throw new Exception("error");
      }

      messageTypeControl = controls.MessageTypeControl;
      messageObjectControl = controls.MessageObjectControl;
      gridContainer = controls.GridContainer;
      btnSetSMSTemplateControl = controls.SetSMSTemplateControl;
      btnSearchOptionControl = controls.SearchOptionControl;
      accReceiversContainer = controls.AccReceiversContainer;
      accReceiversControl = controls.AccReceiversControl;
      priorityControl = controls.PriorityControl;
      messageTypeEnum = controls.MessageTypeEnum;
      this.sendTimeControl = controls.SendTimeControl;

      // 只读时的界面修改行为。
      if (this.IsReadOnly)
      {
        // Controls the derived page does not provide are null and skipped. ChkControlSendNum is an
        // HTML input, so it uses Disabled rather than Enabled.
        if (this.messageTypeControl != null)
        {
          this.messageTypeControl.Enabled = false;
        }
        if (this.messageObjectControl != null)
        {
          this.messageObjectControl.Enabled = false;
        }
        if (this.accReceiversControl != null)
        {
          this.accReceiversControl.Enabled = false;
        }
        if (controls.TxtMessageCode != null)
        {
          controls.TxtMessageCode.Enabled = false;
        }
        if (controls.TxtMessageName != null)
        {
          controls.TxtMessageName.Enabled = false;
        }
        if (controls.ChkSMS != null)
        {
          controls.ChkSMS.Enabled = false;
        }
        if (controls.ChkControlSendNum != null)
        {
          controls.ChkControlSendNum.Disabled = true;
        }
        if (controls.TxtSendNum != null)
        {
          controls.TxtSendNum.Enabled = false;
        }
        if (controls.ChkMail != null)
        {
          controls.ChkMail.Enabled = false;
        }
        if (controls.ChkInterMessage != null)
        {
          controls.ChkInterMessage.Enabled = false;
        }
        if (controls.RcbPriority != null)
        {
          controls.RcbPriority.Enabled = false;
        }
        if (controls.BtnOK != null)
        {
          controls.BtnOK.Enabled = false;
        }
      }
    }

    /// <summary>
    /// 初始化DATAGRID
    /// </summary>
    private void InitGrid()
    {
      // Built on every request over the derived page's container, under the table key
      // "MessageReceiver".
      gh = new GridHelper(gridContainer, "MessageReceiver");
      if (IsReadOnly)
      {
        gh.TableInfo.ReadOnly = true;
      }
      // Four blank rows give room to type receivers; GetReceivers drops rows that stay blank.
      gh.TableInfo.EmptyRowCount = 4;
      RefLoader refLoader = new RefLoader();
      refLoader.LoadGridRef(gh.TableInfo);
      gh.TableInfo.SetFieldValue("OnCellValueChanged", "OnGridRowValueChangeHandler");
      // Both member reference columns route clicks to the same client multi-select handler.
      gh.TableInfo.FindColumn("MemberDTO_CardCode").SetFieldValue("OnRefClicked", "OnMemberMultiSelected");
      gh.TableInfo.FindColumn("MemberDTO").SetFieldValue("OnRefClicked", "OnMemberMultiSelected");
      gh.TableInfo.SetFieldValue("height", new Unit(140));
      gh.TableInfo.AllowCopyNew = false;
      // Called last so the grid is built with all the settings above.
      gh.LoadTableInfo();
    }

    /// <summary>
    /// 初始化界面数据
    /// </summary>
    protected virtual void InitControlData()
    {
      //初始化下拉列表
      InitMessageType();
      // Relies on gh, which InitGrid has already created during InitControls.
      InitOtherReceivers();
      InitPriority();
    }

    /// <summary>
    /// 初始化收件人
    /// </summary>
    private void InitOtherReceivers()
    {
      // A copied rule starts with an empty receiver grid, even though currentDTO holds the source
      // rule.
      if (this.Request.QueryString["Action"] != null && this.Request.QueryString["Action"].Equals("copy"
        , StringComparison.OrdinalIgnoreCase))
      {
        return;
      }
      // 将收件人数据通过GRID展示
      if (gridContainer != null && currentDTO != null)
      {
        IList<MessageReceiversDTO> tempReceiversList = GetReceiversList(idMessageRule);
        gh.SetDtoList(tempReceiversList);
      }
    }

    /// <summary>
    /// 初始化紧急状态
    /// </summary>
    private void InitPriority()
    {
      if (priorityControl == null)
      {
        return;
      }
      priorityControl.DropDownWidth = 130;
      //获取紧急状态
      EnumItem[] items = enumService.GetEnumItems("239", 0);

      foreach (EnumItem item in items)
      {
        // The branch is chosen per item. With a DTO and IdPriority set, only an item with a
        // matching id is selected, and if none matches nothing is. Otherwise the item with code
        // "01" is. Example: for a new rule idPriority is null, so the "01" item becomes the value.
        if(currentDTO !=null && !string.IsNullOrEmpty(idPriority))
        {
          if (string.Equals(idPriority,item.Id,StringComparison.OrdinalIgnoreCase))
          {
            priorityControl.Value = item.Id;
            priorityControl.Text = item.Name;
          }
        }
        // 消息紧急状态缺省值为低
        else if (item.Code == "01")
        {
          priorityControl.Value = item.Id;
          priorityControl.Text = item.Name;
        }
      }

      priorityControl.EnumItems = items;
      priorityControl.EnumName = "Priority";
    }

    /// <summary>
    /// 初始化消息类型
    /// </summary>
    private void InitMessageType()
    {
      if (MessageTypeControl == null)
      {
        return;
      }
      // The combo is given only this one item, so the user cannot pick another message type.
      EnumItem item = enumService.getEnumItem(MessageTypeEnum);
      messageTypeControl.Value = item.Id;
      messageTypeControl.Text = item.Name;

      messageTypeControl.EnumItems = new EnumItem[] { item };

      messageTypeControl.EnumName = "MessageType";
    }

    [AjaxMethod]
    public void ClearSession()
    {
      // AjaxPro also exposes this to client script besides the call from Run; a user who is not
      // logged in gets a SessionException.
      IUser user = TPContext.Current.User;
      if (!user.IsLogin)
      {
        throw new SessionException();
      }
      // Template, content and send-content keys are scoped by data source and user id; the search
      // and send-time keys below are scoped by user id only.
      TPContext.Current.Session[user.DataSource + "_" + user.UserID + "_SMSTemplateDTO"] = null;
      TPContext.Current.Session.Remove(user.DataSource + "_" + user.UserID + "_SMSTemplateDTO");

      TPContext.Current.Session[user.DataSource + "_" + user.UserID + "_MessageContent"] = null;
      TPContext.Current.Session.Remove(user.DataSource + "_" + user.UserID + "_MessageContent");

      TPContext.Current.Session[user.DataSource + "_" + user.UserID + "_DalrevikSendContent"] = null;
      TPContext.Current.Session.Remove(user.DataSource + "_" + user.UserID + "_DalrevikSendContent");

      TPContext.Current.Session[user.UserID + "_MessageSearchPlan"] = null;
      TPContext.Current.Session.Remove(user.UserID + "_MessageSearchPlan");

      TPContext.Current.Session[user.UserID + "_MessageSearchSql"] = null;
      TPContext.Current.Session.Remove(user.UserID + "_MessageSearchSql");

      TPContext.Current.Session[user.UserID + "_MessageSearchPlanID"] = null;
      TPContext.Current.Session.Remove(user.UserID + "_MessageSearchPlanID");

      TPContext.Current.Session[user.UserID + "_SendTimeDTO"] = null;
      TPContext.Current.Session.Remove(user.UserID + "_SendTimeDTO");

    }

    /// <summary>
    /// 通过反射调用服务方法
    /// </summary>
    /// <param name="name"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    internal object InvokeMethod(string name, object[] param)
    {
      // GetMethod finds a public method by name on I; it returns null when there is none and
      // throws AmbiguousMatchException when the name is overloaded.
      MethodInfo method = interfaceType.GetMethod(name);
      object instance = ServiceFactory.getService();
      return method.Invoke(instance, param);
    }
  }
}
