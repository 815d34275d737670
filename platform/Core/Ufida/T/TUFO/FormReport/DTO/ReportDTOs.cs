/*
 * Declares the enums and entity classes for report basics, data, formats, formulas, checks,
 * keywords, parameters, templates and types. Every class derives from ReportAbstractDTO, so its
 * string properties start empty and are filled from a DataRow. A ReportColumn attribute names the
 * column to read when the row has none named after the property. Enum properties accept either a
 * member name or a number.
 */
using System;

// 报表各实体：只含 BE 层用到的属性，列名与属性同名（ToSetDataRow 按名填入）。
namespace Ufida.T.TUFO.FormReport.DTO
{
    /// <summary>
    /// Members are numbered 0, 1, 2 in order, and a numeric column is mapped by that position, so
    /// reordering members changes what stored numbers mean.
    /// </summary>
    public enum ReportSubSysDTO { NoLevel, GL, Tax }
    /// <summary>
    /// NoChange, TrueCheck and CheckToUpgrade are 0, 1 and 2.
    /// </summary>
    public enum TemplateChangeFlagDTO { NoChange, TrueCheck, CheckToUpgrade }
    public enum TemplateFlagDTO { Old, BILLPUB }
    /// <summary>
    /// Members run from 0 to 4 in the order written.
    /// </summary>
    public enum FormulaTypeFlag { Option, PublicFormulaTemp, RefFormulaTemp, BusinessTemp, FormAppTemp }
    public enum FormulaCheckTypeDTO { Base, High }
    public enum ReportKeyWordsDataTypeDTO { ReportData, ReportKeyWordsData, TemplateKeyWordsData, FillFormulaKey }
    /// <summary>
    /// A text column for ReportFlag must hold one of these names in any case; any other text makes
    /// Enum.Parse throw.
    /// </summary>
    public enum ReportFlagDTO { Report, ReportCell, TemplteForm }

    [Serializable]
    public class ReportBasicDTO : ReportAbstractDTO
    {
        /// <summary>
        /// Reads column ID when the row has no ReportID column.
        /// </summary>
        [ReportColumn("ID")] public string ReportID { get; set; }
        public string ReportCode { get; set; }
        public string ReportName { get; set; }
        public string SubSysId { get; set; }
        public string TemplateId { get; set; }
        public string TypeID { get; set; }
        public ReportFlagDTO ReportFlag { get; set; }
        /// <summary>
        /// DateTime fields keep DateTime.MinValue when the column is DBNull or missing.
        /// </summary>
        public DateTime CreateDate { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Createor { get; set; }
        public string Updater { get; set; }
        public string UpdateID { get; set; }
        public string Memo { get; set; }
    }

    [Serializable]
    public class ReportDataDTO : ReportAbstractDTO
    {
        public string ReportID { get; set; }
        public string TemplateId { get; set; }
        /// <summary>
        /// Like the other string fields, it stays empty when the row lacks a matching column.
        /// </summary>
        public string ReportData { get; set; }
        public TemplateChangeFlagDTO TemplateChanged { get; set; }
        public string UpdateID { get; set; }
        /// <summary>
        /// Sheet, Rows and Cols are ints; a numeric column of another type goes through
        /// Convert.ChangeType.
        /// </summary>
        public int Sheet { get; set; }
        public string SheetName { get; set; }
        public int Rows { get; set; }
        public int Cols { get; set; }
    }

    [Serializable]
    public class ReportFormatDTO : ReportAbstractDTO
    {
        public string ReportID { get; set; }
        /// <summary>
        /// Byte arrays are not strings, so this starts null and stays null for a missing or DBNull
        /// column; a byte[] value is stored as is.
        /// </summary>
        public byte[] FormatData { get; set; }
        public string UpdateID { get; set; }
    }

    [Serializable]
    public class ReportFormulaDTO : ReportAbstractDTO
    {
        /// <summary>
        /// Reads column Id when there is no FormulaId column; column lookup ignores case, so a
        /// column named ID also matches.
        /// </summary>
        [ReportColumn("Id")] public string FormulaId { get; set; }
        public string FormulaCode { get; set; }
        public string FormulaName { get; set; }
        public string FormulaTitle { get; set; }
        public string FormulaDescription { get; set; }
        public string FormulaFormat { get; set; }
        public string FormulaHelp { get; set; }
        public string ReferenceUrl { get; set; }
        /// <summary>
        /// A bit column arrives as bool and passes through; a text column counts as true only for
        /// "1" or "true".
        /// </summary>
        public bool IsHasReference { get; set; }
        public string TypeID { get; set; }
        public int ShowIndex { get; set; }
    }

