/*
 * Returns a new ForcastWarningService on every call, typed as the IForcastWarning interface.
 */
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Aop;
namespace Ufida.T.UIP.ForcastWarning
{
    public class WarningFactory
    {
        public static IForcastWarning GetWarningService()
        {
            return new ForcastWarningService();
        }
    }
}
