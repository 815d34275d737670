/*
 * Wraps a currency list under the data key; the public data field binds like a property, and each
 * CurrencyObj keeps id, code and name as strings.
 */
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class CurrencyListObj
    {
        public IList<CurrencyObj> data;
    }

    public class CurrencyObj
    {
        /// <summary>
        /// 币种ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 币种编码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 币种名称
        /// </summary>
        public string name { get; set; }
    }
}