    [Serializable]
    public class ReportFormulaCheckDTO : ReportAbstractDTO
    {
        public string ID { get; set; }
        public string TemplateID { get; set; }
        public string CheckName { get; set; }
        public string Formulas { get; set; }
        public string ErrDescript { get; set; }
        /// <summary>
        /// Base is 0 and High is 1.
        /// </summary>
        public FormulaCheckTypeDTO CheckType { get; set; }
    }

    [Serializable]
    public class ReportFormulaExtendDTO : ReportAbstractDTO
    {
        public string ExtendId { get; set; }
        public string PointId { get; set; }
        public string SubSysID { get; set; }
        /// <summary>
        /// A plain int here, not an enum.
        /// </summary>
        public int ExtendType { get; set; }
    }

    [Serializable]
    public class ReportFormulaTypeDTO : ReportAbstractDTO
    {
        [ReportColumn("ID")] public string TypeID { get; set; }
        public string TypeName { get; set; }
        public string Assembly { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// An enum here, although SubSysId is a string on other classes, so text must name NoLevel,
        /// GL or Tax, and numbers map 0 to 2.
        /// </summary>
        public ReportSubSysDTO SubSysId { get; set; }
        public FormulaTypeFlag Flag { get; set; }
        public bool IsVisible { get; set; }
    }

    [Serializable]
    public class ReportFormulaValueDTO : ReportAbstractDTO
    {
        public string ReportID { get; set; }
        public string TemplateId { get; set; }
        public string ReportFormulaValue { get; set; }
        public int Sheet { get; set; }
    }

    [Serializable]
    public class ReportKeyWordsDTO : ReportAbstractDTO
    {
        public string ID { get; set; }
        public string KeyName { get; set; }
        public string KeyText { get; set; }
        public string KeyType { get; set; }
        public string SubSysId { get; set; }
    }

    [Serializable]
    public class ReportKeyWordsDataDTO : ReportAbstractDTO
    {
        /// <summary>
        /// Reads column ReportID when the row has no ID column.
        /// </summary>
        [ReportColumn("ReportID")] public string ID { get; set; }
        public string KeyName { get; set; }
        public string KeyValue { get; set; }
        public ReportKeyWordsDataTypeDTO KeyDataType { get; set; }
        public int SortId { get; set; }
        /// <summary>
        /// Typed object, so whatever the column holds is stored unchanged.
        /// </summary>
        public object Ts { get; set; }
    }

    [Serializable]
    public class ReportParameterDTO : ReportAbstractDTO
    {
        public string ReportID { get; set; }
        /// <summary>
        /// The name is spelled as it stands, so the matching column must also be named
        /// ParamterName.
        /// </summary>
        public string ParamterName { get; set; }
        public string ParameterText { get; set; }
        public string Value { get; set; }
    }

    [Serializable]
    public class ReportParameterDefineDTO : ReportAbstractDTO
    {
        public string ParamterName { get; set; }
        public string ParameterText { get; set; }
        public string ParameterType { get; set; }
    }

    [Serializable]
    public class ReportRejectDTO : ReportAbstractDTO
    {
        public string ReportID { get; set; }
        public string Factor { get; set; }
        public string Symbol { get; set; }
        public string Digits { get; set; }
        public string FormulaArea { get; set; }
        public string Expression { get; set; }
    }

    [Serializable]
    public class ReportServiceExtendDTO : ReportAbstractDTO
    {
        /// <summary>
        /// Numbered 1, 2, 3, so a stored 0 maps to a value with no member name.
        /// </summary>
        public enum ReportServiceExtendType { GetTemplateId = 1, ProcessTemplateModel, ProcessReportModel }

