/*
 * Holds one condition item's position and visibility in the simple search view.
 */
namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 简单查询中的一个条件项:条件项ID、顺序号、是否显示
    /// </summary>
    public class SimpleSearchItem
    {
        public string ItemID { get; set; }

        public int OrderNum { get; set; }

        public bool Visible { get; set; }
    }
}
