/*
 * Builds a TaxConfigureDTO of tax filing windows from a given date, or the local clock, fixed once
 * at construction. initConfigure fills the annual window (1 January to 31 May), the one-month
 * quarterly windows and the accounting periods each window covers, all in the date's year. It then
 * calls calcConfigureDTO, which sets CanAnnual, CanQuartly and the year and quarter labels for
 * whichever window contains the date. GetConfigureDTO returns that single DTO, so checking another
 * date needs a new instance.
 */
using System;
using System.Collections.Generic;
using Ufida.T.TUFO.FormReport.DTO.QuickTax;
using Ufida.T.EAP.Domains;

namespace Ufida.T.TUFO.FormReport.BE.QuickTax
{
    public class QuickTaxConfigure
    {
        /// <summary>
        /// Built once by initConfigure; every GetConfigureDTO call returns this same object, so
        /// changes one caller makes are seen by later callers of this instance.
        /// </summary>
        private TaxConfigureDTO taxConfigureDTO;

        #region for Ufida.T.EAP.Domains.BusinessArchetype.Query
        /// <summary>
        /// 获取配置的DTO。需要根据当前日期配置就调用GetConfigureDTO()
        /// </summary>
        /// <returns></returns>
        public TaxConfigureDTO GetConfigureDTO() 
        {
            return taxConfigureDTO;
        }

        #region 常量定义
        /// <summary>
        /// Chinese labels for monthly, quarterly and yearly periods; the en constants below are the
        /// matching English keys in the same order.
        /// </summary>
        public const string Tax_PeriodType_1 = "月报";
        public const string Tax_PeriodType_2 = "季报";
        public const string Tax_PeriodType_3 = "年报";
        public const string Tax_PeriodType_en1 = "month";
        public const string Tax_PeriodType_en2 = "quarter";
        public const string Tax_PeriodType_en3 = "year";
        public const string ProductName = "TPLUS";
        /// <summary>
        /// Public key in the .NET XML RSAKeyValue form, the format
        /// RSACryptoServiceProvider.FromXmlString reads.
        /// </summary>
        public const string JavaRSAPublicKey = @"<RSAKeyValue><Modulus>mvx4ehEV0nv8vrBQunV0GI+7Q0JBWJrwE4fHJMX+yrq8BIxqoE1+ylHiQYIHe/O6HSzqG28wxAEYbbBAm3hWcgcz5jIAkLVTIKECltDLfikT67+HbLiBWm10ZavJY+L1vtBSzphEYATGV75lIm6WVtDt7iethUCYftX4mP69OqM=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
        #endregion
        #endregion
        #region 构造函数
        public QuickTaxConfigure()
        {
            // Uses the local clock; initConfigure drops the time of day, so instances built on the
            // same day match.
            this.initConfigure(DateTime.Now);
        }

        public QuickTaxConfigure(DateTime curdate)
        {
            this.initConfigure(curdate);
        }

