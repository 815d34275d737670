// Stand-in (037): platform types of Ufida.T.EAP.MessageCenter.Interface that 037 calls; only the members it calls (services answer through the registry's stand-in).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.MessageCenter.Interface
{
    /// <summary>
    /// Exposes one untyped CSP connection check that accepts any arguments.
    /// </summary>
    public interface ICSPSyncService
    {
        dynamic CheckCSPConnection(params object[] args);
    }

    public interface IMessage
    {
        dynamic GetMessageTypeByGroup(params object[] args);
    }

    public interface IMessageCenterService
    {
        /// <summary>
        /// MessageCenterService stores only internal messages; it logs and drops every other type.
        /// </summary>
        void SendMessage(UFMessage message);
        UFMessage FindById(object id);
        void SetMessageState(string idInBox, bool isUnread, string userId);
        /// <summary>
        /// In MessageCenterService the bulk form runs the single-id update once for each id.
        /// </summary>
        void SetMessageState(IList<string> idInBoxs, bool isUnread, string userId);
        /// <summary>
        /// direction is 1 for the inbox and 2 for the outbox; the box row is flagged as deleted
        /// rather than removed.
        /// </summary>
        void DeleteMessageFromMessageBox(string idInBox, string messageId, int direction);
        bool CheckSettings(Ufida.T.EAP.MessageCenter.DTO.MessageType type);
        MessageTemplate GetMessageTemplate(string id);
        dynamic GetSettings(params object[] args);
        /// <summary>
        /// totalCount and totalPage are written back; pageIndex starts at 0, and a pageSize of 0 or
        /// less returns all rows as one page.
        /// </summary>
        Ufida.T.EAP.Data.UFTable FindFieldPageWithDirection(ref int totalCount, ref int totalPage, string whereOql, string sortSql, int pageIndex, int pageSize, object direction);
    }

    public interface IMessageRuleService
    {
        dynamic FireMesssageRule(params object[] args);
    }

    public interface IOssBase
    {
        dynamic GetObjByUri(params object[] args);
    }

    /// <summary>
    /// MessageCenterService stores Priority as this enum's integer value, so reordering the members
    /// changes what saved rows mean.
    /// </summary>
    public enum MessagePriority
    {
        Fake, Normal, Urgence, Immediate, Low, Hight
    }
    /// <summary>卡片选的消息模板：消息模板（SM_SMSTemplate）的一行</summary>
    public class MessageTemplate : Ufida.T.EAP.VoucherExt.DTO.SMSTemplateDTO
    {
    }

    public class SMSettings
    {
        public dynamic ServiceType { get; set; }
    }

    /// <summary>
    /// To and Attachments start as empty collections so callers can add to them directly, while the
    /// dynamic members accept any value.
    /// </summary>
    public class UFMessage
    {
        public dynamic Subject { get; set; }
        public dynamic Body { get; set; }
        public dynamic IsBodyHtml { get; set; }
        public dynamic From { get; set; }
        public Ufida.T.EAP.MessageCenter.DTO.MessageAddressCollection To { get; set; } = new Ufida.T.EAP.MessageCenter.DTO.MessageAddressCollection();
        public dynamic Type { get; set; }
        public List<Ufida.T.EAP.AppBase.Attachment> Attachments { get; set; } = new List<Ufida.T.EAP.AppBase.Attachment>();
        public dynamic Priority { get; set; }
        public dynamic Category { get; set; }
    }
}
