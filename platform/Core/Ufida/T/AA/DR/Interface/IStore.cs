/*
 * Declares the store archive service: lookups, creation, a marketing organ's retail partner,
 * POS-code use and cloud POS unregistration.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.Interface
{
    public interface IStore
    {
        Ufida.T.AA.DR.DTO.StoreDTO FindById(object id);
        void Create(Ufida.T.AA.DR.DTO.StoreDTO dto);
        Ufida.T.AA.DTO.PartnerDTO GetPartnerDTO(object idMarketingOrgan);
        bool IsUsedPOSCode();
        void UnregisterCloudPos(string dsName);
        string GetUserDefineActiveState();
    }
}
