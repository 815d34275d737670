/*
 * Serializable record of one user's print settings for a template, mapped by the Table attribute
 * to eap_printbussetting and deriving from the shared DTO base.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>用户的业务打印设置.</summary>
    [Serializable]
    [Table("eap_printbussetting")]
    public class PrintBusSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>
        /// UserId and TemplateId are typed object, so any key type fits, and callers must cast when
        /// reading them.
        /// </summary>
        public object UserId { get; set; }
        public object TemplateId { get; set; }
        public string PrintDirName { get; set; }
        public string ClientName { get; set; }
        public string PrinterName { get; set; }
        public string PrintPageRange { get; set; }
        public string Printpaper { get; set; }
        public string Margin { get; set; }
        public string BarcodeType { get; set; }
        public string LabelSpacings { get; set; }
        public string SetUrl { get; set; }
        public string PrintCfgJson { get; set; }
        public string PrintClass { get; set; }
        public string DynPropertyString { get; set; }
        public int PageCopies { get; set; }
        /// <summary>
        /// Flags such as PrintAllPage, Collated and RowsAdaptive are ints rather than bools; their
        /// meaning is set by whatever code reads them.
        /// </summary>
        public int PrintAllPage { get; set; }
        public int PrintType { get; set; }
        public int PrintDirection { get; set; }
        public int CopiesSpacing { get; set; }
        public int PrintSeparator { get; set; }
        public int Collated { get; set; }
        public int PrintNum { get; set; }
        public int PageVouchers { get; set; }
        public int RowsAdaptive { get; set; }
        public int FillBlankRows { get; set; }
        public int FixRows { get; set; }
        public int PerRows { get; set; }
        public int NumRows { get; set; }
        public int AutoRows { get; set; }
    }
}
