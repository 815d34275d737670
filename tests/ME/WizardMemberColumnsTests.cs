/*
 * Runs member-module service calls against a wizard-made account to check that they read the right
 * member columns and SQL forms. The constructor creates account 66 in a fresh data folder. It
 * inserts member types 01 and 03, members V01 and V02 with points and stored-value rows, and then
 * signs in. Each test adds its own vouchers or details through the shared session, calls one
 * service method and compares the result rows as joined strings. Dispose clears the web context
 * and the user.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Ufida.T.AA.DR.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.ME.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.ME
{
    /// <summary>The member columns and SQL forms the member calls read, on an account made with the wizard (types 01 and 02 with points and stored value, 03 with neither; members V01 and V02 of type 01).</summary>
    public class WizardMemberColumnsTests : IDisposable
    {
        /// <summary>
        /// Session for this test's account, used both to seed rows and inside helpers.
        /// </summary>
        private readonly DBSession db;

        public WizardMemberColumnsTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-169b-" + Guid.NewGuid().ToString("N")));
            db = DBSessionFactory.getDBSession(Wizard.MakeAccount(66, "a66", "pw66", "Member"));
            // Member 1 gets total stored value 500 with 300 balance, and member 2 gets 200 and
            // 200, which the top-up test reads back.
            db.executeNonQuery("insert into AA_DR_MemberType (id,code,name,isintegral,isstorage) values (1,'01','普通',1,1),(3,'03','体验',0,0);" +
                "insert into AA_DR_MemberNew (id,code,name,cardcode,idmembertype,memberstate,effectivedate,ts) values (1,'V01','王一','K01',1,'1636','2026-01-01','t1'),(2,'V02','李二','K02',1,'1636','2026-01-01','t2');" +
                "insert into AA_DR_Member_Integral values (1,100,100,0),(2,0,0,0); insert into AA_DR_Member_Storage (idmember,totalstorage,balanceTotalStorage) values (1,500,300),(2,200,200)");
            Wizard.SignIn(66, "a66", "pw66");
        }

        /// <summary>
        /// Clears the web context and user set up by signing in, so no later test inherits them.
        /// </summary>
        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J063_picking_members_on_a_top_up_fills_a_line_for_each()
        {
            // Card codes are passed as a JSON array along with the column to match them on,
            // CardCode.
            IList<Ufida.T.ME.DTO.MemberStorageDetailDTO> lines = ServiceFactory.getService<IMemberStorage>().MemberChanged("[\"K01\",\"K02\"]", new DateTime(2026, 12, 13), "CardCode", null, true);
            Assert.NotNull(lines);
            // Sorting the lines makes the comparison independent of the order in which the service
            // returns members.
            Assert.Equal(new[] { "1|500|300", "2|200|200" }, lines.Select(l => l.Idmember + "|" + Convert.ToInt32(l.TotalStorageAmount) + "|" + Convert.ToInt32(l.BalanceTotalStorage)).OrderBy(l => l).ToArray());
        }

        [Fact]
        public void J063_the_top_ups_message_helper_answers_each_members_phone_and_mail()
        {
            db.executeNonQuery("update AA_DR_MemberNew set mobilephone='13800000001', email='wy@example.com' where id=1; insert into ME_MemberStorage (id,code,idmember) values (7,'ME26-7',1)");
            // The helper takes filter strings, here picking top-up 7, which belongs to member 1.
            DataRow row = ServiceFactory.getService<IMemberStorage>().getMemberInfo(new[] { "ID='7'" }).DataTable.Rows.Cast<DataRow>().Single();
            Assert.Equal("7|13800000001|wy@example.com", row["id"] + "|" + row["phone"] + "|" + row["mail"]);
        }

        [Fact]
        public void J065_the_points_query_lists_the_members_changes_with_their_identification_code()
        {
            db.executeNonQuery("update AA_DR_MemberNew set identificationcode='330102199001011234' where id=1; insert into AA_DR_MemberIntegralDetails (idmember,integral,integraltype,createdate,vouchercode) values (1,100,'1','2026-12-01','RE-1'),(2,30,'1','2026-12-02','RE-2')");
            IIntegralAdjust adjust = ServiceFactory.getService<IIntegralAdjust>();
            var picked = new List<MemberDTO> { new MemberDTO { CardCode = "K01" } };
            // Only K01 is picked, so member 2's RE-2 change is left out and the identification
            // code comes from member 1.
            Assert.Equal("RE-1|330102199001011234", string.Join(",", adjust.Query(picked).Cast<object>().Select(r => Field(r, "VoucherCode") + "|" + Field(r, "IdentificationCode"))));
            Assert.Equal(1, adjust.QueryPage(picked, 0, 10).TotalCount);
        }

        [Fact]
        public void J067_a_gift_voucher_audited_and_out_of_stock_has_its_voucher_generated()
        {
            // The two audited vouchers differ only in outstockstate, 305 against 304, and the
            // asserts expect a voucher only for the first.
            db.executeNonQuery("insert into ME_IntegralForGift (id,code,idmember,outstockstate,voucherstate) values (1,'ME25-1',1,'305','189'),(2,'ME25-2',1,'304','189');" +
                "insert into ME_IntegralForGift_b (id,idIntegralForGiftDTO,quantity) values (11,1,1),(12,2,1)");
            IIntegralForGift gifts = ServiceFactory.getService<IIntegralForGift>();
            Assert.Equal(new[] { true, false }, new[] { gifts.CheckGenerateVoucher(1), gifts.CheckGenerateVoucher(2) });
        }

        [Fact]
        public void J067_a_gift_voucher_reads_without_its_lines_and_its_message_helper_answers_the_members_phone_and_mail()
        {
            db.executeNonQuery("update AA_DR_MemberNew set mobilephone='13800000001', email='wy@example.com' where id=1; insert into ME_IntegralForGift (id,code,idmember,voucherstate) values (1,'ME25-1',1,'189');" +
                "insert into ME_IntegralForGift_b (id,idIntegralForGiftDTO,quantity) values (11,1,1)");
            IIntegralForGift gifts = ServiceFactory.getService<IIntegralForGift>();
            Ufida.T.ME.DTO.IntegralForGiftDTO gift = gifts.FindByIdWithOutDetail(1);
            // FindByIdWithOutDetail returns the header while the Details list stays empty even
            // though a line exists.
            Assert.Equal("ME25-1|0", gift.Code + "|" + gift.Details.Count);
            DataRow row = gifts.getMemberInfo(new[] { "ID='1'" }).DataTable.Rows.Cast<DataRow>().Single();
            Assert.Equal("13800000001|wy@example.com", row["phone"] + "|" + row["mail"]);
        }

        [Fact]
        public void J070_an_upgrade_to_a_type_without_points_or_stored_value_asks_to_clear_both()
        {
            // The upgrade moves member 1 to type 3, which has neither points nor stored value, and
            // the 300 stored-value detail gives it stored value to clear.
            db.executeNonQuery("insert into ME_MemberUpgrade (id,code,idmember,idnewmembertype,idhandperson) values (1,'U1',1,3,'" + TPContext.Current.User.UserID + "');" +
                "insert into AA_DR_MemberStorageDetails (idmember,storagetype,vouchercode,storage) values (1,'2121','ME26-1',300)");
            DataTable clear = ServiceFactory.getService<IMemberUpgrade>().CheckIsIntegralClear();
            // The second column of each returned row names what must be cleared, in the order
            // balance and then storage.
            Assert.Equal(new[] { "balance", "storage" }, clear.Rows.Cast<DataRow>().Select(r => r[1].ToString()).ToArray());
        }

        /// <summary>
        /// Query returns untyped rows, so fields are read by property name through reflection.
        /// </summary>
        private static object Field(object row, string name) { return row.GetType().GetProperty(name).GetValue(row); }
    }
}
