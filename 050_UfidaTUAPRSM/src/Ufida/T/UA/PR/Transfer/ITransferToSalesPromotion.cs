/*
 * Declares one conversion: building a SalesPromotionDTO from a source voucher type, its id and a
 * named parameter dictionary.
 */
using System;
using System.Collections.Generic;
using Ufida.T.PR.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.UA.PR.Transfer
{
   public interface ITransferToSalesPromotion
    {
       SalesPromotionDTO ConvertFromSourceVoucherId(VoucherTypeDTO sourceVoucherType, object sourceVoucherId, Dictionary<String, Object> parameters);
    }
}
