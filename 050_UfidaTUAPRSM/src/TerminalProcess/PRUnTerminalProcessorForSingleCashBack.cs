/*
 * Subclasses AbstractUnProcessor without adding members, so all behavior is inherited from that
 * base class.
 */
using Ufida.T.BAP.BusinessApplication.TerminalProcess;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.DBLayer;

namespace Ufida.T.UA.PR.SM.TerminalProcess
{
    public class PRUnTerminalProcessorForSingleCashBack : AbstractUnProcessor
    {
        public PRUnTerminalProcessorForSingleCashBack()
        {

        }
    }
}
