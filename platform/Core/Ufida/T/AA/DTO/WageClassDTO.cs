using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>工资类别</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_WageClass")]
    public class WageClassDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
