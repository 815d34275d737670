using System;
using System.Collections;
using System.Data;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Data
{
    /// <summary>The platform's table: a DataTable with the name of the DTO it holds.</summary>
    [Serializable]
    public class UFTable
    {
        public UFTable() : this(new DataTable()) { }

        public UFTable(DataTable table)
        {
            DataTable = table ?? new DataTable();
        }

        public DataTable DataTable { get; set; }

        public string Name { get { return DataTable.TableName; } set { DataTable.TableName = value; } }

        public string DtoName { get; set; }

        /// <summary>The paging of a page read (rows and pages in all).</summary>
        public PagePara PagePara { get; set; } = new PagePara();

        public int Count { get { return DataTable.Rows.Count; } }

        public DataRow this[int index] { get { return DataTable.Rows[index]; } }

        public DataRowCollection Rows { get { return DataTable.Rows; } }

        public DataColumnCollection Columns { get { return DataTable.Columns; } }

        public System.Collections.IEnumerator GetEnumerator() { return DataTable.Rows.GetEnumerator(); }

        public DataRow NewRow() { return DataTable.NewRow(); }


        public static implicit operator DataTable(UFTable table) { return table == null ? null : table.DataTable; }

        public void Clear() { DataTable.Clear(); }

        public UFTable Clone() { return new UFTable(DataTable.Copy()) { DtoName = DtoName }; }

        /// <summary>The rows as DTOs of the type of dto, with their details down to level.</summary>
        public IList getDTOs(DTO dto, int level = 0)
        {
            return new NewDTOPersister().ToDTOs(DataTable, dto, level, new OqlCommand { StandardLevel = level });
        }

        public enum DataFormat { UFTable, DataTable }

        /// <summary>The rows as DTOs of the type of dto (the format names the source's shape: here always a table).</summary>
        public IList getDTOs(DTO dto, DataFormat format) { return getDTOs(dto); }

        /// <summary>Row index as a DTO of the type of dto (null past the end).</summary>
        public DTO getDTO(DTO dto, int index)
        {
            IList list = getDTOs(dto);
            return index < list.Count ? (DTO)list[index] : null;
        }
    }

    [Serializable]
    public class PagePara
    {
        public int TotalCount { get; set; }
        public int TotalPageNum { get; set; }
    }
}
