/*
 * Entry point for partner merging: gets a replacer from the factory and repoints records to the
 * kept partner.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.WL.BE
{
    public static class ReplacePartnerHelper
    {
        public static void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            ReplacePartnerFactory.GetInstance().HandleReplace(beReplacedPartner, remainedPartner);
        }
    }
}
