/*
 * Fetches one page of rows for a DTO type, ordered by Code unless the query supplies its own
 * ordering. The selected field list is first made to include the table's Code column. The select
 * and where OQL then go to NewDTOSqlHelper.getDeepSearchSql, which returns parsed SELECT, FROM and
 * WHERE SQL on the shared OqlCommand. A common table expression numbers the distinct IDs with
 * row_number and joins back to the main query, keeping only rows inside the begin/end window.
 */
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;

namespace Ufida.T.ME.BE
{
    using DTO = Ufida.T.EAP.Domains.DTO;

    public class DTOPersisterHelper
    {
        public static UFTable FindTableByIndex(DTO dto, string selectedField, string whereOql, int begin, int end)
        {
            string tableName = dto.GetType().Name;
            string orderBy = "order by " + tableName + ".Code asc";
            selectedField = NewDTOSqlHelper.GetStandSelectFieldOqlString(selectedField);
            // Code is appended only when the list is non-empty and has neither the bracketed nor
            // the dotted form of the column. A whitespace-only list passes the IsNullOrEmpty test
            // and is replaced by Code alone.
            if (!string.IsNullOrEmpty(selectedField) && !(selectedField.ToLower().Contains("[" + tableName.ToLower() + "].code") || selectedField.ToLower().Contains(tableName.ToLower() + ".code")))
            {
                if (selectedField.Trim() == string.Empty)
                {
                    selectedField = "[" + tableName + "].Code";
                }
                else
                {
                    selectedField = selectedField + ",[" + tableName + "].Code";
                }
            }
            string parsedSelectSql = string.Empty;
            string parsedFromSql = string.Empty;
            string parsedWhereSql = string.Empty;
            OqlCommand sqlReturn = new OqlCommand();
            sqlReturn.SelectOql = selectedField;
            sqlReturn.WhereOql = whereOql;
            sqlReturn.ParsedSelectSql = parsedSelectSql;
            sqlReturn.NeedParseWhereOql = true;
            sqlReturn.ParsedFromSql = parsedFromSql;
            sqlReturn.ParsedWhereSql = parsedWhereSql;
            NewDTOSqlHelper.getDeepSearchSql(dto, sqlReturn, false);
            parsedSelectSql = sqlReturn.ParsedSelectSql;
            parsedFromSql = sqlReturn.ParsedFromSql;
            parsedWhereSql = sqlReturn.ParsedWhereSql;
            DBSession dbSession = DBSessionFactory.getDBSession();
            // An order by found case-insensitively in the parsed where text replaces the default
            // ordering and is cut off, so the remaining filter can appear both inside the CTE and
            // after the join.
            int indexOrderby = parsedWhereSql.ToLower().IndexOf("order by");
            if (indexOrderby > -1)
            {
                orderBy = parsedWhereSql.Substring(indexOrderby);
            }
            string beforeOrder = indexOrderby > -1 ? parsedWhereSql.Substring(0, indexOrderby) : parsedWhereSql;
            // begin is exclusive and end inclusive: begin 20 and end 40 keep row numbers 21
            // through 40.
            string sql = "with Temp as(select distinct " + tableName + ".ID, row_number() over(" + orderBy + ") as rowno " + parsedFromSql + " " + beforeOrder + ") " + parsedSelectSql + " " + parsedFromSql + " inner join Temp on Temp.id= " + tableName + ".ID and Temp.rowno>" + begin + " and Temp.rowno<=" + end + " " + beforeOrder + " " + orderBy;
            return dbSession.findTable(sql);
        }
    }
}
