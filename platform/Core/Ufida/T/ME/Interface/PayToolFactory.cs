using Ufida.T.AA.DTO;
using Ufida.T.EAP.Aop;

namespace Ufida.T.ME.Interface
{
    /// <summary>The payment channel of a settle style: the pay-tool service found by the registry.</summary>
    public class PayToolFactory<T>
    {
        public static IPayTool<T> GetInstance(SettleStyleDTO settleStyle)
        {
            return ServiceFactory.getService<IPayTool<T>>();
        }
    }
}
