/*
 * Carries out a partner replacement for distribution data by passing both partners unchanged to
 * the IDistributionService obtained from ServiceFactory; it adds no checks of its own.
 */
using Ufida.T.AA.DTO;
using Ufida.T.DI.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.Interface;

namespace Ufida.T.UA.DI.MergePartner
{
    public class DIMergeManager : IReplacePartnerService
    {
        #region IReplacePartnerService 成员
        public void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            ServiceFactory.getService<IDistributionService>().ReplacePartners(beReplacedPartner, remainedPartner);
           
        }
        #endregion
    }
}
