// Stand-in (037): the members of ICurrencyService that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public partial interface ICurrencyService
    {
        bool CheckCurrency(CurrencyDTO currency);
    }
}
