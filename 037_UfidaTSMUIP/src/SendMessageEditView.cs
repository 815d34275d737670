/*
 * Collects a subject, a body and receivers from the page, builds one message per checked channel
 * (text, mail, internal) and sends each through the message-center service. btnOK_Click drives it:
 * GetBaseData reads the text boxes, splits the explicit receivers into three address collections
 * with GetReceivers, checks that some receiver was given, then GetAccReceivers expands the checked
 * receiver groups into those same collections. GetUFMessage then reads the fields GetBaseData
 * filled, so it must run after it. The collections, subject, body and message list are instance
 * fields shared by these steps.
 */
using System;
using System.Data;
using System.Web.UI;
using Ufida.T.EAP.DTO.Interface.Card;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.MessageRule.UIP;
using System.Collections;
using Ufida.T.EAP.WebControls;
using System.Collections.Generic;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.AppBase;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.EAP.VoucherExt.DTO;
using Lanmeria.EAP.TSystem.Web.UI;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using ListItem = Lanmeria.EAP.TSystem.Web.UI.WebControls.ListItem;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// Reuses the message-rule card base but hides its rule-specific sections, and sends
    /// immediately instead of saving a rule.
    /// </summary>
    public class SendMessageEditView : MessageViewBase<IVoucherMessageRule, VoucherMessageRuleDTO>
    {
        /// <summary>
        /// Filled by GetUFMessage with at most one message per channel, in the order text, mail,
        /// internal, and read by btnOK_Click.
        /// </summary>
        private IList<UFMessage> ufMessageList = new List<UFMessage>();
        private string subject = string.Empty;
        private string body = string.Empty;
        private IList<MessageReceiversDTO> receiversList = new List<MessageReceiversDTO>();
        /// <summary>
        /// Stays null until GetBaseData gets a non-empty receivers list; its keys are "SMSTos",
        /// "MailTos" and "InternalMessageTos".
        /// </summary>
        private Dictionary<string, MessageAddressCollection> receivers;
        /// <summary>
        /// Starts empty; GetBaseData may replace it with the matching dictionary collection, and
        /// the GetAll*Add methods then append to that same instance.
        /// </summary>
        MessageAddressCollection SMSTos = new MessageAddressCollection();
        MessageAddressCollection MailTos = new MessageAddressCollection();
        MessageAddressCollection InternalMessageTos = new MessageAddressCollection();
        #region 组件
        /// <summary>
        /// Returns an empty string, as do MessageObject, RuleType and RuleTypeId below; only Title
        /// supplies a value, a localized resource.
        /// </summary>
        protected override string MessageType
        {
            get { return string.Empty; }
        }

        protected override string MessageObject
        {
            get { return string.Empty; }
        }

        protected override string RuleType
        {
            get { return string.Empty; }
        }

        protected override string RuleTypeId
        {
            get { return string.Empty; }
        }

        protected override string Title
        {
            get { return ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SendMessage"); }
        }
        #endregion

        /// <summary>
        /// Exposes the same dictionary that GetBaseData assigns, so it is null before a send or
        /// when no explicit receivers exist.
        /// </summary>
        public Dictionary<string, MessageAddressCollection> Receivers
        {
            get { return receivers; }
            set { receivers = value; }
        }

        protected override void SetState()
        {
            // Base state is applied first, so the base's visibility settings are overridden by the
            // hides below rather than the reverse.
            base.SetState();
            Ctls[ControlType.divBaseInfo].Visible = false;
            Ctls[ControlType.SendTime].Visible = false;
            Ctls[ControlType.SearchOption].Visible = false;
            Ctls[ControlType.SMSTemplate].Visible = false;
            Ctls[ControlType.divReceiversAttachments].Visible = false;

        }

        protected override void LoadAssReceivers()
        {
            //关联接收人怎么展现
            CheckBoxList ctrl = Ctls[ControlType.AssociateReceiver] as CheckBoxList;
            // Each item of enum group "249" becomes a checkbox whose Value is the enum id, which
            // GetAccReceivers later dispatches on; ids 1005 and 1513 are skipped, compared
            // case-insensitively.
            foreach (EnumItem enumItem in enumService.GetEnumItems("249", 0))
            {
                if (string.Compare("1005", enumItem.Id, true) != 0 && string.Compare("1513", enumItem.Id, true) != 0)
                {
                    ListItem item = new ListItem();
                    item.Text = enumItem.Name;
                    item.Value = enumItem.Id;
                    ctrl.Items.Add(item);
                }
            }
        }

        protected override void AddJsFile2View()
        {
            base.AddJsFile2View();
            // Added after the base scripts, so it loads after them.
            AddJsFile("SM/MessageCenter/Js/Card/SendMessageEditView.js");
        }

        /// <summary>
        /// The button is disabled first and stays disabled after success; on any failure the
        /// session is cleared too, and the button is re-enabled so the user can retry.
        /// </summary>
        protected override void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                (Ctls[ControlType.btnOK] as Button).Enabled = false;
                GetBaseData();
                GetUFMessage();
                // The async service is created with a null listener, so send results are not
                // observed here; a failure thrown by SendMessage still reaches the catch.
                IMessageCenterService service = ServiceFactory.getAyncService<IMessageCenterService>((AyncListener)null);
                foreach (UFMessage message in ufMessageList)
                {
                    service.SendMessage(message);
                }
                ClearSession();
                MessageAlert(ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SendSuccess"));
            }
            catch (Exception ex)
            {
                ClearSession();
                (Ctls[ControlType.btnOK] as Button).Enabled = true;
                HandleException(ex);
            }
        }

        private void GetBaseData()
        {
            subject = (Ctls[ControlType.SendTitle] as TextBox).Text.Trim();
            body = (Ctls[ControlType.SendBody] as TextBox).Text.Trim();

            // Explicit receivers come from the base; GetReceivers turns a non-empty list into
            // three collections by channel.
            receiversList = GetReceiversList();

            if (receiversList != null)
            {
                receivers = GetReceivers(receiversList);
            }
            if (receivers != null && receivers.ContainsKey("SMSTos"))
            {
                SMSTos = receivers["SMSTos"];
            }
            if (receivers != null && receivers.ContainsKey("MailTos"))
            {
                MailTos = receivers["MailTos"];
            }
            if (receivers != null && receivers.ContainsKey("InternalMessageTos"))
            {
                InternalMessageTos = receivers["InternalMessageTos"];
            }
            // Builds a string of checked group ids, each followed by ";", for example
            // "1007;1006;".
            System.Text.StringBuilder associateReceivers = new System.Text.StringBuilder();
            foreach (ListItem item in (Ctls[ControlType.AssociateReceiver] as CheckBoxList).Items)
            {
                if (item.Selected)
                {
                    associateReceivers.Append(item.Value + ";");
                }
            }
            // Throws only when no group is checked and all three collections are empty; groups are
            // expanded afterwards, so a checked group that yields no address still passes this
            // check.
            if (string.IsNullOrEmpty(associateReceivers.ToString()) && SMSTos.Count == 0 && MailTos.Count == 0 && InternalMessageTos.Count == 0)
            {
                throw new BusinessException("SM_MessageCenter_RecieverIsNotNull");
            }
            GetAccReceivers(associateReceivers.ToString());
        }

        /// <summary>
        /// Each checked channel gets its own message with the same subject and body; a checked
        /// channel whose collection is empty still produces a message with no To entries.
        /// </summary>
        private void GetUFMessage()
        {
            if ((Ctls[ControlType.SMS] as CheckBox).Checked)
            {
                UFMessage message = new UFMessage();
                message.Subject = subject;
                message.Body = body;
                message.Type = Ufida.T.EAP.MessageCenter.DTO.MessageType.SMS;
                foreach (MessageAddress address in SMSTos)
                {
                    message.To.Add(address);
                }
                ufMessageList.Add(message);
            }
            if ((Ctls[ControlType.Mail] as CheckBox).Checked)
            {
                UFMessage message = new UFMessage();
                message.Subject = subject;
                message.Body = body;
                message.Type = Ufida.T.EAP.MessageCenter.DTO.MessageType.Mail;
                IAttachmentService service = ServiceFactory.getService<IAttachmentService>();
                string type = "SYS252501";
                // Attachment key: without a rule id it is type + "_" + user id + "_-1"; with rule
                // id "R1" it is "SYS252501_R1".
                string associate = string.Empty;
                if (string.IsNullOrWhiteSpace(MessageRuleId))
                {
                    associate = type + "_" + GetUserId() + "_-1";
                }
                else
                {
                    associate = type + "_" + MessageRuleId;
                }
                var list = service.GetAttachmentListByAssociateID(associate);
                foreach (AttachmentInfo linfo in list)
                {
                    Attachment attachement = new Attachment(linfo.UploadPath);
                    attachement.Name = linfo.FileName;
                    message.Attachments.Add(attachement);
                }
                // Stored attachments for the key are deleted here, before btnOK_Click sends
                // anything, so a later failure in the send loop leaves them already removed.
                service.DeleteAttachment(string.Empty, associate);

                foreach (MessageAddress address in MailTos)
                {
                    message.To.Add(address);
                }
                ufMessageList.Add(message);
            }
            if ((Ctls[ControlType.InterMessage] as CheckBox).Checked)
            {
                UFMessage message = new UFMessage();
                message.Subject = subject;
                message.Body = body;
                message.Type = Ufida.T.EAP.MessageCenter.DTO.MessageType.Internal;
                // Priority comes from the combo value through GetPriority; only internal messages
                // set priority, sender and category.
                message.Priority = GetPriority((Ctls[ControlType.Priority] as RefComboBox).Value);
                message.From = getSender();
                message.Category = "个性化消息";
                foreach (MessageAddress address in InternalMessageTos)
                {
                    message.To.Add(address);
                }
                ufMessageList.Add(message);
            }
        }

        private MessagePriority GetPriority(string id)
        {
            // A null id throws here; any id other than 956 and 955, including 957, maps to Low.
            switch (id.ToUpper())
            {
                case "956"://紧急
                    return MessagePriority.Immediate;
                case "957"://普通
                    return MessagePriority.Low;
                case "955"://非常紧急
                    return MessagePriority.Hight;
                default:
                    return MessagePriority.Low;
            }
        }
        /// <summary>
        /// Builds the internal-message sender from the current user, using UserID as both UserId
        /// and Address.
        /// </summary>
        private MessageAddress getSender()
        {
            MessageAddress result = new MessageAddress();
            // The user is looked up once and cached in the base field; a context user who is not
            // logged in raises SessionException.
            if (_UserInfo == null)
            {
                _UserInfo = TPContext.Current.User as UserInfo;
                if (!_UserInfo.IsLogin)
                {
                    throw new SessionException();
                }
            }
            result.UserId = _UserInfo.UserID;
            result.Address = _UserInfo.UserID;
            result.DisplayName = _UserInfo.PersonName;
            return result;
        }
        
        /// <summary>
        /// Sorts receivers into channels: a phone gives a text address, an e-mail gives a mail
        /// address (with UserId when a user is linked), and a non-empty user id gives an internal
        /// address. For example, a receiver with a phone and an e-mail but no user yields one text
        /// entry and one mail entry without UserId. An empty list returns null, and a null list
        /// throws on Count.
        /// </summary>
        public static Dictionary<string, MessageAddressCollection> GetReceivers(IList<MessageReceiversDTO> receivers)
        {
            if (receivers.Count > 0)
            {
                MessageAddressCollection smsTosList = new MessageAddressCollection();
                MessageAddressCollection emailTosList = new MessageAddressCollection();
                MessageAddressCollection internalMessageTosList = new MessageAddressCollection();
                foreach (MessageReceiversDTO receiver in receivers)
                {
                    if (!string.IsNullOrEmpty(receiver.Phone))
                    {
                        MessageAddress msmTo = new MessageAddress();
                        msmTo.Address = receiver.Phone;
                        smsTosList.Add(msmTo);
                    }
                    if (!string.IsNullOrEmpty(receiver.Email))
                    {
                        MessageAddress emailTo = new MessageAddress();
                        emailTo.Address = receiver.Email;
                        emailTo.DisplayName = receiver.PersonName;
                        if (receiver.IduserDTO != null)
                        {
                            emailTo.UserId = receiver.IduserDTO.ToString();
                        }
                        emailTosList.Add(emailTo);
                    }
                    if (receiver.IduserDTO != null && !string.IsNullOrEmpty(receiver.IduserDTO.ToString()))
                    {
                        MessageAddress intemalMessageTo = new MessageAddress();
                        intemalMessageTo.UserId = receiver.IduserDTO.ToString();
                        intemalMessageTo.Address = receiver.IduserDTO.ToString();
                        intemalMessageTo.DisplayName = receiver.UserName;
                        internalMessageTosList.Add(intemalMessageTo);
                    }
                }
                Dictionary<string, MessageAddressCollection> data = new Dictionary<string, MessageAddressCollection>();
                // These keys must match the ones GetBaseData looks up.
                data.Add("SMSTos", smsTosList);
                data.Add("MailTos", emailTosList);
                data.Add("InternalMessageTos", internalMessageTosList);
                return data;
            }
            return null;
        }

        private void GetAccReceivers(string receivers)
        {
            // Outer semicolons are trimmed first so no trailing empty id is produced; an empty
            // input yields one empty id, which matches no branch.
            string[] receiverIds = receivers.Trim(';').Split(';');
            // True when "1006" occurs anywhere in the raw string, by substring search ignoring
            // case, or when "937" is an exact element, compared case-sensitively. For "1007;1006;"
            // it is true, so the person branch skips user accounts, which the user branch adds.
            bool isSelectAll = receivers.IndexOf("1006", StringComparison.OrdinalIgnoreCase) >= 0 || Array.IndexOf(receiverIds, "937") >= 0;
            // Groups are handled in the order they were checked, and every branch appends to the
            // shared collections.
            foreach (string receiver in receiverIds)
            {
                if (receiver.Equals("1005", StringComparison.OrdinalIgnoreCase))//选中所有客商联系人
                {
                    GetAllPartnerAdd();
                }
                else if (receiver.Equals("1007", StringComparison.OrdinalIgnoreCase))//选中所有人员
                {
                    GetAllPersonAdd(isSelectAll);
                }
                else if (receiver.Equals("1006", StringComparison.OrdinalIgnoreCase) || receiver.Equals("937", StringComparison.OrdinalIgnoreCase))//选中用户
                {
                    GetAllUserAdd();
                }

            }
        }

        /// <summary>
        /// Adds text and mail addresses for every enabled person; internal addresses for the
        /// person's active, non-system users are added only when the user group was not also
        /// selected.
        /// </summary>
        private void GetAllPersonAdd(bool isSelectedAllUser)
        {
            IPersonService personService = ServiceFactory.getService<IPersonService>();
            IList persons = personService.FindList(" [PersonDTO].disabled=0");
            if (persons.Count > 0)
            {
                PersonDTO person = null;
                foreach (object obj in persons)
                {
                    person = (PersonDTO)obj;
                    if (!string.IsNullOrEmpty(person.MobilePhoneNo))
                    {
                        MessageAddress msmTo = new MessageAddress();
                        msmTo.Address = person.MobilePhoneNo;
                        SMSTos.Add(msmTo);
                    }
                    if (!string.IsNullOrEmpty(person.EmailAddr))
                    {
                        MessageAddress emailTo = new MessageAddress();
                        emailTo.Address = person.EmailAddr;
                        emailTo.DisplayName = person.Name;
                        MailTos.Add(emailTo);
                    }
                    if (!isSelectedAllUser)
                    {
                        IUserService userService = ServiceFactory.getService<IUserService>();
                        // One user query runs per person, keyed by the person id; the internal
                        // address uses the user id, with the user code as display name.
                        var users = userService.FindList(string.Format(" idperson='{0}' and isstoped=0 and issystem=0", person.ID.ToString()));

                        foreach (UserDTO user in users)
                        {
                            MessageAddress intemalMessageTo = new MessageAddress();
                            intemalMessageTo.UserId = user.ID.ToString();
                            intemalMessageTo.DisplayName = user.Code;
                            intemalMessageTo.Address = user.ID.ToString();
                            InternalMessageTos.Add(intemalMessageTo);
                        }

                    }
                }
            }
        }

       
        /// <summary>
        /// Adds text and mail addresses from every address of every enabled partner; partners add
        /// no internal receivers, and the mail display name is the partner name.
        /// </summary>
        private void GetAllPartnerAdd()
        {

            IPartnerService partnerService = ServiceFactory.getService<IPartnerService>();
            IList partners = partnerService.FindList(string.Empty, " PartnerDTO.disabled=0"); ;
            if (partners.Count > 0)
            {
                foreach (PartnerDTO part in partners)
                {
                    foreach (PartnerAddressDTO address in part.PartnerAddresDTOs)
                    {
                        if (!string.IsNullOrEmpty(address.MobilePhone))
                        {
                            MessageAddress msmTo = new MessageAddress();
                            msmTo.Address = address.MobilePhone;
                            SMSTos.Add(msmTo);
                        }
                        if (!string.IsNullOrEmpty(address.EmailAddr))
                        {
                            MessageAddress emailTo = new MessageAddress();
                            emailTo.Address = address.EmailAddr;
                            emailTo.DisplayName = part.Name;
                            MailTos.Add(emailTo);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Adds receivers for every user row that passes the filters below: text and mail from the
        /// linked person, and an internal address for the user itself.
        /// </summary>
        private void GetAllUserAdd()
        {
            IUserService userService = ServiceFactory.getService<IUserService>();
            //全部用户
            UFTable userTable = userService.FindAll();
            string perId = string.Empty;
            if (userTable.Count > 0)
            {
                foreach (DataRow row in userTable)
                {
                    // A row is skipped when isSystem or isStoped reads "True", when its code is
                    // one of the two listed accounts, or when ActorType is "1"; all comparisons
                    // ignore case and use the values' string form.
                    if (string.Compare((row["isSystem"].ToString() + string.Empty), "True", true) != 0)
                    {
                        if (string.Compare((row["isStoped"].ToString() + string.Empty), "True", true) != 0)
                        {
                            if (string.Compare(row["code"].ToString() + string.Empty, "lanmeriasimulateuser", true) != 0)
                            {
                                if (string.Compare(row["code"].ToString() + string.Empty, "DALREVIKServiceAccount", true) != 0)
                                {
                                    if (string.Compare(row["ActorType"].ToString() + string.Empty, "1", true) != 0)
                                    {
                                        perId = row["id"].ToString() + string.Empty;
                                        // The person is looked up by the user id; only its first
                                        // row is read.
                                        UFTable dtPerson = userService.GetPerson(perId);
                                        if (dtPerson.Count > 0)
                                        {
                                            // Text and e-mail receivers are added only for a
                                            // linked, enabled person, and only when the phone or
                                            // e-mail column is not empty. Appending
                                            // string.Empty only keeps the value non-null.
                                            if (string.Compare(dtPerson.DataTable.Rows[0]["disabled"].ToString() + string.Empty, "False", true) == 0)
                                            {

                                                MessageAddress msmTo = new MessageAddress();
                                                msmTo.Address = dtPerson.DataTable.Rows[0]["mobilePhoneNo"].ToString() + string.Empty;
                                                if (!string.IsNullOrEmpty(msmTo.Address))
                                                    SMSTos.Add(msmTo);

                                                MessageAddress emailTo = new MessageAddress();
                                                emailTo.Address = dtPerson.DataTable.Rows[0]["emailAddr"].ToString() + string.Empty;
                                                emailTo.DisplayName = dtPerson.DataTable.Rows[0]["name"].ToString() + string.Empty;
                                                if (!string.IsNullOrEmpty(emailTo.Address))
                                                    MailTos.Add(emailTo);
                                            }
                                        }

                                        // The internal address is added whether or not a person
                                        // was found or enabled, with the user id as both UserId
                                        // and Address.
                                        MessageAddress intemalMessageTo = new MessageAddress();
                                        intemalMessageTo.UserId = perId;
                                        intemalMessageTo.DisplayName = row["code"].ToString() + string.Empty;
                                        intemalMessageTo.Address = perId;
                                        InternalMessageTos.Add(intemalMessageTo);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
