/*
 * Checks that setting WageTotal on an unchanged settlement DTO marks it Modified and records the
 * property, that Clone carries both the value and the change list, and that Error keeps code 2000
 * but turns 42 into 0.
 */
using Ufida.T.EAP.Domains;
using Ufida.T.PW.DTO;
using Xunit;

namespace Ufida.T.Tests.PW
{
    /// <summary>J083: the piece-wage contracts keep their changes and copy them.</summary>
    public class PieceWageContractTests
    {
        [Fact]
        public void J083_settlement_voucher_tracks_its_changes_and_its_clone_keeps_them()
        {
            PieceWageSettleVoucherDTO voucher = new PieceWageSettleVoucherDTO { DTOStatus = DTOStatus.Unchanged };
            voucher.WageTotal = 12.5m;
            PieceWageSettleVoucherDTO copy = (PieceWageSettleVoucherDTO)voucher.Clone();
            Assert.Equal(DTOStatus.Modified, voucher.DTOStatus);
            Assert.Equal(12.5m, copy.WageTotal);
            Assert.Contains("wageTotal", copy.ChangedProperties);
            Assert.Equal(2000, new Error(2000).Code);
            Assert.Equal(0, new Error(42).Code);
        }
    }
}
