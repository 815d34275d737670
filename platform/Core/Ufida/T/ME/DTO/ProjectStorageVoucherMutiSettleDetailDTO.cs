/*
 * One settlement line of a project storage voucher, mapped to ME_ProjectStorage_MutiSettle. It has
 * the same shape as the member storage settlement line: an amount, a settle style, a bank account
 * and payment transaction codes. It is linked to its header by IdProjectStorageVoucherDTO and by
 * the ProjectStorageVoucher reference.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_ProjectStorage_MutiSettle")]
    public class ProjectStorageVoucherMutiSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? StorageAmount { get; set; }
        public object IdProjectStorageVoucherDTO { get; set; }
        public EnumItem DataSource { get; set; }
        public ProjectStorageVoucherDTO ProjectStorageVoucher { get; set; }
        public SettleStyleDTO SettleStyle { get; set; }
        public string OutRequestNo { get; set; }
        public string TradeNo { get; set; }
        public string PaymentCode { get; set; }
        public object IdbankAccount { get; set; }
        public BankAccountDTO BankAccount { get; set; }
        public object IdsettleStyle { get; set; }
    }
}
