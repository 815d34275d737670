/*
 * Edits a message rule through the generic MessageViewBase, which receives fixed codes from the
 * overridden type properties. On the first request the hooks fill the controls from CurrentDTO,
 * and on save they copy control values back into it. Init loads the active festival rows into
 * festivalDay and festivalTitle. Those must be filled before ResponseJs passes the title to page
 * script and before GetSendTime builds a month/day send format from the days for message object
 * 972.
 */
using System.Linq;
using System.Text;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;

namespace Ufida.T.SM.UIP
{
    /// <summary>
    /// 个性消息中心编辑界面
    /// </summary>
    public class IndMessageEditView : MessageViewBase<IIndMessageRule, IndMessageRuleDTO>
    {
        /// <summary>
        /// festivalDay joins the festival entries with ';', and GetSendTime reads each entry as a
        /// month-day pair. festivalTitle joins the titles with '、'. Both stay empty when no row
        /// matches.
        /// </summary>
        private string festivalDay = string.Empty, festivalTitle = string.Empty;

        /// <summary>
        /// These fixed codes tell the base class which message type, object enum and rule kind this
        /// view handles.
        /// </summary>
        protected override string MessageType
        {
            get { return "945"; }
        }

        protected override string MessageObject
        {
            get
            {
                return "242";
            }
        }

        protected override string RuleType
        {
            get
            {
                return "945";
            }
        }

        protected override string RuleTypeId
        {
            get
            {
                return "4";
            }

        }


        protected override string Title
        {
            get
            {
                return ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_IndMessageRule");
            }
        }

        /// <summary>
        /// Typed alias for CurrentDTO; it can be null before data has been loaded.
        /// </summary>
        private IndMessageRuleDTO indMessageRuleDTO
        {
            get
            {
                return CurrentDTO;
            }
        }

        /// <summary>
        /// Builds the checkbox list from the items of enum 249. Item 1513 is left out unless the SM
        /// Member account option equals "1". An item is pre-checked when the DTO's
        /// AssociateReceiver text contains its id, ignoring case; for example, "1006,1513" checks
        /// both. Item 1006 is disabled unless a DTO exists with InternalMessage set.
        /// </summary>
        protected override void LoadAssReceivers()
        {
            var assReceivers = (Ctls[ControlType.AssociateReceiver] as Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBoxList);
            var enumItems = this.enumService.GetEnumItems("249", 0);
            this.accountOptionService.AccValidat("Member", false);
            var i = 0;
            foreach (var enumItem in enumItems)
            {
                if (string.Equals(enumItem.Id, "1513", System.StringComparison.OrdinalIgnoreCase)
                    && this.accountOptionService.GetAccountInfo("SM", "Member").Value != "1")
                {
                    continue;
                }
                var item = new Lanmeria.EAP.TSystem.Web.UI.WebControls.ListItem();
                item.Text = enumItem.Name;
                item.Value = enumItem.Id;
                if (this.CurrentDTO != null && this.CurrentDTO.AssociateReceiver != null
                    && this.CurrentDTO.AssociateReceiver.ToLower().Contains(enumItem.Id.ToLower()))
                {
                    item.Selected = true;
                }
                if (string.Equals(enumItem.Id, "1006", System.StringComparison.OrdinalIgnoreCase))
                {
                    if (this.CurrentDTO == null || (this.CurrentDTO != null && !this.CurrentDTO.InternalMessage))
                    {
                        item.Attributes["disabled"] = "true";
                    }
                }
                // i advances only for items actually added, so skipping 1513 leaves no gap in the
                // span ids.
                item.Attributes["id"] = "span_chkAssociateReceiver_" + i;
                i++;
                assReceivers.Items.Add(item);
            }
        }

