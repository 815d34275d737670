/*
 * Declares the account option queries: account info by system id and name, the first period, and
 * decimal places for quantities, prices, invoices, exchange rates and conversion rates.
 */
namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    /// <summary>The account options, as the older callers ask for them.</summary>
    public partial interface AccountInfo
    {
        Ufida.T.SM.AccountInfo.DTO.AccountInfoDTO GetAccountInfo(string sysId, string name);
        object GetFirstPeriodInfo();
        int GetQuantityDecimalDigits(string name);
        int GetPriceDecimalDigits(string name);
        int GetInvoiceDecimalDigits(string name);
        int GetExcRateDecimalDigits(string name);
        int GetConRateDecimalDigits(string name);
    }
}
