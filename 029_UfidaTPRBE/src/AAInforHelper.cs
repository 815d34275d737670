/*
 * Reads master data for the promotion module: a product's member price straight from the
 * AA_InventoryPrice table, and a voucher type definition through the voucher type service. Both
 * methods keep no state and double any single quotes in their inputs before placing them in a
 * query.
 */
using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.PR.BE
{
    /// <summary>
    /// 取档案信息
    /// </summary>
    public static class AAInforHelper
    {
        /// <summary>
        /// 获取商品的会员价
        /// </summary>
        /// <param name="idinventory">商品ID</param>
        /// <param name="idunit">计量单位ID</param>
        public static decimal? GetMemberPrice(object idinventory, object idunit)
        {
            // Both ids must be non-null and render as non-empty text; otherwise the query is
            // skipped and the method returns null.
            if (idinventory != null 
                && idinventory.ToString() != string.Empty
                && idunit != null 
                && idunit.ToString() != string.Empty)
            {
                decimal? memberPrice = null;
                string sql = string.Empty;
                sql = "select MemberPrice from AA_InventoryPrice WHERE idinventory = '{0}'"
                    + "and idunit='{1}'";
                sql = string.Format(sql, idinventory.ToString().Replace("'", "''"), idunit.ToString().Replace("'", "''"));
                UFTable table = DBSessionFactory.getDBSession().findTable(sql);
                if (table.DataTable.Rows.Count > 0)
                {
                    try
                    {
                        // Only the first matching row is read. A stored value that does not parse
                        // as a decimal yields null instead of an exception; this includes a
                        // database null, which renders as empty text.
                        memberPrice = decimal.Parse(table.DataTable.Rows[0]["MemberPrice"].ToString());
                    }
                    catch
                    {
                        memberPrice = null;
                    }
                    return memberPrice;
                }
            }
            return null;
        }

        public static VoucherTypeDTO GetVoucherTypeExt(string code)
        {
            IList vochTypeLst = ServiceFactory.getService<IVoucherTypeService>().FindList("[VoucherTypeDTO].Code='" + (code ?? string.Empty).Replace("'", "''") + "'");
            // Finding no voucher type, or more than one, for the code is reported as broken preset
            // data.
            if (vochTypeLst.Count != 1)
            {
                throw new Exception("单据类型预置数据错误!");
            }
            return ((VoucherTypeDTO)(vochTypeLst[0]));
        }
    }
}
