/*
 * Declares two service contracts. One replaces one partner with the remaining partner; the other
 * fills in reference properties of detail DTOs from a map of DTO names to properties.
 */
using System.Collections.Generic;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.DI.Interface
{
    public interface IDistributionService
    {
        void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner);
    }

    public interface IDistributionVoucherService
    {
        /// <summary>按参照关系（DTO 名 → 属性）补全明细的参照属性</summary>
        void SyncReferenceProperty(List<Ufida.T.EAP.Domains.DTO> details, Dictionary<string, string> relatedProperties);
    }
}
