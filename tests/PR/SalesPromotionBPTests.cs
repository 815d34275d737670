/*
 * Tests the sales-promotion business processes. Promotion vouchers are created, audited, closed,
 * reopened, updated and deleted through SalesPromotionBP or the platform's generic voucher
 * service, and gift and rebate look-ups are run for sales orders and for the till. The constructor
 * gives each test a new temporary database folder and a logged-in user. It registers IEnumService
 * and IVoucherTypeService, and seeds calendar rows plus a user, a member type, a store and items 5
 * and 6; Dispose clears both services. Tests either build a promotion with NewDiscount and run it
 * through Create and Audit, or insert promotion rows directly with SQL and then query them.
 */
using System;
using System.IO;
using System.Linq;
using System.Data.SqlClient;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.PR.BP;
using Ufida.T.PR.DTO;
using Ufida.T.PR.DTO.Sale;
using Ufida.T.RE.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Xunit;

namespace Ufida.T.Tests.PR
{
    /// <summary>J079 (process part), J081, J082: promotion vouchers kept, sales-order gifts found, POS gifts given.</summary>
    public class SalesPromotionBPTests : System.IDisposable
    {
        /// <summary>
        /// Clears both registrations made in the constructor, so they do not outlive the test.
        /// </summary>
        public void Dispose() { foreach (System.Type t in new[] { typeof(IEnumService), typeof(IVoucherTypeService) }) ServiceFactory.Register(t, null); }

        /// <summary>
        /// One session over the test's data folder, used both to seed rows and to read back what
        /// the BP wrote.
        /// </summary>
        private readonly DBSession db;

        public SalesPromotionBPTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-030-" + Guid.NewGuid().ToString("N")));
            TPContext.Current.SetUser(new UserInfo { UserID = "1", DataSource = "acc030", IsLogin = true, LoginDate = new DateTime(2026, 12, 13), AccountantYear = 2026 });
            ServiceFactory.Register(typeof(IEnumService), new EnumService());
            ServiceFactory.Register(typeof(IVoucherTypeService), Ufida.T.Stubs.ServiceStandIn.Create(typeof(IVoucherTypeService)));
            db = DBSessionFactory.getDBSession();
            Ufida.T.Tests.RE.RetailTests.Calendar(db, "Promotion", "Member");
            // Store 1 and member type 1 (code 01, name M) are the rows NewDiscount's store line
            // and MemberType string refer to; items 5 and 6 are the ones promotion lines and gifts
            // use.
            db.executeNonQuery("insert into eap_user (id, code, name, IdMarketingOrgan) values ('1', 'demo', 'demo', 1); insert into AA_DR_MemberType (id, code, name) values (1, '01', 'M'); insert into AA_DR_Store (id, code, name) values (1, 'S01', 'S');"
                + "insert into AA_Inventory (id, code, name) values (5, 'I05', 'A'); insert into AA_Inventory (id, code, name) values (6, 'I06', 'B');");
        }

        /// <summary>
        /// Builds an unsaved PR0501 promotion with fixed voucher and end dates, a 0.9 overall
        /// discount, member type 1 given as id, code and name, and store 1. Callers pass the begin
        /// date, so they can try a begin before the voucher date or today's date.
        /// </summary>
        private static SalesPromotionDTO NewDiscount(SalesPromotionBP bp, DateTime begin)
        {
            SalesPromotionDTO dto = bp.GetInstance("PR0501");
            dto.Code = "PR-1";
            dto.VoucherDate = new DateTime(2026, 12, 13);
            dto.BeginDate = begin;
            dto.EndDate = new DateTime(2026, 12, 31);
            dto.OverallDiscountRate = 0.9M;
            dto.MemberType = "1,01,M;";
            dto.Stores.Add(new SalesPromotionStoreDTO { Code = "0001", Idstore = 1 });
            return dto;
        }

