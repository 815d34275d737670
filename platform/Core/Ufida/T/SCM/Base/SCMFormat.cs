/*
 * Rounding and formatting helpers, and readers of account options. SCMFormat keeps null as null
 * and rounds or formats other values; SCMOption fetches an option's value through
 * IAccountOptionService and reads it as text or as a flag.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.SCM.Base
{
    /// <summary>Rounds prices and amounts for display and storage (prices to 6, amounts to 2 places).</summary>
    public static class SCMFormat
    {
        public static decimal? FormatPrice(decimal? value) { return value.HasValue ? Math.Round(value.Value, 6) : value; }

        /// <summary>
        /// Drops trailing zeros and keeps at most two decimals, so 12.500 gives "12.5" and 3 gives
        /// "3"; null gives "".
        /// </summary>
        public static string FormatDecimal(decimal? value) { return value.HasValue ? value.Value.ToString("0.##") : ""; }

        /// <summary>
        /// Math.Round without a mode rounds halves to even, so 2.125 at 2 digits gives 2.12 and
        /// 2.135 gives 2.14; FormatPrice behaves the same at 6.
        /// </summary>
        public static decimal? FormatDecimal(decimal? value, int digits) { return value.HasValue ? Math.Round(value.Value, digits) : value; }

        /// <summary>Doubles the single quotes of a value put into SQL text.</summary>
        public static string RelaceSpecialChar(string value) { return value == null ? null : value.Replace("'", "''"); }
    }

    /// <summary>The account options (eap_accInformation) as the supply-chain code reads them.</summary>
    public static class SCMOption
    {
        public static string GetAccValue(string sysId, string name)
        {
            return ServiceFactory.getService<IAccountOptionService>().GetAccountInfo(sysId, name).Value;
        }

        public static bool GetBoolAccValue(string sysId, string name)
        {
            string value = GetAccValue(sysId, name);
            // Only "1" or any casing of "true" reads as on; null, "0" and other text read as off.
            return value == "1" || "true".Equals(value, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsOpenBCRetailStatus() { return GetBoolAccValue("SM", "OpenBCRetailStatus"); }
        public static bool IsFunctionEnableREorNewRE() { return GetBoolAccValue("SM", "Retail") || GetBoolAccValue("SM", "NewRetail"); }
        public static bool DalreVik { get { return GetBoolAccValue("SM", "DalreVik"); } }
        public static string AutoConfirmBatchNumberMode { get { return GetAccValue("ST", "AutoConfirmBatchNumberMode"); } }
        public static bool IsMarkDeliveryInUse { get { return GetBoolAccValue("LM", "IsMarkDeliveryInUse"); } }
        public static bool IsUseTransportDistribution { get { return GetBoolAccValue("LM", "UseTransportDistribution"); } }
    }

}
