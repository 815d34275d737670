/*
 * Attribute for classes that carries a search label name, set at construction and read through
 * SearchName.
 */
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.UIP
{
    /// <summary>
    /// 查询标签对应的属性特性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class SearchNameAttribute : Attribute
    {
        private string searchName;

        /// <summary>
        /// 查询标签名
        /// </summary>
        public string SearchName
        {
            get { return searchName; }
        }
        /// <summary>
        /// class
        /// </summary>
        /// <param name="searchName">搜索框签名</param>
        public SearchNameAttribute(string searchName)
        {
            this.searchName = searchName;
        }
    }
}
