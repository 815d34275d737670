// Stand-in (037): the members of CurrencyDTO that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;

namespace Ufida.T.AA.DTO
{
    public partial class CurrencyDTO
    {
        public dynamic CurrencySign { get; set; }
    }
}
