/*
 * Batch printing where the implementer picks the vouchers, names them, lists codes without print
 * rights and configures the print control.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Print.Controller;
using Ufida.T.EAP.Domains;
namespace Ufida.T.UIP
{
    public interface IVoucherBatchPrint
    {
        IList<DTO> GetVoucherPrintDataDTOs();
        string GetVoucherName();
        IList<string> NoAuthorityPrintVoucherCodeList { get; }
     
        void SetPrintControl(IList<DTO> printDtoList,
                                            TPrintCtrl ctrl);
    }
}
