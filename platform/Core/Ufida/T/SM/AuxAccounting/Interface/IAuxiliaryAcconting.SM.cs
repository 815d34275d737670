// Stand-in (037): the members of IAuxiliaryAcconting that 037 calls (the registry's stand-in answers a service's).
using System.Collections.Generic;
using System;
using Ufida.T.SM.AuxAccounting.DTO;

namespace Ufida.T.SM.AuxAccounting.Interface
{
    public partial interface IAuxiliaryAcconting
    {
        bool IsAuxiliaryAccountingDictUsed(string name);
        void SaveAuxiliaryAccounts(IList<AuxiliaryAccountingDTO> dtos);
        System.Data.DataTable GetAuxiliaryAccountTable();
        IList<AuxiliaryAccountingDTO> GetAuxiliaryAccounts(bool isApply);
    }
}
