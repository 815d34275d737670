using System.Data;

namespace Ufida.T.EAP.Dal
{
    /// <summary>The rows a search returns.</summary>
    public class RenneTiaTable
    {
        private readonly DataTable table;

        public RenneTiaTable(DataTable table)
        {
            this.table = table;
        }

        public int Count { get { return table.Rows.Count; } }

        public RenneTiaRow this[int index] { get { return new RenneTiaRow(table.Rows[index]); } }
    }

    public class RenneTiaRow
    {
        private readonly DataRow row;

        public RenneTiaRow(DataRow row)
        {
            this.row = row;
        }

        public object GetValue(int index) { return row[index]; }

        /// <summary>The value of a column; DBNull reads as null.</summary>
        public object this[string name] { get { return row[name] == System.DBNull.Value ? null : row[name]; } }
    }

    /// <summary>One statement in the SQL Server form and in the Access form; sessions here run the first.</summary>
    public class SqlBranch
    {
        public SqlBranch(string sqlServerSql, string accessSql)
        {
            SqlServerSql = sqlServerSql;
            AccessSql = accessSql;
        }

        public string SqlServerSql { get; private set; }

        public string AccessSql { get; private set; }
    }
}
