using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// The list is read only from the key "003". Under any other key, ResultList stays null.
    /// </summary>
    public class DepartmentListObj
    {
        //默认的key值为“003”
        [JsonProperty("003")]
        public IList<DepartmentObj> ResultList;

        /// <summary>
        /// 部门列表最后的编码
        /// </summary>
        public string lastCode { get; set; }
    }

    public class DepartmentObj
    {
        /// <summary>
        /// 部门ID
        /// </summary>
        public string id { get; set; }

        /// <summary>
        /// 部门编码
        /// </summary>
        public string no { get; set; }

        /// <summary>
        /// 部门名称
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 上级部门
        /// </summary>
        public string parentId { get; set; }

        /// <summary>
        /// Non-nullable bool, so an explicit null here makes deserialization throw.
        /// </summary>
        public bool hidden { get; set; }
    }
}
