// Compiled into 030 (Ufida.T.PR.BP): the promotion module's common service the platform's registry answers IPRComm with.
using Ufida.T.AA.DTO;
using Ufida.T.PR.Interface;

namespace Ufida.T.PR.Service
{
    /// <summary>促销公用服务：往来单位合并交给促销实体的合并（029 ReplacePartnerHelper）</summary>
    public class PRCommService : IPRComm
    {
        public void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            Ufida.T.PR.BE.ReplacePartnerHelper.ReplacePartners(beReplacedPartner, remainedPartner);
        }
    }
}
