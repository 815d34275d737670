/*
 * Checks two payroll DTO contracts: WagesSettleVoucherDTO.SetHeadInfoByDetails lifting a project
 * id from the lines to the header, and CloudTaxRateDTO.CheckDate validating the bracket bounds of
 * a downloaded tax table. Table builds a table from start/end pairs, so each case differs only in
 * its bounds.
 */
using Ufida.T.WA.DTO;
using Xunit;

namespace Ufida.T.Tests.WA
{
    /// <summary>J199: the payroll contracts: the header project from the lines and the downloaded tax table's check.</summary>
    public class PayrollContractTests
    {
        /// <summary>
        /// Bounds are read as (start, end) pairs, so the count must be even; with an odd count
        /// bounds[i + 1] is out of range. Code, rate and deduction derive from i: the pair at i = 2
        /// gets rate "5" and deduction "200".
        /// </summary>
        static CloudTaxRateDTO Table(params string[] bounds)
        {
            CloudTaxRateDTO table = new CloudTaxRateDTO { Name = "个税", UpdateDate = "2026-01-01", BaseLine = "5000" };
            for (int i = 0; i < bounds.Length; i += 2)
                table.TaxRates.Add(new CloudTaxRateDetailsDTO { Code = i.ToString(), Start = bounds[i], End = bounds[i + 1], RateValue = (i + 3).ToString(), RateDel = (i * 100).ToString() });
            return table;
        }

        [Fact]
        public void J199_header_takes_the_project_all_lines_share()
        {
            WagesSettleVoucherDTO voucher = new WagesSettleVoucherDTO();
            voucher.Details.Add(new WagesSettleVoucherDetailDTO { IdProject = 7 });
            voucher.Details.Add(new WagesSettleVoucherDetailDTO { IdProject = 7 });
            // Both lines carry 7, so the header takes 7; after a line with 8 the recomputation
            // clears it to null rather than keeping the earlier value.
            voucher.SetHeadInfoByDetails();
            Assert.Equal(7, voucher.IdProject);
            voucher.Details.Add(new WagesSettleVoucherDetailDTO { IdProject = 8 });
            voucher.SetHeadInfoByDetails();
            Assert.Null(voucher.IdProject);
            // Also pins the message text of error code 2000.
            Assert.Equal("薪资管理模块未启用，请联系管理员", new Error(2000).Msg);
        }

        [Fact]
        public void J199_header_takes_no_project_when_a_later_line_has_none()
        {
            WagesSettleVoucherDTO voucher = new WagesSettleVoucherDTO();
            voucher.Details.Add(new WagesSettleVoucherDetailDTO { IdProject = 7 });
            // A line with no project counts as a difference, even though the first line has one.
            voucher.Details.Add(new WagesSettleVoucherDetailDTO());
            voucher.SetHeadInfoByDetails();
            Assert.Null(voucher.IdProject);
        }

        [Fact]
        public void J199_tax_table_must_start_at_zero_run_on_without_gaps_and_end_open()
        {
            // Valid: starts at 0, the second bracket starts where the first ends, and the last end
            // is empty. The three failures are a gap from 3000 to 3500, a start at 100, and a
            // closed top bracket at 9000.
            Assert.True(Table("0", "3000", "3000", "").CheckDate());
            Assert.False(Table("0", "3000", "3500", "").CheckDate());
            Assert.False(Table("100", "3000", "3000", "").CheckDate());
            Assert.False(Table("0", "3000", "3000", "9000").CheckDate());
        }
    }
}
