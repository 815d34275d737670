// Stand-in (037): platform types of Ufida.T.SM.MessageCenter.DTO that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.MessageCenter.DTO
{
    /// <summary>
    /// Personal message rule row; MessageRuleService gives its receivers in SM_MessageReceivers
    /// this rule's ID as IdmessageRule.
    /// </summary>
    [Ufida.T.EAP.Domains.Table("SM_IndMessageRule")]
    public class IndMessageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.EAP.Domains.EnumItem MessageObject { get; set; }
        public dynamic Subject { get; set; }
        public dynamic Body { get; set; }
        /// <summary>
        /// Kept beside IdsendTimeRule, which holds the send-time rule's key while this holds the
        /// object.
        /// </summary>
        public dynamic SendTimeRuleDTO { get; set; }
        public dynamic ReceiversAttachmentId { get; set; }
        public bool ReceiversAttachment { get; set; }
        public dynamic AssociateReceiver { get; set; }
        /// <summary>
        /// InternalMessage, Mail and SMS are independent flags, so a rule may choose any mix of
        /// channels.
        /// </summary>
        public bool InternalMessage { get; set; }
        public bool Mail { get; set; }
        public bool SMS { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem Priority { get; set; }
        public dynamic IdsendTimeRule { get; set; }
    }

    /// <summary>
    /// One receiver of a rule; MessageRuleService finds and deletes these by IdmessageRule together
    /// with MessageType matched against the service's rule-type code.
    /// </summary>
    [Ufida.T.EAP.Domains.Table("SM_MessageReceivers")]
    public class MessageReceiversDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// Filled by MessageReceiversService.FindList only as a shell holding IdpersonDTO when that
        /// ID is present.
        /// </summary>
        public dynamic PersonDTO { get; set; }
        public dynamic Email { get; set; }
        public dynamic Phone { get; set; }
        /// <summary>
        /// Rebuilt by MessageReceiversService.FindList from IduserDTO, with UserAccount as its
        /// Name.
        /// </summary>
        public dynamic UserDTO { get; set; }
        public dynamic IdpersonDTO { get; set; }
        public dynamic PersonCode { get; set; }
        public dynamic PersonName { get; set; }
        public dynamic Department { get; set; }
        public dynamic IduserDTO { get; set; }
        public dynamic UserAccount { get; set; }
        public dynamic UserName { get; set; }
        /// <summary>
        /// MessageRuleService.Create overwrites this with the owning rule's ID before inserting the
        /// receiver.
        /// </summary>
        public dynamic IdmessageRule { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageType { get; set; }
        /// <summary>
        /// Rebuilt from IdMember as a shell carrying only that ID.
        /// </summary>
        public dynamic MemberDTO { get; set; }
        public dynamic IdMember { get; set; }
    }

    /// <summary>
    /// Declares no columns of its own; ReportManualSendService stores it through MessageRuleService
    /// like the other rule kinds.
    /// </summary>
    [Ufida.T.EAP.Domains.Table("SM_ReportManualSendRule")]
    public class ReportManualSendRuleDTO : Ufida.T.EAP.Domains.DTO
    {
    }

    /// <summary>A Web API answer: its data, and what came of the call (SUCCESS unless SetCodeType says otherwise).</summary>
    public class ResultBase
    {
        /// <summary>
        /// Payload of any shape; SetCodeType leaves it untouched.
        /// </summary>
        public dynamic Data { get; set; }
        public Ufida.T.EAP.Aop.ResultCode Code { get; set; }
        public Ufida.T.EAP.Aop.MsgType MsgType { get; set; }
        public string Msg { get; set; }
        /// <summary>
        /// Sets code, message type and message together, so a caller never leaves them out of step.
        /// </summary>
        public void SetCodeType(Ufida.T.EAP.Aop.ResultCode code, Ufida.T.EAP.Aop.MsgType msgType, string msg) { Code = code; MsgType = msgType; Msg = msg; }
    }

    /// <summary>
    /// Search message rule row; SearchMessageRuleService stores it through MessageRuleService.
    /// </summary>
    [Ufida.T.EAP.Domains.Table("SM_SearchMessageRule")]
    public class SearchMessageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic IdsMSTemplate { get; set; }
        public dynamic SMSTemplateDTO { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageObject { get; set; }
        public bool Dalrevik { get; set; }
        public bool InternalMessage { get; set; }
        public bool Mail { get; set; }
        public bool SMS { get; set; }
        public dynamic SendTimeRuleDTO { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem Priority { get; set; }
        public dynamic IdsendTimeRule { get; set; }
        public dynamic SearchPlanID { get; set; }
    }

    /// <summary>
    /// Has no Table attribute, unlike the rule DTOs beside it.
    /// </summary>
    public class SendTimeRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic SendTimeType { get; set; }
        public dynamic TimeFormat { get; set; }
        public dynamic SendTime { get; set; }
        public dynamic PerXDays { get; set; }
        public dynamic LeadDays { get; set; }
    }

    /// <summary>
    /// Warning message rule row, stored and given receivers through MessageRuleService by
    /// WarningMessageRuleService.
    /// </summary>
    [Ufida.T.EAP.Domains.Table("SM_WarningMessageRule")]
    public class WarningMessageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public dynamic IdsMSTemplate { get; set; }
        public dynamic IdDalrevikSendContent { get; set; }
        public dynamic SMSTemplateDTO { get; set; }
        public dynamic DalrevikSendContent { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageObject { get; set; }
        public dynamic MessageContent { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MessageType { get; set; }
        public dynamic AssociateReceiver { get; set; }
        public bool InternalMessage { get; set; }
        public bool Mail { get; set; }
        public bool SMS { get; set; }
        public Ufida.T.EAP.Domains.EnumItem Priority { get; set; }
        public dynamic IdsendTimeRule { get; set; }
        public dynamic SearchPlanID { get; set; }
    }
}
