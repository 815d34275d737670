/*
 * Card controller for editing a warning message rule, registered under menu code SYS2510. After
 * the base class loads CurrentDTO, InitDate copies the rule's SMS template, send-time and priority
 * ids into string properties. On the first request, InitControlData fills two controls: the
 * message-object drop-down, limited to warning types whose account option is switched on, and a
 * receiver list of four fixed entries, preselected from the rule's AssociateReceiver. Postbacks
 * skip both fills, so the controls keep their posted state.
 */
namespace Ufida.T.SM.UIP
{
    using System;
    using System.Collections.Generic;
    using Lanmeria.EAP.TSystem.Web.UI.WebControls;
    using Ufida.T.BAP.Web.Base;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Consts;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.DTO.Common;
    using Ufida.T.EAP.Interface;
    using Ufida.T.EAP.QueryExt.DTO;
    using Ufida.T.EAP.SqlBuilder;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.SM.AccountOption.Interface;
    using Ufida.T.SM.MessageCenter.DTO;
    using Ufida.T.UIP.SM.MessageCenter;

    /// <summary>
    /// Summary description for WarningMessageRuleEdit.
    /// </summary>
    public class WarningMessageRuleEditController : MessageCenterCardTemplate<Ufida.T.SM.MessageCenter.Interface.IWarningMessageRule, WarningMessageRuleDTO>
    {
        /// <summary>
        /// Gets 菜单注册标识.
        /// </summary>
        protected override string MenuCode
        {
            get { return "SYS2510"; }
        }

        /// <summary>
        /// This field and idSendTime hold the rule's SMS template and send-time rule ids as
        /// strings; a null id in the DTO leaves them unset.
        /// </summary>
        private string idSMSTemplate;
        public string IdSMSTemplate
        {
            get { return this.idSMSTemplate; }
            set
            {
                this.idSMSTemplate = value;
            }
        }

        private string idSendTime;
        public string IdSendTime
        {
            get { return this.idSendTime; }
            set
            {
                this.idSendTime = value;
            }
        }

        /// <summary>
        /// Created with the controller and used for both enum lookups below.
        /// </summary>
        private IEnumService enumService = ServiceFactory.getService<IEnumService>();

        protected override void InitDate()
        {
            base.InitDate();
            if (this.CurrentDTO != null)
            {
                if (this.CurrentDTO.IdsMSTemplate != null)
                {
                    this.idSMSTemplate = this.CurrentDTO.IdsMSTemplate.ToString();
                }
                // Priority is read only for rules that send an internal message; otherwise
                // IdPriority keeps whatever the base class set.
                if (this.CurrentDTO.InternalMessage)
                {
                    IdPriority = this.CurrentDTO.Priority.Id;
                }

                if (this.CurrentDTO.IdsendTimeRule != null)
                {
                    this.idSendTime = this.CurrentDTO.IdsendTimeRule.ToString();
                }
            }
        }

        /// <summary>
        /// 注册UI事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Registers CardHelper with AjaxPro so that client script can call its methods.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(CardHelper));
        }

        /// <summary>
        /// 初始化控件数据
        /// </summary>
        protected override void InitControlData()
        {
            base.InitControlData();

            if (!IsPostBack)
            {
                InitMessageObjectDate();
                InitAccRecievers();
            }
        }

        /// <summary>
        /// Fills MessageObjectControl once, and returns early if the control is absent or already
        /// has items. The empty list is assigned before the loops, and later Add calls go into that
        /// same list instance. An item of enum 244 is kept when an enabled account option has the
        /// same name as its code, ignoring case. The out-of-stock and short-of-stock items are also
        /// kept when the option UseHLStockWarning is on.
        /// </summary>
        private void InitMessageObjectDate()
        {
            if (this.MessageObjectControl == null)
            {
                return;
            }

            if (this.MessageObjectControl.EnumItems != null && this.MessageObjectControl.EnumItems.Count > 0)
            {
                return;
            }

            //本次满足要求的选项
            List<EnumItem> listSelectItems = new List<EnumItem>();

            //设置枚举值列表
            this.MessageObjectControl.EnumItems = listSelectItems;

            //本次可选项
            IAccountOptionService service = ServiceFactory.getService<IAccountOptionService>();
            string filter = " optiontype=3 and type='bool' and isvisible=1 and value=1 and isenable=1";
            IList<AccInformationDTO> list = service.GetAccountInfoList(filter);

            EnumItem defItem = null;
            foreach (EnumItem enumItem in this.enumService.GetEnumItems("244", 0))
            {
                foreach (AccInformationDTO item in list)
                {
                    if (item.Name.Equals(enumItem.Code, StringComparison.OrdinalIgnoreCase))
                    {
                        // The rule's own message object becomes the shown value when it is among
                        // the kept items.
                        if (this.CurrentDTO != null && string.Equals(this.CurrentDTO.MessageObject.Id, enumItem.Id, StringComparison.OrdinalIgnoreCase))
                        {
                            this.MessageObjectControl.Value = enumItem.Id;
                            this.MessageObjectControl.Text = enumItem.Name;
                        }
                        listSelectItems.Add(enumItem);
                        // The first kept item is remembered as the fallback selection.
                        if (defItem == null)
                        {
                            defItem = enumItem;
                        }

                    }
                    else if (item.Name.Equals("UseHLStockWarning", StringComparison.OrdinalIgnoreCase))
                    {
                        if (enumItem.Code.Equals("UseOutOfStockWarning", StringComparison.OrdinalIgnoreCase) || enumItem.Code.Equals("UseShortOfStockWarning", StringComparison.OrdinalIgnoreCase))
                        {
                            if (this.CurrentDTO != null && string.Equals(this.CurrentDTO.MessageObject.Id, enumItem.Id, StringComparison.OrdinalIgnoreCase))
                            {
                                this.MessageObjectControl.Value = enumItem.Id;
                                this.MessageObjectControl.Text = enumItem.Name;
                            }
                            listSelectItems.Add(enumItem);
                            if (defItem == null)
                            {
                                defItem = enumItem;
                            }
                        }
                    }
                }
            }

            // The fallback applies only if nothing set Value, that is, when there is no current
            // DTO or the rule's message object was not kept.
            if (defItem != null && string.IsNullOrEmpty(this.MessageObjectControl.Value))
            {
                this.MessageObjectControl.Value = defItem.Id;
                this.MessageObjectControl.Text = defItem.Name;
            }
            this.MessageObjectControl.EnumName = "WarningMessageObject";
        }

        //任务号：9721 【消息通知】产生预警信息后，需要通知的对象应增加【微信公众号】选项
        private void InitAccRecievers()
        {
            // Adds only items 928, 932, 934 and 937 of enum 236, in enum order. An item is
            // preselected when its id occurs anywhere in AssociateReceiver, compared in lower case
            // as a substring; for example, "928,937" selects the first and last entries.
            foreach (EnumItem item in this.enumService.GetEnumItems("236", 0))
            {
                if (string.Equals(item.Id, "928", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "932", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "934", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(item.Id, "937", StringComparison.OrdinalIgnoreCase))
                {
                    ListItem it = new ListItem();
                    it.Text = item.Name;
                    it.Value = item.Id;
                    if (this.CurrentDTO != null && this.CurrentDTO.AssociateReceiver != null && this.CurrentDTO.AssociateReceiver.ToLower().Contains(item.Id.ToLower()))
                    {
                        it.Selected = true;
                    }
                    this.AccReceiversControl.Items.Add(it);
                }
            }
        }
    }
}
