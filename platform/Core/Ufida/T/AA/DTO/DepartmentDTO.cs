using System;

namespace Ufida.T.AA.DTO
{
    /// <summary>部门</summary>
    [Serializable, Ufida.T.EAP.Domains.Table("AA_Department")]
    public class DepartmentDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
