/*
 * Customer list reply, read with Newtonsoft.Json, and the partner record that the vendor list also
 * uses.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 客户列表，key为类型“001”
    /// </summary>
    public class PartnerForCustomerListObj
    {
        /// <summary>
        /// "001" is not a valid C# member name, so the attribute maps that JSON key onto this
        /// field.
        /// </summary>
        [JsonProperty("001")]
        public IList<PartnerObj> PartnerList;
    }

    /// <summary>
    /// 往来单位（客户、供应商）
    /// </summary>
    public class PartnerObj
    {
        public string id { get; set; }
        public string no { get; set; }
        public string name { get; set; }
    }
}
