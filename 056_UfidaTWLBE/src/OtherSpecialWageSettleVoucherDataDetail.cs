/*
 * Data-detail entity whose FindList runs one query for distinct rows, with detail data, from the
 * given select and where OQL. The query goes through a fresh NewDTOPersister, and the resulting
 * table is converted to settlement data-detail DTOs.
 */
using System.Collections;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.PBC.BE;
using Ufida.T.WL.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using System.Collections.Generic;

namespace Ufida.T.WL.BE
{
    public class OtherSpecialWageSettleVoucherDataDetail : BusinessEntityTemplate<Ufida.T.WL.DTO.LogisticsPieceWageSettleVoucherDataDetailDTO>
    {
        public override IList FindList(string selectedFields, string whereOql)
        {
            UFTable returnTable = new UFTable();
            OqlCommand command = new OqlCommand
            {
                SelectOql = selectedFields,
                WhereOql = whereOql,
                WithDetailData = true,
                Distinct = true
            };
            LogisticsPieceWageSettleVoucherDataDetailDTO dto = new LogisticsPieceWageSettleVoucherDataDetailDTO();

            returnTable = SearchTable(dto, command);
            // A missing table, a missing data table or zero rows all return null rather than an
            // empty list, so callers must check for null.
            if (returnTable == null || returnTable.DataTable == null || returnTable.DataTable.Rows.Count < 1)
            {
                return null;
            }

            // 分解ID为String的sql子句(Oracle 无 IN中'IDLIST1000'的形式)
            IList<object> valueList = new List<object>();
            // Distinct IDs are collected only when the selection includes an ID column, and they
            // are compared as strings.
            if (returnTable.DataTable.Columns.Contains("ID"))
            {
                for (int i = 0; i < returnTable.DataTable.Rows.Count; i++)
                {
                    string id = System.Convert.ToString(returnTable.DataTable.Rows[i]["ID"]);
                    // Contains is a linear scan, so removing duplicates this way costs time
                    // quadratic in the row count.
                    if (!valueList.Contains(id))
                    {
                        valueList.Add(id);
                    }
                }

                IList<string> idSqlList = SyncReferenceHelper.GetIdSqlList(valueList, 900); // 分成900个一组

                foreach (string idSql in idSqlList)
                {
                    OqlCommand subDetailDataCommand = new OqlCommand();
                    subDetailDataCommand.SelectOql = "*";
                    subDetailDataCommand.WhereOql = whereOql;
                    subDetailDataCommand.WithDetailData = true;
                    subDetailDataCommand.Distinct = true;               
                }
            }

            // The result comes from the first query's table alone, converted at level 2.
            return returnTable.getDTOs(dto, 2);
        }

        /// <summary>
        /// Runs a single table search with a new persister per call; FindList uses it for its main
        /// query.
        /// </summary>
        public UFTable SearchTable(Ufida.T.EAP.Domains.DTO dto, OqlCommand command)
        {
            NewDTOPersister persist = new NewDTOPersister();
            return persist.SearchTable(dto, command);
        }

    }

}
