/*
 * Describes one voucher type; the JSON key default is mapped to Default because default is a C#
 * keyword, and every value is kept as a string.
 */
using Newtonsoft.Json;

namespace Ufida.T.Tool.Upgrade.HKJAPI.Models
{
    public class DocTypeObj
    {
        public string acctgTransGroupEnum { get; set; }
        public string code { get; set; }
        [JsonProperty("default")]
        public string Default { get; set; }
        public string id { get; set; }
        public string longName { get; set; }
        public string name { get; set; }
        public string sequenceNo { get; set; }
        public string status { get; set; }
    }
}
