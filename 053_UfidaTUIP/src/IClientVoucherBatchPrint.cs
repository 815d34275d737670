/*
 * Batch printing for given voucher IDs: the implementer builds print DTOs, then sets up a
 * TPrintCtrl with them.
 */
using System.Collections.Generic;
using Ufida.T.EAP.Print.Controller;
using Ufida.T.EAP.Domains;
namespace Ufida.T.UIP
{
    public interface IClientVoucherBatchPrint
    {
        IList<DTO> GetVoucherPrintDataDTOs(string[] ids);

        string VoucherName { get; }

        void SetPrintControl(TPrintCtrl ctrl,IList<DTO> printDtoList);
    }
}