        [Fact]
        public void J079_whole_order_discount_is_created_and_audited()
        {
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            bp.Create(dto);
            // MemberType is set again before every later Audit, Close, Open and Update call in
            // these tests.
            dto.MemberType = "1,01,M;";
            bp.Audit(dto);
            // After Audit the stored state reads 189, EffectDate has been set, and the store child
            // row was saved under the promotion's id.
            Assert.Equal("189", db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new SqlParameter("@id", dto.ID)));
            Assert.StartsWith("2026-12-13", dto.EffectDate);
            Assert.Equal(1, db.getCount("PR_SalesPromotion_Store", "idSalesPromotionDTO=" + dto.ID));
        }

        // J187: closing the promotion runs the terminal processors of its voucher type's name (SM_VoucherType PR0501: 050's ...ForSingleDiscount), reopening the un-processors
        [Fact]
        public void J187_closing_and_reopening_a_promotion_runs_its_terminal_processors()
        {
            // Removes the constructor's IVoucherTypeService registration for this test only;
            // Dispose clears it again.
            ServiceFactory.Register(typeof(IVoucherTypeService), null);
            string log = Path.Combine(Ufida.T.Platform.Settings.LogFolder, "TPlus.log");
            // Counts log lines that contain a text, or 0 when there is no log file yet. Counts are
            // taken before and after the action, so lines from earlier runs in the same log do not
            // matter.
            Func<string, int> lines = text => File.Exists(log) ? File.ReadAllLines(log).Count(l => l.Contains(text)) : 0;
            int closed = lines("PRTerminalProcessorForSingleDiscount SingleDiscount"), reopened = lines("PRUnTerminalProcessorForSingleDiscount SingleDiscount");
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            bp.Create(dto);
            dto.MemberType = "1,01,M;";
            bp.Audit(dto);
            // Keeps the audited state so Open can be given it back after Close.
            Ufida.T.EAP.Domains.EnumItem audited = dto.VoucherState;
            // Close gets state 190 with Modified status; the row must then read 190, one more
            // terminal-processor line must appear, and no un-processor line may appear.
            dto.VoucherState = new Ufida.T.EAP.Domains.EnumItem { Id = "190", Code = "02" };
            dto.MemberType = "1,01,M;";
            dto.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            bp.Close(dto);
            Assert.Equal("190", db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new SqlParameter("@id", dto.ID)));
            Assert.Equal(closed + 1, lines("PRTerminalProcessorForSingleDiscount SingleDiscount"));
            Assert.Equal(reopened, lines("PRUnTerminalProcessorForSingleDiscount SingleDiscount"));
            dto.VoucherState = audited;
            dto.MemberType = "1,01,M;";
            dto.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            // __old_dto__ carries the stored copy read back before the change, handed to Open
            // together with the modified DTO.
            dto.SetDynamicFieldValue("__old_dto__", bp.FindById(dto.ID));
            bp.Open(dto);
            Assert.Equal("189", db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new SqlParameter("@id", dto.ID)));
            // Open sets the row back to 189 and logs exactly one more un-processor line.
            Assert.Equal(reopened + 1, lines("PRUnTerminalProcessorForSingleDiscount SingleDiscount"));
        }

        // of two copies of an audited promotion read back, B closes it; A's delete, read before the close, is refused (its byte ts) and the promotion is kept, closed
        [Fact]
        public void J079_a_copy_read_before_another_closed_the_promotion_may_not_delete_it()
        {
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            bp.Create(dto);
            dto.MemberType = "1,01,M;";
            bp.Audit(dto);
            // Both copies are read after Audit with the same ts. Closing b changes the stored row,
            // so deleting a must throw and leave the row at 190.
            SalesPromotionDTO a = bp.FindById(dto.ID), b = bp.FindById(dto.ID);
            b.VoucherState = new Ufida.T.EAP.Domains.EnumItem { Id = "190", Code = "02" };
            b.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            bp.Close(b);
            Assert.Throws<IntercurrentException>(() => bp.Delete(a));
            Assert.Equal("190", db.findValue("select VoucherState from PR_SalesPromotion where id=@id", new SqlParameter("@id", dto.ID)));
        }

        // a type-10 promotion names its customer; 029 reads the customer's address contact from AA_PartnerAddress on create, read-back and change
        [Fact]
        public void J079_a_cash_back_promotion_for_a_customer_is_read_back_with_his_address_contact_and_changed()
        {
            // Customer 8 is seeded as an enabled sell customer for the promotion's customer row to
            // refer to.
            db.executeNonQuery("insert into AA_Partner (id, code, name, sellcustomer, disabled) values (8, 'C08', 'P', 1, 0)");
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            dto.PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "2103", Code = "10" };
            dto.Customers.Add(new SalesPromotionCustomerDTO { IdCustomer = 8 });
            dto.Details.Add(new SalesPromotionDetailDTO { Code = "0", Idinventory = 5, Idunit = 1, QuantityMeet = 6, DiscountAmount = 4 });
            bp.Create(dto);
            // The address row is inserted after Create and still shows on FindById, so the contact
            // is read when the promotion is read back, not stored with it.
            db.executeNonQuery("insert into AA_PartnerAddress (id, idpartner, contact, mobilePhone) values (1, 8, 'Li', '13800000008')");
            SalesPromotionCustomerDTO read = Assert.Single(bp.FindById(dto.ID).Customers);
            Assert.Equal("Li 13800000008", string.Join(" ", read.Customer.PartnerAddresDTOs.Select(a => a.Contact + " " + a.MobilePhone)));
            // Update is given the changed DTO and the stored copy. The unfiltered findValue works
            // because the table holds only this promotion.
            dto.EndDate = new DateTime(2027, 1, 20);
            dto.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            dto.SetDynamicFieldValue("__old_dto__", bp.FindById(dto.ID));
            bp.Update(dto);
            Assert.StartsWith("2027-01-20", Convert.ToString(db.findValue("select EndDate from PR_SalesPromotion")));
        }

        [Fact]
        public void J079_a_weekend_promotion_is_created_and_changed_before_its_audit()
        {
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            // Clears Monday to Friday and leaves Saturday and Sunday as GetInstance set them.
            dto.IsMonday = dto.IsTuesday = dto.IsWednesday = dto.IsThursday = dto.IsFriday = false;
            bp.Create(dto); // its weekdays are named from the resource text of the seven days
            // A new, unaudited promotion reads state 181 and UseQuantity 0; || joins the two
            // columns into one string for a single comparison.
            Assert.Equal("181 0", db.findValue("select VoucherState || ' ' || UseQuantity from PR_SalesPromotion"));
            dto.EndDate = new DateTime(2027, 1, 20);
            dto.MemberType = "1,01,M;";
            dto.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            dto.SetDynamicFieldValue("__old_dto__", bp.FindById(dto.ID));
            bp.Update(dto);
            Assert.StartsWith("2027-01-20", Convert.ToString(db.findValue("select EndDate from PR_SalesPromotion")));
        }

        // the promotion read back (the platform's voucher service, as REST and the cards reach the BP) carries its type's code and name
        // from eap_enum, so the extension of an audited promotion's end date is logged and a type-00 promotion's empty detail row is not answered
        [Fact]
        public void J079_extending_an_audited_promotion_read_back_writes_the_operation_log()
        {
            // The generic voucher service wraps SalesPromotionBP, and Create, Audit, FindById and
            // Update all go through it.
            var svc = new Ufida.T.BAP.BusinessApplication.BusinessVoucher.BusinessVoucherServiceBase<SalesPromotionBP, SalesPromotionDTO>();
            SalesPromotionDTO dto = NewDiscount(new SalesPromotionBP(), new DateTime(2026, 12, 13));
            svc.Create(dto);
            dto.MemberType = "1,01,M;";
            svc.Audit(dto);
            // Two detail rows are added by SQL, one for item 5 and one with a null item; the
            // read-back must list only 5.
            db.executeNonQuery("insert into PR_SalesPromotion_b (id, idSalesPromotionDTO, idinventory) values (91, @id, 5), (92, @id, null)", new SqlParameter("@id", dto.ID));
            SalesPromotionDTO d = svc.FindById(dto.ID);
            Assert.Equal("00 整单折扣 5", d.PromotionType.Code + " " + d.PromotionType.Name + " " + string.Join(",", d.Details.Select(x => x.Idinventory)));
            // IsChanged plus an EndDate later than the audited one makes Update log an extension,
            // and the expected log text holds the old and new end dates.
            d.IsChanged = true; d.EndDate = new DateTime(2027, 2, 28); d.MemberType = "1,01,M;"; d.DTOStatus = Ufida.T.EAP.Domains.DTOStatus.Modified;
            svc.Update(d);
            Assert.Equal("延长失效日期[2026-12-31]到[2027-02-28]", db.findValue("select Description from EAP_OperationLog"));
        }

        [Fact]
        public void J079_a_new_promotion_takes_its_type_defaults_from_the_account_enumerations()
        {
            SalesPromotionDTO dto = new SalesPromotionBP().GetInstance("PR0506");
            // GetInstance("PR0506") fills the five enumeration fields with these ids and turns
            // IsMultipleGift on.
            Assert.Equal("1620|1628|2105|2166|2110", string.Join("|", dto.PromotionType.Id, dto.MeetCondition.Id, dto.PromotionCustomer.Id, dto.PromotionStore.Id, dto.TrussCondition.Id));
            Assert.True(dto.IsMultipleGift);
        }

        [Fact]
        public void J079_a_promotion_may_not_begin_before_its_voucher_date()
        {
            SalesPromotionBP bp = new SalesPromotionBP();
            // The begin date is set before the voucher date, so Create throws a BusinessException
            // whose message carries PR_SalesPromotion_00073.
            BusinessException e = Assert.Throws<BusinessException>(() => bp.Create(NewDiscount(bp, new DateTime(2026, 12, 1))));
            Assert.Contains("PR_SalesPromotion_00073", e.Message);
        }

        [Fact]
        public void J081_a_sales_line_of_12_meets_the_buy_10_get_1_gift_promotion()
        {
            db.executeNonQuery("insert into PR_SalesPromotion (id, code, promotiontype, voucherstate, begindate, enddate, ts, ismemberintegral, IsMultipleGift, AboveDiscountEffect, promotionObject) values (10, 'PR-SG1', '2104', '189', '2026-12-01', '2026-12-31', X'01', 0, 0, 0, '1625');"
                + "insert into PR_SalesPromotion_Customer (id, idSalesPromotionDTO, idCustomer) values (10, 10, 7);"
                + "insert into PR_SalesPromotion_b (id, idSalesPromotionDTO, idinventory, idunit, quantitymeet, giftitem) values (11, 10, 5, 1, 10, 1);"
                + "insert into PR_SalesPromotion_Mult (id, idSalesPromotionDetailDTO, idinventory, idunit, retailprice) values (12, 11, 6, 1, 3.5);");
            PromotionRequestInfo request = new PromotionRequestInfo { Idcustomer = "7", VoucherDate = new DateTime(2026, 12, 13) };
            // A line of 12 of item 5 reaches the 10 threshold. The response echoes 12 as
            // QuantityMeet, gift item 6 and the line's key row1.
            request.PromotionRequestDetailList.Add(new PromotionRequestDetailInfo { IdInventory = "5", Idunit = "1", Quantity = 12, Amount = 24, DiscountRate = 1, InventoryKey = "row1" });
            PromotionResponseInfo response = new SalesPromotionBP().GetSaleFullGiftInfos(request);
            Ufida.T.PR.DTO.Sale.SolutionDTO solution = Assert.Single(response.Details);
            Assert.Equal("PR-SG1", solution.Code);
            Assert.Equal("12", solution.QuantityMeet);
            Assert.Equal(6L, Convert.ToInt64(Assert.Single(solution.Gifts).IdInventory));
            Assert.Equal("row1", Assert.Single(solution.RequestInventoryKeyList));
        }

        [Fact]
        public void J082_a_receipt_of_20_gets_its_cup_free_from_the_whole_receipt_gift()
        {
            // The first line holds 10 of item 5 at 2, so 20 in all, meeting the rule's AmountMeet
            // of 20; the second line holds 1 of item 6 at 3.5.
            RetailDTO retail = new RetailDTO { Code = "RE-1", Idstore = 1 };
            retail.RetailDetails.Add(new RetailDetailDTO { Code = "0001", Idinventory = 5, Idunit = 1, Quantity = 10, TaxPrice = 2, RetailPrice = 2, TaxAmount = 20 });
            retail.RetailDetails.Add(new RetailDetailDTO { Code = "0002", Idinventory = 6, Idunit = 1, Quantity = 1, TaxPrice = 3.5M, RetailPrice = 3.5M, TaxAmount = 3.5M });
            SalesPromotionDetailDTO rule = new SalesPromotionDetailDTO { AmountMeet = 20, GiftItem = 1 };
            rule.MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = 6, Idunit = 1 });
            RetailPromotionReturnDTO promotion = new RetailPromotionReturnDTO { PromotionId = 20, PromotionCode = "PR-WG", PromotionType = "1621", MeetCondition = "1629" };
            promotion.Details.Add(rule);
            // Only the first line is listed as taking part, so the item-6 line is left free to
            // become the gift.
            promotion.RetailDetails.Add(retail.RetailDetails[0]);
            Assert.True(new RunGiftPromotionBp().SelfRunGiftRetailDetail(promotion, retail));
            RetailDetailDTO cup = retail.RetailDetails[1];
            // The gift line is marked present, and its 3.5 moves wholly into DetailDiscountAmount,
            // leaving TaxAmount at 0; the paying line is not marked present.
            Assert.True(cup.IsPresent);
            Assert.Equal(0M, cup.TaxAmount);
            Assert.Equal(3.5M, cup.DetailDiscountAmount);
            Assert.False(retail.RetailDetails[0].IsPresent);
        }

        [Fact]
        public void J082_the_POS_list_of_a_type_holds_the_audited_promotions_of_today_with_their_lines()
        {
            // Shared row tail: all-day times and every weekday set.
            string days = ", '00:00:00', '23:59:59', 1, 1, 1, 1, 1, 1, 1)";
            // PR-01 is type 2104, state 189 and spans today; PR-02 ended 20 days ago; PR-03 has
            // state 181; PR-04 has type 1615. The dates are relative to now, so only PR-01
            // qualifies for type 2104 on any day.
            db.executeNonQuery("insert into PR_SalesPromotion (id, code, promotiontype, voucherstate, begindate, enddate, begintime, endtime, ismonday, istuesday, iswednesday, isthursday, isfriday, issaturday, issunday) values "
                + "(1, 'PR-01', '2104', '189', datetime(date('now', '-5 days')), datetime(date('now', '5 days'))" + days + ", (2, 'PR-02', '2104', '189', datetime(date('now', '-30 days')), datetime(date('now', '-20 days'))" + days
                + ", (3, 'PR-03', '2104', '181', datetime(date('now', '-5 days')), datetime(date('now', '5 days'))" + days + ", (4, 'PR-04', '1615', '189', datetime(date('now', '-5 days')), datetime(date('now', '5 days'))" + days + ";"
                + "insert into PR_SalesPromotion_MemberType (id, idSalesPromotionDTO, idmembertype) values (1, 1, 1), (2, 2, 1), (3, 3, 1), (4, 4, 1);"
                + "insert into PR_SalesPromotion_b (id, idSalesPromotionDTO, idinventory, idunit, DiscountRate) values (1, 1, 5, 1, 0.8), (2, 1, 6, 1, 0.5), (3, 4, 5, 1, 0.9)");
            SalesPromotionDTO found = Assert.Single(new RetailPromotionBp().PromotionBasicFilter("2104", 0));
            Assert.Equal("PR-01", found.Code);
            // Both of PR-01's lines come back with inventory codes filled; the strings are sorted
            // so row order does not matter.
            Assert.Equal(new[] { "I05 0.8", "I06 0.5" }, found.Details.Select(d => d.Inventory.Code + " " + d.DiscountRate).OrderBy(x => x));
        }

        // a customer promotion of type 10 (单品返现) keeps its line's cash back and piece condition (PR_SalesPromotion_b's columns)
        [Fact]
        public void J079_a_single_item_cash_back_promotion_keeps_its_cash_back()
        {
            db.executeNonQuery("insert into AA_Partner (id, code, name, sellcustomer, disabled) values (8, 'C08', 'P', 1, 0)");
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            dto.PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "2103", Code = "10" };
            dto.Customers.Add(new SalesPromotionCustomerDTO { IdCustomer = 8 });
            // PieceMeet 6 and DiscountAmount 4 must both survive Create and FindById.
            dto.Details.Add(new SalesPromotionDetailDTO { Code = "0", Idinventory = 5, Idunit = 1, QuantityMeet = 6, PieceMeet = 6, DiscountAmount = 4 });
            bp.Create(dto);
            SalesPromotionDetailDTO read = Assert.Single(bp.FindById(dto.ID).Details);
            Assert.Equal("4 6", read.DiscountAmount + " " + read.PieceMeet);
        }

        // the sales order's single-item rebate look-up of a line with a quantity closes its condition's bracket and finds customer 7's rebate
        [Fact]
        public void J081_the_single_item_rebate_look_up_of_a_sales_line_finds_its_customers_rebate()
        {
            // Seeds promotion 20 (type 2103, state 189) for customer 7; its line gives back 4 on
            // 10 of item 5.
            db.executeNonQuery("insert into PR_SalesPromotion (id, code, promotiontype, voucherstate, begindate, enddate, effectdate, ts, ismemberintegral, IsMeetCondition, cashbackway, basePrice) values (20, 'PR-CB1', '2103', '189', '2026-12-01', '2026-12-31', '2026-12-01', X'01', 0, 1, '1634', '1');"
                + "insert into PR_SalesPromotion_Customer (id, idSalesPromotionDTO, idCustomer) values (20, 20, 7);"
                + "insert into PR_SalesPromotion_b (id, idSalesPromotionDTO, idinventory, idunit, quantitymeet, discountamount) values (21, 20, 5, 1, 10, 4);");
            // A quantity of 12 for customer 7, item 5 and unit 1 on a date inside the range
            // reaches the 10 threshold, so PR-CB1 with value 4 is found.
            var found = new SalesPromotionBP().GetSaleSingleCashBackInfo(new DateTime(2026, 12, 13), "7", "5", "1", 12M);
            Assert.Equal("PR-CB1 4", found.Code + " " + found.DiscountValue);
        }

        // a gift with 9 of its total 10 given before today and a daily limit of 3 has 1 left, not the day's 3
        [Fact]
        public void J082_a_gift_near_its_total_limit_keeps_to_it_whatever_the_day_allows()
        {
            // Records 9 of item 6 sold under promotion 20 at store 1 on an earlier day.
            db.executeNonQuery("insert into PR_SalesPromotion_LimitSale (idstore, idinventory, idSalesPromotionDTO, SaleQuantity, createdtime) values (1, 6, 20, 9, '2026-01-01')");
            // Total 10 minus 9 sold leaves 1, which is less than the daily 3, so 1 is returned.
            Assert.Equal(1M, new RetailPromotionBp().GetLimitedGiftQuantity(10, 3, "6", "20", "1"));
        }

        // a sales order's look-up lists and matches the audited single-item gift (type 11) of customer 7 with its gift row, none for customer 9
        [Fact]
        public void J081_the_sales_order_look_up_finds_the_gift_promotion_of_its_customer_only()
        {
            // Customer 7 must exist as a sell customer for the promotion's customer row.
            db.executeNonQuery("insert into AA_Partner (id, code, name, sellcustomer, disabled) values (7, 'C07', 'P', 1, 0)");
            SalesPromotionBP bp = new SalesPromotionBP();
            SalesPromotionDTO dto = NewDiscount(bp, new DateTime(2026, 12, 13));
            dto.PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "2104", Code = "11" };
            dto.PromotionCustomer = new Ufida.T.EAP.Domains.EnumItem { Id = "2105" };
            dto.PromotionObject = new Ufida.T.EAP.Domains.EnumItem { Id = "1625" };
            dto.Customers.Add(new SalesPromotionCustomerDTO { IdCustomer = 7 });
            dto.Details.Add(new SalesPromotionDetailDTO { Code = "0", Idinventory = 5, Idunit = 1, QuantityMeet = 6, GiftItem = 2 });
            dto.Details[0].MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = 6, Idunit = 1 });
            bp.Create(dto);
            dto.MemberType = "1,01,M;";
            bp.Audit(dto);
            // An order for customer 7 with 20 of item 5, above the line's threshold of 6.
            QueryPromotionParameterDTO order = new QueryPromotionParameterDTO { Idcustomer = 7, VoucherDate = new DateTime(2026, 12, 13) };
            order.Details.Add(new QueryPromotionDetailParameterDTO { IdInventory = 5, Idunit = 1, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5, Idunit = 1 }, Quantity = 20, DiscountRate = 1 });
            // Matching with object 1625 returns the one promotion with gift item 6; customer 9
            // gets none because only customer 7 is named.
            SalesPromotionDTO found = Assert.Single(new NewSalesPromotionBP(order).MatchSalesSingleFullGift(order.Details, "1625"));
            Assert.Equal("PR-1 6", found.Code + " " + Assert.Single(found.Details[0].MultDetails).Idinventory);
            Assert.Empty(new NewSalesPromotionBP().GetAllSalesPromotions(9, new DateTime(2026, 12, 13)));
        }

        // the till's single-item gift look-up gives the gift of an audited 单品满赠 (6 of item 5 give item 6) to a receipt of 20, none to one of 2;
        // the gift item is kept by batch, so the gift grid shows its batch column
        [Fact]
        public void J082_the_till_gives_the_single_item_gift_to_a_receipt_that_meets_it()
        {
            // Unit 1 has to exist and item 6 has to be batch-tracked for the gift grid to add its
            // Batch column.
            db.executeNonQuery("insert into AA_Unit (id, code, name) values (1, '01', 'U'); update AA_Inventory set isbatch=1 where id=6");
            SalesPromotionBP bp = new SalesPromotionBP();
            // the till takes the promotions that run today
            SalesPromotionDTO dto = NewDiscount(bp, DateTime.Today);
            // Ends a day after it begins, so the promotion covers today.
            dto.EndDate = DateTime.Today.AddDays(1);
            dto.PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "1620", Code = "05" };
            dto.PromotionStore = new Ufida.T.EAP.Domains.EnumItem { Id = "2162" };
            dto.PromotionObject = new Ufida.T.EAP.Domains.EnumItem { Id = "1625" };
            dto.Details.Add(new SalesPromotionDetailDTO { Code = "0", Idinventory = 5, Idunit = 1, QuantityMeet = 6, GiftItem = 1 });
            dto.Details[0].MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = 6, Idunit = 1 });
            bp.Create(dto);
            dto.MemberType = "1,01,M;";
            bp.Audit(dto);
            // Builds a store-1 receipt with the given quantity of item 5 at 2 each and runs the
            // single-item gift look-up over the promotions AllPromotionBasicFilter(1) returns.
            Func<decimal, System.Collections.Generic.List<RetailPromotionReturnDTO>> till = quantity => {
                RetailDTO retail = new RetailDTO { Code = "RE-1", Idstore = 1 };
                retail.RetailDetails.Add(new RetailDetailDTO { Code = "0001", Idinventory = 5, Idunit = 1, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = 5, Idunit = 1, Unit = new Ufida.T.AA.DTO.UnitDTO { ID = 1 } }, Quantity = quantity, TaxPrice = 2, RetailPrice = 2, TaxAmount = 2 * quantity, DiscountRate = 1 });
                return new SinglePromotionBp(new Ufida.T.AA.DR.DTO.StoreDTO { ID = 1, Code = "S01" }, new RetailPromotionBp().AllPromotionBasicFilter(1), retail).GetAllSingleFullGift(new System.Collections.Generic.List<FreeItem>()); };
            // 20 of item 5 meets the threshold of 6, but 2 does not, so the second receipt gets no
            // gift.
            RetailPromotionReturnDTO gift = Assert.Single(till(20));
            Assert.Equal("PR-1 6", gift.PromotionCode + " " + Assert.Single(gift.PromotionGifts).Idinventory);
            Assert.Contains("Batch", gift.ViewInfos.Select(v => v.key));
            Assert.Empty(till(2));
        }

        // a deleted promotion (the platform's voucher service) takes its lines' gift rows with it, so the next promotion's line, which takes the deleted line's id, reads back only its own gift
        [Fact]
        public void J079_a_deleted_single_item_gift_promotion_leaves_its_gift_rows_to_no_later_promotion()
        {
            db.executeNonQuery("insert into AA_Partner (id, code, name, sellcustomer, disabled) values (8, 'C08', 'P', 1, 0)");
            var svc = new Ufida.T.BAP.BusinessApplication.BusinessVoucher.BusinessVoucherServiceBase<SalesPromotionBP, SalesPromotionDTO>();
            // Creates, through the service, a type-11 promotion for customer 8 whose one line
            // gives the given gift item.
            Func<string, long, SalesPromotionDTO> make = (code, gift) =>
            {
                SalesPromotionDTO dto = NewDiscount(new SalesPromotionBP(), new DateTime(2026, 12, 13));
                dto.Code = code;
                dto.PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "2104", Code = "11" };
                dto.Customers.Add(new SalesPromotionCustomerDTO { IdCustomer = 8 });
                SalesPromotionDetailDTO line = new SalesPromotionDetailDTO { Code = "0", Idinventory = 5, Idunit = 1, QuantityMeet = 6, GiftItem = 2 };
                line.MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = gift, Idunit = 1 });
                dto.Details.Add(line);
                svc.Create(dto);
                return dto;
            };
            // Deleting the first promotion must remove its gift row, leaving the gift table empty.
            svc.Delete(svc.FindById(make("PR-C11", 6).ID));
            Assert.Equal(0, db.getCount("PR_SalesPromotion_Mult", "1=1"));
            // The second promotion's gift is item 5, so a single row for item 5 shows that nothing
            // of the deleted promotion (item 6) is attached.
            SalesPromotionDetailDTO read = Assert.Single(svc.FindById(make("PR-C12", 5).ID).Details);
            Assert.Equal(5L, Convert.ToInt64(Assert.Single(read.MultDetails).Idinventory));
        }

        // two audited 单品满赠 of today whose gift rows share unit 1 (6 of item 5 give item 6, 10 of item 7 give 2 of item 5) both give their gift at the till
        [Fact]
        public void J082_the_till_gives_the_gifts_of_two_promotions_whose_gift_rows_share_a_unit()
        {
            db.executeNonQuery("insert into AA_Unit (id, code, name) values (1, '01', 'U');"
                + "insert into AA_Inventory (id, code, name) values (7, 'I07', 'C')");
            // Creates and audits a promotion running today in which meet units of item give count
            // of gift, with every row on unit 1.
            Action<string, long, decimal, long, int> make = (code, item, meet, gift, count) =>
            {
                SalesPromotionBP bp = new SalesPromotionBP();
                SalesPromotionDTO dto = NewDiscount(bp, DateTime.Today);
                dto.Code = code;
                dto.EndDate = DateTime.Today.AddDays(1);
                dto.PromotionType = new Ufida.T.EAP.Domains.EnumItem { Id = "1620", Code = "05" };
                dto.PromotionStore = new Ufida.T.EAP.Domains.EnumItem { Id = "2162" };
                dto.PromotionObject = new Ufida.T.EAP.Domains.EnumItem { Id = "1625" };
                dto.Details.Add(new SalesPromotionDetailDTO { Code = "0", Idinventory = item, Idunit = 1, QuantityMeet = meet, GiftItem = count });
                dto.Details[0].MultDetails.Add(new SalesPromotionMultDetailDTO { Idinventory = gift, Idunit = 1 });
                bp.Create(dto);
                dto.MemberType = "1,01,M;";
                bp.Audit(dto);
            };
            // PR-PG1: 6 of item 5 give 1 of item 6. PR-PG2: 10 of item 7 give 2 of item 5.
            make("PR-PG1", 5, 6, 6, 1);
            make("PR-PG2", 7, 10, 5, 2);
            RetailDTO retail = new RetailDTO { Code = "RE-1", Idstore = 1 };
            // 20 each of items 5 and 7, enough for both thresholds.
            foreach (long item in new long[] { 5, 7 })
                retail.RetailDetails.Add(new RetailDetailDTO { Code = "000" + item, Idinventory = item, Idunit = 1, Inventory = new Ufida.T.AA.DTO.InventoryDTO { ID = item, Idunit = 1, Unit = new Ufida.T.AA.DTO.UnitDTO { ID = 1 } }, Quantity = 20, TaxPrice = 2, RetailPrice = 2, TaxAmount = 40, DiscountRate = 1 });
            System.Collections.Generic.List<RetailPromotionReturnDTO> gifts = new SinglePromotionBp(new Ufida.T.AA.DR.DTO.StoreDTO { ID = 1, Code = "S01" }, new RetailPromotionBp().AllPromotionBasicFilter(1), retail).GetAllSingleFullGift(new System.Collections.Generic.List<FreeItem>());
            // Each promotion must list only its own gift item, and the results are sorted by code.
            Assert.Equal(new[] { "PR-PG1 6", "PR-PG2 5" }, gifts.Select(g => g.PromotionCode + " " + string.Join(",", g.PromotionGifts.Select(x => x.Idinventory))).OrderBy(x => x));
        }
    }
}
