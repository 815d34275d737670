/*
 * Holds filter controls and finds one by its search item's field name, ignoring case.
 */
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
    /// <summary>
    /// 查询条件子控件集合
    /// </summary>
    public class FilterControlCollection: List<FilterControl>
    {

        ///<summary>
        /// 依字段名称来索引
        /// </summary>
        public FilterControl this[string fieldName]
        {
            get
            {
                // Returns the first match, or null when none matches; a null fieldName throws.
                return this.Find(fc => { return fc.PlanItem.SearchItem.FieldName.ToLower().Equals(fieldName.ToLower()); });
            }
        }
    }
}
