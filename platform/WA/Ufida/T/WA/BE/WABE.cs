/*
 * Voucher classes of the wage module, each built on BusinessVoucherTemplate. Only the settlement
 * voucher adds behaviour of its own, in its audit step. WAVoucher turns the ids of salary items
 * into the names of voucher columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Voucher;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.WA.DTO;

namespace Ufida.T.WA.BE
{
    /// <summary>薪资结算单（WA_WagesSettleVoucher）：审核写审核人、审核日期和已审状态 189</summary>
    public class WagesSettleVoucher : BusinessVoucherTemplate<WagesSettleVoucherDTO>
    {
        /// <summary>
        /// Only sets the three audit fields on DTO; nothing here saves them, so the surrounding
        /// template's audit flow must persist the DTO after this runs.
        /// </summary>
        protected override void OnAuditting()
        {
            DTO.Auditor = UserInfo.UserName;
            DTO.AuditedDate = DateTime.Now;
            DTO.VoucherState = new EnumItem { Id = "189" };
        }
    }

    /// <summary>期初工资</summary>
    public class InitialWage : BusinessVoucherTemplate<InitialWageHeadDTO> { }

    /// <summary>税率表</summary>
    public class TaxRate : BusinessVoucherTemplate<TaxRateDTO> { }

    public static class WAVoucher
    {
        /// <summary>The voucher's column of each salary item the where selects (WI_ + item id).</summary>
        public static List<string> GetWagesSettleVoucherCloumnName(string where)
        {
            // The where text is appended verbatim after " where ", and a null or empty value reads
            // every item. A row with id 7 becomes the column "WI_7".
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select id from AA_SalaryItem" + (string.IsNullOrEmpty(where) ? "" : " where " + where));
            return table.Rows.Cast<DataRow>().Select(r => "WI_" + r["id"]).ToList();
        }
    }
}