        /// <summary>
        /// After the base copy, resolves the message object enum from the combo value and trims the
        /// subject. The body is serialized only when its trimmed text is non-empty; otherwise the
        /// DTO keeps whatever Body it already had.
        /// </summary>
        protected override void GetBaseDate()
        {
            base.GetBaseDate();

            indMessageRuleDTO.MessageObject =
                 this.enumService.getEnumItem((Ctls[ControlType.MessageObject] as Ufida.T.EAP.WebControls.RefComboBox).Value);
            indMessageRuleDTO.Subject = (Ctls[ControlType.SendTitle] as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).Text.Trim();
            if (!string.IsNullOrEmpty((Ctls[ControlType.SendBody] as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).Text.Trim()))
            {
                indMessageRuleDTO.Body = Ufida.T.BAP.Base.MessageCenter.SMHelper.SerializeString((Ctls[ControlType.SendBody] as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).Text.Trim());
            }
        }


        protected override void AddJsFile2View()
        {
            base.AddJsFile2View();
            AddJsFile("SM/MessageCenter/Js/Card/IndMessageEditView.js");
        }

        /// <summary>
        /// Prefers a send-time DTO stored in session under the user id. It is cleared after use, so
        /// it applies to one save only. Without one, objects 970 and 972 get a fixed default format
        /// with zero lead days, and any other object gets send-time type 994.
        /// </summary>
        protected override void GetSendTime()
        {
            if (TPContext.Current.Session[this._UserInfo.UserID + "_SendTimeDTO"] != null)
            {

                SendTimeRuleDTO sendTime = (SendTimeRuleDTO)TPContext.Current.Session[this._UserInfo.UserID + "_SendTimeDTO"];
                indMessageRuleDTO.SendTimeRuleDTO = sendTime;
                if (string.Equals(indMessageRuleDTO.MessageObject.Id,
                    "972", System.StringComparison.OrdinalIgnoreCase))
                {
                    // Each entry with exactly one '-' adds its first part to a comma-separated
                    // month list, and its second part becomes the day, so the last entry's day
                    // wins. For example, "1-1;10-1" gives months "1,10" and day "1".
                    var dayMonths = this.festivalDay.Split(';');
                    var Months = new StringBuilder();
                    var dayOfMonth = string.Empty;
                    // Split returns at least one element even for an empty string; an empty entry
                    // has no '-' and is skipped by the length check.
                    if (dayMonths.Length > 0)
                    {
                        foreach (var dayMonth in dayMonths)
                        {
                            var tmp = dayMonth.Split('-');
                            if (tmp.Length == 2)
                            {
                                if (Months.Length > 0)
                                {
                                    Months.Append(",");
                                }
                                Months.Append(tmp[0]);
                                dayOfMonth = tmp[1];
                            }
                        }
                    }
                    indMessageRuleDTO.SendTimeRuleDTO.TimeFormat = this.FormatMonthDay(Months.ToString(), dayOfMonth);
                }
                TPContext.Current.Session[this._UserInfo.UserID + "_SendTimeDTO"] = null;

            }
            else
            {
                indMessageRuleDTO.SendTimeRuleDTO = new SendTimeRuleDTO();
                if (string.Equals(indMessageRuleDTO.MessageObject.Id,
                    "970", System.StringComparison.OrdinalIgnoreCase)
                    || string.Equals(indMessageRuleDTO.MessageObject.Id,
                    "972", System.StringComparison.OrdinalIgnoreCase))
                {

                    indMessageRuleDTO.SendTimeRuleDTO.TimeFormat = "1|1|1|08:00||";
                    indMessageRuleDTO.SendTimeRuleDTO.LeadDays = 0;

                }
                else
                {
                    indMessageRuleDTO.SendTimeRuleDTO.SendTimeType = this.enumService.getEnumItem("994");
                }
            }
        }

