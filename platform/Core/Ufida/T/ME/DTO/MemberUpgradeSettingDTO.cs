/*
 * One upgrade rule from a before member type to an after member type, mapped to
 * ME_MemberUpgradeSetting, with nullable thresholds for condition, total consumption and storage.
 * IMemberUpgradeSetting.UpdateList accepts lists of these rules.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_MemberUpgradeSetting")]
    public class MemberUpgradeSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdafterMemType { get; set; }
        public object IdbeforeMemType { get; set; }
        public decimal? UpgradeCondition { get; set; }
        public decimal? LowestTotalConsumAmount { get; set; }
        public decimal? LowestStorageAmount { get; set; }
    }
}
