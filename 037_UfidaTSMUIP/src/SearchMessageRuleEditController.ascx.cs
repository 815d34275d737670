/*
 * Card editor for search message rules. InitDate copies the SMS template, send-time and priority
 * ids from the loaded rule into fields, checking each for null. InitControlData then fills the
 * message-object dropdown from enum "246", skipping user-defined items. It selects the rule's
 * current value, or the first remaining item when nothing matches.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;

using System;
using System.Collections.Generic;
using Lanmeria.TP.SM.UIP;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using AjaxPro;
using Ufida.T.UIP.SM.MessageCenter;

namespace Ufida.T.SM.UIP
{
    public class SearchMessageRuleEditController : MessageCenterCardTemplate<ISearchMessageRule, SearchMessageRuleDTO>
    {
        /// <summary>
        /// 枚举服务类
        /// </summary>
        private IEnumService enumService = ServiceFactory.getService<IEnumService>();

        private string idMessageType = string.Empty;

        /// <summary>
        /// 短信模版ID
        /// </summary>
        private string idSMSTemplate;

        /// <summary>
        /// 发送时间ID
        /// </summary>
        private string idSendTime;

        protected override string MenuCode
        {
            get { return "SYS2515"; }
        }

        public string IdSMSTemplate
        {
            get { return this.idSMSTemplate; }
            set { this.idSMSTemplate = value; }
        }

        public string IdSendTime
        {
            get { return this.idSendTime; }
            set { this.idSendTime = value; }
        }

        protected override void InitDate()
        {
            base.InitDate();
            if (this.CurrentDTO != null)
            {
                // These ids are optional on the rule, so each is copied only when set.
                if (this.CurrentDTO.IdsMSTemplate != null)
                {
                    this.idSMSTemplate = this.CurrentDTO.IdsMSTemplate.ToString();
                }
                this.idMessageType = this.CurrentDTO.MessageType.Id;
                if (this.CurrentDTO.Priority != null)
                {
                    this.IdPriority = this.CurrentDTO.Priority.Id;
                }
               
                if (this.CurrentDTO.IdsendTimeRule != null)
                {
                    this.idSendTime = this.CurrentDTO.IdsendTimeRule.ToString();
                }
            }
           
           
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AjaxPro.Utility.RegisterTypeForAjax(typeof(CardHelper));
        }

        protected override void InitControlData()
        {
            base.InitControlData();

            // 通知对象
            this.InitMessageObjectDate();
        }

        private void InitMessageObjectDate()
        {
            // Returns early when the control is absent or already has items, so a list filled
            // earlier is not rebuilt.
            if (this.MessageObjectControl == null)
            {
                return;
            }

            if (this.MessageObjectControl.EnumItems != null
                && this.MessageObjectControl.EnumItems.Count > 0)
            {
                return;
            }

            // 更新后的意见来源
            EnumItem[] items = this.enumService.GetEnumItems("246", 0);
            List<EnumItem> enumItems = new List<EnumItem>();
            EnumItem firstItem = null;
            foreach (EnumItem item in items)
            {
                // 将用户自定义的枚举过滤 
                if (item.CustomUse)
                {
                    continue;
                }

                // The item whose id matches the rule's message object, compared without case,
                // becomes the selected value.
                if (this.CurrentDTO != null
                    && string.Equals(item.Id, this.CurrentDTO.MessageObject.Id,
                        StringComparison.OrdinalIgnoreCase))
                {
                    this.MessageObjectControl.Value = item.Id;
                    this.MessageObjectControl.Text = item.Name;
                }

                enumItems.Add(item);

                // 保存第一项作为默认值
                if (firstItem == null)
                {
                    firstItem = item;
                }
            }

            this.MessageObjectControl.EnumItems = enumItems;
            this.MessageObjectControl.EnumName = "SearchMessageType";

            // The fallback applies only when nothing was selected, e.g. a new rule with no
            // CurrentDTO. If every item was custom, the control is left without a value.
            if (firstItem != null
                && string.IsNullOrEmpty(this.MessageObjectControl.Value))
            {
                this.MessageObjectControl.Value = firstItem.Id;
                this.MessageObjectControl.Text = firstItem.Name;
            }
        }
    }
}
