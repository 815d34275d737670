using System;
using System.Collections.Generic;

namespace Ufida.T.AA.DR.DTO
{
    /// <summary>What a voucher changes on its members: SQL pieces and values by name (members, points, stored value).</summary>
    [Serializable]
    public class ParameterDTOByMember
    {
        public Dictionary<string, string> DicMember { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, string> DicIntegral { get; set; } = new Dictionary<string, string>();
        public List<Dictionary<string, string>> DicStorages { get; set; } = new List<Dictionary<string, string>>();
    }
}
