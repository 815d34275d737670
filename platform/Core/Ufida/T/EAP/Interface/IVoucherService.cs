/*
 * Voucher contract: the select fields for a property with a default, a voucher's VoucherInfo, and
 * formula recalculation of a DTO.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherService
    {
        string GetSelectFields(string voucherName, string propertyName, string selectFieldsDefault);

        VoucherInfo getVoucherInfo(string voucherName);

        /// <summary>按单据的公式重算</summary>
        void Caculate(string voucherName, Ufida.T.EAP.Domains.DTO dto);
    }
}
