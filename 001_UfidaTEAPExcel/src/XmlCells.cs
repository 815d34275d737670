/*
 * Typed list of XmlCell objects over CollectionBase. Unlike the sheet and row lists, its indexer
 * can also replace a cell in place.
 */
using System;
using System.Collections;

namespace Ufida.T.EAP.Excel
{
    /// <summary>
    /// 单元格集合
    /// </summary>
    public class XmlCells : CollectionBase
    {
        public XmlCell this[int index]
        {
            get { return (XmlCell)this.List[index]; }
            set { this.List[index] = value; }
        }

        public void Add(XmlCell cell)
        {
            this.List.Add(cell);
        }
    }
}
