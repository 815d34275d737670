using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>One account option (a row of eap_accInformation).</summary>
    [Serializable]
    public partial class AccInformationDTO : Ufida.T.SM.DTO.AccountOptionDTO
    {
        /// <summary>The function's enable period; none: "".</summary>
        public object idEnablePeriod { get; set; } = string.Empty;
        public Ufida.T.SM.PeriodSetting.DTO.PeriodDTO EnablePeriod { get; set; }
        public string SysId { get; set; }
    }
}
