/*
 * Builds a voucher with Amount 10, one detail line with Quantity 3 and a dynamic field Priority of
 * "7". It then prints the C# expression text that DetailFormulaAdapter produces for a formula over
 * the "Details" collection at row 0.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.Formula;

namespace Ufida.T.Examples
{
    /// <summary>019: translate a voucher formula into C# expression text (J043).</summary>
    public static class Example019
    {
        public class SampleVoucherDTO : DTO
        {
            public decimal Amount { get; set; }
            public List<SampleLineDTO> Details { get; set; }
        }

        public class SampleLineDTO : DTO
        {
            public decimal Quantity { get; set; }
        }

        public static void Run(string[] input)
        {
            // The default formula mixes a header field, a detail field and a dynamic field, so all
            // three lookups take part.
            string formula = input.Length > 0 ? input[0] : "voucher.Amount*2+Quantity*1.5+voucher.Priority";
            SampleVoucherDTO dto = new SampleVoucherDTO { Amount = 10, Details = new List<SampleLineDTO> { new SampleLineDTO { Quantity = 3 } } };
            dto.SetDynamicFieldValue("Priority", "7");
            Console.WriteLine(formula + "  =>  " + new DetailFormulaAdapter().FormulaTranslate(formula, dto, "Details", 0));
        }
    }
}
