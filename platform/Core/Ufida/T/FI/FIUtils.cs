using System;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.FI
{
    /// <summary>Finance helpers: exchange rates (AA_ExchangeRate), amounts in the native currency, voucher types.</summary>
    public static class FIUtils
    {
        /// <summary>The currency's latest rate on or before the date; null when it has none.</summary>
        public static decimal? GetExchangeRateByIdAndDate(object idCurrency, DateTime date)
        {
            object v = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select top 1 ExchangeRate from AA_ExchangeRate where idCurrency=@id and AdjustDate<=@d order by AdjustDate desc",
                new System.Data.SqlClient.SqlParameter("@id", idCurrency ?? DBNull.Value), new System.Data.SqlClient.SqlParameter("@d", date));
            return v == null || v is DBNull ? null : Convert.ToDecimal(v);
        }

        public static decimal? FromOriginalityToNative(decimal? amount, CurrencyDTO currency, decimal? exchangeRate)
        {
            return amount.HasValue && exchangeRate.HasValue ? Math.Round(amount.Value * exchangeRate.Value, 2) : amount;
        }

        public static VoucherTypeDTO GetVoucherTypeExt(string code)
        {
            int count;
            return ServiceFactory.getService<IVoucherTypeService>().FindFirst(out count, new VoucherTypeDTO(), "VoucherTypeDTO.Code = '" + code.Replace("'", "''") + "'", 0);
        }

        /// <summary>The ID of the current user's marketing organ ("" without one).</summary>
        public static string GetMarketingOrganId()
        {
            UserInfo user = TPContext.Current.User;
            return user != null && user.CurrentMarketOrg != null ? user.CurrentMarketOrg.ID : string.Empty;
        }
    }
}
