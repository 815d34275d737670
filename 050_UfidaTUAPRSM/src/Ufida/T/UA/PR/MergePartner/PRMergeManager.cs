/*
 * Implements IReplacePartnerService by forwarding each request to an IPRComm service obtained from
 * ServiceFactory.
 */
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Core;
using Ufida.T.PR.DTO;
using Ufida.T.PR.Interface;
using Ufida.T.BAP.BusinessApplication.AccountOption;
using Ufida.T.BAP.BusinessApplication.SMBase;

namespace Ufida.T.UA.PR.MergePartner
{
    /// <summary>
    /// 伙伴合并的实现
    /// </summary>
    public class PRMergeManager : IReplacePartnerService
    {
        public void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            // The service is looked up on every call, and both partners are passed on unchanged in
            // the same order, the replaced one first.
            Ufida.T.EAP.Aop.ServiceFactory.getService<IPRComm>().ReplacePartners(beReplacedPartner, remainedPartner);
        }
    }
}
