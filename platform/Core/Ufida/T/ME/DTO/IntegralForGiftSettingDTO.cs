/*
 * A gift-exchange setting for one inventory item between ExchangeBeginDate and ExchangeEndDate,
 * mapped to ME_IntegralForGiftSetting. Its member types are child rows in MemberTypes.
 */
using System;
using System.Collections.Generic;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.ME.DTO
{
    [Serializable, Table("ME_IntegralForGiftSetting")]
    public class IntegralForGiftSettingDTO : Ufida.T.EAP.Domains.DTO
    {
        public string MemberType { get; set; }
        public string UpdatedBy { get; set; }
        /// <summary>
        /// Unlike the gift voucher's Details, this list has no initializer, so it is null until
        /// assigned.
        /// </summary>
        public IList<IntegralForGiftSettingMemberTypeDTO> MemberTypes { get; set; }
        public DateTime ExchangeEndDate { get; set; }
        public DateTime ExchangeBeginDate { get; set; }
        public object Idinventory { get; set; }
        public InventoryDTO Inventory { get; set; }
    }
}
