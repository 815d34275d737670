using System;

namespace Ufida.T.SM.AccountInfo.DTO
{
    /// <summary>One account option (a row of eap_accInformation).</summary>
    [Serializable]
    public partial class AccInformationDTO : Ufida.T.SM.DTO.AccountOptionDTO
    {
        public object idEnablePeriod { get; set; }
        public Ufida.T.SM.PeriodSetting.DTO.PeriodDTO EnablePeriod { get; set; }
        public string SysId { get; set; }
    }
}
