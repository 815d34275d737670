/*
 * Data of an account upgrade: the products and TongVersion numbers before and after, the account
 * database being upgraded, and a list that collects error messages.
 */
using System;
using System.Collections.Generic;

namespace Ufida.T.SM.AccountInfo.DTO
{
    // Platform types (own code) of an account upgrade: only the members the callers use.

    /// <summary>产品（版本档次）</summary>
    public enum Product
    {
        TG,
        TY,
        TP,
        TACC,
        CWGX,
        HXGX
    }

    /// <summary>升级前（低端）与升级后（高端）的产品和版本</summary>
    [Serializable]
    public class ProductUpgradeInfo
    {
        public TongVersion LowEndVersion { get; set; }

        public TongVersion HighEndVersion { get; set; }

        public Product LowEndProduct { get; set; }

        public Product HighEndProduct { get; set; }
    }

    [Serializable]
    public partial class UpgradeContext
    {
        public string CurrentAccDB { get; set; }

        public ProductUpgradeInfo UpgradeInfo { get; set; }
    }

    [Serializable]
    public class UpgradeProcessState
    {
        /// <summary>
        /// Starts as an empty list, so messages can be added without a null check.
        /// </summary>
        public List<string> ErrorMessages { get; set; } = new List<string>();
    }
}