        /// <summary>
        /// The festival lookup runs after the base initialization, so festivalDay and festivalTitle
        /// are ready for the later hooks.
        /// </summary>
        protected override void Init()
        {
            base.Init();
            this.InitFestival();


        }
        protected override void AddStyleFile2View()
        {
            base.AddStyleFile2View();
            AddStyleFile("css/IndMessageEditView.css");
        }
        protected override void ResponseJs()
        {
            base.ResponseJs();
            // festivalTitle is placed between single quotes in a script literal, JavaScript-string
            // encoded, so a quote in a title does not change the script.
            this.CurPage.ClientScript.RegisterClientScriptBlock(this.CurPage.GetType(), "mc1", "var festivalTitle ='" + System.Web.HttpUtility.JavaScriptStringEncode(this.festivalTitle) + "'", true);
        }
        /// <summary>
        /// The controls are filled only on the first request; on a postback they keep what the user
        /// entered.
        /// </summary>
        protected override void LoadData()
        {
            base.LoadData();
            if (!CurPage.IsPostBack)
            {
                this.LoadSendContent();
                this.InitReceiversAttachmentId();
                this.LoadMessageObjectDate();
            }
        }

        protected override void SetState()
        {
            base.SetState();
            (Ctls[ControlType.SearchOption] as Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton).Visible = false;
        }

        /// <summary>
        /// Adds the attachment id from the hidden field, trimmed, after the base receiver handling.
        /// </summary>
        protected override void GetReceivers()
        {
            base.GetReceivers();
            indMessageRuleDTO.ReceiversAttachmentId = (Ctls[ControlType.receiversAttachmentsId] as Lanmeria.EAP.TSystem.Web.UI.WebControls.HiddenField).Value.Trim();
        }

        /// <summary>
        /// Returns early when the combo is missing or already has items, so a second call does not
        /// reload it. Otherwise it selects the item matching the DTO's message object. If none
        /// matches, the first item of enum 242 is chosen.
        /// </summary>
        private void LoadMessageObjectDate()
        {
            var messageObject = Ctls[ControlType.MessageObject] as Ufida.T.EAP.WebControls.RefComboBox;
            if (messageObject == null)
            {
                return;
            }
            if (messageObject.EnumItems != null && messageObject.EnumItems.Count > 0)
            {
                return;
            }
            var enumItems = this.enumService.GetEnumItems("242", 0);
            foreach (var enumItem in enumItems)
            {
                if (CurrentDTO != null && string.Equals(CurrentDTO.MessageObject.Id, enumItem.Id, System.StringComparison.OrdinalIgnoreCase))
                {
                    messageObject.Value = enumItem.Id;
                    messageObject.Text = enumItem.Name;
                }
            }
            if (enumItems != null && enumItems.Length > 0 && string.IsNullOrEmpty(messageObject.Value))
            {
                messageObject.Value = enumItems[0].Id;
                messageObject.Text = enumItems[0].Name;
            }
            messageObject.EnumItems = enumItems;
            messageObject.EnumName = "IndMessageObject";
        }

