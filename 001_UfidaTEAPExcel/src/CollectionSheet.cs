/*
 * Typed list of XmlSheet objects over CollectionBase. The indexer casts stored items back to
 * XmlSheet, and Add and Insert place sheets at the end or at a given position.
 */
using System;
using System.Collections;

namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// 工作表集合
    /// </summary>
    public class CollectionSheet : CollectionBase
    {
        public XmlSheet this[int index]
        {
            get { return (XmlSheet)this.List[index]; }
        }

        public void Add(XmlSheet sheet)
        {
            this.List.Add(sheet);
        }

        public void Insert(int index, XmlSheet sheet)
        {
            this.List.Insert(index, sheet);
        }
    }
}
