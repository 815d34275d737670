/*
 * One settlement line of a member storage voucher, mapped to ME_MemberStorage_MutiSettle, giving
 * the amount paid through a settle style and a bank account. It links to its header both by
 * IdmemberStorageDTO and by the MemberStorage reference. OutRequestNo, TradeNo and PaymentCode
 * carry payment transaction text.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_MemberStorage_MutiSettle")]
    public class MemberStorageMutiSettleDetailDTO : Ufida.T.EAP.Domains.DTO
    {
        public object IdbankAccount { get; set; }
        public object IdsettleStyle { get; set; }
        public decimal? StorageAmount { get; set; }
        public object IdmemberStorageDTO { get; set; }
        public SettleStyleDTO SettleStyle { get; set; }
        public BankAccountDTO BankAccount { get; set; }
        public EnumItem DataSource { get; set; }
        public MemberStorageDTO MemberStorage { get; set; }
        public string OutRequestNo { get; set; }
        public string TradeNo { get; set; }
        public string PaymentCode { get; set; }
    }
}
