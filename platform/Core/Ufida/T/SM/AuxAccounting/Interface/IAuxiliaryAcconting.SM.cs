// Stand-in (037): the members of IAuxiliaryAcconting that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.SM.AuxAccounting.DTO;

namespace Ufida.T.SM.AuxAccounting.Interface
{
    public partial interface IAuxiliaryAcconting
    {
        dynamic IsAuxiliaryAccountingDictUsed(params object[] args);
        dynamic SaveAuxiliaryAccounts(params object[] args);
        dynamic GetAuxiliaryAccountTable(params object[] args);
        dynamic GetAuxiliaryAccounts(params object[] args);
    }
}
