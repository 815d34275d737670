/*
 * Employee list reply: the attribute maps the non-identifier JSON key "004" to PersonList, and
 * each entry carries an id, a number and a name.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    /// <summary>
    /// 职员列表，key为类型“004”
    /// </summary>
    public class PersonListObj
    {
        [JsonProperty("004")]
        public IList<PersonObj> PersonList;
    }

    public class PersonObj
    {
        public string id { get; set; }
        public string no { get; set; }
        public string name { get; set; }
    }
}
