/*
 * Describes a message center page as read-only properties for its controls, so other code can
 * reach its combo boxes, text boxes, check boxes, buttons and containers through one interface.
 */
using Ufida.T.EAP.WebControls;
using Lanmeria.EAP.TSystem.Web.UI.HtmlControls;
using Lanmeria.EAP.TSystem.Web.UI.WebControls;

namespace Ufida.T.SM.UIP
{
	public interface IMessageCenterControl
	{
		RefComboBox MessageTypeControl { get; }

		/// <summary>
		/// A string, not a control like the other members.
		/// </summary>
		string MessageTypeEnum { get; }

		RefComboBox MessageObjectControl { get; }

		HtmlGenericControl GridContainer { get; }

		HtmlGenericControl AccReceiversContainer { get; }

		HtmlInputButton SetSMSTemplateControl { get; }

		HtmlInputButton SearchOptionControl { get; }

		HtmlInputButton SendTimeControl { get; }

		CheckBoxList AccReceiversControl { get; }

		RefComboBox PriorityControl { get; }

		TextBox TxtMessageCode { get; }

		TextBox TxtMessageName { get; }

		CheckBox ChkSMS { get; }

		/// <summary>
		/// An HTML input checkbox, unlike the CheckBox controls beside it.
		/// </summary>
		HtmlInputCheckBox ChkControlSendNum { get; }

		TextBox TxtSendNum { get; }

		CheckBox ChkMail { get; }

		CheckBox ChkInterMessage { get; }

		RefComboBox RcbPriority { get; }

		Button BtnOK { get; }
	}
}
