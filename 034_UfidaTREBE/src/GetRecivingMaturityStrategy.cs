/*
 * Computes the receivable due date of a retail settlement from its receive type and the settle
 * customer's terms. Term adds credit days to the voucher date, and cash and full subscription use
 * the voucher date. Monthly walks billing periods from the customer's start date, then pins a
 * check day through GetDay. Any other DTO type, a missing receive type, a term customer without
 * credit days or an unmatched type yields DateTime.MinValue.
 */
using System;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.RE.DTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.RE.BE
{
    /// <summary>
    /// 获取收款到期日
    /// </summary>
    public class GetRecivingMaturityStrategy
    {
        /// <summary>
        /// 获取收款到期日
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        public DateTime GetRecivingMaturity(EAP.Domains.DTO dto)
        {
            DateTime reciveMaturity = System.DateTime.MinValue;

            //零售前台
            if (dto is RetailSettleDTO)
            {
                var retailSettle = dto as RetailSettleDTO;

                #region 获取当前参照的发票服务类型
                var reciveTypeObj = retailSettle.ReceiveType;
                if (reciveTypeObj == null)
                {
                    return System.DateTime.MinValue;
                }

                var customer = retailSettle.SettleCustomer;

                //是否期限结算
                if (reciveTypeObj.Id.Equals(SaleReciveType.Term.Id))
                {
                    // Null credit days mean no due date can be computed.
                    if (customer.SaleCreditDays == null)
                    {
                        return reciveMaturity;
                    }
                    reciveMaturity = retailSettle.VoucherDate.AddDays((double)customer.SaleCreditDays.GetValueOrDefault());
                }
                //月结
                else if (reciveTypeObj.Id.Equals(SaleReciveType.Monthly.Id) &&
                         customer.SaleStartDate != System.DateTime.MinValue &&
                         customer.SaleStartDate != new System.DateTime(1899, 12, 30))
                {

                    // Reached only when the start date is neither of the two values excluded
                    // above; otherwise a monthly customer gets MinValue.
                    DateTime startDate = customer.SaleStartDate;
                    DateTime currentDate = new DateTime();
                    DateTime dtInvoiceDate = retailSettle.VoucherDate;

                    // With a spacing of 2 months and a start on the 1st, the first period ends on
                    // the last day of the following month.
                    currentDate = startDate.AddMonths(customer.SaleSpaceMonth).AddDays(-1); //首期账期结束日期 
                    while (currentDate < dtInvoiceDate)  //循环重复推算账期结束日期
                    {
                        // A spacing of zero or less would leave currentDate unchanged on each
                        // pass, so the loop stops at once.
                        if (customer.SaleSpaceMonth <= 0)
                        {
                            break;
                        }
                        // From a period ending on the last day of month M this gives the last day
                        // of month M plus the spacing.
                        currentDate = currentDate.AddDays(1).AddMonths(customer.SaleSpaceMonth).AddDays(-1);  //获取下一账期结束日期
                    }
                    // Yields the first period end on or after the voucher date, shifted by the
                    // check-month count, which is 0 when null.
                    reciveMaturity = currentDate.AddMonths((int)customer.SaleCheckMonth.GetValueOrDefault());   //获取首次供方送货对账日期

                    // The day becomes the customer's check day, clamped by GetDay to the month's
                    // length.
                    reciveMaturity = new DateTime(reciveMaturity.Year, reciveMaturity.Month, 
                        GetDay(reciveMaturity.Year, reciveMaturity.Month, customer.SaleCheckDate));  //根据交货对账日获取修正首次供方送货对账日期
                    if (reciveMaturity < dtInvoiceDate)
                    {
                        // This shift by the spacing months is applied once, not repeated.
                        reciveMaturity = reciveMaturity.AddMonths(customer.SaleSpaceMonth);  //如果对账日小于交易日期，则重新推算一次
                    }
                    return reciveMaturity;
                }
                else if ((reciveTypeObj.Id.Equals(SaleReciveType.Cash.Id) || 
                    reciveTypeObj.Id.Equals(SaleReciveType.FullsuScription.Id)))
                {
                    // These types fall due on the voucher date itself.
                    reciveMaturity = retailSettle.VoucherDate;
                }
                #endregion
            }
            return reciveMaturity;
        }

        //获取当前年月的Day，目前只有月结方会调用此方法
        private static int GetDay(int year, int mounth, int day)
        {
            if (mounth == 12)
            {
                return day;
            }
            else
            {
                DateTime firstDayOfNextMouth = new DateTime(year, mounth + 1, 1);
                if (day == 31 && mounth != 2)
                {
                    day = firstDayOfNextMouth.AddDays(-1).Day;
                }
                else if (day == 31 || day == 29 || day == 30)
                {
                    if (mounth == 2)
                    {
                        day = firstDayOfNextMouth.AddDays(-1).Day;
                    }
                }
            }
            return day;
        }
    }
}
