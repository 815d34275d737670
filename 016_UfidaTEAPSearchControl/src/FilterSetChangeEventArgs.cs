/*
 * Event data that carries the search item collection produced by a filter set change; only code in
 * the same assembly can set it.
 */
namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// FilterSet变化事件
    /// </summary>
    public class FilterSetChangeEventArgs : System.EventArgs
    {
        private SimpleSearchItemCollection newFilterSetItems;

        /// <summary>
        /// 设置添加条件后的FilterSet
        /// </summary>
        public SimpleSearchItemCollection NewFilterSetItems
        {
            get { return newFilterSetItems; }
            internal set { newFilterSetItems = value; }
        }
    }
}
