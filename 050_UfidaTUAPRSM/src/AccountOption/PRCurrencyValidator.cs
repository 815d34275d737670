/*
 * Validates by delegation: UaUtil.SMUtil is asked, with this class's full type name and null, for
 * a list of objects, and each is run as an IOptionValidator.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base.AccountOption.Interface;
using Ufida.T.BAP.Base.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;


namespace Ufida.T.UA.PR.SM.AccountOption
{
    public class PRCurrencyValidator : IOptionValidator, IValidator
    {
        public bool Validate(AccInformationDTO accInformationDto, DataStatus dataStatus)
        {
            IList<Object> list = UaUtil.SMUtil(GetType().FullName, null);
            foreach (var item in list)
            {
                (item as IOptionValidator).Validate(accInformationDto, dataStatus);
            }
            // Reached after every delegate ran, or at once for an empty list; only an exception
            // from a delegate stops this.
            return true;
        }
    }
}
