using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Ufida.T.AA.DTO;
using Ufida.T.WA.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 054: the payroll contracts (J199): a payroll voucher's header project from its lines, a downloaded
    /// tax table's check, and the WeChat payslip answer as JSON.
    /// Input: &lt;project id of line 1&gt; &lt;project id of line 2&gt; &lt;tax bounds, e.g. 0-3000,3000-&gt; &lt;error code&gt;
    /// </summary>
    public static class Example054
    {
        public static void Run(string[] input)
        {
            WagesSettleVoucherDTO voucher = new WagesSettleVoucherDTO();
            voucher.Details.Add(new WagesSettleVoucherDetailDTO { IdProject = input[0] });
            voucher.Details.Add(new WagesSettleVoucherDetailDTO { IdProject = input[1] });
            voucher.SetHeadInfoByDetails();
            Console.WriteLine("J199 header project " + (voucher.IdProject ?? "(none)"));
            CloudTaxRateDTO table = new CloudTaxRateDTO { Name = "个税", UpdateDate = "2026-01-01", BaseLine = "5000" };
            int i = 0;
            foreach (string bound in input[2].Split(','))
            {
                string[] se = bound.Split('-');
                table.TaxRates.Add(new CloudTaxRateDetailsDTO { Code = (++i).ToString(), Start = se[0], End = se[1], RateValue = (i * 3).ToString(), RateDel = (i * 100 - 100).ToString() });
            }
            Console.WriteLine("J199 tax table valid " + table.CheckDate());
            Console.WriteLine("J199 " + JsonConvert.SerializeObject(new MbWinXinResponseEntity { IsSucceed = false, ErrorMsg = new Error(int.Parse(input[3])) }));
        }
    }
}
