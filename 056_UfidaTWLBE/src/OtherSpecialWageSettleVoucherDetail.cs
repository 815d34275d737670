/*
 * Detail entity whose FindList searches distinct settlement detail rows from the given select and
 * where OQL, with detail data only if requested. The search goes through a fresh NewDTOPersister,
 * and the rows are returned as DTOs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.WL.DTO;
using Ufida.T.PBC.BE;

namespace Ufida.T.WL.BE
{
    /// <summary>
    /// 其他专项工资结算单详情的业务实体
    /// </summary>
    public class OtherSpecialWageSettleVoucherDetail : BusinessEntityTemplate<Ufida.T.WL.DTO.LogisticsPieceWageSettleVoucherDetailDTO>
    {
        public IList FindList(string selectedFields, string whereOql, bool isWithDetailData)
        {

            UFTable returnTable = new UFTable();
            OqlCommand command = new OqlCommand
            {
                SelectOql = selectedFields,
                WhereOql = whereOql,
                WithDetailData = isWithDetailData,
                Distinct = true
            };
            LogisticsPieceWageSettleVoucherDetailDTO dto = new LogisticsPieceWageSettleVoucherDetailDTO();

            returnTable = SearchTable(dto, command);
            // Any empty result returns null, not an empty list.
            if (returnTable == null || returnTable.DataTable == null || returnTable.DataTable.Rows.Count < 1)
            {
                return null;
            }

            IList<object> valueList = new List<object>();

            // Reads the ID column without checking for it, so selectedFields must include ID or
            // the DataRow indexer throws.
            for (int i = 0; i < returnTable.DataTable.Rows.Count; i++)
            {
                string id = System.Convert.ToString(returnTable.DataTable.Rows[i]["ID"]);
                // IDs are de-duplicated as strings, in first-seen order.
                if (!valueList.Contains(id))
                {
                    valueList.Add(id);
                }
            }

            IList<string> idSqlList = SyncReferenceHelper.GetIdSqlList(valueList, 900); // 分成900个一组

            foreach (string idSql in idSqlList)
            {
                // Reassigning whereOql here cannot change the main search, which already ran with
                // the caller's filter.
                whereOql = " idLogisticsPieceWageSettleVoucherDataDetailDTO in(" + idSql + ")";
                OqlCommand subDetailDataCommand = new OqlCommand();
                subDetailDataCommand.SelectOql = "*";
                subDetailDataCommand.WhereOql = whereOql;
                subDetailDataCommand.WithDetailData = true;
                subDetailDataCommand.Distinct = true;           
            }

            // The result is built from the main query's table alone, at level 2.
            return returnTable.getDTOs(dto, 2);
        }

        /// <summary>
        /// One table search with a new persister per call.
        /// </summary>
        public UFTable SearchTable(Ufida.T.EAP.Domains.DTO dto, OqlCommand command)
        {
            NewDTOPersister persist = new NewDTOPersister();
            return persist.SearchTable(dto, command);
        }
    }
}
