using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ufida.T.EAP.Domains;
using Ufida.T.PW.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 031: the piece-wage contracts (J083): a settlement voucher's change tracking and clone, a labour
    /// price dimension's import log, and the WeChat wage-query answer as JSON.
    /// Input: &lt;wage total&gt; &lt;error code&gt;
    /// </summary>
    public static class Example031
    {
        public static void Run(string[] input)
        {
            PieceWageSettleVoucherDTO voucher = new PieceWageSettleVoucherDTO { DTOStatus = DTOStatus.Unchanged };
            voucher.WagesYear = 2026;
            voucher.WageTotal = decimal.Parse(input[0]);
            PieceWageSettleVoucherDTO copy = (PieceWageSettleVoucherDTO)voucher.Clone();
            Console.WriteLine("J083 voucher " + voucher.DTOStatus + " changed " + string.Join(",", voucher.ChangedProperties) + "; copy total " + copy.WageTotal + " changed " + string.Join(",", copy.ChangedProperties));
            Console.WriteLine("J083 labour price log " + string.Join(" ", new LabourPriceSettingWeiDuList { IdProcess = "5" }.MakeBatchInsertLogStringList()));
            MbPwWinXinResponseEntity answer = new MbPwWinXinResponseEntity { IsSucceed = false, ErrorMsg = new Error(int.Parse(input[1])), Data = new PwEntity { UserName = "张三", Detail = new List<PwDetailEntity>() } };
            Console.WriteLine("J083 " + JsonConvert.SerializeObject(answer));
        }
    }
}