        //初始化Configure
        private void initConfigure(DateTime curdate) 
        {
            this.taxConfigureDTO = new TaxConfigureDTO();
            this.taxConfigureDTO.IndustryTypeAsFlag = new Dictionary<int, string>();
            // Only industry codes 1, 5 and 15 get an entry; indexing any other code throws
            // KeyNotFoundException.
            this.taxConfigureDTO.IndustryTypeAsFlag.Add(1, "as2007");
            this.taxConfigureDTO.IndustryTypeAsFlag.Add(5, "asnpo");
            this.taxConfigureDTO.IndustryTypeAsFlag.Add(15, "as2013");

            var ctd = curdate;
            int ctdyear = ctd.Year;
            // Truncating to midnight keeps the inclusive comparisons against the midnight window
            // dates correct on the last day: 31 May at 15:00 becomes 31 May 00:00 and still falls
            // in the annual window.
            ctd = new DateTime(ctdyear, ctd.Month, ctd.Day, 0, 0, 0);
            
            this.taxConfigureDTO.CurrentDate = ctd;//当前系统日期
            //配置国地税预申报
            this.taxConfigureDTO.QuartlyBeginDate = new Dictionary<int, DateTime>();//季度预申报开始日期
            this.taxConfigureDTO.QuartlyEndDate = new Dictionary<int, DateTime>();//季度预申报结束日期
            this.taxConfigureDTO.QuarterString = new Dictionary<int, string>();//季度字符
            this.taxConfigureDTO.YearTaxBeginDate = new DateTime(ctdyear, 1, 1, 0, 0, 0);//年度申报开始日期
            this.taxConfigureDTO.YearTaxEndDate = new DateTime(ctdyear, 5, 31, 0, 0, 0);//年度申报结束日期

            // The annual filing covers the whole previous year's books.
            this.taxConfigureDTO.YearReportBeginDate = new DateTime(ctdyear - 1, 1, 1, 0, 0, 0);//记账上年年初
            this.taxConfigureDTO.YearReportEndDate = new DateTime(ctdyear - 1, 12, 31, 0, 0, 0);//记账上年年末

            // Keys name the quarter being filed, not the window's month: key 4 is January, filing
            // the previous year's fourth quarter; key 1 is April; key 2 July; key 3 October.
            this.taxConfigureDTO.QuartlyBeginDate.Add(4, new DateTime(ctdyear, 1, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyBeginDate.Add(1, new DateTime(ctdyear, 4, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyBeginDate.Add(2, new DateTime(ctdyear, 7, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyBeginDate.Add(3, new DateTime(ctdyear, 10, 1, 0, 0, 0));
            // Each window ends on the last day of its start month, so it spans exactly one month.
            this.taxConfigureDTO.QuartlyEndDate.Add(4, new DateTime(ctdyear, 1, 31, 0, 0, 0));
            this.taxConfigureDTO.QuartlyEndDate.Add(1, new DateTime(ctdyear, 4, 30, 0, 0, 0));
            this.taxConfigureDTO.QuartlyEndDate.Add(2, new DateTime(ctdyear, 7, 31, 0, 0, 0));
            this.taxConfigureDTO.QuartlyEndDate.Add(3, new DateTime(ctdyear, 10, 31, 0, 0, 0));

            //记账开始结束对应月份
            this.taxConfigureDTO.QuartlyReportBeginDate = new Dictionary<int, DateTime>();//季度记账开始
            this.taxConfigureDTO.QuartlyReportEndDate = new Dictionary<int, DateTime>();//季度记账结束

            // Accounting period each key's filing covers; only key 4 reaches back to October
            // through December of the previous year.
            this.taxConfigureDTO.QuartlyReportBeginDate.Add(4, new DateTime(ctdyear-1, 10, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportBeginDate.Add(1, new DateTime(ctdyear, 1, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportBeginDate.Add(2, new DateTime(ctdyear, 4, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportBeginDate.Add(3, new DateTime(ctdyear, 7, 1, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportEndDate.Add(4, new DateTime(ctdyear - 1, 12, 31, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportEndDate.Add(1, new DateTime(ctdyear, 3, 31, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportEndDate.Add(2, new DateTime(ctdyear, 6, 30, 0, 0, 0));
            this.taxConfigureDTO.QuartlyReportEndDate.Add(3, new DateTime(ctdyear, 9, 30, 0, 0, 0));

            this.taxConfigureDTO.QuarterString.Add(4, "四季度");
            this.taxConfigureDTO.QuarterString.Add(1, "一季度");
            this.taxConfigureDTO.QuarterString.Add(2, "二季度");
            this.taxConfigureDTO.QuarterString.Add(3, "三季度");

            // Must run after every dictionary and date above is filled, because it reads them to
            // set the flags.
            this.calcConfigureDTO(this.taxConfigureDTO);
        }

        /// <summary>
        /// 根据系统日期判断匹配哪些申报口
        /// </summary>
        /// <param name="dto"></param>
        private void calcConfigureDTO(TaxConfigureDTO dto) 
        {
            DateTime curdate = dto.CurrentDate;
            // Both flags start false, so a date outside every window gives no filing option and
            // leaves the Tufo fields unset.
            dto.CanQuartly = false;
            dto.CanAnnual = false;
            if (DateTime.Compare(curdate, this.taxConfigureDTO.YearTaxBeginDate) >= 0 && DateTime.Compare(curdate, this.taxConfigureDTO.YearTaxEndDate) <= 0) 
            {
                dto.CanAnnual = true;
                // For current year Y the window begins 1 January Y, so stepping back a year gives
                // TufoAnnualYear "Y-1".
                dto.TufoAnnualYear = this.taxConfigureDTO.YearTaxBeginDate.AddYears(-1).Year.ToString();
            }

            foreach (int key in this.taxConfigureDTO.QuartlyBeginDate.Keys) 
            {
                if (DateTime.Compare(curdate, this.taxConfigureDTO.QuartlyBeginDate[key]) >= 0 
                    && DateTime.Compare(curdate, this.taxConfigureDTO.QuartlyEndDate[key]) <= 0)
                {
                    dto.QuartlyKey = key;
                    dto.CanQuartly = true;
                    dto.TufoQuartlyMonth = this.taxConfigureDTO.QuarterString[key];
                    // Stepping back one month from the window start gives the year of the quarter
                    // being filed: key 4's January start lands in December of the prior year,
                    // while keys 1 to 3 stay in the current year.
                    dto.TufoQuartlyYear = this.taxConfigureDTO.QuartlyBeginDate[key].AddMonths(-1).Year.ToString();
                    // The windows do not overlap, so no later key could match.
                    return;
                }
            }
        }
        #endregion
    }
}
