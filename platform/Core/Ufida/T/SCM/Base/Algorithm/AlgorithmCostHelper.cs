using Ufida.T.EAP.Domains;

namespace Ufida.T.SCM.Base.Algorithm
{
    /// <summary>Stand-in: the supply-chain quantity/cost algorithm (composition quantity of a line); the calculation is the platform's, here it changes nothing.</summary>
    public class AlgorithmCostHelper
    {
        public void UpdateCompositionQuantity(Ufida.T.EAP.Domains.DTO detail)
        {
        }
    }
}
