using System;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>An account option (eap_accInformation) and, for the enable date, its period.</summary>
    [Serializable]
    public class AccInformationDTO : AccountInfoDTO
    {
        public object idEnablePeriod { get; set; }
        public string SysId { get; set; }
        public string Value { get; set; }
        public PeriodDTO EnablePeriod { get; set; }
    }
}
