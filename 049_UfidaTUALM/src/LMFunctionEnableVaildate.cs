/*
 * Refuses to switch the logistics function off (NoUse) while transport distribution is in use.
 * Every other status or case passes.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.LM
{
    public class LMFunctionEnableVaildate : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            if (dataStatus == DataStatus.NoUse && SCMOption.IsUseTransportDistribution)
            {
                return false;
            }
            return true;
        }
    }
}
