/*
 * Adapts the shared message-rule card for warning rules, which use enum item 946 as both message
 * type and rule type. On the first load it builds the message-object combo from enum list 244,
 * keeping only objects backed by an enabled boolean account option. The content getters and
 * SaveData make sure the SMS template, Dalrevik send content and message content each have a
 * template. Missing ones are looked up by the message object's code and stamped with type 946; a
 * business error is raised when none exists. Two Ajax methods report which of the associated
 * receivers 928, 932, 934 and 937 apply to a chosen message object.
 */
using AjaxPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using Ufida.T.BAP.Web;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;


using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.MessageCenter;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.AccountOption;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.MessageCenter.Service;
using Ufida.T.EAP.VoucherExt.Interface;
using Ufida.T.EAP.VoucherExt.DTO;
using static Ufida.T.EAP.Excel.ExcelLibrary;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.SM.Login.DTO;
using Ufida.T.EAP.Interface.Log;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.MessageCenter.Interface.Model;

namespace Ufida.T.SM.UIP
{
    public class WarningMessageEditView : MessageViewBase<IWarningMessageRule, WarningMessageRuleDTO>
    {
        private IWarningMessageRule searchRuleService = ServiceFactory.getService<IWarningMessageRule>();
        /// <summary>
        /// Message type and rule type both use 946, the same enum item stamped on content templates
        /// below.
        /// </summary>
        protected override string MessageType => "946";
        protected override string MessageObject => String.Empty;
        protected override string RuleType => "946";

        protected override string RuleTypeId => "2";

        protected override string Title => ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_WarningMessageRule");

        /// <summary>
        /// Typed view of CurrentDTO, null when CurrentDTO is another type. Most methods below
        /// dereference it directly, so they assume a WarningMessageRuleDTO is loaded.
        /// </summary>
        private WarningMessageRuleDTO warningMessageRuleDTO => CurrentDTO as WarningMessageRuleDTO;
        protected override void LoadData()
        {
            base.LoadData();
            // The message-object list is built only on the first request, while the Literal141 tip
            // text is set on every request.
            if (!CurPage.IsPostBack)
            {
                LoadMessageObjectDate();
            }
            (Ctls[ControlType.Literal141] as Literal).Text = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SendMailTips_Warning");
        }

        protected override void AddJsFile2View()
        {
            base.AddJsFile2View();
            AddJsFile("SM/MessageCenter/Js/Card/WarningMessageEditView.js");
        }

