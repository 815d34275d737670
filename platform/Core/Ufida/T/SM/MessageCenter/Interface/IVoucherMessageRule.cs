using System;
using System.Collections.Generic;

namespace Ufida.T.SM.MessageCenter.Interface
{
    public interface IVoucherMessageRule
    {
        IList<Ufida.T.SM.MessageCenter.DTO.VoucherMessageRuleDTO> FindList(string whereOql);
        void SendMessage(string voucherTypeCode, Ufida.T.SM.MessageCenter.DTO.SendState state, Ufida.T.EAP.Domains.DTO dto);
    }
}
