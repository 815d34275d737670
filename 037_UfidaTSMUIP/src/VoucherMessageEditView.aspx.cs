/*
 * Edits a voucher message rule in an ASP.NET page. It overrides the hooks of a generic message
 * view and works on the current rule DTO (CurrentDTO), the Ctls control map and an enum service.
 * On the first request it fills the message-type, receiver, message-object, print-template and
 * send-time controls, preselecting what the DTO already holds. LoadMessageObject sets
 * printTemplateName and the combo text, which LoadPrintTemplate and LoadSearchPlan read
 * afterwards, so those three must keep that order. Saving fills the DTO's template, category, SMS,
 * DalrevikSendContent, internal-message content and send times, then calls Create or
 * CreateBeforeDelete. AjaxPro methods let client script reload dependent lists when selections
 * change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Print.DTO;
using Ufida.T.EAP.Print.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.MessageCenter.DTO;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// Binds the generic message view base to the voucher rule service interface and
    /// VoucherMessageRuleDTO. Members used here but not declared in this class, such as Ctls,
    /// enumService and CurPage, come from that base.
    /// </summary>
    public class VoucherMessageEditView : MessageViewBase<IVoucherMessageRule, VoucherMessageRuleDTO>
    {
        /// <summary>
        /// 单据服务
        /// </summary>
        IVoucherTypeService voucherService = ServiceFactory.getService<IVoucherTypeService>();
        /// <summary>
        /// 消息规则服务
        /// </summary>
        IVoucherMessageRule voucherRuleService = ServiceFactory.getService<IVoucherMessageRule>();
        /// <summary>
        /// 消息类型
        /// </summary>
        protected override string MessageType
        {
            // Enum group id passed to enumService.GetEnumItems in LoadMessageType to list the
            // selectable message types.
            get { return "235"; }
        }
        /// <summary>
        /// 消息对象
        /// </summary>
        protected override string MessageObject
        {
            // Returns an empty string. This page takes the message object from the voucher-type
            // combo box filled in LoadMessageObject.
            get { return string.Empty; }
        }
        /// <summary>
        /// 规则类型
        /// </summary>
        protected override string RuleType
        {
            // The same id "944" is written to the rule's Category in GetBaseDate and to the
            // MessageType of each content template before saving.
            get { return "944"; }
        }
        /// <summary>
        /// 规则类型id
        /// </summary>
        protected override string RuleTypeId
        {
            get { return "1"; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        protected override string Title
        {
            get { return ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_VoucherMessageRule"); }
        }
        /// <summary>
        /// 需要注册消息的单据对应的消息模板名称
        /// </summary>
        string printTemplateName = string.Empty;
        /// <summary>
        /// DTO
        /// </summary>
        private VoucherMessageRuleDTO voucherMessageRuleDTO
        {
            // Shortcut to the base's CurrentDTO. The load-time methods test it for null before
            // reading it.
            get { return CurrentDTO; }
        }
        /// <summary>
        /// 消息对象下拉框搜索框的id
        /// </summary>
        private RefComboBox rcbMessageObject
        {
            get
            {
                // The as-cast gives null when the mapped control is not a RefComboBox.
                return (this.Ctls[ControlType.MessageObject]) as RefComboBox;
            }
        }
        #region 加载数据相关
        /// <summary>
        /// 加载数据
        /// </summary>
        protected override void LoadData()
        {
            // Base loading runs first. The lists below are built only on the first request,
            // because postbacks keep the controls' items and selections.
            base.LoadData();
            if (!CurPage.IsPostBack)
            {
                // Must run before LoadPrintTemplate and LoadSearchPlan. It sets printTemplateName
                // and rcbMessageObject.Text, and both of those methods depend on them.
                LoadMessageObject();      //加载消息对象
                LoadPrintTemplate();      //加载打印模板
                LoadSearchPlan();         //加载查询方案 
                LoadSendTime();           //加载发送时段
            }
        }

        /// <summary>
        /// 得到消息类型
        /// </summary>
        protected override void LoadMessageType()
        {
            // Leaves silently when the message-type control is missing or of another type.
            RefComboBox cc = (this.Ctls[ControlType.MessageType]) as RefComboBox;
            if (cc == null)
            {
                return;
            }
            //只是触网的消息规则不显示构造工作圈内容
            EnumItem[] daitems = enumService.GetEnumItems(MessageType);
            // Copies every item except id 1514 into a new list, so both the default choice and the
            // saved-type match below work on the filtered set.
            List<EnumItem> dalist = new List<EnumItem>();
            foreach (EnumItem item in daitems)
            {
                //EnumItem对消息类型，ID为1514:构造工作圈内容无用
                if (!"1514".Equals(item.Id, StringComparison.OrdinalIgnoreCase))
                {
                    dalist.Add(item);
                }
            }
            EnumItem[] allitems = dalist.ToArray();
            // When the filtered list is not empty and the combo has no value yet, as on a new
            // rule, the first item becomes the default.
            if (allitems.Length > 0)
            {
                if (string.IsNullOrEmpty(cc.Value))
                {
                    cc.Value = allitems[0].Id.ToString();
                    cc.Text = allitems[0].Name;
                }
            }
            // A saved rule then overrides the default. The item whose id equals the DTO's
            // MessageType.Id, compared case-insensitively, is selected; if several matched, the
            // last one would win.
            foreach (EnumItem item in allitems)
            {
                if (voucherMessageRuleDTO != null)
                {
                    //从数据库里取数据
                    if (string.Equals(item.Id, voucherMessageRuleDTO.MessageType.Id, StringComparison.OrdinalIgnoreCase))
                    {
                        cc.Value = item.Id.ToString();
                        cc.Text = item.Name;
                    }
                }
            }
            // EnumName tells the combo which enum the items belong to, and EnumItems replaces its
            // item list.
            cc.EnumItems = allitems;
            cc.EnumName = "MessageSetting";
        }

        /// <summary>
        /// 得到关联接收人类型
        /// </summary>
        protected override void LoadAssReceivers()
        {
            // Reads enum group 236 and keeps only six whitelisted receiver ids as checkboxes.
            EnumItem[] allassocreceveitems = enumService.GetEnumItems("236");
            CheckBoxList ccAssociateReceiver = (this.Ctls[ControlType.AssociateReceiver]) as CheckBoxList;
            // Queried once before the loop; it decides whether id 1512 is offered.
            var isSetup = MemberIsSetup();
            foreach (EnumItem itemassoc in allassocreceveitems)
            {
                // The six ids accepted here match the associatetype list queried in
                // GetAccReceiversByMessageObject.
                if (string.Equals(itemassoc.Id, "928", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(itemassoc.Id, "932", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(itemassoc.Id, "934", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(itemassoc.Id, "937", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(itemassoc.Id, "939", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(itemassoc.Id, "1512", StringComparison.OrdinalIgnoreCase))
                {
                    ListItem listitem = new ListItem();
                    listitem.Text = itemassoc.Name;
                    listitem.Value = itemassoc.Id;
                    if (voucherMessageRuleDTO != null)
                    {
                        if (!string.IsNullOrEmpty(voucherMessageRuleDTO.AssociateReceiver))
                        {
                            // A checkbox is ticked when the saved AssociateReceiver text contains
                            // its id, compared in lower case. For example, "928,934" ticks 928 and
                            // 934 and leaves 932 clear.
                            if (voucherMessageRuleDTO.AssociateReceiver.ToLower().Contains(itemassoc.Id.ToLower()))
                                listitem.Selected = true;
                        }
                    }

                    // Id 1512 is added only when MemberIsSetup returned true; the other five ids
                    // are always added.
                    if (!"1512".Equals(itemassoc.Id, StringComparison.OrdinalIgnoreCase) || isSetup)
                    {
                        ccAssociateReceiver.Items.Add(listitem);
                    }
                }
            }
        }

        /// <summary>
        /// The base scripts are registered first, then this page's own client script, which calls
        /// the AjaxPro methods below.
        /// </summary>
        protected override void AddJsFile2View()
        {
            base.AddJsFile2View();
            AddJsFile("SM/MessageCenter/Js/Card/VoucherMessageEditView.js");
        }
        #endregion
        /// <summary>
        /// 设置状态
        /// </summary>
        protected override void SetState()
        {
            // Base state is applied first, so the settings below override it.
            base.SetState();
            // For a rule whose message type id is 926, the receiver checklist is disabled through
            // an HTML attribute, which keeps its server-side items.
            if (voucherMessageRuleDTO != null && string.Equals(voucherMessageRuleDTO.MessageType.Id, "926", StringComparison.OrdinalIgnoreCase))
            {
                ((CheckBoxList)this.Ctls[ControlType.AssociateReceiver]).Attributes["disabled"] = "true";
            }
            // For the rule recognised by IsEntSA03Rule, the code, message type and message object
            // controls become read-only and disabled.
            if (IsEntSA03Rule(voucherMessageRuleDTO))
            {
                TextBox txtCode = this.Ctls[ControlType.Code] as TextBox;
                txtCode.ReadOnly = true;
                txtCode.Enabled = false;

                RefComboBox rcbMessageType = this.Ctls[ControlType.MessageType] as RefComboBox;
                rcbMessageType.ReadOnly = true;
                rcbMessageType.Enabled = false;

                RefComboBox rcbMessageObject = this.Ctls[ControlType.MessageObject] as RefComboBox;
                rcbMessageObject.ReadOnly = true;
                rcbMessageObject.Enabled = false;
            }
            // These visibility settings apply on every call whatever the rule. The voucher
            // send-time and print-template sections are shown, and the generic content and
            // send-time areas are hidden.
            this.Ctls[ControlType.divContent].Visible = false;
            this.Ctls[ControlType.SendTime].Visible = false;
            this.Ctls[ControlType.divVoucherSendTime].Visible = true;
            this.Ctls[ControlType.divPrintTemplate].Visible = true;
            this.Ctls[ControlType.divReceiversAttachments].Visible = false;
            this.Ctls[ControlType.MessageContent].Visible = true;

        }

        /// <summary>
        /// Returns true only when all four checks pass, ignoring case: code "AUTO_001", message
        /// object id "43", message type id "927", and a SearchWhere equal to the whole filter text
        /// below. A null DTO or null parts return false.
        /// </summary>
        private bool IsEntSA03Rule(VoucherMessageRuleDTO voucherMessageRuleDTO)
        {
            // Compared as one whole string, so any difference in spacing or parentheses in the
            // stored filter makes the rule fail to match.
            string where = "( (SaleOrderDTO.SaleOrderDetails.SourceVoucherType.Id='29') And (SaleOrderDTO.DataSource.ID='1530'))";

            if (voucherMessageRuleDTO != null
                && string.Compare(voucherMessageRuleDTO.Code, "AUTO_001", true) == 0
                && voucherMessageRuleDTO.IdmessageObject != null
                && string.Compare(voucherMessageRuleDTO.IdmessageObject.ToString(), "43", true) == 0
                && voucherMessageRuleDTO.MessageType != null
                && string.Compare(voucherMessageRuleDTO.MessageType.Id, "927", true) == 0
                && string.Compare(where, voucherMessageRuleDTO.SearchWhere, true) == 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region 保存相关
        /// <summary>
        /// 得到基本数据
        /// </summary>
        protected override void GetBaseDate()
        {
            #region BaseData
            // The base gathers the shared fields first; this override then adds the
            // voucher-specific ones.
            base.GetBaseDate();
            IsRegisterMessageRule = false;//用于表示来源为注册,不再需要二次生成消息模板(生成打印示例并返回打印模板id)
            RefComboBox rcTempt = (this.Ctls[ControlType.PrintTemplate]) as RefComboBox;
            // The template is overwritten only when a print template is selected. Picking the
            // blank first item added by LoadPrintTemplate keeps the value the DTO already had.
            if (!string.IsNullOrEmpty(rcTempt.Value)) { voucherMessageRuleDTO.Template = rcTempt.Value; }
            // Category uses the same id as RuleType.
            voucherMessageRuleDTO.Category = enumService.getEnumItem("944");
            #endregion
        }

        /// <summary>
        /// 保存数据
        /// </summary>
        protected override void SaveData()
        {
            // An "edit" action, compared case-insensitively, goes through CreateBeforeDelete; any
            // other action value uses Create.
            if (string.Equals(CurPage.Request.QueryString["Action"].ToString(), "edit", StringComparison.OrdinalIgnoreCase))
            {
                //判断短信模板是否还存在
                if (voucherMessageRuleDTO.IdsMSTemplate != null && Convert.ToInt32(voucherMessageRuleDTO.IdsMSTemplate) != 0 && voucherMessageRuleDTO.SMSTemplateDTO == null)
                {
                    // Runs only when the rule points to a nonzero SMS template id whose DTO is not
                    // loaded. If the stored template belongs to another message object, the
                    // default template for the rule's current object takes its place.
                    ISMSTemplate ssev = ServiceFactory.getService<ISMSTemplate>();
                    if (string.Compare(ssev.FindByID(voucherMessageRuleDTO.IdsMSTemplate.ToString()).MessageObject, voucherMessageRuleDTO.IdmessageObject.ToString(), true) != 0)
                    {
                        // The replacement must exist and have SelectFields, or saving stops with
                        // the SM_MC_SMSTemplateIsNotNull business error.
                        voucherMessageRuleDTO.SMSTemplateDTO = ssev.FindDtoByObject(voucherMessageRuleDTO.IdmessageObject.ToString());
                        if (voucherMessageRuleDTO.SMSTemplateDTO != null && !string.IsNullOrEmpty(voucherMessageRuleDTO.SMSTemplateDTO.SelectFields))
                        {
                            voucherMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem("944");
                        }
                        else
                        {
                            throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                        }
                    }
                }
                // The per-user, per-menu session entry is cleared before saving. If the save
                // throws, the entry stays empty instead of keeping the old id.
                TPContext.Current.Session[GetUserId() + "_" + this.MenuCode] = null;
                TPContext.Current.Session.Remove(GetUserId() + "_" + this.MenuCode);
                // Templates that arrive without a MessageType get id 944 before the service call,
                // on both the edit and create paths.
                SetSMSTemplateDTOMessageType();
                SetDalrevikSendContentMessageType();
                voucherRuleService.CreateBeforeDelete(voucherMessageRuleDTO);
                // The rule id is read after the service call, so the session keeps the id the DTO
                // holds once the save is done.
                TPContext.Current.Session.Add(GetUserId() + "_" + this.MenuCode, voucherMessageRuleDTO.ID.ToString());
            }
            else
            {
                SetSMSTemplateDTOMessageType();
                SetDalrevikSendContentMessageType();
                voucherRuleService.Create(voucherMessageRuleDTO);
            }

            // Reached only when no exception was thrown above, so the success message means the
            // save call returned.
            MessageAlert(ResourceHelper.GetResourceValue("SM", "MC_SaveSuccess"));
        }

        /// <summary>
        /// Sets MessageType only when it is missing; a MessageType already set is left as it is.
        /// </summary>
        private void SetSMSTemplateDTOMessageType()
        {
            if (voucherMessageRuleDTO != null
                && voucherMessageRuleDTO.SMSTemplateDTO != null
                && voucherMessageRuleDTO.SMSTemplateDTO.MessageType == null)
                voucherMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem("944");
        }

        /// <summary>
        /// Same rule as SetSMSTemplateDTOMessageType, applied to the DalrevikSendContent template.
        /// </summary>
        private void SetDalrevikSendContentMessageType()
        {
            if (voucherMessageRuleDTO != null
                && voucherMessageRuleDTO.DalrevikSendContent != null
                && voucherMessageRuleDTO.DalrevikSendContent.MessageType == null)
                voucherMessageRuleDTO.DalrevikSendContent.MessageType = enumService.getEnumItem("944");
        }
        /// <summary>
        /// 得到短信模板
        /// </summary>
        protected override void GetSMSTemplate()
        {
            //如果没有勾选短信渠道，无需给“短信模板”赋值
            if (!voucherMessageRuleDTO.SMS)
                return;

            // Base handling runs first. The lookup below runs only when it left the SMS template
            // empty.
            base.GetSMSTemplate();
            ISMSTemplate ssev = ServiceFactory.getService<ISMSTemplate>();
            if (voucherMessageRuleDTO.SMSTemplateDTO == null)
            {
                // IsSupplyDev picks the lookup. PU02 or PU03 objects with send time 57512 ticked
                // use the two-argument overload; all others use the default template of the
                // message object.
                if (!IsSupplyDev(voucherMessageRuleDTO.IdmessageObject.ToString()))
                {
                    voucherMessageRuleDTO.SMSTemplateDTO = ssev.FindDtoByObject(voucherMessageRuleDTO.IdmessageObject.ToString());
                }
                else
                {
                    voucherMessageRuleDTO.SMSTemplateDTO = ssev.FindDtoByObject(voucherMessageRuleDTO.IdmessageObject.ToString(), "57512");//变更到货时间的没有实际执行，取变更单号的即可
                }
                // A template with no SelectFields counts as missing and raises
                // SM_MC_SMSTemplateIsNotNull, which stops the save.
                if (voucherMessageRuleDTO.SMSTemplateDTO != null && !string.IsNullOrEmpty(voucherMessageRuleDTO.SMSTemplateDTO.SelectFields))
                {
                    voucherMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem("944");
                }
                else
                {
                    throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                }
            }
        }

        /// <summary>
        /// 得到工作圈内容
        /// </summary>
        protected override void GetDalrevikSendContent()
        {
            //如果没有勾选诊工作圈渠道，无需给“发工作圈内容”赋值
            if (!voucherMessageRuleDTO.DALREVIK)
                return;

            // Same flow as GetSMSTemplate, but for the DalrevikSendContent channel, using
            // FindDtoByObjectForDalrevik.
            base.GetDalrevikSendContent();
            ISMSTemplate ssev = ServiceFactory.getService<ISMSTemplate>();
            if (voucherMessageRuleDTO.DalrevikSendContent == null)
            {
                if (!IsSupplyDev(voucherMessageRuleDTO.IdmessageObject.ToString()))
                {
                    voucherMessageRuleDTO.DalrevikSendContent = ssev.FindDtoByObjectForDalrevik(voucherMessageRuleDTO.IdmessageObject.ToString());
                }
                else
                {
                    voucherMessageRuleDTO.DalrevikSendContent = ssev.FindDtoByObjectForDalrevik(voucherMessageRuleDTO.IdmessageObject.ToString(), "57512");//变更到货时间的没有实际执行，取变更单号的即可
                }
                // A missing template or empty SelectFields throws a business error with a fixed
                // message text instead of a resource key.
                if (voucherMessageRuleDTO.DalrevikSendContent != null && !string.IsNullOrEmpty(voucherMessageRuleDTO.DalrevikSendContent.SelectFields))
                {
                    voucherMessageRuleDTO.DalrevikSendContent.MessageType = enumService.getEnumItem("944");
                }
                else
                {
                    throw new BusinessException("发工作圈内容不允许为空！");
                }
            }
        }

        /// <summary>
        /// 得到内部消息内容
        /// </summary>
        protected override void GetMessageContent()
        {
            //如果没有勾选内部消息渠道，无需给“发内部消息内容”赋值
            if (!voucherMessageRuleDTO.InternalMessage)
                return;

            // Same flow as the DalrevikSendContent method. The internal message content is also
            // filled with FindDtoByObjectForDalrevik.
            base.GetMessageContent();
            ISMSTemplate ssev = ServiceFactory.getService<ISMSTemplate>();
            // Only an empty MessageContent is looked up. Content already set by the base or by the
            // user is kept.
            if (voucherMessageRuleDTO.MessageContent == null)
            {
                if (!IsSupplyDev(voucherMessageRuleDTO.IdmessageObject.ToString()))
                {
                    voucherMessageRuleDTO.MessageContent = ssev.FindDtoByObjectForDalrevik(voucherMessageRuleDTO.IdmessageObject.ToString());
                }
                else
                {
                    voucherMessageRuleDTO.MessageContent = ssev.FindDtoByObjectForDalrevik(voucherMessageRuleDTO.IdmessageObject.ToString(), "57512");//变更到货时间的没有实际执行，取变更单号的即可
                }
                // Without SelectFields the content counts as missing and the save stops with a
                // business error.
                if (voucherMessageRuleDTO.MessageContent != null && !string.IsNullOrEmpty(voucherMessageRuleDTO.MessageContent.SelectFields))
                {
                    voucherMessageRuleDTO.MessageContent.MessageType = enumService.getEnumItem("944");
                }
                else
                {
                    throw new BusinessException("发内部消息内容不允许为空！");
                }
            }
        }
        /// <summary>
        /// 设置短信模板
        /// </summary>
        /// <param name="MsgTemplate"></param>
        public override void SetDTOMsgTemplate(string MsgTemplate)
        {
            // Acts only for pages opened with an ID query value, meaning an existing rule.
            if (!string.IsNullOrEmpty(CurPage.Request.QueryString["ID"]))
            {
                // Session key built as UserID$DataSource$ID$Action, for example "u1$ds1$15$edit".
                string sess = _UserInfo.UserID + "$" + _UserInfo.DataSource + "$" + CurPage.Request.QueryString["ID"] + "$" + CurPage.Request.QueryString["Action"];
                VoucherMessageRuleDTO dto = (VoucherMessageRuleDTO)InvokeMethod("FindById", CurPage.Request.QueryString["ID"]);
                if (dto != null && dto.MessageObject != null)
                {

                    // The stored rule is reloaded through FindById. When the session holds any
                    // value under this key, the named template field and MessageObject on the
                    // current DTO are set to null, whether or not that value matches the stored
                    // message object id.
                    if (TPContext.Current.Session[sess] != null && TPContext.Current.Session[sess].ToString() != Convert.ToString(dto.MessageObject.ID))
                    {
                        voucherMessageRuleDTO.SetFieldValue(MsgTemplate, null);
                        voucherMessageRuleDTO.SetFieldValue("MessageObject", null);
                    }

                    if (TPContext.Current.Session[sess] != null && TPContext.Current.Session[sess].ToString() == Convert.ToString(dto.MessageObject.ID))
                    {
                        voucherMessageRuleDTO.SetFieldValue(MsgTemplate, null);
                        voucherMessageRuleDTO.SetFieldValue("MessageObject", null);
                    }
                }
            }
        }

        /// <summary>
        /// 获取发送时间
        /// </summary>
        protected override void GetSendTime()
        {
            // Rebuilds the rule's send-time list from the ticked checkboxes.
            CheckBoxList cc = (this.Ctls[ControlType.VoucherSendTime]) as CheckBoxList;
            // The old entries are cleared first, so a time that is no longer ticked disappears
            // from the rule.
            if (voucherMessageRuleDTO != null && voucherMessageRuleDTO.VoucherMessageSendTimeDTOs != null)
            {
                voucherMessageRuleDTO.VoucherMessageSendTimeDTOs.Clear();
            }
            foreach (ListItem item in cc.Items)
            {
                if (item.Selected)
                {
                    VoucherMessageSendTimeDTO dto = new VoucherMessageSendTimeDTO();
                    // Each new entry points back to the rule through its ID.
                    dto.IdSM_VoucherMessageRule = voucherMessageRuleDTO.ID;
                    dto.SendTime = enumService.getEnumItem(item.Value);
                    //格式化到货时间的发送时段名称 
                    if (voucherMessageRuleDTO.MessageObject != null)
                    {
                        if (voucherMessageRuleDTO.MessageObject.Code.ToUpper() == "AA1041" || voucherMessageRuleDTO.MessageObject.Code.ToUpper() == "AA1040" || voucherMessageRuleDTO.MessageObject.Code.ToUpper() == "AA1055")
                        {
                            FormatSendTimeName(item, dto);
                        }
                    }
                    else
                    {
                        // When MessageObject is not loaded, the voucher code is looked up from
                        // IdmessageObject. Codes AA1041, AA1040 and AA1055 get their send-time
                        // names reformatted.
                        var voucherType = GetVoucherTypeCode(Convert.ToString(voucherMessageRuleDTO.IdmessageObject));
                        if (voucherType == "AA1041" || voucherType == "AA1040" || voucherType == "AA1055")
                        {
                            FormatSendTimeName(item, dto);
                        }
                    }

                    voucherMessageRuleDTO.VoucherMessageSendTimeDTOs.Add(dto);
                }
            }
        }

        /// <summary>
        /// Changes the name only for ids 1518 and 1519, compared case-insensitively, to the two
        /// fixed labels in the code. Other send times keep their enum names.
        /// </summary>
        private static void FormatSendTimeName(ListItem item, VoucherMessageSendTimeDTO d)
        {
            if (string.Compare("1518", item.Value, true) == 0)
            {
                d.SendTime.Name = "启用";
                return;
            }
            if (string.Compare("1519", item.Value, true) == 0)
            {
                d.SendTime.Name = "停用";
                return;
            }
        }
        #endregion
        #region Ajax方法
        /// <summary>
        /// 根据消息类型过滤单据类型的选项，需求改成如下：
        /// 审批中的单据消息只能设置 需要审核的单据，工作流审批中消息。
        /// 发给我的消息，只能设置 需要审核的单据，工作流提醒消息。
        /// 发给我的消息，只能设置 需要审核的单据，工作流复核消息。
        /// 系统消息和其他消息暂不做过滤，前端可设置非单据类型的消息模板 无单据类型的消息类型（系统消息和其他消息）
        /// </summary>
        /// <param name="idVoucherType">单据类型，手动输入的消息类型则为-1</param>
        /// <returns>返回消息对象集合</returns>
        [AjaxPro.AjaxMethod]
        public EnumItem[] GetMessageObjectByMessageType(string idVoucherType)
        {
            //--1，选中审批的单据消息时，只能设置电子的需要审核的单据对象
            var hasAudit = string.Equals(idVoucherType, "926", StringComparison.OrdinalIgnoreCase);
            // Message type 926 restricts the list to voucher types that need auditing; any other
            // value lists all visible voucher types.
            var arr = GetAuditVoucher(hasAudit);
            if (arr.Count > 0)
            {
                var items = new List<EnumItem>();
                foreach (string s in arr)
                {
                    // Each "Name:ID" entry must split into exactly two parts. For example "Sales
                    // Order:12" gives Name "Sales Order" and Id "12", while a name containing ':'
                    // produces three parts and is dropped.
                    string[] msg = s.Split(new char[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
                    if (msg.Length == 2)
                    {
                        EnumItem item = new EnumItem();
                        item.Name = msg[0];
                        item.Id = msg[1];
                        items.Add(item);
                    }
                }
                return items.ToArray();
            }
            // The client receives null, not an empty array, when no voucher type qualifies.
            return null;
        }

        /// <summary>
        /// 打印模板
        /// </summary>
        /// <param name="idMessageObject">消息对象</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public EnumItem[] GetPrintTemplateByMessageObjectId(string idMessageObject)
        {
            // An empty id returns null. A voucher type without templates returns an empty array.
            if (string.IsNullOrEmpty(idMessageObject)) return null;
            List<EnumItem> items = new List<EnumItem>();
            IList<PrintTemplateDTO> tempList = GetPrintTemplate(idMessageObject);
            if (tempList != null && tempList.Count > 0)
            {
                foreach (PrintTemplateDTO s in tempList)
                {
                    EnumItem item = new EnumItem();
                    item.Name = s.Title;
                    item.Id = s.ID.ToString();
                    items.Add(item);
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// 得到单据类型对应的打印模板（不含合计模板）
        /// </summary>
        /// <param name="idVoucherType">单据类型</param>
        /// <returns></returns>
        private IList<PrintTemplateDTO> GetPrintTemplate(string idVoucherType)
        {
            // Whitespace-only ids return null. The id is then resolved to a voucher type, whose
            // VoucherName selects the print templates.
            if (string.IsNullOrEmpty(idVoucherType.Trim()))
            {
                return null;
            }
            VoucherTypeDTO voucherType = voucherService.FindById(idVoucherType);
            IList<PrintTemplateDTO> tptList = ServiceFactory.getService<IPrintService>().GetSelectTemplateList(voucherType.VoucherName, string.Empty, TPContext.Current.User.UserID, "voucher");
            IList<string> sumTemplateIdList = GetSumPrintTptIdList(tptList);
            IList<PrintTemplateDTO> result = new List<PrintTemplateDTO>();
            foreach (PrintTemplateDTO tpt in tptList)
            {
                // Drops templates of type 3 and any template the rule service lists as a sum
                // template; this is the same filter LoadPrintTemplate uses.
                if (tpt.TemplateType != 3 && !sumTemplateIdList.Contains(tpt.ID.ToString()))
                {
                    result.Add(tpt);
                }
            }
            return result;
        }
        /// <summary>
        /// 检查消息规则代码是否唯一
        /// </summary>
        /// <param name="messageCode"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool CheckMessageCodeOnly(string messageCode)
        {
            // Uniqueness is decided by the rule service; this method only exposes it to client
            // script.
            return voucherRuleService.CheckMessageCodeOnly(messageCode);
        }
        /// <summary>
        /// 查询对应的消息对象集合
        /// </summary>
        /// <param name="isNeedAudit">需要审核的单据</param>
        /// <returns>"单据名称：单据ID"</returns>
        [AjaxPro.AjaxMethod]
        public IList<string> GetAuditVoucher(bool isNeedAudit)
        {
            IList<string> strlist = new List<string>();
            // Only data types 1 and 3 that are visible in the message center and not disabled are
            // read, sorted by displayOrder. LoadMessageObject uses the same filter.
            var dtoList = voucherService.FindList(@"  (datatype=1 or datatype=3) and isMessagecenterVisible=1 and disabled=0 order by displayOrder ");//datatype =1 or datatype=3过滤掉错误数据
            foreach (VoucherTypeDTO item in dtoList)
            {
                // True keeps only voucher types whose IsNeedAudit is set; false keeps all. The
                // output format "Name:ID" is what GetMessageObjectByMessageType parses.
                if (isNeedAudit)//表明我们一般是创建消息，需要过滤掉不需要需要审核的单据
                {
                    if (item.IsNeedAudit)
                        strlist.Add(item.Name + ":" + item.ID.ToString());//如果需要做改动value的格式这里就改
                }
                else
                {
                    strlist.Add(item.Name + ":" + item.ID.ToString());//如果需要做改动value的格式这里就改
                }
            }
            return strlist;
        }
        /// <summary>
        /// 根据单据类型得到该单据是否需要审核单据
        /// </summary>
        /// <param name="idVoucherType">单据类型</param>
        /// <returns>true-需要审核 false-不需要</returns>
        [AjaxPro.AjaxMethod]
        public bool IsNeedAudit(string idVoucherType)
        {
            // Looks the voucher type up by id and returns its IsNeedAudit flag.
            return voucherService.FindById(idVoucherType).IsNeedAudit;
        }

        /// <summary>
        /// GetFunctionCode
        /// </summary>
        /// <param name="idVoucherType"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetFunctionCode(string idVoucherType)
        {
            // Builds a comma-separated list of action keywords from the function-auth names
            // registered for the voucher's menu code, in row order. For example, rows "audit",
            // "add" and "print" give "audit,save".
            StringBuilder sb = new StringBuilder();
            VoucherTypeDTO _dto = voucherService.FindById(idVoucherType);
            IVoucherMessageRule svmr = ServiceFactory.getService<IVoucherMessageRule>();
            //此处注意对sql语句的验证
            string sql = string.Format("select name From eap_functionAuth where menuCode='{0}'and (issystem=0  or (issystem=1 and menuCode='RE10'))", (_dto.Code ?? string.Empty).Replace("'", "''"));
            DataTable dt = svmr.GetDataTable(sql);
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (!(dr["name"] == null))
                    {
                        string docStatus = dr["name"].ToString();
                        if (!string.IsNullOrEmpty(docStatus))
                        {
                            docStatus = docStatus.ToLower();
                            // Names are matched in lower case. Names not listed in the switch add
                            // nothing.
                            switch (docStatus)
                            {
                                case "audit":
                                    if (sb.Length == 0)
                                    {
                                        sb.Append("audit");
                                        // Here continue moves on to the next data row, since the
                                        // switch is inside the foreach.
                                        continue;
                                    }
                                    sb.Append(",audit");
                                    continue;
                                case "unaudit":
                                    if (sb.Length == 0)
                                    {
                                        sb.Append("unaudit");
                                        continue;
                                    }
                                    sb.Append(",unaudit");
                                    continue;
                                case "open":
                                    if (sb.Length == 0)
                                    {
                                        sb.Append("open");
                                        continue;
                                    }
                                    sb.Append(",open");
                                    continue;
                                case "close":
                                    if (sb.Length == 0)
                                    {
                                        sb.Append("close");
                                        continue;
                                    }
                                    sb.Append(",close");
                                    continue;
                                case "delete":
                                    //此处加短路，原因是序时簿和财务明细表注册短信模板时，没有删除
                                    if (_dto.Code.ToUpper() != "LM01")
                                    {
                                        if (sb.Length == 0)
                                        {
                                            sb.Append("delete");
                                            continue;
                                        }
                                        sb.Append(",delete");
                                        continue;
                                    }
                                    continue;
                                // The "add" right is reported as "save", unlike the other names,
                                // which pass through unchanged.
                                case "add":
                                    if (sb.Length == 0)
                                    {
                                        sb.Append("save");
                                        continue;
                                    }
                                    sb.Append(",save");
                                    continue;
                            }
                        }
                    }
                }
            }
            // Returns an empty string when there are no rows or no recognised names.
            return sb.ToString();
        }
        /// <summary>
        /// 得到单据类型code集合
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetVoucherTypeCode(string id)
        {
            // Loads the voucher type by id and returns its code. IsSupplyDev and GetSendTime
            // compare this code.
            return voucherService.FindById(id).Code;
        }

        /// <summary>
        /// 是否是客商空间与单据类型编码
        /// </summary>
        /// <param name="id">1123311133</param>
        /// <param name="code">采购订单采购入库单(PU02,PU03)</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool IsPartnerSpaceAndVoucherTypeCode(string id, string code)
        {
            // Returns false whatever id and code are passed.
            return false;
        }
        /// <summary>
        /// 消息对象可选接收人
        /// </summary>
        /// <param name="msgObjecId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public Dictionary<string, string> GetAccReceiversByMessageObject(string msgObjecId)
        {
            // Finds the receiver types in use for a message object, then maps them to enum group
            // 236 names.
            IMessageAssociateInfo s = ServiceFactory.getService<IMessageAssociateInfo>();
            System.Text.StringBuilder whereClauseSB = new System.Text.StringBuilder();
            // The quoted object id has its quotes doubled and an N prefix. The associatetype list
            // repeats the six ids that LoadAssReceivers allows.
            whereClauseSB.Append("messageObject =N'" + (msgObjecId ?? string.Empty).Replace("'", "''") + "' and associatetype in('928','932','934','937','939', '" + "1512" + "')");

            whereClauseSB.Append(" and isuse=1 ");
            UFTable ufTable = s.FindTable(whereClauseSB.ToString());
            List<string> lstcheck = new List<string>();
            for (int i = 0; i < ufTable.Count; i++)
            {
                // Types are stored in lower case so the enum ids below can be compared
                // case-insensitively.
                lstcheck.Add(ufTable.DataTable.Rows[i]["associatetype"].ToString().ToLower());
            }
            EnumItem[] allassocreceveitems = enumService.GetEnumItems("236");
            Dictionary<string, string> lstall = new Dictionary<string, string>();
            for (int j = 0; j < allassocreceveitems.Length; j++)
            {
                if (lstcheck.Contains(allassocreceveitems[j].Id.ToLower()))
                {
                    // Keyed by display name, so if two enum items shared a name, the later id
                    // would replace the earlier one.
                    lstall[allassocreceveitems[j].Name] = allassocreceveitems[j].Id;
                }
            }
            return lstall;
        }
        /// <summary>
        /// 消息对象可选接收人
        /// </summary>
        /// <param name="msgObjecId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public Dictionary<string, string> GetAccReceiversByMsgObjId(string msgObjecId)
        {
            IVoucherMessageRule s = ServiceFactory.getService<IVoucherMessageRule>();
            return s.GetAccReceiversByMsgObjId(msgObjecId);
        }

        /// <summary>
        /// 获取短信服务商的能力级别
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public int GetSmsServiceType()
        {
            // Returns the ServiceType from the SMS settings, or 0 when no SMSSettings object is
            // returned.
            var Settings = ServiceFactory.getService<IMessageCenterService>();
            var SMSetting = Settings.GetSettings(typeof(SMSettings)) as SMSettings;

            if (SMSetting != null)
            {
                return SMSetting.ServiceType;
            }

            return 0;
        }

        #endregion
        #region 加载数据相关

        /// <summary>
        /// 加载发送时段
        /// </summary>
        private void LoadSendTime()
        {
            // Fills the voucher send-time checklist from enum group 238 and ticks the times
            // already saved on the rule.
            EnumItem[] allitems = enumService.GetEnumItems("238");
            IList<string> ckeck = new List<string>();
            if (voucherMessageRuleDTO != null && voucherMessageRuleDTO.VoucherMessageSendTimeDTOs != null)
            {
                foreach (VoucherMessageSendTimeDTO item in voucherMessageRuleDTO.VoucherMessageSendTimeDTOs)
                {
                    // The saved send-time ids are collected in lower case, each only once, for the
                    // case-insensitive lookup below.
                    if (!ckeck.Contains(item.SendTime.Id.ToLower())) { ckeck.Add(item.SendTime.Id.ToLower()); }
                }
            }
            foreach (EnumItem item in allitems)
            {
                // Ids 954 and 1520 are left out of the checklist.
                if (!"954".Equals(item.Id, StringComparison.OrdinalIgnoreCase) && string.Compare("1520", item.Id, true) != 0)
                {
                    ListItem listitem = new ListItem();
                    listitem.Text = item.Name;
                    listitem.Value = item.Id;
                    if (ckeck.Contains(item.Id.ToLower()))
                    {
                        listitem.Selected = true;
                    }

                    ((CheckBoxList)this.Ctls[ControlType.VoucherSendTime]).Items.Add(listitem);
                }
            }
        }

        /// <summary>
        /// 加载查询方案
        /// </summary>
        private void LoadSearchPlan()
        {
            // Runs only when the rule has a search plan and its saved object name matches the
            // combo text that LoadMessageObject set.
            if (voucherMessageRuleDTO != null && voucherMessageRuleDTO.SearchPlanID != null && voucherMessageRuleDTO.MessageObject.Name.Equals(rcbMessageObject.Text, StringComparison.OrdinalIgnoreCase))
            {
                // _UserInfo is filled from the current context user if it has not been set yet.
                if (_UserInfo == null) { _UserInfo = TPContext.Current.User as UserInfo; }
                // The plan id and its filter are stored under keys built from the user id, so each
                // user gets separate entries.
                TPContext.Current.Session[_UserInfo.UserID + "_MessageSearchPlanID"] = voucherMessageRuleDTO.SearchPlanID;
                TPContext.Current.Session[_UserInfo.UserID + "_MessageSearchSql"] = voucherMessageRuleDTO.SearchWhere;
            }
        }
        /// <summary>
        /// 得到合计模板id列表
        /// </summary>
        /// <param name="tptList"></param>
        /// <returns></returns>
        private IList<string> GetSumPrintTptIdList(IList<PrintTemplateDTO> tptList)
        {
            return ServiceFactory.getService<IVoucherMessageRule>().GetSumPrintTptIdList(tptList);
        }

        /// <summary>
        /// 加载打印模板
        /// </summary>
        private void LoadPrintTemplate()
        {
            // EnumName is set before the early returns, so the combo keeps its enum name even when
            // no templates load.
            RefComboBox cc = (this.Ctls[ControlType.PrintTemplate]) as RefComboBox;
            cc.EnumName = "SentTemplate";
            IList<PrintTemplateDTO> listPrintDTO = null;
            // An empty name means LoadMessageObject found no saved voucher type, and the combo
            // stays without items.
            if (string.IsNullOrWhiteSpace(printTemplateName))
            {
                return;
            }
            // Any failure in the template lookup ends loading quietly, leaving the combo without
            // items.
            try
            {
                listPrintDTO = ServiceFactory.getService<IPrintService>().GetSelectTemplateList(printTemplateName, string.Empty, TPContext.Current.User.UserID, "voucher");
            }
            catch (Exception)
            {
                return;
            }
            // A blank first item lets the user choose no template. GetBaseDate then keeps the
            // DTO's previous Template value.
            List<EnumItem> items = new List<EnumItem>();
            EnumItem temp = new EnumItem();
            temp.Id = string.Empty;
            temp.Name = string.Empty;
            items.Add(temp);
            // Same exclusion as GetPrintTemplate: type 3 templates and sum templates are not
            // offered.
            IList<string> sumTemplateIdList = GetSumPrintTptIdList(listPrintDTO);//当前单据合计联模板
            foreach (PrintTemplateDTO ts in listPrintDTO)
            {
                if (ts.TemplateType == 3)//合计模板不在此显示
                    continue;
                if (!sumTemplateIdList.Contains(ts.ID.ToString()))
                {
                    EnumItem item = new EnumItem();
                    item.Id = ts.ID.ToString();
                    item.Name = ts.Title;
                    // Marks an item with Code "true" when both FieldsCount and TablesCount read
                    // "0". Appending string.Empty turns a missing value into "", which never
                    // matches.
                    if (ts.GetFieldValue("FieldsCount")?.ToString() + string.Empty == "0")
                    {
                        if (ts.GetFieldValue("TablesCount")?.ToString() + string.Empty == "0")
                        {
                            item.Code = "true";
                        }
                    }
                    // The saved template is preselected only when the saved message object name
                    // equals the combo text, so a changed voucher type does not keep an unrelated
                    // template.
                    if (voucherMessageRuleDTO != null && string.Equals(ts.ID.ToString(), voucherMessageRuleDTO.Template, StringComparison.OrdinalIgnoreCase)
                        && voucherMessageRuleDTO.MessageObject.Name.Equals(rcbMessageObject.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        cc.Value = ts.ID.ToString();
                        cc.Text = ts.Title;
                    }
                    items.Add(item);
                }
            }
            cc.EnumItems = items;
        }

        /// <summary>
        /// 加载消息对象
        /// </summary>
        private void LoadMessageObject()
        {
            // Uses the same voucher-type filter as GetAuditVoucher.
            var voucherTypeDTOList = voucherService.FindList(" (datatype=1 or datatype=3) and disabled=0 and ismessagecentervisible=1 order by displayOrder");//datatype =1 or datatype=3过滤掉错误数据
            List<EnumItem> itemList = new List<EnumItem>();
            //---应客户要求，通过选择发送目标初始化单据类型，如果是系统通知则初始化电子单据类型，其余的则为人工单据类型
            EnumItem defaultItem = new EnumItem();
            // A blank first entry lets the combo start with no voucher type chosen.
            defaultItem.Name = string.Empty;
            defaultItem.Id = string.Empty;
            itemList.Add(defaultItem);
            foreach (VoucherTypeDTO s in voucherTypeDTOList)
            {
                EnumItem item = new EnumItem();
                // Every voucher type is listed unless the rule's message type is 926. In that case
                // only types with IsNeedAudit appear, as in GetMessageObjectByMessageType.
                if (voucherMessageRuleDTO == null || voucherMessageRuleDTO.MessageType == null
                    || !string.Equals(voucherMessageRuleDTO.MessageType.Id, "926", StringComparison.OrdinalIgnoreCase)//非注册审批时
                    || s.IsNeedAudit//注册审批时
                    )
                {
                    item.Name = s.Name;
                    item.Id = s.ID.ToString();
                    // Matching by code selects the combo entry and records the voucher's
                    // VoucherName, which LoadPrintTemplate uses next.
                    if (voucherMessageRuleDTO != null && s.Code.Equals(voucherMessageRuleDTO.MessageObject.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        rcbMessageObject.Value = item.Id;
                        rcbMessageObject.Text = item.Name;
                        printTemplateName = s.VoucherName;
                    }
                    itemList.Add(item);
                }
            }
            // The combo gets the blank entry first, then the listed voucher types in displayOrder.
            rcbMessageObject.EnumItems = itemList;
            rcbMessageObject.EnumName = "VoucherTypeDTO";
        }

        /// <summary>
        /// 是否是采购入库和采购订单的业务规则
        /// </summary>
        /// <param name="idMessageObject">消息对象</param>
        /// <returns></returns>
        private bool IsSupplyDev(string idMessageObject)
        {
            // True only when the object's voucher code is PU02 or PU03 and send time 57512 is
            // ticked in the send-time checklist. It reads the checklist's current selection, so it
            // reflects what the user submitted.
            bool result = false;
            if (GetVoucherTypeCode(Convert.ToString(idMessageObject)) == "PU02" ||
                GetVoucherTypeCode(Convert.ToString(idMessageObject)) == "PU03")
            {
                // Stops at the first ticked 57512 item; other selections do not change the result.
                foreach (ListItem item in ((CheckBoxList)this.Ctls[ControlType.VoucherSendTime]).Items)
                {
                    if (item.Selected && string.Compare("57512", item.Value, true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
