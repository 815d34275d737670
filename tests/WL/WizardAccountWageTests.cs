/*
 * Builds an account through the wizard with the three wage modules and binds its administrator to
 * a person. It then signs in and creates a piece-wage settlement voucher through the service. It
 * checks that the voucher reads back with its state, data source and wage period filled. It also
 * checks that the payslip page type follows the account's query option. The constructor gives each
 * test instance a fresh data folder, and Dispose clears the HTTP context and the signed-in user so
 * the next test starts unsigned.
 */
using System;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.Tests.Platform;
using Ufida.T.WA.DTO;
using Ufida.T.WA.Interface;
using Ufida.T.WL.DTO;
using Ufida.T.WL.Interface;
using Xunit;

namespace Ufida.T.Tests.WL
{
    /// <summary>An account the wizard makes with the wage modules, with business rows only (a person, its administrator bound to him).</summary>
    public class WizardAccountWageTests : IDisposable
    {
        public WizardAccountWageTests()
        {
            // The GUID makes every instance's folder unique, so accounts made by the wizard in one
            // test never meet those of another.
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-059w-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J078_J202_a_new_WL10_voucher_keeps_its_state_source_and_wage_period_and_the_payslip_page_type_follows_the_accounts_option()
        {
            // Account 52 with user a52 and password pw52; the returned data source name is used to
            // write the person row into that account.
            string ds = Wizard.MakeAccount(52, "a52", "pw52", "Wages", "PieceWage", "WarehousingLogisticsWage");
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into AA_Person (id, code, name) values (7, 'P07', '王芳')");
            // The person binding is written in the system database before SignIn runs.
            DBSessionFactory.getDBSession("CALVERIXSystem").executeNonQuery("update eap_user set IdPerson=7 where name='a52'");
            Wizard.SignIn(52, "a52", "pw52");
            ILogisticsPieceWageSettleVoucher service = ServiceFactory.getService<ILogisticsPieceWageSettleVoucher>();
            LogisticsPieceWageSettleVoucherDTO dto = service.GetInstance(null);
            // The person is set both as a reference and as IdPerson, with today's date as the
            // piece-wage date.
            LogisticsPieceWageSettleVoucherDetailDTO line = new LogisticsPieceWageSettleVoucherDetailDTO { Person = new Ufida.T.AA.DTO.PersonDTO { ID = 7 }, IdPerson = 7, PieceWageDate = DateTime.Today };
            // A single data row: 3 pieces at a labour price of 2 gives the amount 6.
            line.DataDetails.Add(new LogisticsPieceWageSettleVoucherDataDetailDTO { IdPerson = 7, PieceQuantity = 3, LabourPrice = 2, Amount = 6 });
            dto.Details.Add(line);
            service.Create(dto);
            LogisticsPieceWageSettleVoucherDTO back = service.FindById(dto.ID);
            // The three names are joined with spaces; a null reference yields an empty part
            // through ?., so a missing value fails as a string mismatch and not as an exception.
            Assert.Equal("未审 手工录入 " + DateTime.Today.ToString("yyyy.MM"), back.VoucherState?.Name + " " + back.DataSource?.Name + " " + back.WagesPeriodNew?.Name);
            // no query password (MBWageQueryConfig 56193): the query pages of the three modules
            Assert.Equal(PageShowTypeEnum.QueryWagePageOfAll, Assert.Single(ServiceFactory.getService<IMBWeiXinService>().GetWXShowPageType().PageShowType));
        }
    }
}
