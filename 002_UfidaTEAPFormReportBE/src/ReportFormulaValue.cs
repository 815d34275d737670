/*
 * Stores and reads a report's formula value text, one row per report and sheet, in
 * EAP_ReportFormulaValue. UpdateFormulaValue runs a single T-SQL batch inside a transaction on the
 * shared Command session. The batch inserts the row when none exists for that report and sheet,
 * and updates it otherwise. The value itself travels as an NText parameter, while identifiers are
 * quote-escaped into the text. The other methods read the first row for a report or delete all its
 * rows.
 */
using System;
using System.Xml.Serialization;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.ErrorInfo;
namespace Ufida.T.EAP.FormReport.BE
{
    public class ReportFormulaValue : ReportBusinessEntity
    {
        /// <summary>
        /// 更新某张报表的的公式值
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="ReportFormulaValue"></param>
        /// <returns></returns>
        public bool UpdateFormulaValue(string reportId,string templateId, string ReportFormulaValue,int sheet)
        {
            int result = 0;
            string strSql = "";
            StringBuilder sql = new StringBuilder();
            DBSession command = Command;
            try
            {
                // The transaction covers the whole batch; the finally block always clears
                // parameters and closes the session, whether it committed, rolled back or threw.
                command.beginTransaction();

                #region 组写语句
                //BEM查询语句
                sql = new StringBuilder();
                // Existence is checked on ReportID and Sheet only. For reportId r1 and sheet 2,
                // the batch becomes "If Not Exists(... ReportID='r1' And Sheet=2) Begin insert ...
                // End Else Begin update ... End". TemplateId is written only by the insert; the
                // update leaves it unchanged.
                sql.Append(" If Not Exists(Select ReportID From EAP_ReportFormulaValue Where ReportID= '" + EscapeSqlValue(reportId) + "' And Sheet="+sheet+")\r\n  Begin \r\n");
                sql.Append("insert into EAP_ReportFormulaValue(reportid,TemplateId,ReportFormulaValue,Sheet)");
                sql.Append("values('" + EscapeSqlValue(reportId) + "','" + EscapeSqlValue(templateId) + "',@ReportFormulaValue,'"+sheet+"')").Append("\r\n");
                sql.Append("End \r\n Else \r\n Begin\r\n");
                sql.Append("update EAP_ReportFormulaValue set ReportFormulaValue=@ReportFormulaValue where reportid='" + EscapeSqlValue(reportId) + "' and sheet='" + sheet + "'").Append("\r\n");
                sql.Append("End \r\n");
                // Passing the value as a parameter means its quotes need no escaping and its
                // length is not limited by the statement text.
                SqlParameter[] res=CreateSqlParameter(ReportFormulaValue);
                strSql = sql.ToString();
                result = command.executeNonQuery(strSql,res);
                #endregion
                // A count below one means neither branch changed a row, so the transaction is
                // rolled back and the SQL is logged.
                if (result < 1)
                {
                    command.rollback();
                    command.Command.Parameters.Clear();
                    command.close();
                    WiteLog(strSql + " At BE.ReportEntity.CreateReport");
                    result = -1;
                }
                else
                {
                    command.commit();
                }
            }
            catch (Exception ex)
            {
                command.rollback();
                result = -1;
                WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                command.Command.Parameters.Clear();
                command.close();
            }
            if (result <= 0)
            {
                return false;
            }
            return true;

        }

        public SqlParameter[] CreateSqlParameter(string ReportFormulaValue)
        {
            SqlParameter[] parameter = new SqlParameter[1];
            parameter[0]=new SqlParameter("@ReportFormulaValue",SqlDbType.NText);
            parameter[0].Value=ReportFormulaValue;
            return parameter;
        }

        private static string EscapeSqlValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        public ReportFormulaValueDTO GetFormulaValueByReportId(string reportId)
        {
            string strSql = "";
            List<ReportFormulaValueDTO> result = new List<ReportFormulaValueDTO>();
            #region 组查询语句
            strSql = GetSelectSqlMain() + " where ReportID='" + EscapeSqlValue(reportId) + "'";
            #endregion
            Ufida.T.EAP.Data.UFTable tab = GetData(strSql);
            result = FormReportAdapter<ReportFormulaValueDTO>.AdaptToList(tab);//适配
            if (result.Count > 0)
            {
                // A report can have one row per sheet, but only the first row returned is used,
                // and the query has no Order By.
                return result[0];
            }
            return new ReportFormulaValueDTO();
        }

        public bool DelReportFormulaValueByReportId(System.Guid reportId)
        {
            int result = -1;
            try
            {
                #region 组写语句
                //BEM查询语句
                string strSql = "delete from EAP_ReportFormulaValue where ReportID='"+reportId+"'";
                #endregion
                // Only a negative count is treated as failure, so deleting a report with no rows
                // still returns true.
                result = Del(strSql);
            }
            catch (Exception ex)
            {
                WiteLog(ex.Message);
                return false;
            }
            if (result < 0)
            {
                return false;
            }
            return true;
        }         

        /// <summary>
        /// 获取查询语句主干
        /// </summary>
        /// <returns>查询语句主干</returns>
        private static string GetSelectSqlMain()
        {
            // Yields " Select ReportID,ReportFormulaValue,TemplateId,Sheet From
            // EAP_ReportFormulaValue" with a leading space, so a Where clause can be appended
            // directly.
            StringBuilder sql = new StringBuilder();
            string result = string.Empty;
            sql.Append(" Select ");
            sql.Append("ReportID");
            sql.Append(",");
            sql.Append("ReportFormulaValue");
            sql.Append(",");
            sql.Append("TemplateId");
            sql.Append(",");
            sql.Append("Sheet");
            sql.Append(" From ");
            sql.Append("EAP_ReportFormulaValue");
            result = sql.ToString();

            return result;
        } 
    }
}
