/*
 * Reads, creates, updates and deletes workflow solutions through PersistUtil, building
 * where-clauses from caller values whose single quotes EscapeSqlLiteral doubles.
 * WFForwardProcessor works on a given data source: for each solution's business code it finds the
 * document table behind that code and deletes task, audit log and in-process rows whose document
 * no longer exists there.
 */
using Ufida.T.EAP.WF.DTO;
using System;
using System.Linq;

namespace Ufida.T.EAP.WF.BE
{
    public class WFSolutionBE
    {
        public WFSolution GetWFSolutionByID(object id)
        {
            string strWhere = " id=N'" + EscapeSqlLiteral(id) + "'";
            return PersistUtil.GetFirst(new WFSolution(), strWhere) as WFSolution;
        }
        /// <summary>
        /// Returns true when at least one solution row has the given business code, and false when
        /// the query yields no table or no rows.
        /// </summary>
        public bool CheckHasWFSolution(string bizCode)
        {
            var result = PersistUtil.GetDataTable("select ID from Eap_WFSolution where bizCode=N'" + EscapeSqlLiteral(bizCode) + "'");
            if (result == null || result.Rows.Count == 0)
            {
                return false;
            }
            else
            {
                return true;
            }

        }
        public WFSolution GetWFSolutionByBizCode(object bizCode)
        {
            string strWhere = " bizCode=N'" + EscapeSqlLiteral(bizCode) + "'";
            return PersistUtil.GetFirst(new WFSolution(), strWhere, 2) as WFSolution;
        }

        /// <summary>
        /// Returns the ID read from the solution after Save, as text.
        /// </summary>
        public string AddWFSolution(WFSolution solution)
        {
            PersistUtil.Save(solution);
            return solution.ID.ToString();
        }

        public bool UpdateWFSolution(WFSolution solution)
        {
            PersistUtil.Update(solution);
            return true;
        }

        public bool DeleteWFSolution(object solutionID)
        {
            PersistUtil.ExecuteSql("delete from eap_wfsolution where id=N'" + EscapeSqlLiteral(solutionID) + "'");
            return true;
        }
        public bool WFForwardProcessor(string dataSource)
        {
            // Links each DTO's table name to a solution's business code through the voucher type
            // whose DtoName matches the DTO and whose code matches the solution.
            string strSql = " SELECT TableName tablename,wf.BizCode bizcode FROM eap_dto dto " +
                " INNER JOIN SM_VoucherType voucher ON voucher.DtoName = dto.Name " +
                " INNER JOIN eap_wfsolution wf ON wf.BizCode = voucher.code";
            var result = PersistUtil.GetDataTable(dataSource, strSql);
            if (result == null || result.Rows.Count == 0)
            {
                // No matching solutions means there is nothing to remove, which also counts as
                // success.
                return true;
            }
            for (int i = 0; i < result.Rows.Count; i++)
            {
                string tableName = result.Rows[i]["tablename"].ToString();
                string bizcode = EscapeSqlLiteral(result.Rows[i]["bizcode"].ToString());
                // The three deletes are sent as one batch, and a row is kept while the document
                // table has a row with the same code and the same ID.
                PersistUtil.ExecuteSql(dataSource, " delete from eap_wftask WHERE BizCode= '" + bizcode + "' and NOT EXISTS (SELECT 1 FROM " + tableName + " t WHERE t.code = eap_wftask.EntityCode and t.id = eap_wftask.EntityID)" +
                    "  delete from eap_wfauditlog WHERE BizCode = '" + bizcode + "' and NOT EXISTS (SELECT 1 FROM " + tableName + " t WHERE t.code = eap_wfauditlog.EntityCode and t.id = eap_wfauditlog.EntityID)" +
                    "  delete from eap_wfinprocess WHERE BizCode = '" + bizcode + "' and NOT EXISTS (SELECT 1 FROM " + tableName + " t WHERE t.code = eap_wfinprocess.EntityCode and t.id = eap_wfinprocess.EntityID) ");
            }
            return true;
        }

        /// <summary>
        /// Same quote doubling as in WFRouteBE: a code like A'B becomes A''B, and null stays null.
        /// </summary>
        private static string EscapeSqlLiteral(object value)
        {
            if (value == null)
            {
                return null;
            }
            string text = value.ToString();
            return text == null ? null : text.Replace("'", "''");
        }
    }
}
