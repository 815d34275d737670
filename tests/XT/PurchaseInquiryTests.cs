using System;
using System.IO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.XT.BE;
using Ufida.T.XT.DTO;
using Xunit;

namespace Ufida.T.Tests.XT
{
    /// <summary>J212, J213: price inquiries, bid-winning orders and quotations kept through their BEs.</summary>
    public class PurchaseInquiryTests : IDisposable
    {
        public PurchaseInquiryTests()
        {
            DBSessionFactory.UseDataFolder(Path.Combine(Path.GetTempPath(), "tplus-060-" + Guid.NewGuid().ToString("N")));
            // A fixed login date keeps the test independent of today's date.
            TPContext.Current.SetUser(new UserInfo { UserID = "1", ID = "1", Name = "demo", DataSource = "acc060", IsLogin = true, LoginDate = new DateTime(2026, 12, 13) });
            ServiceFactory.Register(typeof(IEnumService), new EnumService());
            ServiceFactory.Register(typeof(IVoucherTypeService), Ufida.T.Stubs.ServiceStandIn.Create(typeof(IVoucherTypeService))); // not the WF tests' answer
            // Only the ids q01, q02 and q06 are seeded; the assertions compare ExecuteState
            // against these ids, not against codes or names.
            DBSessionFactory.getDBSession().executeNonQuery("insert into eap_enum (id, enumType, code, name) values ('q01','QPExeState','01','未发布'),('q02','QPExeState','02','已发布'),('q06','QPExeState','06','已终止')");
        }

        public void Dispose() { ServiceFactory.Register(typeof(IEnumService), null); ServiceFactory.Register(typeof(IVoucherTypeService), null); }

        /// <summary>
        /// findValue returns one value, so this reads the state of the single row each test writes
        /// per table; the table name is spliced into the SQL as given.
        /// </summary>
        static object State(string table) { return DBSessionFactory.getDBSession().findValue("select ExecuteState from " + table); }

        [Fact]
        public void J212_inquiry_sums_its_ceiling_then_is_published_withdrawn_and_stopped_and_bid_order_published()
        {
            QueryPrice be = new QueryPrice();
            QueryPriceDTO dto = be.GetInstance(null);
            dto.Code = "XT70-1";
            // Ceiling amount is the sum of quantity times ceiling price: 4 × 2.5 + 1 × 10 = 20.
            // The total amount is the sum of discount amounts, and only this line has one: 9.
            dto.QueryPriceDetails.Add(new QueryPriceDetailDTO { Quantity = 4, OrigCeilingPrice = 2.5m, OrigDiscountAmount = 9 });
            dto.QueryPriceDetails.Add(new QueryPriceDetailDTO { Quantity = 1, OrigCeilingPrice = 10 });
            // HasQuotation set to true by the caller is expected to come back false after Create.
            dto.VendorDetails.Add(new QueryPriceVendorDetailDTO { HasQuotation = true });
            be.Create(dto);
            Assert.Equal(20m, dto.OrigCeilingAmount);
            Assert.Equal(9m, dto.OrigTotalAmount);
            Assert.False(dto.VendorDetails[0].HasQuotation);
            Assert.Equal("q01", State("XT_QueryPrice"));
            // The sequence goes publish to q02, withdraw back to q01, then stop to q06, each read
            // from the stored row after the call.
            be.PublishQuery(dto);
            Assert.Equal("q02", State("XT_QueryPrice"));
            be.WithdrawQuery(dto);
            Assert.Equal("q01", State("XT_QueryPrice"));
            be.StopQuery(dto);
            Assert.Equal("q06", State("XT_QueryPrice"));
            // The bid-winning order uses the same PublishQuery call and lands in q02 in its own
            // table.
            BidWinningOrder order = new BidWinningOrder();
            BidWinningOrderDTO bid = order.GetInstance(null);
            bid.Code = "XT90-1";
            order.Create(bid);
            order.PublishQuery(bid);
            Assert.Equal("q02", State("XT_BidWinningOrder"));
        }

        [Fact]
        public void Inquiry_over_the_ceiling_cap_is_refused()
        {
            QueryPrice be = new QueryPrice();
            QueryPriceDTO dto = be.GetInstance(null);
            // 2 × 99999999999999 exceeds the ceiling cap, so Create must throw with error code
            // XT_XT70_Error_02.
            dto.QueryPriceDetails.Add(new QueryPriceDetailDTO { Quantity = 2, OrigCeilingPrice = 99999999999999m });
            Assert.Equal("XT_XT70_Error_02", Assert.Throws<BusinessException>(() => be.Create(dto)).ErrorCode);
            // A count of 0 shows the refused inquiry wrote no header row; count(*) comes back as a
            // long, hence 0L.
            Assert.Equal(0L, DBSessionFactory.getDBSession().findValue("select count(*) from XT_QueryPrice"));
        }

        [Fact]
        public void J213_quotation_totals_skip_deleted_lines_and_bid_totals_stay_empty_without_bid_amounts()
        {
            Quotation be = new Quotation();
            QuotationDTO dto = be.GetInstance(null);
            dto.Code = "XT80-1";
            // Expected totals: 100 + 50 = 150 for the amount, and 113 for tax, since only this
            // line has a tax amount.
            dto.QuotationDetails.Add(new QuotationDetailDTO { OrigDiscountAmount = 100, OrigTaxAmount = 113 });
            dto.QuotationDetails.Add(new QuotationDetailDTO { OrigDiscountAmount = 50 });
            // Marked Delete, this line's 7 is left out of the totals, and it is not stored, so the
            // detail table holds 2 rows.
            dto.QuotationDetails.Add(new QuotationDetailDTO { OrigDiscountAmount = 7, DTOStatus = DTOStatus.Delete });
            be.Create(dto);
            Assert.Equal("150 113", dto.OrigTotalAmount + " " + dto.OrigTotalTaxAmount);
            // No line carries a bid-winning amount, so the bid total stays null rather than 0.
            Assert.Null(dto.BidWinningOrigTotalAmount);
            Assert.Equal(150m, Convert.ToDecimal(DBSessionFactory.getDBSession().findValue("select OrigTotalAmount from XT_Quotation")));
            Assert.Equal(2L, DBSessionFactory.getDBSession().findValue("select count(*) from XT_Quotation_b"));
        }
    }
}
