namespace Ufida.T.EAP.Privilege.DTO
{
    /// <summary>权限菜单树节点与菜单的关联。</summary>
    public class MenuTreeRelationDTO
    {
    }
}
