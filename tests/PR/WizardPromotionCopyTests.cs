/*
 * Runs a promotion through SalesPromotionBP on an account that the test Wizard builds with its
 * Member and Promotion modules, then copies it and switches two account options. The constructor
 * only redirects the data folder. The test itself makes the account, inserts the inventory, price
 * and unit rows, and signs in before the first BP call. Dispose resets HttpContext.Current and the
 * TPContext user, so no signed-in state leaks into the next test class.
 */
using System;
using System.IO;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PR.BP;
using Ufida.T.PR.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.PR
{
    /// <summary>On a wizard-made account, a promotion's copy (J079) and the customer-class switch with partners classified (J186).</summary>
    public class WizardPromotionCopyTests : IDisposable
    {
        public WizardPromotionCopyTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-164-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J079_J186_a_promotion_with_an_inventory_line_is_copied_and_CustomerClass_hides_its_item_for_classified_partners()
        {
            // MakeAccount returns the data source name, which opens the account's own session for
            // the inserts below.
            string ds = Wizard.MakeAccount(91, "a91", "pw91", "Member", "Promotion");
            DBSession db = DBSessionFactory.getDBSession(ds);
            // the user's rows: a member type, a store, an inventory with its box unit (12 pieces) and the box's member price
            db.executeNonQuery("insert into AA_DR_MemberType (id, code, name) values (1, '01', 'M'); insert into AA_DR_Store (id, code, name) values (1, 'S01', 'S'); insert into AA_Inventory (id, code, name, idunit) values (5, 'I05', 'A', 1);"
                + "insert into AA_InventoryPrice (idinventory, idunit, retailPriceNew, MemberPrice) values (5, 2, 120, 108); insert into AA_InventoryUnitPrice (id, idinventory, idunit, rateOfExchange) values (1, 5, 2, 12)");
            Wizard.SignIn(91, "a91", "pw91");
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = bp.GetInstance("PR0501");
            // Assigning both in one statement makes the voucher date equal to the begin date.
            dto.VoucherDate = dto.BeginDate = new DateTime(2026, 12, 13);
            dto.EndDate = new DateTime(2026, 12, 31);
            dto.MemberType = "1,01,M;";
            dto.Stores.Add(new SalesPromotionStoreDTO { Code = "0001", Idstore = 1 });
            dto.Details.Add(new SalesPromotionDetailDTO { Code = "0", Idinventory = 5, Idunit = 2, DiscountRate = 0.9M });
            bp.Create(dto);
            // The copy is made from the voucher reloaded by ID, not from the DTO in memory, so it
            // starts from what Create stored.
            SalesPromotionDTO copy = bp.Copy(bp.FindById(dto.ID));
            Assert.Equal(120M, Assert.Single(copy.Details).RetailPrice); // the retail price of the line's unit (IPriceStrategyService)
            // The copy is saved with the same member type as the original.
            copy.MemberType = "1,01,M;";
            bp.Create(copy);
            SalesPromotionDetailDTO line = Assert.Single(bp.FindById(copy.ID).Details);
            // The stored line keeps inventory 5 and unit 2, and its member price of 108 matches
            // the AA_InventoryPrice row of that unit.
            Assert.Equal("5 2 108", line.Idinventory + " " + line.Idunit + " " + line.MemberPrice.Value.ToString("0"));
            // IsPartnerClass is turned on before CustomerClass, which is the title's case of
            // partners already classified; after both, item 2106's CustomUse must read 0.
            ServiceFactory.getService<IAccountOptionService>().Update(new AccInformationDTO { Name = "IsPartnerClass", Value = "1" });
            ServiceFactory.getService<IAccountOptionService>().Update(new AccInformationDTO { Name = "CustomerClass", Value = "1" });
            Assert.Equal(0L, db.findValue("select CustomUse from eap_EnumItem where id='2106'"));
        }
    }
}
