using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// Items are read only from the key "005", so ResultList stays null under any other key.
    /// uomList is a separate public field.
    /// </summary>
    public class InventoryListObj
    {
        //默认的key值为“005”
        [JsonProperty("005")]
        public IList<InventoryObj> ResultList;

        /// <summary>
        /// 存货最后编码
        /// </summary>
        public string lastCode { get; set; }

        /// <summary>
        /// 计量单位列表
        /// </summary>
        public IList<UnitObj> uomList;
    }

    /// <summary>
    /// Ids are strings, so numeric ids from the service bind as their text. An explicit null for
    /// hidden throws.
    /// </summary>
    public class InventoryObj
    {
        /// <summary>
        /// 存货ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 存货编码
        /// </summary>
        public string no { get; set; }

        /// <summary>
        /// 存货名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 规格型号
        /// </summary>
        public string specNo { get; set; }

        /// <summary>
        /// 计量单位ID
        /// </summary>
        public string baseUomId { get; set; }

        /// <summary>
        /// 计量单位
        /// </summary>
        public string measureUnit { get; set; }

        public bool hidden { get; set; }
    }
}
