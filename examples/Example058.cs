using System;
using Newtonsoft.Json;
using Ufida.T.EAP.Domains;
using Ufida.T.WL.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 058: the logistics-wage contracts (J209): a WL10 voucher with a line and a data row cloned, and a TMS
    /// piecework answer read from its JSON.
    /// Input: &lt;voucher code&gt; &lt;piece quantity&gt; &lt;TMS answer JSON&gt;
    /// </summary>
    public static class Example058
    {
        public static void Run(string[] input)
        {
            LogisticsPieceWageSettleVoucherDTO voucher = new LogisticsPieceWageSettleVoucherDTO { Code = input[0], VoucherTypeCode = "WL10", DTOStatus = DTOStatus.Unchanged };
            LogisticsPieceWageSettleVoucherDetailDTO line = new LogisticsPieceWageSettleVoucherDetailDTO { Code = "0001" };
            line.DataDetails.Add(new LogisticsPieceWageSettleVoucherDataDetailDTO { PieceQuantity = decimal.Parse(input[1]) });
            voucher.Details.Add(line);
            LogisticsPieceWageSettleVoucherDTO copy = (LogisticsPieceWageSettleVoucherDTO)voucher.Clone();
            Console.WriteLine("J209 copy " + copy.Code + " " + copy.VoucherTypeCode + " lines " + copy.Details.Count + " pieces " + copy.Details[0].DataDetails[0].PieceQuantity);
            TmsResponseEntity<DataEntity<TmsPieceworkDataDetailEntity>> answer = JsonConvert.DeserializeObject<TmsResponseEntity<DataEntity<TmsPieceworkDataDetailEntity>>>(input[2]);
            Console.WriteLine("J209 TMS success " + answer.success + " rows " + (answer.data == null ? 0 : answer.data.distributionPieceworkDetaiDtolList.Count) + " " + answer.errorMsg);
        }
    }
}
