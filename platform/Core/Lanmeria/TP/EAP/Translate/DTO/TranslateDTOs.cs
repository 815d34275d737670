/*
 * Describes a translation process and its field rules as plain serializable objects.
 * DataTranslateService writes a ProcessInfo and each entry of its TranslateRuleList to the
 * database. DataTranslateEngine reads the stored rules back as table columns rather than through
 * these classes. The enums name the codes kept in the integer columns.
 */
using System;
using System.Collections.Generic;

// The data-translation engine's DTOs (that assembly is not in the repo): the members 022 sets.
namespace Lanmeria.TP.EAP.Translate.DTO
{
    /// <summary>
    /// Field is 0. The engine copies a source path only for a non-root Field rule whose Expression
    /// is empty. Every other non-root rule is evaluated as an expression, and an empty expression
    /// there yields no value.
    /// </summary>
    public enum TranslateRuleType { Field, Formula, Default }

    public enum TranslateFuleType { FiledTranslate, ExpressionFiled }

    public enum TranslateFieldVariableType { String, Decimal, DTO, DTOCollection }

    public enum TranslateFieldRelation { MasterAndMasterDTO, MasterDTO, MasterAndDetailDTO }

    /// <summary>A translation process: source voucher to target voucher, with its rules.</summary>
    [Serializable]
    public class ProcessInfo
    {
        public string Code { get; set; }
        public object ID { get; set; }
        public string Name { get; set; }
        public int ProcessStatus { get; set; }
        public int ProcessType { get; set; }
        public string SourceVoucher { get; set; }
        public string SrcVoucherTitle { get; set; }
        public string TarVoucherTitle { get; set; }
        public string TargetVoucher { get; set; }
        /// <summary>
        /// SaveProcessInfo stores its Count as RuleCount and inserts the rules in list order, so
        /// this list must not be null.
        /// </summary>
        public List<TranslateRuleInfo> TranslateRuleList { get; set; }
    }

    /// <summary>One field rule of a translation process.</summary>
    [Serializable]
    public class TranslateRuleInfo
    {
        public string Code { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedTime { get; set; }
        public string Expression { get; set; }
        public string ExpressionDesc { get; set; }
        /// <summary>
        /// Not read when saving: the stored rule's IdprocessInfo column is written from
        /// ProcessInfo.ID instead.
        /// </summary>
        public object IdprocessInfo { get; set; }
        public string Source { get; set; }
        public string SourceField { get; set; }
        public string SourceFieldTitle { get; set; }
        public int SourcePart { get; set; }
        public string Target { get; set; }
        public string TargetField { get; set; }
        public string TargetFieldTitle { get; set; }
        public string TargetFieldType { get; set; }
        public int TargetPart { get; set; }
        public int TranslateRuleType { get; set; }
    }
}
