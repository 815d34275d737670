/*
 * Typed list of XmlRow objects over CollectionBase. Rows are appended with Add and read back by
 * position through a casting indexer.
 */
using System;
using System.Collections;

namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// 行集合
    /// </summary>
    public class XmlRows : CollectionBase
    {
        public XmlRow this[int index]
        {
            get { return (XmlRow)this.List[index]; }
        }

        public void Add(XmlRow row)
        {
            this.List.Add(row);
        }
    }
}
