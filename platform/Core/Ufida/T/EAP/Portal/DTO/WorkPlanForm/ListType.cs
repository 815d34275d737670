namespace Ufida.T.EAP.Portal.DTO.WorkPlanForm
{
    /// <summary>工作台条目的显示方式。</summary>
    public enum ListType { List, Word }
}
