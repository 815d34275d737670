/*
 * Maps a district of AA_District as a tree node with parent, depth and InId, and holds the Cash
 * account type id.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.DTO
{
    /// <summary>地区（AA_District）</summary>
    [Serializable, Table("AA_District")]
    public class DistrictDTO : Ufida.T.EAP.Domains.DTO
    {
        public string InId { get; set; }
        public int Depth { get; set; }
        public bool Disabled { get; set; }
        public object Idparent { get; set; }
        public DistrictDTO Parent { get; set; }
    }

    /// <summary>账户类型（枚举项 id）</summary>
    public static class AccountType
    {
        public const string Cash = "Cash";
    }
}