        public string ExtendId { get; set; }
        public string SubSysId { get; set; }
        public string ServiceName { get; set; }
        public string FuncName { get; set; }
        public string Assembly { get; set; }
        public string ClassName { get; set; }
        /// <summary>
        /// A numeric column reaches this enum through Enum.ToObject.
        /// </summary>
        public ReportServiceExtendType ExtendType { get; set; }
    }

    [Serializable]
    public class ReportTemplateBasicDTO : ReportAbstractDTO
    {
        public string TemplateID { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string TypeID { get; set; }
        public string SubSysId { get; set; }
        public string MenuCode { get; set; }
        public string ParentMenuCode { get; set; }
        public string CopyFrom { get; set; }
        public TemplateFlagDTO TemplateFlag { get; set; }
        public bool IsSysTemplate { get; set; }
        public bool IsVisible { get; set; }
        /// <summary>
        /// InSubSys is an int, while IsInSubSys is an EnumItem that takes a column value unchanged
        /// only if the value already is an EnumItem; otherwise it goes through Convert.ChangeType.
        /// </summary>
        public int InSubSys { get; set; }
        public Ufida.T.EAP.Domains.EnumItem IsInSubSys { get; set; }
        public string Creator { get; set; }
        public DateTime CreateTime { get; set; }
        public string Updater { get; set; }
        public DateTime UpdateDate { get; set; }
        public string Memo { get; set; }
    }

    [Serializable]
    public class ReportTemplateFormatDTO : ReportAbstractDTO
    {
        public string TemplateID { get; set; }
        /// <summary>
        /// Both template byte arrays start null, unlike the string fields.
        /// </summary>
        public byte[] TemplateData { get; set; }
        public byte[] TemplateBilloneData { get; set; }
        public string UpdateID { get; set; }
    }

    [Serializable]
    public class ReportTemplateFormulasDTO : ReportAbstractDTO
    {
        public string TemplateID { get; set; }
        public string FormulaText { get; set; }
        public int Sheet { get; set; }
        public string SheetName { get; set; }
        public string UpdateID { get; set; }
        public string UpdateFlag { get; set; }
    }

    [Serializable]
    public class ReportTemplateModelDTO : ReportAbstractDTO
    {
        public string TemplateID { get; set; }
        public int Sheet { get; set; }
        public string SheetName { get; set; }
        public int Rows { get; set; }
        public int Cols { get; set; }
        public string TemplateStyle { get; set; }
        public string UpdateID { get; set; }
    }

    [Serializable]
    public class ReportTypeDTO : ReportAbstractDTO
    {
        /// <summary>分类的状态：在用的分类为 0（046 称 Create，002 称 Enabled）。</summary>
        public enum ReportTypeState { Create = 0, Enabled = 0 }

        /// <summary>
        /// With these attributes, a row from a table with ID, IDParent and Code columns fills
        /// TypeID, ParentID and TypeCode; TypeName works the same way through Name.
        /// </summary>
        [ReportColumn("ID")] public string TypeID { get; set; }
        [ReportColumn("IDParent")] public string ParentID { get; set; }
        [ReportColumn("Code")] public string TypeCode { get; set; }
        [ReportColumn("Name")] public string TypeName { get; set; }
        public string SubSysId { get; set; }
        public int TypeLevel { get; set; }
        /// <summary>
        /// HasChild and IsSystem are ints, so a bool from a bit column goes through
        /// Convert.ChangeType and true becomes 1.
        /// </summary>
        public int HasChild { get; set; }
        public int IsSystem { get; set; }
        public int NumbID { get; set; }
        public string InId { get; set; }
        /// <summary>
        /// Reads TypeState. Both members are 0, so either name or the number 0 gives the same
        /// value, and any other number gives an unnamed value.
        /// </summary>
        [ReportColumn("TypeState")] public ReportTypeState State { get; set; }
        public DateTime CreateDate { get; set; }
    }

    [Serializable]
    public class Report_ClientExtendDTO : ReportAbstractDTO
    {
        /// <summary>
        /// Chart is 0; the ExtendType property below is an int and does not use this enum.
        /// </summary>
        public enum ReportExtendType { Chart }

        public string ExtendId { get; set; }
        public string PointId { get; set; }
        public string SubSysId { get; set; }
        public string ScriptPath { get; set; }
        public int ExtendType { get; set; }
        public int OrderNumb { get; set; }
    }
}
