/*
 * Voucher entity for PickupInventoryDTO.
 */
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.RE.DTO;

namespace Ufida.T.RE.BE
{
    public class PickupInventory : BusinessVoucherTemplate<PickupInventoryDTO>
    {
        /// <summary>
        /// Empty override without a base call, so the base OnDeleted is not invoked.
        /// </summary>
        protected override void OnDeleted()
        {

        }

    }
}
