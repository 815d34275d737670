using System; using System.Data; namespace Ufida.T.EAP.FormReport.DTO {
public interface ReportAbstractDTO { void ToSetDataRow(DataRow row); }
public class ReportTemplateBasicDTO : Ufida.T.TUFO.FormReport.DTO.ReportTemplateBasicDTO, ReportAbstractDTO {}
public class ReportTypeDTO : Ufida.T.TUFO.FormReport.DTO.ReportTypeDTO, ReportAbstractDTO {}
public class ReportBasicDTO : Ufida.T.TUFO.FormReport.DTO.ReportBasicDTO, ReportAbstractDTO {}
public class ReportKeyWordsDataDTO : Ufida.T.TUFO.FormReport.DTO.ReportKeyWordsDataDTO, ReportAbstractDTO {}
public class ReportFormulaDTO : Ufida.T.TUFO.FormReport.DTO.ReportFormulaDTO, ReportAbstractDTO {}
public class ReportFormulaTypeDTO : Ufida.T.TUFO.FormReport.DTO.ReportFormulaTypeDTO, ReportAbstractDTO {}
public class ReportTemplateModelDTO : Ufida.T.TUFO.FormReport.DTO.ReportTemplateModelDTO, ReportAbstractDTO {}
public class ReportServiceExtendDTO : Ufida.T.TUFO.FormReport.DTO.ReportServiceExtendDTO, ReportAbstractDTO {}
public class ReportTemplateFormatDTO : Ufida.T.TUFO.FormReport.DTO.ReportTemplateFormatDTO, ReportAbstractDTO {}
public class ReportDataDTO : Ufida.T.TUFO.FormReport.DTO.ReportDataDTO, ReportAbstractDTO {}
public class ReportFormatDTO : Ufida.T.TUFO.FormReport.DTO.ReportFormatDTO, ReportAbstractDTO {}
public class ReportTemplateFormulasDTO : Ufida.T.TUFO.FormReport.DTO.ReportTemplateFormulasDTO, ReportAbstractDTO {}
public class ReportKeyWordsDTO : Ufida.T.TUFO.FormReport.DTO.ReportKeyWordsDTO, ReportAbstractDTO {}
public class ReportFormulaCheckDTO : Ufida.T.TUFO.FormReport.DTO.ReportFormulaCheckDTO, ReportAbstractDTO {}
public class Report_ClientExtendDTO : Ufida.T.TUFO.FormReport.DTO.Report_ClientExtendDTO, ReportAbstractDTO {}
public class ReportFormulaExtendDTO : Ufida.T.TUFO.FormReport.DTO.ReportFormulaExtendDTO, ReportAbstractDTO {}
public class ReportRejectDTO : Ufida.T.TUFO.FormReport.DTO.ReportRejectDTO, ReportAbstractDTO {}
public class ReportParameterDefineDTO : Ufida.T.TUFO.FormReport.DTO.ReportParameterDefineDTO, ReportAbstractDTO {}
public class ReportParameterDTO : Ufida.T.TUFO.FormReport.DTO.ReportParameterDTO, ReportAbstractDTO {}
public class ReportFormulaValueDTO : Ufida.T.TUFO.FormReport.DTO.ReportFormulaValueDTO, ReportAbstractDTO {}
public enum ReportSubSysDTO { EAP_Report, }
public enum TemplateChangeFlagDTO { Format,TemplateModuleChanged, }
public enum TemplateFlagDTO { OldTemplate,System, }
public enum FormulaTypeFlag { HideData, }
public enum FormulaCheckTypeDTO { BaseFormulaCheck,HeightFormulaCheck, }
public enum ReportKeyWordsDataTypeDTO { Report,Template, }
}
