/*
 * Maps a department of AA_Department as a tree node with parent, depth, InId and an end-node flag.
 * It also holds its director and marketing organ, each as an object and as a raw id.
 */
using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>部门</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_Department")]
    public class DepartmentDTO : Ufida.T.EAP.Domains.DTO
    {
        public string InId { get; set; }
        public int Depth { get; set; }
        public Ufida.T.AA.DTO.PersonDTO Director { get; set; }
        public bool Disabled { get; set; }
        public object Iddirector { get; set; }
        public object IdmarketingOrgan { get; set; }
        public object Idparent { get; set; }
        public bool IsEndNode { get; set; }
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrgan { get; set; }
        public DepartmentDTO Parent { get; set; }
    }
}
