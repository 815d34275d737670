/*
 * Carries one operation (button) under a menu, with id, parent id, code, names, title, tooltip,
 * shortcut, source key, tab order, view type, split and system flags; IOperationService takes it
 * when creating a menu's operations.
 */
namespace Ufida.T.EAP.Privilege
{
    /// <summary>菜单下的一个操作（按钮）。</summary>
    public class BusOperationDTO
    {
        public object ID { get; set; }
        public string Code { get; set; }
        public string OperationName { get; set; }
        public string Title { get; set; }
        public string ToolTip { get; set; }
        public object ParentID { get; set; }
        public string ShortCut { get; set; }
        public string SourceKey { get; set; }
        public int TabIndex { get; set; }
        public int ViewType { get; set; }
        public bool IsSplit { get; set; }
        public bool IsSystem { get; set; }
    }
}
