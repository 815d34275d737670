/*
 * Keeps members' times cards in ME_MemberProjectStorage_TimesCard. CreateTimesCardDetail adds each
 * line of one project-storage voucher to the card that matches its member, project, package and
 * dates, and creates the card when none matches. SubstractTimesById takes used times and amounts
 * off cards by id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.Interface;

namespace Ufida.T.RE.Service
{
    /// <summary>
    /// 次卡明细：次卡储值单（ME_ProjectStorage）审核时把各行的次数和金额记到会员次卡（ME_MemberProjectStorage_TimesCard，
    /// 按“套餐 + 项目 + 生效日期 + 失效日期”一张）上；扣次时从次卡减去各零售单用掉的次数和金额。次卡明细账此处没有。
    /// </summary>
    public class TimesCardDetailService : ITimesCardDetail
    {
        public void CreateTimesCardDetail(object voucherId, EnumItem voucherType)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Lines come in b.id order, so when two lines fall on the same card, the first creates
            // it and the second adds to it.
            DataTable lines = session.findDataTable("select s.idmember, s.idserviceclass, s.effectivedate, s.expirationdate, b.idserviceproject, b.quantity, b.amount from ME_ProjectStorage_b b join ME_ProjectStorage s on s.id=b.idProjectStorageVoucherDTO where s.id=@id order by b.id",
                new SqlParameter("@id", voucherId));
            foreach (DataRow line in lines.Rows)
            {
                // Builds fresh parameters for each statement, because ADO.NET does not let one
                // SqlParameter sit in two commands' collections. A null quantity or amount becomes
                // 0.
                Func<SqlParameter[]> card = () => new[] { new SqlParameter("@idmember", line["idmember"]), new SqlParameter("@idpackage", line["idserviceclass"]),
                    new SqlParameter("@effectdate", DateOrNull(line["effectivedate"])), new SqlParameter("@expirationdate", DateOrNull(line["expirationdate"])),
                    new SqlParameter("@idserviceproject", line["idserviceproject"]), new SqlParameter("@times", line["quantity"] == DBNull.Value ? 0 : line["quantity"]),
                    new SqlParameter("@amount", line["amount"] == DBNull.Value ? 0 : line["amount"]) };
                // The or-is-null pairs let a null package or date match a null column, which plain
                // = never does in SQL. Example: 10 times on a card at buytimes 4 and balancetimes
                // 1 leaves 14 and 11.
                int added = session.executeNonQuery("update ME_MemberProjectStorage_TimesCard set buytimes=isnull(buytimes,0)+@times, balancetimes=isnull(balancetimes,0)+@times, projectamount=isnull(projectamount,0)+@amount, balanceamount=isnull(balanceamount,0)+@amount" +
                    " where idmember=@idmember and idserviceproject=@idserviceproject and (idserviceprojectpackage=@idpackage or idserviceprojectpackage is null and @idpackage is null)" +
                    " and (effectdate=@effectdate or effectdate is null and @effectdate is null) and (expirationdate=@expirationdate or expirationdate is null and @expirationdate is null)", card());
                // The new card's id is one above the table's maximum (1 in an empty table), and
                // its balances start equal to what was bought.
                if (added == 0)
                    session.executeNonQuery("insert into ME_MemberProjectStorage_TimesCard (id, idmember, idserviceprojectpackage, idserviceproject, effectdate, expirationdate, buytimes, balancetimes, projectamount, balanceamount)" +
                        " select isnull(max(id),0)+1, @idmember, @idpackage, @idserviceproject, @effectdate, @expirationdate, @times, @times, @amount, @amount from ME_MemberProjectStorage_TimesCard", card());
            }
        }

        /// <summary>A date the voucher leaves empty (its DateTime.MinValue) is none.</summary>
        private static object DateOrNull(object value)
        {
            DateTime date;
            // DBNull, or text that parses to DateTime.MinValue, becomes DBNull. Any other value
            // passes unchanged, including text that does not parse.
            return value == DBNull.Value || DateTime.TryParse(Convert.ToString(value), out date) && date == DateTime.MinValue ? DBNull.Value : value;
        }

        public void SubstractTimesById(Dictionary<object, List<TimesCardDTO>> timesCards)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Only the balances drop; buytimes and projectamount stay, and the dictionary's keys
            // are not read.
            foreach (List<TimesCardDTO> cards in timesCards.Values)
                foreach (TimesCardDTO card in cards)
                    session.executeNonQuery("update ME_MemberProjectStorage_TimesCard set balancetimes=isnull(balancetimes,0)-@times, balanceamount=isnull(balanceamount,0)-@amount where id=@id",
                        new SqlParameter("@times", card.UsedTimes ?? 0), new SqlParameter("@amount", card.UsedAmount ?? 0), new SqlParameter("@id", card.ID));
        }
    }
}
