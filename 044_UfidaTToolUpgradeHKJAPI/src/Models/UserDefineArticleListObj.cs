/*
 * Custom archive list reply: Newtonsoft.Json fills ResultList from JSON key "006", which cannot be
 * a C# member name, and each entry carries an id, a number and a name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 自定义档案列表，key为类型“006”
    /// </summary>
    public class UserDefineArticleListObj
    {
        [JsonProperty("006")]
        public IList<UserDefineArticleObj> ResultList;
    }

    public class UserDefineArticleObj
    {
        public string id { get; set; }
        public string no { get; set; }
        public string name { get; set; }
    }
}
