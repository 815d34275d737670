/*
 * Declares a processor with only an empty constructor, so AbstractProcessor supplies all of its
 * behavior.
 */
using Ufida.T.BAP.BusinessApplication.TerminalProcess;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.DBLayer;

namespace Ufida.T.UA.PR.SM.TerminalProcess
{
    public class PRTerminalProcessorForSingleFullGift : AbstractProcessor
    {
        public PRTerminalProcessorForSingleFullGift()
        {

        }
    }
}
