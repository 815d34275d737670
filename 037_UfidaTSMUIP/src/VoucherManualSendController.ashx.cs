/*
 * Drives the manual-send card for a voucher type's message rule. The voucher type comes from the
 * menuCode query value, and the rule comes from IsWF and RuleID. InitDate resolves the voucher
 * type, loads the rule when it can, and copies its ids into the base card's properties. On first
 * load, InitControlData lists the associate-receiver choices. Each choice is enabled only if an
 * in-use association of that type exists for the voucher type, and is pre-selected from the rule's
 * AssociateReceiver text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Lanmeria.EAP.TSystem.Enum;
using Lanmeria.EAP.TSystem.Web;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.Samples.UIP.MessageCenter;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.DTO;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.UIP.SM.MessageCenter;
using Ufida.T.UIP.SM.MessageCenterCardTemplate;

namespace Ufida.T.SM.UIP
{
	public class VoucherManualSendController : MessageCenterCardTemplate<
		IVoucherMessageRule,
		VoucherMessageRuleDTO>
	{
		private string idSMSTemplate;
		private string idMessageContent;
		private string idDalrevikSendContent;
		private string idMessageObject;
		/// <summary>
		/// Filled only by FindByCode inside SetData, GetCurrentDTOByRuleID or GetCurrentDTO. It
		/// stays null when menuCode is blank or the lookup fails.
		/// </summary>
		private VoucherTypeDTO voucherTypeDTO;
		protected UserInfo userInfo;

		public string YKJTenantId { get; set; }


		public string IdSMSTemplate
		{
			get { return this.idSMSTemplate; }
			set { this.idSMSTemplate = value; }
			}
		public string IdMessageContent
		{
			get { return this.idMessageContent; }
			set { this.idMessageContent = value; }
			}
		public string IdDalrevikSendContent
		{
			get { return this.idDalrevikSendContent; }
			set { this.idDalrevikSendContent = value; }
			}
		public string IdMessageObject
		{
			get { return this.idMessageObject; }
			set { this.idMessageObject = value; }
			}

		protected override string MenuCode
		{
			get
			{
				// Null when the query string has no menuCode.
				return Request.QueryString["menuCode"];
			}
			}

		protected VoucherTypeDTO CurrentVoucherTypeDTO
		{
			get { return this.voucherTypeDTO; }
			set { this.voucherTypeDTO = value; }
			}

		protected override void InitDate()
		{
			// IsWF "1" with a RuleID loads that rule. IsWF "1" without a RuleID only resolves the
			// voucher type and leaves CurrentDTO as it was. IsWF absent, with a menuCode, loads
			// the user's single rule. Any other IsWF value loads nothing.
			if (Request.QueryString["IsWF"] == "1")
			{
				if (Request.QueryString["RuleID"] != null)
				{
					CurrentDTO = this.GetCurrentDTOByRuleID(this.MenuCode, Request.QueryString["RuleID"]);
				}
				else
				{
					SetData(MenuCode);
				}
			}
			else if (Request.QueryString["IsWF"] == null && (!string.IsNullOrEmpty(MenuCode)))
			{
				CurrentDTO = GetCurrentDTO(MenuCode);
			}
			if (CurrentDTO != null)
			{
				// The template id is copied only when the rule has one; otherwise idSMSTemplate
				// keeps its prior value.
				if (CurrentDTO.IdsMSTemplate != null)
				{
					idSMSTemplate = CurrentDTO.IdsMSTemplate.ToString();
				}
				IdMessageType = CurrentDTO.MessageType.Id;
				IdMessageRule = CurrentDTO.ID.ToString();
				// Priority is taken from the rule only when internal messaging is switched on for
				// it.
				if (CurrentDTO.InternalMessage == true)
				{
					IdPriority = CurrentDTO.Priority.Id;
				}
			}
		}

		protected override void RegisterEvent()
		{
			AjaxPro.Utility.RegisterTypeForAjax(typeof(CardHelper));
		}

		protected override void InitControlData()
		{
			base.InitControlData();
			// The receiver list is built on the first request only, so selections survive
			// postbacks.
			if (!IsPostBack)
			{
				InitAccRecievers();
			}
		}


		private void InitAccRecievers()
		{
			bool isMall = false;

			var accountParams = ServiceFactory.getService<IAccountOptionService>().GetAccountInfo("SM", "Member");
			// Account option SM/Member with value "1" allows item 1512 to be listed further down.
			if (accountParams != null && accountParams.Value.Equals("1"))
			{
				isMall = true;
			}

			IEnumService enumService = ServiceFactory.getService<IEnumService>();
			//根据现阶段的关联情况来决定，是否启用关联功能
			UFTable ufTable = new UFTable();
			if (voucherTypeDTO != null)
			{
				IMessageAssociateInfo messageAssociateInfo = ServiceFactory.getService<IMessageAssociateInfo>();
				// Only in-use associations of the listed types for this voucher type are fetched.
				// Type 1515 is added only when the message type is 1514, matching the check in the
				// enum loop below.
				var filter = "messageObject='" + voucherTypeDTO.ID + "' and associatetype in('928','932','934','937','939','1512')";
				if (String.Equals(IdMessageType, "1514",StringComparison.OrdinalIgnoreCase))
				{
					filter = "messageObject='" + voucherTypeDTO.ID + "' and associatetype in('928','932','934','937','939','1512','1515')";
				}
				filter=filter+" and isuse=1 ";
				ufTable = messageAssociateInfo.FindTable(filter);
			}
			else
			{
				// With no voucher type, an empty table is used, so every listed item ends up
				// disabled.
				ufTable.DataTable = new System.Data.DataTable();
			}
			var list = new List<string>();
			// Association types are lower-cased so the Contains check below can match enum ids
			// regardless of case.
			for (int i = 0; i < ufTable.Count; i++)
			{
				list.Add(ufTable.DataTable.Rows[i]["associatetype"].ToString().ToLower());
			}
			// Only the enum items named in the condition are offered. Others from enum "236" are
			// skipped, and 1515 is offered only for message type 1514.
			foreach (var item in enumService.GetEnumItems("236"))
			{
				//处理销售模块下的“预约客户”和“商城会员的账号”不显示其他接收对象
				if (string.Compare(item.Id, "928", true) == 0
					|| string.Compare(item.Id, "932", true) == 0
					|| string.Compare(item.Id, "934", true) == 0
					|| string.Compare(item.Id, "937", true) == 0
					|| string.Compare(item.Id, "939", true) == 0
					|| string.Compare(item.Id, "1512", true) == 0
					|| (string.Compare(IdMessageType, "1514", true) == 0 && string.Compare(item.Id, "1515", true) == 0))
				{
					ListItem listItem = new ListItem();
					listItem.Text = item.Name;
					listItem.Value = item.Id;
					// An item is disabled when no association of its type exists. Otherwise it is
					// checked when the rule's AssociateReceiver text contains its id, compared
					// case-insensitively as a substring. Example: AssociateReceiver "928,932"
					// checks 928 and 932.
					if (!list.Contains(item.Id.ToLower()))
					{
						listItem.Enabled = false;//同卡片配置，{类型}没有数据则无法勾选
					}
					else if (this.CurrentDTO != null
						&& this.CurrentDTO.AssociateReceiver != null
						&& this.CurrentDTO.AssociateReceiver.ToLower().Contains(item.Id.ToLower()))
					{
						listItem.Selected = true;
					}
					// Item 1512 is left out of the control unless the member option was "1"; every
					// other offered item is added.
					if (!(string.Compare(item.Id, "1512", true) == 0 && isMall == false))
					{
						this.AccReceiversControl.Items.Add(listItem);
					}
				}
			}
		}

		/// <summary>
		/// Resolves the voucher type and sets the message object id and print template name without
		/// loading a rule. Throws SessionException when the user is not logged in.
		/// </summary>
		private void SetData(string menuCode)
		{
			this.voucherTypeDTO = this.FindByCode(menuCode);
			if (this.voucherTypeDTO != null)
			{
				ServiceFactory.getService<IMessageProxy>();
				this.IdMessageObject = this.voucherTypeDTO.ID.ToString();
				printTemplateName = this.voucherTypeDTO.VoucherName;
				this.userInfo = TPContext.Current.User as UserInfo;
				if (!this.userInfo.IsLogin)
					throw new SessionException();
			}
		}

		private VoucherMessageRuleDTO GetCurrentDTOByRuleID(string menuCode, string ruleID)
		{
			this.voucherTypeDTO = this.FindByCode(menuCode);
			if (this.voucherTypeDTO != null)
			{
				IVoucherMessageRule ivoucherMessageRule = ServiceFactory.getService<IVoucherMessageRule>();
				this.IdMessageObject = this.voucherTypeDTO.ID.ToString();
				printTemplateName = this.voucherTypeDTO.VoucherName;
				this.userInfo = TPContext.Current.User as UserInfo;
				if (!this.userInfo.IsLogin)
					throw new SessionException();
				// With a voucher type found, the rule is looked up by its id; a blank menuCode or
				// a failed type lookup returns null.
				if (ruleID != null)
				{
					return ivoucherMessageRule.FindById(ruleID);
				}
			}
			return null;
		}

		private VoucherMessageRuleDTO GetCurrentDTO(string menuCode)
		{
			this.voucherTypeDTO = this.FindByCode(menuCode);
			if (this.voucherTypeDTO != null)
			{
				IVoucherMessageRule ivoucherMessageRule = ServiceFactory.getService<IVoucherMessageRule>();
				this.IdMessageObject = this.voucherTypeDTO.ID.ToString();
				printTemplateName = this.voucherTypeDTO.VoucherName;
				this.userInfo = TPContext.Current.User as UserInfo;
				if (!this.userInfo.IsLogin)
					throw new SessionException();
				// Looks for category 948 rules for this voucher type and the current user. A rule
				// is returned only when exactly one matches; zero or several give null.
				IList<VoucherMessageRuleDTO> list = ivoucherMessageRule.FindList(string.Format(" VoucherMessageRuleDTO.idmessageObject='{0}' and VoucherMessageRuleDTO.iduser='{1}' and VoucherMessageRuleDTO.Category='948'", this.voucherTypeDTO.ID.ToString(), this.userInfo.UserID));
				if (list.Count == 1)
				{
					return list[0];
				}
			}
			return null;
		}

		private VoucherTypeDTO FindByCode(string menuCode)
		{
			// Blank or whitespace codes return null without calling the service.
			if (string.IsNullOrWhiteSpace(menuCode))
			{
				return null;
			}
			VoucherTypeDTO voucherTypeDTO = null;
			try
			{
				voucherTypeDTO = ServiceFactory.getService<IVoucherTypeService>().FindByCode(menuCode);
			}
			catch { }
			return voucherTypeDTO;
		}

		/// <summary>
		/// Set to the voucher name by each lookup that finds a voucher type; it stays empty
		/// otherwise.
		/// </summary>
		protected string printTemplateName = string.Empty;
	}

}
