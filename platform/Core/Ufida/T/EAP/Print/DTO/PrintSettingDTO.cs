/*
 * Maps one print scheme row of eap_printsetting: all-pages flag, page range text, copies, vouchers
 * per page, separator, copy spacing, collation and a property string.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>打印方案 (按名称).</summary>
    [Serializable]
    [Table("eap_printsetting")]
    public class PrintSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool PrintAllPage { get; set; }
        public string PrintPageRange { get; set; }
        public int PageCopies { get; set; }
        public int PageVouchers { get; set; }
        public bool PrintSeparator { get; set; }
        public int CopiesSpacing { get; set; }
        public bool Collated { get; set; }
        public string DynPropertyString { get; set; }
    }
}
