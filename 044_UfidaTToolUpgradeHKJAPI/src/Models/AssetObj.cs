/*
 * Models one page of fixed assets: list holds the AssetObj rows and totalCount the full count.
 * Three keys that hold nested objects are bound by attribute to fields with other names; the rest
 * match the reply's keys as written.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class AssetListObj
    {
        [JsonProperty("list")]
        public IList<AssetObj> AssetList;

        public int totalCount { get; set; }
    }
    public class AssetObj
    {
        /// <summary>
        /// fixedAssetTypeId is read as an object with a code and a name, not as a plain id string.
        /// </summary>
        [JsonProperty("fixedAssetTypeId")]
        public FixedAssetTypeObj fixeAssetTypeObj;

        [JsonProperty("departmentId")]
        public DepartmentObj departmentobj;

        [JsonProperty("depnPatternEnum")]
        public DeprMethodObj deprmethodobj;
        public string name { get; set; }
        public string code { get; set; }
        public string place { get; set; }
        /// <summary>
        /// usefulLifeMonths is an int, so the reply must send a whole number.
        /// </summary>
        public int usefulLifeMonths { get; set; }
        public string accuquiredPeriod { get; set; }
        public string entryPeriod{ get; set; }
        public decimal salvageValuePct { get; set; }
        public decimal baseOriginalValue { get; set; }
        public decimal baseOpenningDepnAmount { get; set; }
    }

    public class FixedAssetTypeObj
    {
        public string code { get; set; }
        public string name { get; set; }
    }
}
