/*
 * Vendor list reply: the attribute maps JSON key "002" onto a list of the shared PartnerObj
 * records.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 供应商列表，key为类型“002”
    /// </summary>
    public class PartnerForVendorListObj
    {
        [JsonProperty("002")]
        public IList<PartnerObj> PartnerList;
    }
}
