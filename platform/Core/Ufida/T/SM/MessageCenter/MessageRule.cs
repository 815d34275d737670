/*
 * Voucher message rule DTO with its send-time rows, and the IVoucherMessageRule contract that
 * VoucherMessageRuleService implements. Each VoucherMessageSendTimeDTO points back to its rule
 * through IdSM_VoucherMessageRule, and the rule's Mail, Template and receiver fields sit beside
 * the members declared in the other part of this partial class.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.MessageCenter.DTO
{
    /// <summary>单据消息规则</summary>
    [Serializable, Table("SM_VoucherMessageRule")]
    public partial class VoucherMessageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>Shown in the rule list (SM_VoucherMessageRule.isVisiable, DEFAULT 1): a new rule is, unless its maker says otherwise (021's workflow rules).</summary>
        public bool IsVisiable { get; set; } = true;
        public bool Mail { get; set; }
        public bool DALREVIK { get; set; }
        public string Template { get; set; }
        public string AssociateReceiver { get; set; }
        public string IdmessageObject { get; set; }
        public Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO MessageObject { get; set; }
        public EnumItem MessageType { get; set; }
        public EnumItem Priority { get; set; }
        public EnumItem Category { get; set; }
        /// <summary>
        /// Starts as an empty list rather than null, so send times can be added without a check.
        /// </summary>
        public List<VoucherMessageSendTimeDTO> VoucherMessageSendTimeDTOs { get; set; } = new List<VoucherMessageSendTimeDTO>();
    }

    [Serializable]
    public class VoucherMessageSendTimeDTO : Ufida.T.EAP.Domains.DTO
    {
        public EnumItem SendTime { get; set; }
        public object IdSM_VoucherMessageRule { get; set; }
    }
}

namespace Ufida.T.SM.MessageCenter.Interface
{
    using Ufida.T.SM.MessageCenter.DTO;

    public interface IVoucherMessageRule
    {
        /// <summary>
        /// Loads the rule row alone, without the receivers that FindById attaches.
        /// </summary>
        VoucherMessageRuleDTO FindByIDNoDetail(string id);
        IList<VoucherMessageRuleDTO> FindList(string whereOql);
        void Create(VoucherMessageRuleDTO dto);
        bool IsExist(string code);
        VoucherMessageRuleDTO FindById(string id);
        void Delete(VoucherMessageRuleDTO dto);
        /// <summary>
        /// In VoucherMessageRuleService this writes one log line and sends nothing.
        /// </summary>
        void SendMessage(string voucherTypeCode, SendState state, Ufida.T.EAP.Domains.DTO dto);
    }
}
