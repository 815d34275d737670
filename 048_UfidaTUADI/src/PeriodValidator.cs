/*
 * Reports whether an accounting period is free of DI vouchers. It counts rows in the stock
 * request, distribution and stock sales report tables whose VoucherDate lies between the period's
 * begin and end dates, both inclusive. It returns false at the first table with any match, and
 * true if all three counts are zero.
 */
using Ufida.T.BAP.Base.PeriodSetting.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.PeriodSetting.DTO;
using System.Collections.Generic;

namespace Ufida.T.UA.DI
{
    public class PeriodValidator : IPeriodValidator
    {
        #region IPeriodValidator 成员

        public bool Validate(PeriodDTO accountingPeriodDTO)
        {
            List<string> codes = new List<string>();
            codes.Add("DI_StockRequest");
            codes.Add("DI_Distribution");
            codes.Add("DI_StockSalesReport");
            string dtBegin = TPDateTime.ToSQL(accountingPeriodDTO.BeginDate);
            string dtEnd = TPDateTime.ToSQL(accountingPeriodDTO.EndDate);
            var dbs = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            foreach (string code in codes)
            {
                int count = dbs.getCount(code," VoucherDate <= dbo.EAP_FN_ToDateTime("+dtEnd+") and VoucherDate>=dbo.EAP_FN_ToDateTime(" + dtBegin + ")"); 
                if(count >=1)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
