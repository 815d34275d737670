/*
 * Contract for reading the account's auxiliary accounting items, either as a full list or as one
 * item found by name.
 */
using System.Collections.Generic;
using Ufida.T.SM.AuxAccounting.DTO;

namespace Ufida.T.SM.AuxAccounting.Interface
{
    /// <summary>辅助核算项</summary>
    public partial interface IAuxiliaryAcconting
    {
        IList<AuxiliaryAccountingDTO> GetAuxiliaryAccounts();
        AuxiliaryAccountingDTO GetAuxiliaryAccountingDTOByName(string name);
    }
}
