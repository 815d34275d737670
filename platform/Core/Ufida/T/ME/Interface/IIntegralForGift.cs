/*
 * Voucher service for points-for-gift vouchers, extending
 * IBusinessVoucherService<IntegralForGiftDTO>. Beyond the base voucher operations, it loads a
 * header without its rows and fills reference properties on headers, details, warehouses and unit
 * prices. It checks whether a voucher may be generated, modified or executed. It also looks up
 * members, retail prices and UFTable data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.BusinessVoucher;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.ME.DTO;
using Ufida.T.ME.DTO.MemberMBDTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.ME.Interface
{
    public interface IIntegralForGift : IBusinessVoucherService<IntegralForGiftDTO>
    {
        IntegralForGiftDTO FindByIdWithOutDetail(object id);
        void SyncDetailRefernceProperties(IList<Ufida.T.EAP.Domains.DTO> dtoList);
        void SyncWarehouseReferenceProperties(IList<IntegralForGiftDetailDTO> sendDTOList);
        void SyncInventoryUnitPriceList(IList<IntegralForGiftDetailDTO> sendDTOList);
        void SyncReferenceProperty(bool withDetail, List<Ufida.T.EAP.Domains.DTO> integralForGiftDTOList);
        bool CheckGenerateVoucher(object sourceId);
        bool CanModify(IntegralForGiftDTO dto);
        void UpdateBack(Ufida.T.EAP.Domains.DTO newDTO, Ufida.T.EAP.Domains.DTO oldDTO, Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO voucherTypeDTO, string operationType);
        bool IsExecute(IntegralForGiftDTO dto);
        /// <summary>
        /// The voucher date arrives as a string here and in GetMemberByCard, not as a DateTime.
        /// </summary>
        bool VoucherDateIsExistGift(IList<IntegralForGiftDetailDTO> tempDetailList, string voucherdate);
        /// <summary>
        /// Inventory and unit ids are strings, and the nullable result leaves room for "no price
        /// found".
        /// </summary>
        decimal? SyncInventoryRetailPriceNew(string Idinventory, string Idunit);
        UFTable getMemberInfo(string[] whereSql);
        Ufida.T.AA.DR.DTO.MemberDTO GetMemberByCard(string cardcode, string voucherdate);
        UFTable GetUFTable(string sql);
    }
}
