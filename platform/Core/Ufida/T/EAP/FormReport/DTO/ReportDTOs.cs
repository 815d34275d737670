/*
 * Declares the EAP report entities as subclasses of the TUFO entities of the same name, so they
 * can be passed wherever the TUFO types are expected. Each one also takes the row-filling contract
 * ReportAbstractDTO. Where a subclass declares a property with new, it hides the base property of
 * that name with one of this library's enums. Code that holds the object as the TUFO base type
 * reads the base property, not the hiding one, so the two values are separate.
 */
using System;
using System.Data;
using Tufo = Ufida.T.TUFO.FormReport.DTO;

// EAP 报表的实体与 TUFO 报表（046）的是同一份：这里每个实体都是 TUFO 同名实体的子类，
// 只另写本库用到而类型不同（本库自己的枚举）的属性。于是本库的实体也能交给 046 的 FormReportAuth、ReportData。
namespace Ufida.T.EAP.FormReport.DTO
{
    /// <summary>报表实体：ToSetDataRow 按列名把一行的值填入同名属性（由 TUFO 的实体基类实现）。</summary>
    public interface ReportAbstractDTO
    {
        /// <summary>
        /// No class below declares ToSetDataRow itself, so each one meets this contract through its
        /// TUFO base class.
        /// </summary>
        void ToSetDataRow(DataRow row);
    }

    public enum ReportSubSysDTO { EAP_Report, GL }
    public enum TemplateChangeFlagDTO { NoChange, Format, TemplateModuleChanged }
    public enum TemplateFlagDTO { OldTemplate, System }
    /// <summary>
    /// The members' order gives them the integer values 0 to 4, and a stored number maps back to a
    /// member by that order.
    /// </summary>
    public enum FormulaTypeFlag { 所有系统中使用, 自定义公式, 取数_自定义公式, 取数_旧平台取数, HideData }
    public enum FormulaCheckTypeDTO { BaseFormulaCheck, HeightFormulaCheck }
    public enum ReportKeyWordsDataTypeDTO { Report, Template }
    public enum ReportFlagDTO { Report, Approved, Final, Reject }

    [Serializable]
    public class ReportBasicDTO : Tufo.ReportBasicDTO, ReportAbstractDTO
    {
        /// <summary>
        /// This hides the base ReportFlag, so a value set here is not seen through a
        /// Tufo.ReportBasicDTO reference, and the reverse holds too.
        /// </summary>
        public new ReportFlagDTO ReportFlag { get; set; }
    }

    [Serializable]
    public class ReportDataDTO : Tufo.ReportDataDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportFormatDTO : Tufo.ReportFormatDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportFormulaDTO : Tufo.ReportFormulaDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportFormulaCheckDTO : Tufo.ReportFormulaCheckDTO, ReportAbstractDTO
    {
        public new FormulaCheckTypeDTO CheckType { get; set; }
    }

    [Serializable]
    public class ReportFormulaExtendDTO : Tufo.ReportFormulaExtendDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportFormulaTypeDTO : Tufo.ReportFormulaTypeDTO, ReportAbstractDTO
    {
        public new ReportSubSysDTO SubSysId { get; set; }
        public new FormulaTypeFlag Flag { get; set; }
    }

    [Serializable]
    public class ReportFormulaValueDTO : Tufo.ReportFormulaValueDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportKeyWordsDTO : Tufo.ReportKeyWordsDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportKeyWordsDataDTO : Tufo.ReportKeyWordsDataDTO, ReportAbstractDTO
    {
        public new ReportKeyWordsDataTypeDTO KeyDataType { get; set; }
    }

    [Serializable]
    public class ReportParameterDTO : Tufo.ReportParameterDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportParameterDefineDTO : Tufo.ReportParameterDefineDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportRejectDTO : Tufo.ReportRejectDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportServiceExtendDTO : Tufo.ReportServiceExtendDTO, ReportAbstractDTO
    {
        /// <summary>
        /// Numbering starts at 1, so FctType_TemplateModel is 2 and FctType_ReportModel is 3; an
        /// ExtendType left at its default is 0, which names no member.
        /// </summary>
        public new enum ReportServiceExtendType { FctType_ReportExtend = 1, FctType_TemplateModel, FctType_ReportModel }

        public new ReportServiceExtendType ExtendType { get; set; }
    }

    [Serializable]
    public class ReportTemplateBasicDTO : Tufo.ReportTemplateBasicDTO, ReportAbstractDTO
    {
        /// <summary>
        /// TemplateName has no storage of its own: it reads and writes the base Name, so the two
        /// always agree.
        /// </summary>
        public string TemplateName { get { return Name; } set { Name = value; } } // 046 的菜单与权限读 Name
        public new TemplateFlagDTO TemplateFlag { get; set; }
    }

    [Serializable]
    public class ReportTemplateFormatDTO : Tufo.ReportTemplateFormatDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportTemplateFormulasDTO : Tufo.ReportTemplateFormulasDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportTemplateModelDTO : Tufo.ReportTemplateModelDTO, ReportAbstractDTO { }

    [Serializable]
    public class ReportTypeDTO : Tufo.ReportTypeDTO, ReportAbstractDTO { }

    [Serializable]
    public class Report_ClientExtendDTO : Tufo.Report_ClientExtendDTO, ReportAbstractDTO
    {
        /// <summary>
        /// Only the nested enum is declared here; the class adds no property of this type.
        /// </summary>
        public new enum ReportExtendType { ReportModel }
    }
}
