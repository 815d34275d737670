// Stand-in (037): the members of VoucherTypeDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SM.VoucherSetting.DTO
{
    public partial class VoucherTypeDTO
    {
        public dynamic VoucherName { get; set; }
    }
}
