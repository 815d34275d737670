/*
 * Maps one print-log row of eap_printLog, keeping the id of the voucher that was printed.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Print.DTO
{
    /// <summary>打印日志: 打印了哪张凭证.</summary>
    [Serializable]
    [Table("eap_printLog")]
    public class PrintLogDTO : Ufida.T.EAP.Domains.DTO
    {
        public string VoucherId { get; set; }
    }
}
