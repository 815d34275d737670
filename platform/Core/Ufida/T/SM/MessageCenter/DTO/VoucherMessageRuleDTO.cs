using System;
using System.Collections.Generic;

namespace Ufida.T.SM.MessageCenter.DTO
{
    [Serializable]
    public class VoucherMessageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