        protected override void SetState()
        {
            base.SetState();
            Ctls[ControlType.divContent].Visible = false;
            Ctls[ControlType.MailAttachment].Visible = false;
            Ctls[ControlType.divReceiversAttachments].Visible = false;
            Ctls[ControlType.MessageContent].Visible = true;
        }
        protected override void GetBaseDate()
        {
            base.GetBaseDate();
            // Maps the combo's selected value to an enum item. The template lookups below depend
            // on MessageObject.Code, so this must run before them.
            warningMessageRuleDTO.MessageObject = enumService.getEnumItem((Ctls[ControlType.MessageObject] as RefComboBox).Value);
        }
        protected override void SaveData()
        {
            // Applies only when Action is edit, and the Action query parameter must be present. If
            // the rule stores an SMS template ID but the DTO has not loaded it, that stored
            // template's object is checked against the selected message object.
            if (string.Equals(CurPage.Request.QueryString["Action"].ToString(), "edit",
                StringComparison.OrdinalIgnoreCase))
            {
                if (warningMessageRuleDTO.IdsMSTemplate != null && warningMessageRuleDTO.SMSTemplateDTO == null)
                {
                    ISMSTemplate searchSMSTemplateService = ServiceFactory.getService<ISMSTemplate>();
                    // Case-insensitive compare of the stored template's message object with the
                    // rule's object code. When they differ, a template for the current object
                    // replaces it. That template must exist with non-empty SelectFields, or the
                    // save fails with SM_MC_SMSTemplateIsNotNull.
                    if (string.Compare(searchSMSTemplateService.FindByID(warningMessageRuleDTO.IdsMSTemplate.ToString()).MessageObject, warningMessageRuleDTO.MessageObject.Code, true) != 0)
                    {
                        warningMessageRuleDTO.SMSTemplateDTO = searchSMSTemplateService.FindDtoByObject(warningMessageRuleDTO.MessageObject.Code);
                        if (warningMessageRuleDTO.SMSTemplateDTO != null && !string.IsNullOrEmpty(warningMessageRuleDTO.SMSTemplateDTO.SelectFields))
                        {
                            warningMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem("946");
                        }
                        else
                        {
                            throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                        }
                    }
                }
            }

            // Runs before base.SaveData so any content that still has no message type is saved as
            // 946.
            SetSMSTemplateDTOMessageType();
                SetDalrevikSendContentMessageType();
            base.SaveData();
        }
        private void SetSMSTemplateDTOMessageType()
        {
            // Fills the type only when it is null; a type already present is kept.
            if (warningMessageRuleDTO != null && warningMessageRuleDTO.SMSTemplateDTO != null && warningMessageRuleDTO.SMSTemplateDTO.MessageType == null)
            {
                warningMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem("946");
            }
        }
        private void SetDalrevikSendContentMessageType() {
            if (warningMessageRuleDTO != null && warningMessageRuleDTO.DalrevikSendContent != null && warningMessageRuleDTO.DalrevikSendContent.MessageType == null)
            {
                warningMessageRuleDTO.DalrevikSendContent.MessageType = enumService.getEnumItem("946");
            }   
        }
        protected override void GetSMSTemplate()
        {
            base.GetSMSTemplate();
            // Runs after the base has had its chance to fill the template. Only when it is still
            // null is a template for the message object's code looked up, and finding none aborts
            // with SM_MC_SMSTemplateIsNotNull.
            if (warningMessageRuleDTO.SMSTemplateDTO == null)
            {
                ISMSTemplate searchSMSTemplateService = ServiceFactory.getService<ISMSTemplate>();
                warningMessageRuleDTO.SMSTemplateDTO = searchSMSTemplateService.FindDtoByObject(warningMessageRuleDTO.MessageObject.Code);
                if (warningMessageRuleDTO.SMSTemplateDTO != null)
                {
                    warningMessageRuleDTO.SMSTemplateDTO.MessageType = enumService.getEnumItem("946");
                }
                else
                {
                    throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                }
            }
        }

        protected override void GetDalrevikSendContent()
        {
            base.GetDalrevikSendContent();
            // Same fallback as the SMS template, but applied to the Dalrevik send content. When no
            // template exists for the object's code, it aborts with a literal error text rather
            // than a resource key.
            if (warningMessageRuleDTO.DalrevikSendContent == null)
            {
                ISMSTemplate searchSMSTemplateService = ServiceFactory.getService<ISMSTemplate>();
                warningMessageRuleDTO.DalrevikSendContent = searchSMSTemplateService.FindDtoByObject(warningMessageRuleDTO.MessageObject.Code);
                if (warningMessageRuleDTO.DalrevikSendContent != null)
                {
                    warningMessageRuleDTO.DalrevikSendContent.MessageType = enumService.getEnumItem("946");
                }
                else
                {
                    throw new BusinessException("发工作圈内容不允许为空！");
                }
            }
        }

