using System.Data;
using System.IO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.BE
{
    /// <summary>
    /// Plain stand-in for the users' column sets (Eap_ColumnSet*, not here): no column set is stored, so a
    /// lookup shows its DTO's own fields in their own order.
    /// </summary>
    public class ColumnSetBE
    {
        public string GetRefOrderbyClause(string columnKey, string userId, string dbAccount, DTOInfo dinfo)
        {
            return string.Empty;
        }

        public string GetSortClauseFromColumnSet(string userId, string columnKey)
        {
            return string.Empty;
        }

        /// <summary>The visible fields of the column set (columns Field, FieldExpression): none.</summary>
        public UFTable GetGridValidFieldsInfor(DTOInfo dinfo, string userId, string columnKey, string mustShowField, string dbAccount, string bussCode, bool isAll)
        {
            UFTable table = new UFTable();
            table.Columns.Add("Field");
            table.Columns.Add("FieldExpression");
            return table;
        }

        /// <summary>The rows as the grid's XML data.</summary>
        public string ChangeToXmlDataFormatForSmartGrid(DataTable table)
        {
            StringWriter writer = new StringWriter();
            if (string.IsNullOrEmpty(table.TableName)) table.TableName = "Row";
            table.WriteXml(writer);
            return writer.ToString();
        }
    }
}
