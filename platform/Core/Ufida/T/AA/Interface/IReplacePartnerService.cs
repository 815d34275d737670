/*
 * Merges partners by fanning one call out to the registered IReplacePartnerService implementations
 * other than the dispatcher. Callers use the static ReplacePartners directly, or reach it through
 * the interface method, which forwards to it.
 */
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    /// <summary>往来单位合并：把 beReplacedPartner 的引用换成 remainedPartner</summary>
    public interface IReplacePartnerService
    {
        void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner);
    }

    /// <summary>往来单位合并：每个模块的合并处理（注册为 IReplacePartnerService 的服务）</summary>
    public class ReplacePartnerDispatcher : IReplacePartnerService
    {
        public static void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            // The filter leaves the dispatcher's own type out; were it included, its interface
            // method would call this method again without end. Each service receives the same two
            // DTOs, in the order Plugins.Of yields them.
            foreach (IReplacePartnerService s in Ufida.T.BAP.BusinessApplication.Runtime.Plugins.Of<IReplacePartnerService>(t => t != typeof(ReplacePartnerDispatcher))) s.ReplacePartners(beReplacedPartner, remainedPartner);
        }

        void IReplacePartnerService.ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            ReplacePartners(beReplacedPartner, remainedPartner);
        }
    }
}
