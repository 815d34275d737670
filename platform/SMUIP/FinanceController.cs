using Ufida.T.EAP.Aop;
using Ufida.T.EAP.NetJoin.Interface;

namespace Ufida.T.SM.UIP
{
    // The missing piece of the partial FinanceController (compiled into 037): the network check its loan
    // application makes first, through the platform's network reporter (as the other pages of the folder ask it).
    public partial class FinanceController
    {
        private bool CheckNetWork()
        {
            return ServiceFactory.getService<INetJoinIPReporter>().CheckNetWork();
        }
    }
}
