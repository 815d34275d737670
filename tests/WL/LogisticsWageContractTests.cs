/*
 * Checks plain data contracts with no database. Clone on a WL10 voucher copies the header fields
 * and gives new line objects whose data rows keep their values. Json.NET reads a TMS answer into
 * the nested TmsResponseEntity and DataEntity types by their lower-case member names. WLError code
 * 2000 carries a fixed message saying the logistics wage module is not enabled.
 */
using Newtonsoft.Json;
using Ufida.T.WL.DTO;
using Xunit;

namespace Ufida.T.Tests.WL
{
    /// <summary>J209: the logistics-wage contracts: a WL10 voucher's clone and the TMS answer's JSON.</summary>
    public class LogisticsWageContractTests
    {
        [Fact]
        public void J209_voucher_clone_copies_header_and_lines_apart_and_TMS_answer_reads()
        {
            LogisticsPieceWageSettleVoucherDTO voucher = new LogisticsPieceWageSettleVoucherDTO { Code = "WL10-1", VoucherTypeCode = "WL10" };
            LogisticsPieceWageSettleVoucherDetailDTO line = new LogisticsPieceWageSettleVoucherDetailDTO();
            line.DataDetails.Add(new LogisticsPieceWageSettleVoucherDataDetailDTO { PieceQuantity = 3 });
            voucher.Details.Add(line);
            // Clone returns the base type, so the result is cast back to the voucher DTO.
            LogisticsPieceWageSettleVoucherDTO copy = (LogisticsPieceWageSettleVoucherDTO)voucher.Clone();
            Assert.Equal("WL10-1", copy.Code);
            Assert.Equal("WL10", copy.VoucherTypeCode);
            // NotSame shows the copied line is a new object, not the original reference.
            Assert.NotSame(line, copy.Details[0]);
            Assert.Equal(3, copy.Details[0].DataDetails[0].PieceQuantity);
            // The JSON key distributionPieceworkDetaiDtolList is spelled exactly as the DTO member
            // is, which is what lets it bind.
            var answer = JsonConvert.DeserializeObject<TmsResponseEntity<DataEntity<TmsPieceworkDataDetailEntity>>>("{\"success\":false,\"errorMsg\":\"x\",\"data\":{\"distributionPieceworkDetaiDtolList\":[{\"code\":\"P1\"}]}}");
            Assert.False(answer.success);
            Assert.Equal("P1", answer.data.distributionPieceworkDetaiDtolList[0].code);
            Assert.Equal("仓储物流工资模块未启用，请联系管理员", new WLError(2000).Msg);
        }
    }
}
