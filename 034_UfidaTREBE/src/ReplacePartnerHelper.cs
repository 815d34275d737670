/*
 * Entry point for merging partners: it takes a replacer from ReplacePartnerFactory and runs its
 * HandleReplace, moving references from the replaced partner to the remaining one.
 */
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 客商替换助手类
    /// </summary>
    public static class ReplacePartnerHelper
    {
        /// <summary>
        /// 替换客商
        /// </summary>
        /// <param name="beReplacedPartner">被替换客商</param>
        /// <param name="remainedPartner">替换为客商</param>
        public static void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            ReplacePartnerFactory.GetInstance().HandleReplace(beReplacedPartner, remainedPartner);
        }

    }
}