        protected override void GetMessageContent()
        {
            base.GetMessageContent();
            // Same fallback again for the message content, also failing with a literal error text
            // when no template exists for the object's code.
            if (warningMessageRuleDTO.MessageContent == null)
            {
                ISMSTemplate searchSMSTemplateService = ServiceFactory.getService<ISMSTemplate>();
                warningMessageRuleDTO.MessageContent = searchSMSTemplateService.FindDtoByObject(warningMessageRuleDTO.MessageObject.Code);
                if (warningMessageRuleDTO.MessageContent != null)
                {
                    warningMessageRuleDTO.MessageContent.MessageType = enumService.getEnumItem("946");
                }
                else
                {
                    throw new BusinessException("发内部消息内容不允许为空！");
                }
            }
        }
        public override void SetDTOMsgTemplate(string MsgTemplate)
        {
            // An ID of -1 skips the check entirely.
            int id = HttpGetter.GetInt("ID");
            if (id != -1)
            {
                // Session key built as UserID$DataSource$ID$Action. For example, user 7, source
                // db1, rule 15 and Action edit give 7$db1$15$edit.
                string tpAction = _UserInfo.UserID + "$" + _UserInfo.DataSource + "$" + id.ToString() + "$" + CurPage.Request.QueryString["Action"];
                WarningMessageRuleDTO dto = (WarningMessageRuleDTO)InvokeMethod("FindById", new object[1] { id.ToString() });
                // When the session holds a message-object ID that differs from the one stored on
                // the rule, the field named by MsgTemplate on the current DTO is set to null.
                // Nothing happens if the session entry or the stored object is missing.
                if (dto != null && dto.MessageObject != null && TPContext.Current.Session[tpAction] != null && TPContext.Current.Session[tpAction].ToString() != dto.MessageObject.Id)
                {
                    warningMessageRuleDTO.SetFieldValue(MsgTemplate, null);
                }
            }
        }
        protected override void LoadAssReceivers()
        {
            // Enum list 236 is filtered down to the four receiver types 928, 932, 934 and 937.
            // Preselection uses the same lower-cased substring test against AssociateReceiver as
            // elsewhere.
            CheckBoxList cb = Ctls[ControlType.AssociateReceiver] as CheckBoxList;
            IList<EnumItem> associateTypeItems = enumService.GetEnumItems("236");
            foreach (EnumItem item in associateTypeItems)
            {
                if (string.Equals(item.Id, "928", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "932", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "934", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "937", StringComparison.OrdinalIgnoreCase))
                {
                    ListItem listItem = new ListItem();
                    listItem.Text = item.Name;
                    listItem.Value = item.Id;
                    if (CurrentDTO != null && CurrentDTO.AssociateReceiver != null && CurrentDTO.AssociateReceiver.ToLower().Contains(item.Id.ToLower()))
                    {
                        listItem.Selected = true;
                    }
                    cb.Items.Add(listItem);

                }
            }
        }
        private void LoadMessageObjectDate()
        {
            RefComboBox customMo = Ctls[ControlType.MessageObject] as RefComboBox;
            if (customMo == null)
            {
                return;
            }

            // An already-filled combo is left untouched, so the list and selection are not
            // rebuilt.
            if (customMo.EnumItems != null && customMo.EnumItems.Count > 0)
            {
                return;
            }

            List<EnumItem> lstItem = new List<EnumItem>(); ;

            // The empty list is attached to the combo before the loops below add to it.
            customMo.EnumItems = lstItem;

            IAccountOptionService searchService = ServiceFactory.getService<IAccountOptionService>();
            // Selects account options of type 3 that are boolean, visible, enabled and set to 1.
            string wheresql = " optiontype=3 and type='bool' and isvisible=1 and value=1 and isenable=1";
            IList<AccInformationDTO> lstAccInfo = searchService.GetAccountInfoList(wheresql);
            EnumItem firstItem = null;
            // Walks list 244 in order and tests each enum item against every selected option. An
            // item is added once for each option that qualifies it.
            foreach (EnumItem item in enumService.GetEnumItems("244"))
            {
                foreach (AccInformationDTO accInfo in lstAccInfo)
                {
                    // Direct match: an option whose name equals the item's code, compared
                    // case-insensitively.
                    if (accInfo.Name.Equals(item.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        // When a DTO is present, its MessageObject must be non-null. A match
                        // selects this item in the combo.
                        if (warningMessageRuleDTO != null && string.Equals(warningMessageRuleDTO.MessageObject.Id, item.Id, StringComparison.OrdinalIgnoreCase))
                        {
                            customMo.Value = item.Id;
                            customMo.Text = item.Name;
                        }
                        lstItem.Add(item);
                        // firstItem is the earliest qualifying item in list 244 order; it serves
                        // as the default below.
                        if (firstItem == null)
                        {
                            firstItem = item;
                        }
                    }
                    else if (accInfo.Name.Equals("UseHLStockWarning", StringComparison.OrdinalIgnoreCase))
                    {
                        // An enabled UseHLStockWarning option also qualifies the
                        // UseOutOfStockWarning and UseShortOfStockWarning items.
                        if (item.Code.Equals("UseOutOfStockWarning", StringComparison.OrdinalIgnoreCase)
                            || item.Code.Equals("UseShortOfStockWarning", StringComparison.OrdinalIgnoreCase))
                        {
                            if (warningMessageRuleDTO != null && string.Equals(warningMessageRuleDTO.MessageObject.Id, item.Id, StringComparison.OrdinalIgnoreCase))
                            {
                                customMo.Value = item.Id;
                                customMo.Text = item.Name;
                            }
                            lstItem.Add(item);
                            if (firstItem == null)
                            {
                                firstItem = item;
                            }
                        }
                    }   
                } 
            }
            // Defaults to the first qualifying item when the rule's object was not among them. If
            // nothing qualified, the combo stays empty.
            if (firstItem != null && string.IsNullOrEmpty(customMo.Value))
            {
                customMo.Value = firstItem.Id;
                customMo.Text = firstItem.Name;
            }
            customMo.EnumName = "WarningMessageObject";
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles single quotes so the value stays inside a quoted literal; null is returned
            // as null and concatenates as empty.
            return value == null ? null : value.Replace("'", "''");
        }

        [AjaxMethod]
        public Dictionary<string,string> GetAccReceiversByMessageObject(string msgObjecId)
        {
            IMessageAssociateInfo associateService = ServiceFactory.getService<IMessageAssociateInfo>();
            // Finds the in-use associate types for the message object with the given enum ID,
            // restricted to the four receiver types.
            string whereOql = "messageObject in(select code from eap_enumItem where id='" + EscapeSqlValue(msgObjecId) + "') and associatetype in('928','932','934','937')";
            whereOql += " and isuse=1 ";
            UFTable associateTypeTable = associateService.FindTable(whereOql);
            List<string> lstAssociateType = new List<string>();
            // Types are lower-cased so the membership test below ignores case.
            for (int i = 0; i < associateTypeTable.Count; i++)
            {
                lstAssociateType.Add(associateTypeTable.DataTable.Rows[i]["associatetype"].ToString().ToLower());
            }

            EnumItem[] items = enumService.GetEnumItems("236");
            Dictionary<string, string> dicAccReceivers = new Dictionary<string, string>();
            for (int i = 0; i < items.Length; i++)
            {
                // Returns item name to enum ID for each type found in use. A repeated name
                // overwrites the earlier entry.
                if (lstAssociateType.Contains(items[i].Id.ToLower()))
                {
                    dicAccReceivers[items[i].Name] = items[i].Id;
                }
            }
            return dicAccReceivers;
        }

        [AjaxMethod]
        public Dictionary<string, string> GetAccReceiversByMsgObjId(string msgObjecId)
        {
            List<string> lstAssociateType = new List<string>();
            // A blank ID skips the query, so each of the four types is reported as "0".
            if (!string.IsNullOrWhiteSpace(msgObjecId))
            {
                IMessageAssociateInfo associateService = ServiceFactory.getService<IMessageAssociateInfo>();
                string whereOql = "messageObject in(select code from eap_enumItem where id='" + EscapeSqlValue(msgObjecId) + "') and associatetype in('928','932','934','937')";
                whereOql += " and isuse=1 ";
                UFTable associateTypeTable = associateService.FindTable(whereOql);

                for (int i = 0; i < associateTypeTable.Count; i++)
                {
                    lstAssociateType.Add(associateTypeTable.DataTable.Rows[i]["associatetype"].ToString().ToLower());
                }
            }

            Dictionary<string, string> dicAccReceivers = new Dictionary<string, string>();
            IList<EnumItem> associateTypeItems = enumService.GetEnumItems("236");
            foreach (EnumItem item in associateTypeItems)
            {
                // Unlike GetAccReceiversByMessageObject, every one of the four types is returned,
                // with a flag instead of its ID.
                if (string.Equals(item.Id, "928", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "932", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "934", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "937", StringComparison.OrdinalIgnoreCase))
                {
                    if (lstAssociateType.Contains(item.Id.ToLower()))
                    {
                        // "1" means the type is in use for the object and "0" means it is not. Add
                        // throws if two items share a name.
                        dicAccReceivers.Add(item.Name, "1");
                    }
                    else
                    {
                        dicAccReceivers.Add(item.Name, "0");
                    }
                }
            }
            return dicAccReceivers;
        }
    }
}
