/*
 * Models the fixed asset type reply. The fixedAssetType array becomes AssetClassList, and each
 * class's depnPatternEnum object maps to DeprMethodObj, whose value and label become deprCode and
 * deprName.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class AssetClassListObj
    {
        [JsonProperty("fixedAssetType")]
        public List<AssetClassObj> AssetClassList;
    }
    public class AssetClassObj
    {
        /// <summary>
        /// The field is named deptMethod, but the attribute binds it to the depnPatternEnum key.
        /// </summary>
        [JsonProperty("depnPatternEnum")]
        public DeprMethodObj deptMethod;

        public string id { get; set; }
        public string code { get; set; }
        public string name { get; set; }
        public int usefulLifeMonths { get; set; }
        public decimal salvageValuePct { get; set; }
    }
    public class DeprMethodObj
    {
        [JsonProperty("value")]
        public string deprCode { get; set; }
        [JsonProperty("label")]
        public string deprName { get; set; }
    }
}
