namespace Ufida.T.PR.BE
{
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.AA.DTO;

    public static class ReplacePartnerHelper
    {
        /// <summary>
        /// 合并伙伴
        /// </summary>
        /// <param name="beReplacedPartner"></param>
        /// <param name="remainedPartner"></param>
        public static void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            // Moves references from beReplacedPartner over to remainedPartner; neither partner may
            // be null.
            ReplacePartnerFactory.GetInstance().HandleReplace(beReplacedPartner, remainedPartner);
        }
    }
}
