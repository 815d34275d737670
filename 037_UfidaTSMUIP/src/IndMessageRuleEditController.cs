/*
 * Prepares the edit card for individual message rules under menu code SYS2520. On the first
 * request, InitDate copies IDs from the loaded DTO into fields. InitControlData then fills the
 * message-object combo from enum list 242 and the associated-receiver checklist from enum list
 * 249, preselecting entries that match the DTO. On a postback both the base control setup and
 * these lists are skipped. CardHelper is registered with AjaxPro so client script on the card can
 * call it.
 */
using AjaxPro;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Ufida.T.BAP.Web;
using Ufida.T.EAP.Web.Services;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Lanmeria.EAP.TSystem.Web.UI;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Interface.Enum;
using Ufida.T.SM.MessageCenter.Service;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.Login.DTO;

namespace Ufida.T.SM.UIP
{
    public class IndMessageRuleEditController : MessageCenterCardTemplate<IIndMessageRule, IndMessageRuleDTO>
    {
        private IEnumService enumService = ServiceFactory.getService<IEnumService>();
        private string idMessageType = string.Empty;
        /// <summary>
        /// Send-time rule ID as text. It stays empty when the DTO has no send-time rule and is
        /// exposed through IdSendTime.
        /// </summary>
        private string idSendTime = string.Empty;
        protected override string MenuCode
        {
            get
            {
                return "SYS2520";
            }
        }

        public string IdSendTime
        {
            get
            {
                return idSendTime;
            }
            set
            {
                idSendTime = value;
            }
        }

        protected override void InitDate()
        {
            base.InitDate();
            if (!IsPostBack)
            {
                if (CurrentDTO != null)
                {
                    idMessageType = CurrentDTO.MessageType.Id;
                    // Priority is copied only for internal messages; for other kinds IdPriority
                    // keeps whatever the base set.
                    if (CurrentDTO.InternalMessage)
                    {
                        IdPriority = CurrentDTO.Priority.Id;
                    }
                    if (CurrentDTO.IdsendTimeRule != null)
                    {
                        idSendTime = CurrentDTO.IdsendTimeRule.ToString();
                    }
                }
            }
        }
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AjaxPro.Utility.RegisterTypeForAjax(typeof(Ufida.T.UIP.SM.MessageCenter.CardHelper));
        }

        protected override void InitControlData()
        {
            // Unlike InitDate, which always runs its base, here base.InitControlData is also
            // skipped on a postback, not just the two extra lists.
            if (!IsPostBack)
            {
                base.InitControlData();
                InitMessageObjectDate();
                InitAccRecievers();
            }
        }
        private void InitMessageObjectDate()
        {
            if (MessageObjectControl == null)
            {
                return;
            }

            // Returns early when the combo already has items, so a repeated call does not rebuild
            // the list or reset the selection.
            if (MessageObjectControl.EnumItems != null && MessageObjectControl.EnumItems.Count > 0)
            {
                return;
            }

            EnumItem[] items = enumService.GetEnumItems("242");
            foreach (EnumItem item in items)
            {
                // When a DTO is present, its MessageObject must be non-null. The IDs are compared
                // case-insensitively.
                if (CurrentDTO != null && string.Equals(CurrentDTO.MessageObject.Id, item.Id, StringComparison.OrdinalIgnoreCase))
                {
                    MessageObjectControl.Value = item.Id;
                    MessageObjectControl.Text = item.Name;
                }
            }
            // Falls back to the first enum item when nothing matched, for example on a new rule
            // where CurrentDTO is null.
            if (items != null && items.Length > 0 && string.IsNullOrEmpty(MessageObjectControl.Value))
            {
                MessageObjectControl.Value = items[0].Id;
                MessageObjectControl.Text = items[0].Name;
            }
            MessageObjectControl.EnumItems = items;
            MessageObjectControl.EnumName = "IndMessageObject";
        }

        private void InitAccRecievers()
        {
            IList<EnumItem> associateTypeItems = enumService.GetEnumItems("249");
            foreach (EnumItem item in associateTypeItems)
            {
                ListItem listItem = new ListItem();
                listItem.Text = item.Name;
                listItem.Value = item.Id;
                // Selection is a substring test on the stored receiver text, lower-cased on both
                // sides. Any item whose ID appears anywhere in that text gets checked.
                if (CurrentDTO != null && CurrentDTO.AssociateReceiver != null && CurrentDTO.AssociateReceiver.ToLower().Contains(item.Id.ToLower()))
                {
                    listItem.Selected = true;
                }
                // Item 1006 is still listed but disabled unless the rule is an internal message.
                // This includes the new-rule case where CurrentDTO is null.
                if (string.Equals(item.Id, "1006", StringComparison.OrdinalIgnoreCase))
                {
                    if (CurrentDTO == null || (CurrentDTO != null && !CurrentDTO.InternalMessage))
                    {
                        listItem.Attributes["disabled"] = "true";
                    }
                }
                AccReceiversControl.Items.Add(listItem);
            }
        }
    }
}
