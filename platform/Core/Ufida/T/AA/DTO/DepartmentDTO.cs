namespace Ufida.T.AA.DTO
{
    /// <summary>部门</summary>
    public class DepartmentDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
