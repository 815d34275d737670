using System;
using System.Collections.Generic;

namespace Ufida.T.SM.VoucherSetting.DTO
{
    [Serializable]
    public class VoucherTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsAutoCreate { get; set; }
    }
}
