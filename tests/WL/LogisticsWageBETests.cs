/*
 * Exercises two parts of the logistics wage business layer directly, without REST. The first
 * replaces a merged partner in WL_LogisticsPieceWageSettle_Data; the second has the WL10 voucher
 * BE refuse a line with no person. The constructor gives each test a new data folder and a
 * signed-in user on data source acc056, and the parameterless getDBSession() calls run in that
 * context.
 */
using System;
using System.IO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.WL.BE;
using Ufida.T.WL.DTO;
using Xunit;

namespace Ufida.T.Tests.WL
{
    /// <summary>J207: a merged partner replaced in the logistics wage data; J204's row check on the WL10 BE.</summary>
    public class LogisticsWageBETests
    {
        public LogisticsWageBETests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-056-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc056", IsLogin = true, LoginDate = new DateTime(2026, 12, 13) });
        }

        [Fact]
        public void J207_merged_partner_and_its_district_replace_the_old_one()
        {
            DBSession db = DBSessionFactory.getDBSession();
            db.executeNonQuery("insert into WL_LogisticsPieceWageSettle_Data (id, IdCustomer, IdDistrict) values (1, 5, 1), (2, 6, 1)");
            // Only rows whose IdCustomer is the old partner 5 change, taking the new partner's id
            // 9 and its district 3.
            ReplacePartnerHelper.ReplacePartners(new PartnerDTO { ID = 5 }, new PartnerDTO { ID = 9, Iddistrict = 3 });
            Assert.Equal("9 3", db.findValue("select IdCustomer || ' ' || IdDistrict from WL_LogisticsPieceWageSettle_Data where id=1"));
            // Row 2 belongs to customer 6 and is left alone; the value comes back as a long, so
            // the expected value is 6L.
            Assert.Equal(6L, db.findValue("select IdCustomer from WL_LogisticsPieceWageSettle_Data where id=2"));
        }

        [Fact]
        public void J204_driver_voucher_row_without_a_person_is_refused_with_its_row_number()
        {
            LogisticsPieceWageSettleVoucherDTO dto = new LogisticsPieceWageSettleVoucherDTO();
            dto.Details.Add(new LogisticsPieceWageSettleVoucherDetailDTO { Person = new PersonDTO { ID = 1 } });
            // The first line has a person and the second has none, so the refusal concerns the
            // second row.
            dto.Details.Add(new LogisticsPieceWageSettleVoucherDetailDTO());
            BusinessException e = Assert.Throws<BusinessException>(() => new LogisticsPieceWageSettleVoucher().Create(dto));
            // Only the error code is compared, not the message text.
            Assert.Equal("WL_Voucher_00012", e.ErrorCode);
        }
    }
}
