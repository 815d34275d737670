/*
 * Holds one currency record as ten settable string properties with no logic, defaults or checks,
 * so each stays null until assigned.
 */
namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class CurrencyHkjObj
    {
        /// <summary>
        /// This is plain text like every other field here; nothing in this class converts it to a
        /// boolean or checks its value.
        /// </summary>
        public string baseCurrencyFlag { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public string currencyId { get; set; }
        public string exchangeConvertMethodEnum { get; set; }
        public string exchangeSettingMethodEnum { get; set; }
        public string id { get; set; }
        public string isCite { get; set; }
        public string statusEnum { get; set; }
        public string symbol { get; set; }
    }
}
