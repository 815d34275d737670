using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    /// <summary>往来单位合并：把 beReplacedPartner 的引用换成 remainedPartner</summary>
    public interface IReplacePartnerService
    {
        void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner);
    }

    /// <summary>往来单位合并：每个模块的合并处理</summary>
    public static class ReplacePartnerDispatcher
    {
        public static void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            foreach (IReplacePartnerService s in Ufida.T.BAP.BusinessApplication.Runtime.Plugins.Of<IReplacePartnerService>()) s.ReplacePartners(beReplacedPartner, remainedPartner);
        }
    }
}
