/*
 * Holds the score-matching rule DTO, which has the same nullable audit and validity fields as the
 * price setting. It also holds the batch-insert dimension base class, the mobile query request and
 * the Error type used by the mobile piece-wage reply.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.PBC.DTO
{
    /// <summary>计分匹配规则设置。</summary>
    [Serializable]
    public class ScoreMatchingRuleSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public DateTime? CreatedTime { get; set; }
        public string IdentifyCode { get; set; }
        public DateTime? BeginDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string Memo { get; set; }
        public bool? Disabled { get; set; }
        public string Maker { get; set; }
        public object MakerId { get; set; }
        public DateTime? MadeDate { get; set; }
        public Ufida.T.EAP.Domains.EnumItem VoucherState { get; set; }
        public DateTime? AuditedDate { get; set; }
        public string Auditor { get; set; }
        public object AuditorId { get; set; }
        public DateTime? LatestModifiedDate { get; set; }
        public bool? Stop { get; set; }
        public string ErrInfo { get; set; }
    }

    /// <summary>计分匹配规则批量导入维度。</summary>
    [Serializable]
    public class ScoreMatchingRuleSettingWeiDuList
    {
        public string BatchInsertTypeCode = string.Empty;
        /// <summary>
        /// Answers a new empty list on each call, so lines a caller adds change no later result;
        /// derived classes may override it.
        /// </summary>
        public virtual IList<string> MakeBatchInsertLogStringList() { return new List<string>(); }
    }

    /// <summary>移动端查询请求。</summary>
    public class MbPBCWinXinRequestEntity
    {
        public string SearchDate { get; set; }
    }

    /// <summary>错误实体。</summary>
    public class Error
    {
        public int Code { get; set; }
        public string Msg { get; set; }
        public Error() { }
        /// <summary>
        /// Code is zero with the parameterless constructor, and Msg stays null under both
        /// constructors until set.
        /// </summary>
        public Error(int code) { Code = code; }
    }
}
