using System;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.XT.BE;
using Ufida.T.XT.DTO;

namespace Ufida.T.Examples
{
    /// <summary>
    /// 060: a price inquiry XT70 (J212) saved with its ceiling total, then published, withdrawn and stopped;
    /// a quotation XT80 (J213) with its header totals. Data in the folder given.
    /// Input: &lt;data folder&gt; &lt;quantity&gt; &lt;ceiling price&gt; &lt;quoted amount&gt;
    /// </summary>
    public static class Example060
    {
        public static void Run(string[] input)
        {
            DBSessionFactory.UseDataFolder(input[0]);
            TPContext.Current.SetUser(new UserInfo { UserID = "1", ID = "1", Name = "demo", DataSource = "acc060", IsLogin = true, LoginDate = DateTime.Today });
            QueryPrice be = new QueryPrice();
            QueryPriceDTO dto = be.GetInstance(null);
            dto.Code = "XT70-" + DateTime.Now.Ticks;
            dto.QueryPriceDetails.Add(new QueryPriceDetailDTO { Quantity = decimal.Parse(input[1]), OrigCeilingPrice = decimal.Parse(input[2]) });
            be.Create(dto);
            Console.WriteLine("J212 " + dto.Code + " ceiling " + dto.OrigCeilingAmount + " state " + dto.ExecuteState.Code);
            foreach (Func<QueryPriceDTO, QueryPriceDTO> step in new Func<QueryPriceDTO, QueryPriceDTO>[] { be.PublishQuery, be.WithdrawQuery, be.StopQuery })
                Console.WriteLine("J212 " + step.Method.Name + " → " + step(dto).ExecuteState.Code);
            Quotation quotation = new Quotation();
            QuotationDTO q = quotation.GetInstance(null);
            q.Code = "XT80-" + DateTime.Now.Ticks;
            q.QuotationDetails.Add(new QuotationDetailDTO { Quantity = 1, OrigDiscountAmount = decimal.Parse(input[3]), OrigTaxAmount = decimal.Parse(input[3]) * 1.13m });
            quotation.Create(q);
            Console.WriteLine("J213 " + q.Code + " total " + q.OrigTotalAmount + " with tax " + q.OrigTotalTaxAmount);
        }
    }
}
