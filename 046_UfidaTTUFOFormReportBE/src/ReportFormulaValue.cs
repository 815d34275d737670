/*
 * Reads and writes TUFO_ReportFormulaValue, which holds a report's formula value text per report,
 * template and sheet. UpdateFormulaValue replaces the row for a report and template with a
 * delete-then-insert batch inside one transaction. It passes the keys and the text as SQL
 * parameters and reports success when the batch affects at least one row. The other methods build
 * literal SQL from one shared SELECT and read or delete rows by report ID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.TUFO.FormReport.DTO;

namespace Ufida.T.TUFO.FormReport.BE
{
    /// <summary>
    /// ReportFormulaValue
    /// </summary>
    public class ReportFormulaValue : ReportBusinessEntity
    {
        #region 公共方法
        /// <summary>
        /// 用于更新表TUFO_ReportFormulaValue，如果存在需要更新的记录，如果不存在需要创建一条记录
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="templateId"></param>
        /// <param name="ReportFormulaValue"></param>
        /// <param name="sheet"></param>
        /// <returns></returns>
        public bool UpdateFormulaValue(string reportId, string templateId, string ReportFormulaValue, int sheet)
        {
            int iRet = 0;
            string strSql = string.Empty;
            StringBuilder sbSql = new StringBuilder();
            // Command supplies the DBSession. The transaction must begin before the statement
            // runs, and the finally block clears the parameters and closes the session on every
            // path.
            DBSession dbSession = Command;
            try
            {
                dbSession.beginTransaction();

                sbSql = new StringBuilder();

                // The delete and insert run as one batch, so the old row for this report and
                // template is removed before the new one is added. Saving twice leaves one row,
                // not two.
                sbSql.Append("delete from TUFO_ReportFormulaValue where reportid=@ReportId and TemplateId=@TemplateId" + "\r\n");

                sbSql.Append("insert into TUFO_ReportFormulaValue(reportid,TemplateId,ReportFormulaValue,Sheet)");

                // Sheet is not a parameter: its integer text is placed in quotes, e.g. sheet 3
                // becomes '3'.
                sbSql.Append("values(@ReportId,@TemplateId,@ReportFormulaValue,'" + sheet.ToString() + "')")
                    .Append("\r\n");

                // CreateSqlParameter supplies the NText value parameter. The array is then rebuilt
                // to add the two NVarChar key parameters, whose names must match the placeholders
                // in the batch.
                SqlParameter[] parameters
                  = CreateSqlParameter(ReportFormulaValue);
                parameters = new SqlParameter[] { parameters[0], CreateKeyParameter("@ReportId", reportId), CreateKeyParameter("@TemplateId", templateId) };

                strSql = sbSql.ToString();
                iRet = dbSession.executeNonQuery(strSql, parameters);

                // A count below 1 means nothing was written. The transaction is rolled back, the
                // statement is logged and iRet is set to -1, so the method returns false.
                if (iRet < 1)
                {
                    dbSession.rollback();
                    dbSession.Command.Parameters.Clear();
                    dbSession.close();
                    ReportBusinessEntity.WiteLog(strSql + " At BE.ReportEntity.CreateReport");
                    iRet = -1;
                }

                else
                {
                    dbSession.commit();
                }
            }
            catch (Exception ex)
            {
                // Any exception is rolled back and logged by its message. It is not rethrown, so
                // callers only see false.
                dbSession.rollback();
                iRet = -1;
                ReportBusinessEntity.WiteLog(ex.Message + " At BE.ReportEntity.CreateReport");
            }
            finally
            {
                // Runs on every path so that these parameters do not stay attached to the
                // session's command.
                dbSession.Command.Parameters.Clear();
                dbSession.close();
            }

            if (iRet <= 0) return false;
            else return true;
        }
        /// <summary>
        /// 用于生成sqlparameter
        /// </summary>
        /// <param name="ReportFormulaValue"></param>
        /// <returns></returns>
        public SqlParameter[] CreateSqlParameter(string ReportFormulaValue)
        {
            // Builds a one-element array holding the formula text as an NText parameter named
            // @ReportFormulaValue.
            SqlParameter[] parameters = {
				new SqlParameter("@ReportFormulaValue", SqlDbType.NText)
			};
            parameters[0].Value = ReportFormulaValue;
            return parameters;
        }

        private static SqlParameter CreateKeyParameter(string name, string value)
        {
            SqlParameter parameter = new SqlParameter(name, SqlDbType.NVarChar);
            // A null key becomes an empty string rather than a null parameter value.
            parameter.Value = value ?? string.Empty;
            return parameter;
        }
        #endregion

        #region 一般方法
        /// <summary>
        /// 根据报表ID取用单元格公式数据
        /// </summary>
        /// <param name="reportId"></param>
        public ReportFormulaValueDTO GetFormulaValueByReportId(string reportId)
        {
            string strSql = string.Empty;

            List<ReportFormulaValueDTO> returnList = new List<ReportFormulaValueDTO>();

            // Escapes the report ID into the WHERE clause. Only the first matching row is
            // returned, with no ORDER BY, or a new DTO when none exists. So when one report has
            // several templates, which row comes back is not fixed.
            strSql = GetSelectSqlMain() + " where ReportID=N'" + EscapeSqlValue(reportId) + "'";

            returnList = FormReportAdapter<ReportFormulaValueDTO>.AdaptToList(GetData(strSql));

            if (returnList.Count > 0)
                return returnList[0];
            else
                return new ReportFormulaValueDTO();
            
        }
        /// <summary>
        /// 删除报表定义中的加工表达式数据
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        public bool DelReportFormulaValueByReportId(Guid reportId)
        {
            int iRet = -1;
            try
            {
                {
                    // A Guid's text holds only hex digits and hyphens, so it is embedded without
                    // escaping.
                    string strSql = "delete from TUFO_ReportFormulaValue where ReportID='" + reportId + "'";
                    iRet = Del(strSql);
                }
            }
            catch (Exception ex)
            {
                ReportBusinessEntity.WiteLog(ex.Message);
                return false;
            }

            // Zero deleted rows still returns true. Only a negative count, or an exception (which
            // is logged), gives false.
            if (iRet < 0) return false;
            else return true;
        }
        /// <summary>
        /// 公用SQL语句
        /// </summary>
        /// <returns></returns>
        private static string GetSelectSqlMain()
        {
            // Shared SELECT of all four columns with no filter. Callers append a WHERE clause.
            StringBuilder strSql = new StringBuilder();
            string strReturn = string.Empty;
            strSql.Append(" Select ");
            strSql.Append("ReportID");
            strSql.Append(",");
            strSql.Append("ReportFormulaValue");
            strSql.Append(",");
            strSql.Append("TemplateId");
            strSql.Append(",");
            strSql.Append("Sheet");
            strSql.Append(" From ");
            strSql.Append("TUFO_ReportFormulaValue");

            return strSql.ToString();
        }

        private static string EscapeSqlValue(object value)
        {
            if (value == null)
                return null;
            // Doubles each single quote for use inside a SQL literal, e.g. a'b becomes a''b. Null
            // yields null.
            return value.ToString().Replace("'", "''");
        }

        /// <summary>
        /// sql语句的创建类
        /// </summary>
        /// <param name="reportID"></param>
        /// <param name="_BEOperateType"></param>
        /// <returns></returns>
        public static  string  SqlStringHelper(Object reportID, ReportBusinessEntity.BEOperateType _BEOperateType)
        {
            // Returns the DELETE or SELECT text for a report ID and runs nothing itself. Any other
            // operation type returns string.Empty.
            string strReturn = string.Empty;
            switch (_BEOperateType)
            {
                case ReportBusinessEntity.BEOperateType.Delete:
                    strReturn = "Delete From TUFO_ReportFormulaValue Where ReportID=N'" + EscapeSqlValue(reportID) + "'";
                    break;
                case ReportBusinessEntity.BEOperateType.Select:
                    strReturn = GetSelectSqlMain() + " Where ReportID=N'" + EscapeSqlValue(reportID) + "'";
                    break;
            }

            return strReturn;
        }
        #endregion
    }
}
