/*
 * Checks the gift limit of a retail promotion and the voucher type lookup by code, on an account
 * the wizard makes. The till delegate builds a fresh receipt on each call and lets
 * RunGiftPromotionBp decide whether its cup line is a present. Between the two calls,
 * UpdatePromotionLimited records the first receipt's gift, so the limit of one is used up. Each
 * instance has its own data folder, and Dispose clears HttpContext.Current and the TPContext user.
 */
using System;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PR.BP;
using Ufida.T.PR.DTO;
using Ufida.T.RE.DTO;
using Ufida.T.Tests.Platform;
using Xunit;

namespace Ufida.T.Tests.PR
{
    /// <summary>The promotion's tables on an account the wizard makes, with the account's rows of other modules (inventories, a sale delivery and invoice).</summary>
    public class WizardPromotionLimitTests : IDisposable
    {
        public WizardPromotionLimitTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-030w-" + Guid.NewGuid().ToString("N")));
        }

        public void Dispose() { System.Web.HttpContext.Current = null; TPContext.Current.SetUser(null); }

        [Fact]
        public void J082_J079_a_gift_limited_to_one_cup_is_given_until_a_receipt_records_it_and_a_code_is_told_a_sale_delivery_or_invoice()
        {
            string ds = Wizard.MakeAccount(97, "a97", "pw97", "Member", "Promotion");
            // Inventories 5 and 6 are the receipt's two goods; the delivery and invoice codes are
            // the ones GetVoucherType is asked about at the end.
            DBSessionFactory.getDBSession(ds).executeNonQuery("insert into AA_Inventory (id, code, name) values (5, 'I05', 'A'), (6, 'I06', 'B');"
                + "insert into SA_SaleDelivery (id, code) values (1, 'SA-0001'); insert into SA_SaleInvoice (id, code) values (1, 'SI-0001')");
            Wizard.SignIn(97, "a97", "pw97");
            // promotion 20 gives the cup (6) to a receipt of 20 at store 1, one cup at most
            Func<RetailDTO> till = () =>
            {
                RetailDTO retail = new RetailDTO { Code = "RE-1", Idstore = 1 };
                // 10 pieces at 2 make a line amount of 20, which meets the rule's AmountMeet of
                // 20.
                retail.RetailDetails.Add(new RetailDetailDTO { Code = "0001", Idinventory = 5, Idunit = 1, Quantity = 10, TaxPrice = 2, RetailPrice = 2, TaxAmount = 20 });
                retail.RetailDetails.Add(new RetailDetailDTO { Code = "0002", Idinventory = 6, Idunit = 1, Quantity = 1, TaxPrice = 3.5M, RetailPrice = 3.5M, TaxAmount = 3.5M });
                SalesPromotionDetailDTO rule = new SalesPromotionDetailDTO { AmountMeet = 20, GiftItem = 1 };
                // LimitedGiftQuantity of 1 caps the cup, inventory 6, at one for promotion 20.
                rule.MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = 6, Idunit = 1, IdsalesPromotionDTO = 20, LimitedGiftQuantity = 1 });
                RetailPromotionReturnDTO promotion = new RetailPromotionReturnDTO { PromotionId = 20, PromotionCode = "PR-WG", PromotionType = "1621", MeetCondition = "1629" };
                promotion.Details.Add(rule);
                // Only the first line is handed to the promotion as its qualifying goods; the cup
                // line is the one judged as a gift.
                promotion.RetailDetails.Add(retail.RetailDetails[0]);
                new RunGiftPromotionBp().SelfRunGiftRetailDetail(promotion, retail);
                return retail;
            };
            RetailDTO first = till();
            Assert.True(first.RetailDetails[1].IsPresent);
            // the receipt saved (the retail module notes the promotion on its gift line) records the cup given: the next receipt gets none
            first.RetailDetails[1].PromotionDetails.Add(new RetailDetailPromotionDTO { IdSalesPromotionDTO = 20, PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "1621" } });
            new RetailPromotionBp().UpdatePromotionLimited(first);
            // A second receipt built the same way gets no gift, because promotion 20's one cup is
            // now recorded as given.
            Assert.False(till().RetailDetails[1].IsPresent);
            SalesPromotionBP bp = new SalesPromotionBP();
            // The three answers are joined with spaces so that one comparison checks all of them
            // in order.
            Assert.Equal("SaleDelivery SaleInvoice Retail", bp.GetVoucherType("SA-0001") + " " + bp.GetVoucherType("SI-0001") + " " + bp.GetVoucherType("RE-1"));
        }
    }
}
