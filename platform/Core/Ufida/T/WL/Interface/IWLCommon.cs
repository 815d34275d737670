/*
 * Contract for shared logistics services: voucher type lookup by id or by code, replacing one
 * partner with another, checking an inventory's free-item name, and the system begin date.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.WL.Interface
{
    /// <summary>仓储物流工资公共服务（059 WLCommService）</summary>
    public interface IWLCommon
    {
        VoucherTypeDTO GetVoucherType(object idvoucherType);
        VoucherTypeDTO GetVoucherTypeExt(string code);
        void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner);
        bool IsFreeItemNameExist(string idInventory, string freeitemValue, string freeitemName);
        DateTime GetSystemBeginDateTime();
    }
}
