/*
 * Runs every validator that UaUtil.SMUtil returns for this class's full name, then reports
 * success.
 */
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.UA.DI.AccountOption
{
    public class SmartReplenishValidator : IOptionValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            foreach (IOptionValidator validator in UaUtil.SMUtil(this.GetType().FullName, null))
            {
                // The returned bool is ignored, so a validator can block only by throwing.
                validator.Validate(accInformationDto, dataStatus);
            }
            return true;
        }
    }
}
