/*
 * Declares promotion services: a lookup by id that returns the base DTO, creation from a
 * SalesPromotionDTO, and IPRComm's swap of one partner for another.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PR.Interface
{
    public interface ISalesPromotion
    {
        Ufida.T.EAP.Domains.DTO FindByIdNoAuth(object id);
        void Create(Ufida.T.PR.DTO.SalesPromotionDTO dto);
    }

    /// <summary>促销的公用服务：往来单位合并</summary>
    public interface IPRComm
    {
        void ReplacePartners(Ufida.T.AA.DTO.PartnerDTO beReplacedPartner, Ufida.T.AA.DTO.PartnerDTO remainedPartner);
    }
}
