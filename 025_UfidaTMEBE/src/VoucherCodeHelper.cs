/*
 * Gets the next automatic voucher code from IVoucherTypeService for a voucher type and DTO.
 * Private comparisons check whether the voucher date and the MemberType, Store, Partner and
 * Warehouse references are the same in two versions of a voucher.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.ME.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    /// <summary>
    /// 单据自动编码工具类
    /// </summary>
    public static class VoucherCodeHelper
    {
        /// <summary>
        /// 单据类型获取自动编码。
        /// </summary>
        /// <param name="voucherTypeCode">单据类型</param>
        /// <returns>最新的自动编码</returns>
        public static string GetNewAutoCode(string voucherTypeCode, DTO voucherDto)
        {
            return ServiceFactory.getService<IVoucherTypeService>().GetNewAutoCode(voucherTypeCode, voucherDto);
        }



        #region 同步从服务器

        /// <summary>
        /// 用于修改单据时，验证值是否改变
        /// </summary>
        /// <param name="newDTO"></param>
        /// <param name="oldDTO"></param>
        /// <returns></returns>
        private static bool IsEqual(DTO newDTO, DTO oldDTO)
        {
            // Both casts require VoucherDate to be set as a DateTime on each DTO.
            DateTime newVoucherDate = (DateTime)newDTO.GetFieldValue("VoucherDate");
            DateTime oldVoucherDate = (DateTime)oldDTO.GetFieldValue("VoucherDate");

            bool isMemberTypeEqual = IsEqual(newDTO, oldDTO, "MemberType");
            bool isStoreEqual = IsEqual(newDTO, oldDTO, "Store");
            bool isPartnerEqual = IsEqual(newDTO, oldDTO, "Partner");
            bool isWarehouseEqual = IsEqual(newDTO, oldDTO, "Warehouse");

            // All five must match; a difference in any one returns false.
            if (newVoucherDate == oldVoucherDate && isMemberTypeEqual && isStoreEqual && isPartnerEqual && isWarehouseEqual)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 用于修改单据时，验证值是否改变
        /// </summary>
        /// <param name="newDTO"></param>
        /// <param name="oldDTO"></param>
        /// <returns></returns>
        private static bool IsEqual(DTO newDTO, DTO oldDTO, string prop)
        {
            // A property that is null or does not hold a DTO becomes null through as, and is then
            // treated as absent.
            DTO newBase = newDTO.GetFieldValue(prop) as DTO;
            DTO oldBase = oldDTO.GetFieldValue(prop) as DTO;

            // Both absent counts as equal; exactly one absent counts as changed.
            if (newBase == null && oldBase == null)
            {
                return true;
            }
            if ((newBase != null && oldBase == null) || (newBase == null && oldBase != null))
            {
                return false;
            }
            object newId = newBase.GetFieldValue("ID");
            object oldId = oldBase.GetFieldValue("ID");
            // IDs are compared with object.Equals, so two boxed IDs of the same type and value are
            // equal, but an int and a long with the same value are not.
            if (newId.Equals(oldId))
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