        /// <summary>
        /// Reads the active rows of associate type 930. For example, rows ("1-1", "A") and ("10-1",
        /// "B") produce "1-1;10-1" and "A、B".
        /// </summary>
        private void InitFestival()
        {
            var msginfo = Ufida.T.EAP.Aop.ServiceFactory.getService<IMessageAssociateInfo>();
            var dataTable = msginfo.FindTable("associatefield,associateSelectField", "associatetype='930' and isuse=1 ");
            if (dataTable.Count > 0)
            {
                var sbDay = new StringBuilder(512);
                var sbTitle = new StringBuilder(512);
                foreach (System.Data.DataRow row in dataTable.DataTable.Rows)
                {
                    if (sbDay.Length > 0)
                    {
                        sbDay.Append(";");
                    }
                    sbDay.Append(row["associatefield"]);

                    if (sbTitle.Length > 0)
                    {
                        sbTitle.Append("、");
                    }
                    sbTitle.Append(row["associateSelectField"]);
                }
                festivalDay = sbDay.ToString();
                festivalTitle = sbTitle.ToString();
            }

        }
        /// <summary>
        /// 固定日期发送格式化
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        private string FormatYearMonthDay(string date)
        {
            // For date d and SendTime 08:00, this gives "0|d 08:00".
            return "0|" + date + " " + indMessageRuleDTO.SendTimeRuleDTO.SendTime;
        }
        /// <summary>
        /// 节点日期发送格式化
        /// </summary>
        /// <param name="months"></param>
        /// <param name="day"></param>
        /// <returns></returns>
        private string FormatMonthDay(string months, string day)
        {
            // Builds a pipe-separated string from the tag 5, months, day, two fixed 1 fields, the
            // rule's send time, the current time formatted by TPDateTime, and an empty trailing
            // field. For example, months "1,10" and day "1" give "5|1,10|1|1|1|<send
            // time>|<now>|".
            return "5|" + months + "|" + day + "|1|1|" + indMessageRuleDTO.SendTimeRuleDTO.SendTime + "|" + Ufida.T.EAP.DataStruct.TPDateTime.ToString(System.DateTime.Now) + "|";
        }
        /// <summary>
        /// Copies the attachment id from the DTO. The counter shows the receiver count when
        /// validation returns null, and "0" otherwise. When there is no DTO, the checkbox is
        /// cleared and ReceiversAttachmentId keeps its previous value. The attachment button is
        /// disabled in read-only mode or while the checkbox is unchecked.
        /// </summary>
        private void InitReceiversAttachmentId()
        {
            var chk = Ctls[ControlType.receiversAttachmentsChk] as Lanmeria.EAP.TSystem.Web.UI.WebControls.CheckBox;
            if (chk == null)
            {
                return;
            }
            if (this.indMessageRuleDTO != null)
            {
                this.ReceiversAttachmentId = this.indMessageRuleDTO.ReceiversAttachmentId as string;
                if (ReceiversAttachmentId != null)
                {
                    if (this.ValidateReciversAttachments(ReceiversAttachmentId) == null)
                    {
                        (Ctls[ControlType.lbReceiversAttachmentCounter] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Label).Text = this.GetReceievrsCountsFromAttachments(ReceiversAttachmentId).ToString().Trim();
                    }
                    else
                    {
                        (Ctls[ControlType.lbReceiversAttachmentCounter] as Lanmeria.EAP.TSystem.Web.UI.WebControls.Label).Text = "0";
                    }
                }
                chk.Checked = indMessageRuleDTO.ReceiversAttachment;
            }
            else
            {
                chk.Checked = false;
            }
            (Ctls[ControlType.receiversAttachmentsId] as Lanmeria.EAP.TSystem.Web.UI.WebControls.HiddenField).Value = this.ReceiversAttachmentId;
            if (this.IsReadOnly)
            {
                (Ctls[ControlType.receiversAttachments] as Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton).Disabled = true;
            }
            else
            {
                (Ctls[ControlType.receiversAttachments] as Lanmeria.EAP.TSystem.Web.UI.HtmlControls.HtmlInputButton).Disabled = !chk.Checked;
            }
        }


        /// <summary>
        /// Reverses GetBaseDate: the subject is shown only when non-empty, and the body is
        /// deserialized and trimmed.
        /// </summary>
        private void LoadSendContent()
        {
            if (this.indMessageRuleDTO != null)
            {
                if (!string.IsNullOrEmpty(this.indMessageRuleDTO.Subject))
                {
                    (Ctls[ControlType.SendTitle] as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).Text = this.indMessageRuleDTO.Subject.Trim();
                }
                if (indMessageRuleDTO.Body != null)
                {
                    (Ctls[ControlType.SendBody] as Lanmeria.EAP.TSystem.Web.UI.WebControls.TextBox).Text = Ufida.T.BAP.Base.MessageCenter.SMHelper.DeserializeString(indMessageRuleDTO.Body).Trim();
                }
            }
        }

    }
}
