/*
 * Defines delivery channels, message types and recipient addresses, plus a contract that returns a
 * rule's default recipients grouped by channel. Two MessageAddress values are equal when UserId
 * and Address match, whatever their DisplayName or CloudUserId. The hash joins the same two fields
 * with "|", so hashed collections deduplicate on that pair.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.MessageCenter.DTO
{
    public enum SendType { SendBySms, SendByEmail, SendByMessageCenter, SendByDalrevikMessage }

    public enum MessageType { Notice, Mail, Email, Internal, SMS }

    /// <summary>消息的一个收件地址</summary>
    [Serializable]
    public partial class MessageAddress
    {
        public string UserId { get; set; }
        public string Address { get; set; }
        public string DisplayName { get; set; }
        public string CloudUserId { get; set; }

        public override bool Equals(object obj)
        {
            MessageAddress o = obj as MessageAddress;
            return o != null && o.UserId == UserId && o.Address == Address;
        }

        public override int GetHashCode() { return (UserId + "|" + Address).GetHashCode(); }
    }

    [Serializable]
    public class MessageAddressCollection : List<MessageAddress> { }
}

namespace Ufida.T.BAP.Base.MessageCenter
{
    using System.Collections.Generic;
    using Ufida.T.EAP.MessageCenter.DTO;

    /// <summary>按消息规则给出默认收件人</summary>
    public interface IDefReceiverService
    {
        Dictionary<SendType, MessageAddressCollection> GetDefReceivers(MessageType mType, string idrule, string entityID, string bizCode, string sendDate);
    }
}
