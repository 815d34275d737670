/*
 * Defines the labour-price setting DTO, whose dates, flags and price are all nullable so an unset
 * value stays null. It also defines PriceSettingWeiDuList, which adds nothing to its base: its
 * BatchInsertTypeCode starts empty, and its log list is the base's empty one.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.PBC.DTO
{
    /// <summary>工价设置。</summary>
    [Serializable]
    public class PriceSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public DateTime? CreatedTime { get; set; }
        public string IdentifyCode { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public decimal? LabourPrice { get; set; }
        public string Memo { get; set; }
        /// <summary>
        /// Disabled and Stop are separate nullable flags, each with three states: null, false and
        /// true.
        /// </summary>
        public bool? Disabled { get; set; }
        public string Maker { get; set; }
        public object MakerId { get; set; }
        public DateTime? MadeDate { get; set; }
        public EnumItem VoucherState { get; set; }
        public DateTime? AuditedDate { get; set; }
        public string Auditor { get; set; }
        public object AuditorId { get; set; }
        public DateTime? LatestModifiedDate { get; set; }
        public object IdBOM { get; set; }
        public bool? IsGetLabourPrice { get; set; }
        public EnumItem TypeOfLabourPriceSource { get; set; }
        public bool? Stop { get; set; }
        public string ErrInfo { get; set; }
    }

    /// <summary>工价批量导入维度。</summary>
    [Serializable]
    public class PriceSettingWeiDuList : ScoreMatchingRuleSettingWeiDuList
    {
    }
}
