/*
 * Gives access to common logistics operations through IWLCommon. Voucher-type lookups, partner
 * replacement and the system start date are handed on to WLCommon and ReplacePartnerHelper. Only
 * the free-item check has its own logic: a count query built from three quote-escaped values.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.WL.BE;
using Ufida.T.WL.Interface;

namespace Ufida.T.WL.Service
{
    public class WLCommService : IWLCommon

    {
        /// <summary>
        /// 根据单据类型id获得单据类型
        /// </summary>
        /// <param name="idvoucherType"></param>
        /// <returns></returns>
        public VoucherTypeDTO GetVoucherType(object idvoucherType)
        {
            return WLCommon.GetVoucherType(idvoucherType);
        }

        /// <summary>
        /// 根据单据类型代码获得单据类型
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public VoucherTypeDTO GetVoucherTypeExt(string code)
        {
            return WLCommon.GetVoucherTypeExt(code);
        }

        /// <summary>
        /// Hands both partners to ReplacePartnerHelper, which does all the work.
        /// </summary>
        public void ReplacePartners(PartnerDTO beReplacedPartner, PartnerDTO remainedPartner)
        {
            ReplacePartnerHelper.ReplacePartners(beReplacedPartner, remainedPartner);
        }

        /// <summary>
        /// 校验自由项
        /// </summary>
        /// <param name="idInventory">存货id</param>
        /// <param name="freeitemValue">赋值要检查的自由项的值</param>
        /// <param name="freeitemName">赋值自由项的类型名称，如FreeItem8</param>
        /// <returns></returns>
        public bool IsFreeItemNameExist(string idInventory, string freeitemValue, string freeitemName)
        {
            // Counts enum items that are available for the inventory, have the given name, and
            // belong to the enum with the given name.
            string sql = "select count(ID) FROM eap_EnumItem WHERE id IN (SELECT idEnumitem From AA_EnumFreeItemsAvailable where idInventory='{0}') AND name ='{1}' AND idEnum = (SELECT id FROM dbo.eap_Enum WHERE name ='{2}')";
            // Each value has its single quotes doubled before formatting, so O'Neil becomes
            // O''Neil inside the quoted literal.
            sql = string.Format(sql, EscapeSqlLiteral(idInventory), EscapeSqlLiteral(freeitemValue), EscapeSqlLiteral(freeitemName));
            // Reads the count from the first cell. A count of 0 returns false, and any other count
            // returns true.
            if (Convert.ToInt32(DBSessionFactory.getDBSession().findTable(sql).DataTable.Rows[0][0]) == 0)
            {
                return false;
            }
            return true;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // A null value stays null, and string.Format renders it as an empty string inside the
            // quotes.
            return value == null ? null : value.Replace("'", "''");
        }

        public DateTime GetSystemBeginDateTime()
        {
            // Hands on to WLCommon's logistics start date.
            return WLCommon.GetWLStartDate();
        }
    }


}
