/*
 * Handles a partner replacement by passing both partners to the ICommon service obtained from
 * ServiceFactory, which does the actual work.
 */
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Aop;

namespace Ufida.T.UA.AA.DR.MergePartner
{
    public class AADRMergeManager : IReplacePartnerService
    {
        public void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            T.AA.DR.Interface.ICommon service = ServiceFactory.getService<T.AA.DR.Interface.ICommon>();
            service.ReplacePartners(beReplacedPartner, remainedPartner);
        }
    }
}
