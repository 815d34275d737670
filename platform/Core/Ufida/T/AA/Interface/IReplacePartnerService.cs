using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    /// <summary>往来单位合并：把 beReplacedPartner 的引用换成 remainedPartner</summary>
    public interface IReplacePartnerService
    {
        void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner);
    }
}
