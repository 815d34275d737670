/*
 * Builds a promotion voucher from the PR0501 template through the SalesPromotion entity, saves it,
 * and checks the values the save fills in without the test setting them. The constructor points
 * the data layer at a fresh folder, signs in user 1 whose eap_user row links him to marketing
 * organisation 1, and registers the enum service and the voucher type service with ServiceFactory.
 * Dispose registers null for those same two interfaces, so later test classes do not inherit them.
 */
using System;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PR.BE;
using Ufida.T.PR.DTO;
using Xunit;

namespace Ufida.T.Tests.PR
{
    /// <summary>J079 (entity part): a promotion voucher made, its texts built and saved.</summary>
    public class SalesPromotionTests : System.IDisposable
    {
        public void Dispose() { foreach (System.Type t in new[] { typeof(Ufida.T.EAP.Interface.IEnumService), typeof(Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService) }) Ufida.T.EAP.Aop.ServiceFactory.Register(t, null); }

        public SalesPromotionTests()
        {
            // A new GUID-named folder for each instance keeps each test's database apart from
            // every other run.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-029-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc029", IsLogin = true, LoginDate = new DateTime(2026, 12, 13) });
            // the signed-in user of the account, in his marketing organisation (read by the platform's user service)
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_user (id, code, name, IdMarketingOrgan) values ('1', 'demo', 'demo', 1);insert into AA_MarketingOrgan (id, code, name) values (1, '01', '总部')");
            ServiceFactory.Register(typeof(Ufida.T.EAP.Interface.IEnumService), new Ufida.T.EAP.Interface.EnumService());
            ServiceFactory.Register(typeof(Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService), Ufida.T.Stubs.ServiceStandIn.Create(typeof(Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService)));
        }

        [Fact]
        public void J079_single_discount_starts_every_weekday_and_is_saved_with_its_texts()
        {
            SalesPromotion be = new SalesPromotion();
            SalesPromotionDTO dto = be.GetInstance("PR0501");
            dto.Code = "PR-1";
            dto.BeginDate = new DateTime(2026, 12, 1);
            dto.EndDate = new DateTime(2026, 12, 31);
            // The test sets only code and dates; the asserts below read IdmarketingOrgan, Week and
            // PromotionDetails off the same DTO after Create.
            be.Create(dto);
            Assert.Equal(1, Convert.ToInt32(dto.IdmarketingOrgan));
            Assert.Equal("星期一;星期二;星期三;星期四;星期五;星期六;星期日", dto.Week);
            // Reading Week back by ID from PR_SalesPromotion shows the text was stored in the
            // table, not only set on the DTO.
            Assert.Equal(dto.Week, DBSessionFactory.getDBSession().findValue("select Week from PR_SalesPromotion where id=@id", new System.Data.SqlClient.SqlParameter("@id", dto.ID)));
            Assert.False(string.IsNullOrEmpty(dto.PromotionDetails));
        }
    }
}
