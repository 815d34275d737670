/*
 * Serializable list of simple search items, with lookups by item ID and by order number.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 普通查询项集合类
    /// </summary>
    [System.Serializable]
    public class SimpleSearchItemCollection : List<SimpleSearchItem>
    {
        /// <summary>
        /// 依itemID查找SimpleSearchItem对象
        /// </summary>
        /// <param name="itemID"></param>
        /// <returns></returns>
        public SimpleSearchItem this[string itemID]
        {
            get
            {
                // Compares IDs case-insensitively and returns the first match, or the default
                // value when none matches.
                return this.Find(ssi => { return ssi.ItemID.ToLower() == itemID.ToLower(); });
            }
        }


        /// <summary>
        /// 依顺序号查找SimpleSearchItem对象
        /// </summary>
        /// <param name="orderNum"></param>
        /// <returns></returns>
        public SimpleSearchItem FindByOrderNum(int orderNum)
        {
            // Returns the first item with that order number; any later item with the same number
            // is never reached.
            return this.Find(i => { return i.OrderNum==orderNum; });
        }
    }
}
