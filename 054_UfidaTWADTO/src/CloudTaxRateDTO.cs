/*
 * Validates a personal income tax deduction table received as strings. CloudTaxRateDTO checks its
 * header fields, then walks TaxRates in order, asking each CloudTaxRateDetailsDTO to check itself
 * and to check how it follows the bracket before it. A table passes only when the first bracket
 * starts at 0, each later bracket starts where the previous one ends with strictly larger
 * RateValue and RateDel, and the last bracket has no End.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Ufida.T.WA.DTO
{
    /// <summary>
    /// 个人所得税扣除标准
    /// </summary>
    public class CloudTaxRateDTO
    {
        public string UpdateDate { get; set; }

        public string Name { get; set; }

        public string BaseLine { get; set; }

        public IList<CloudTaxRateDetailsDTO> TaxRates = new List<CloudTaxRateDetailsDTO>();

        /// <summary>
        /// Example: 0–3000 at 3/0, 3000–12000 at 10/210 and 12000–(empty) at 20/1410 passes;
        /// starting the second bracket at 3500 makes CheckPre return false.
        /// </summary>
        public bool CheckDate()
        {
            DateTime dt;
            double baseline;
            if (string.IsNullOrEmpty(Name)
                || !DateTime.TryParse(UpdateDate, out dt)
                || !double.TryParse(BaseLine, out baseline) || baseline < 0
                || TaxRates == null || TaxRates.Count < 1)
                return false;
            CloudTaxRateDetailsDTO preDTO = TaxRates[0];
            if (!preDTO.CheckDate())
                return false;
            if (Convert.ToDouble(preDTO.Start) != 0)
                return false;
            for (int i = 1; i < TaxRates.Count; i++)
            {
                if (!TaxRates[i].CheckDate() || !TaxRates[i].CheckPre(preDTO))
                    return false;
                preDTO = TaxRates[i];
            }
            // The last bracket must be open-ended, so any non-empty End here fails the whole
            // table.
            if (!string.IsNullOrEmpty(preDTO.End))
                return false;
            return true;
        }
    }

    /// <summary>
    /// 个人所得税扣除标准明细
    /// </summary>
    public class CloudTaxRateDetailsDTO
    {
        public string Code { get; set; }

        public string Start { get; set; }

        public string End { get; set; }

        public string RateValue { get; set; }

        public string RateDel { get; set; }

        public bool CheckDate()
        {
            double low, high, tr, del;
            try
            {
                low = Convert.ToDouble(Start);
                if (!string.IsNullOrEmpty(End))
                {
                    high = Convert.ToDouble(End);
                    if (high < 0 || high <= low)
                        return false;
                }               
                tr = Convert.ToDouble(RateValue);
                del = Convert.ToDouble(RateDel);
                return !string.IsNullOrEmpty(Code)
                    && low >= 0 && tr >= 0 && del >= 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool CheckPre(CloudTaxRateDetailsDTO preDto)
        {
            double pre_value, pre_tr, pre_del;
            double now_value, now_tr, now_del;
            try
            {
                pre_value = Convert.ToDouble(preDto.End);
                pre_tr = Convert.ToDouble(preDto.RateValue);
                pre_del = Convert.ToDouble(preDto.RateDel);

                now_value = Convert.ToDouble(Start);
                now_tr = Convert.ToDouble(RateValue);
                now_del = Convert.ToDouble(RateDel);

                // The boundaries are compared as exact doubles: "3000" and "3000.00" both give
                // 3000 and match, while "3000.01" does not.
                return now_value == pre_value
                    && now_tr > pre_tr && now_del > pre_del;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
