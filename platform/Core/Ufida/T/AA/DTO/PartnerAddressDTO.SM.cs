// Stand-in (037): the members of PartnerAddressDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.AA.DTO
{
    public partial class PartnerAddressDTO
    {
        public dynamic EmailAddr { get; set; }
    }
}
