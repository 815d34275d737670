/*
 * Saves and reads the per-sheet formula rows of a report template in EAP_ReportTemplateFormulas,
 * where TemplateID together with Sheet identifies a row. Create and Update both hand the list to
 * DealNewData, which runs one IF NOT EXISTS upsert per DTO on the Command session inside a single
 * transaction and closes the session at the end. SqlStringHelper builds the upsert text, writing
 * values as literals with single quotes doubled by EscapeSqlText and EscapeSqlValue; the parameter
 * array from CreateSqlParameter is passed alongside. GetTemplateFormulasByID reads every sheet row
 * of one template back as DTOs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.SqlClient;
using System.Data;

using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.FormReport.BE
{
    [Serializable]
    public class ReportTemplateFormulas:ReportBusinessEntity
    {
        public ReportTemplateFormulas()
        {

        }

        /// <summary>
        /// Follows the same path as Update: each DTO is inserted or overwritten depending on
        /// whether its TemplateID and Sheet already exist.
        /// </summary>
        public bool Create(List<ReportTemplateFormulasDTO> formulasDTOList)
        {
            return DealNewData(formulasDTOList);
        }

        /// <summary>
        /// Null or empty input returns false before the session is used. A pass that reports fewer
        /// than one affected row rolls back, logs the batch and stops the loop with result -1; an
        /// exception rolls back and logs its message. The session is closed in every case, and true
        /// comes back only when no pass set result to -1.
        /// </summary>
        private bool DealNewData(List<ReportTemplateFormulasDTO> formulasDTOList)
        {
            if (formulasDTOList == null || formulasDTOList.Count < 1) return false;
            int result = -1;
            // sb is cleared at the start of each pass, so each batch holds only the current
            // upsert; result reflects that batch.
            StringBuilder sb = new StringBuilder();
            string querySql = "";

            // This local is the handle used below for begin, commit, rollback, parameter clearing
            // and close.
            DBSession command = Command;
            try
            {
                command.beginTransaction();
                foreach (ReportTemplateFormulasDTO formulasDTO in formulasDTOList)
                {
                    sb.Length = 0;
                    // The existence test checks TemplateID and Sheet, matching the update
                    // branch's condition.
                    sb.Append(" If Not Exists(Select TemplateID From EAP_ReportTemplateFormulas Where TemplateID= '" + EscapeSqlValue(formulasDTO.TemplateID) + "' And Sheet=" + formulasDTO.Sheet + ")\r\n  Begin \r\n");
                    // For TemplateID abc and Sheet 2 the batch reads If Not Exists(…
                    // TemplateID='abc' And Sheet=2) Begin insert End Else Begin update … Where
                    // TemplateID='abc' And Sheet=2 End.
                    sb.Append(SqlStringHelper(BEOperateType.Create, formulasDTO)).Append("\r\n");
                    sb.Append("End \r\n Else \r\n Begin\r\n");
                    sb.Append(SqlStringHelper(BEOperateType.Update, formulasDTO)).Append("\r\n");
                    sb.Append("End \r\n");
                    querySql = sb.ToString();

                    SqlParameter[] sqlp = CreateSqlParameter(formulasDTO);
                    result = Command.executeNonQuery(querySql, sqlp);
                    if (result < 1)
                    {
                        command.rollback();
                        // Clears the parameters left on the session's command so they do not carry
                        // into its next use.
                        command.Command.Parameters.Clear();
                        ReportBusinessEntity.WiteLog(querySql + " Execute Error ");
                        result = -1;
                        break;
                    }
                }
                command.commit();
                command.Command.Parameters.Clear();
            }
            catch (Exception e)
            {
                // Any exception also forces result -1, which the check below turns into false.
                result = -1;
                command.rollback();
                command.Command.Parameters.Clear();
                ReportBusinessEntity.WiteLog(querySql + " Execute: " + e.Message); 	
            }
            finally
            {
                // Runs after success, failure and exceptions alike, so the session is closed
                // whenever DealNewData has begun a transaction.
                command.close();
            }

            if (result <= 0)
            {
                return false;
            }

            return true;
        }

        public SqlParameter[] CreateSqlParameter(ReportTemplateFormulasDTO _ReportTemplateFormulasDTO)
        {
            // Builds six parameters, including UpdateFlag. The statements from SqlStringHelper
            // carry their values as literals rather than @ names, so these parameters only travel
            // with the batch.
            SqlParameter[] parameters = new SqlParameter[6];

            parameters[0] = new SqlParameter("@TemplateID", SqlDbType.VarChar);
            parameters[0].Value = _ReportTemplateFormulasDTO.TemplateID;

            parameters[1] = new SqlParameter("@FormulaText", SqlDbType.NText);
            parameters[1].Value = _ReportTemplateFormulasDTO.FormulaText;

            parameters[2] = new SqlParameter("@Sheet", SqlDbType.Int);
            parameters[2].Value = _ReportTemplateFormulasDTO.Sheet;

            parameters[3] = new SqlParameter("@UpdateID", SqlDbType.VarChar);
            parameters[3].Value = _ReportTemplateFormulasDTO.UpdateID;

            parameters[4] = new SqlParameter("@SheetName", SqlDbType.VarChar);
            parameters[4].Value = _ReportTemplateFormulasDTO.SheetName;

            parameters[5] = new SqlParameter("@UpdateFlag", SqlDbType.VarChar);
            parameters[5].Value = _ReportTemplateFormulasDTO.UpdateFlag;

            return parameters;
        }


        /// <summary>
        /// Returns true for every DTO.
        /// </summary>
        public bool onCreate(ReportTemplateFormulasDTO _ReportTemplateFormulasDTO)
        {
            return true;
        }

        public bool Update(List<ReportTemplateFormulasDTO> formulasDTOList)
        {
            return DealNewData(formulasDTOList);
        }


        /// <summary>
        /// onDelete returns false, so the Del branch is skipped and this returns false for every
        /// templateID without touching the table.
        /// </summary>
        public bool Delete(Guid templateID)
        {
            int result = -1;
            if (onDelete(templateID))
            {
                string sql = " Delete From EAP_ReportTemplateFormulas where TemplateID='"
                    + templateID + "'";

                result = Del(sql);
            }

            if (result <= 0)
            {
                return false;
            }

            return true;
        }

        public bool onDelete(Guid templateID)
        {
            return false;
        }


        /// <summary>
        /// The ID is escaped before quoting, so t'1 is sent as 't''1', and a null ID becomes ''.
        /// When no rows match, the empty list created here is returned rather than null.
        /// </summary>
        public List<ReportTemplateFormulasDTO> GetTemplateFormulasByID(string templateID)
        {
            string sql = GetSelectSqlMain() + " where TemplateID='" + EscapeSqlText(templateID) + "'";

            ReportTemplateFormulasDTO _ReportTemplateFormulasDTO = new ReportTemplateFormulasDTO();
            List<ReportTemplateFormulasDTO> dtoList = new List<ReportTemplateFormulasDTO>();
            Ufida.T.EAP.Data.UFTable uftable = GetData(sql);
            if (uftable.DataTable.Rows.Count > 0)
            {
                dtoList = FormReportAdapter<ReportTemplateFormulasDTO>.AdaptToList(uftable);
            }
            return dtoList;
        }

        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Convert.ToString turns null into the empty string, so unlike EscapeSqlText this never
        /// returns null. A Guid or number is first written in its usual string form.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return EscapeSqlText(Convert.ToString(value));
        }



        #region SQL Complete Block


        /// <summary>
        /// 功能：生成一个删除或查询该表的Sql语句
        /// </summary>
        /// <param name="templateID">模板编码</param>
        /// <returns>返回所需要的Sql语句</returns>
        public static string SqlStringHelper(Guid templateID, BEOperateType _BEOperateType)
        {
            // The Guid is quoted in its standard hyphenated form; any operation other than Delete
            // or Select yields the empty string.
            switch (_BEOperateType)
            {
                case BEOperateType.Delete:
                    return " Delete From EAP_ReportTemplateFormulas Where TemplateID='"
                      + templateID + "'";

                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where TemplateID='"
                        + templateID + "'";

                default:
                    return "";
            }
        }


        /// <summary>
        /// 功能：生成一个增删改该表的Sql语句
        /// </summary>
        /// <param name="_ReportTemplateFormulasDTO">实体对象</param>
        /// <returns>返回所需要的Sql语句</returns>
        public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateFormulasDTO _ReportTemplateFormulasDTO)
        {
            StringBuilder sqlString = new StringBuilder();
            string sql = string.Empty;

            // Create and Update build full statements with literal values; Delete and every other
            // operation leave sql empty.
            switch (_BEOperateType)
            {
                case BEOperateType.Create:
                    // The insert lists five columns and leaves out UpdateFlag, so a new row does
                    // not take the DTO's UpdateFlag, while the Update branch below does set it.
                    sqlString.Append("Insert Into ");
                    sqlString.Append("EAP_ReportTemplateFormulas");
                    sqlString.Append(" ( ");

                    sqlString.Append("TemplateID");
                    sqlString.Append(",");
                    sqlString.Append("FormulaText");
                    sqlString.Append(",");
                    sqlString.Append("Sheet");
                    sqlString.Append(",");
                    sqlString.Append("UpdateID");
                    sqlString.Append(",");
                    sqlString.Append("SheetName");

                    sqlString.Append(" ) ");
                    sqlString.Append(" Values('");
                    sqlString.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID));
                    sqlString.Append("','");
                    sqlString.Append(EscapeSqlText(_ReportTemplateFormulasDTO.FormulaText));
                    sqlString.Append("',");
                    // Sheet is written as a bare number, for example 2, while the text values are
                    // wrapped in quotes with inner quotes doubled.
                    sqlString.Append(_ReportTemplateFormulasDTO.Sheet);
                    sqlString.Append(",'");
                    sqlString.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.UpdateID));
                    sqlString.Append("','");
                    sqlString.Append(EscapeSqlText(_ReportTemplateFormulasDTO.SheetName));
                    sqlString.Append("') ");

                    sql = sqlString.ToString();
                    break;
                case BEOperateType.Update:
                    sqlString.Append("Update ");
                    sqlString.Append("EAP_ReportTemplateFormulas");
                    sqlString.Append(" Set ");

                    sqlString.Append("TemplateID");
                    sqlString.Append("='");
                    sqlString.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID));
                    sqlString.Append("',");
                    sqlString.Append("FormulaText");
                    sqlString.Append("='");
                    sqlString.Append(EscapeSqlText(_ReportTemplateFormulasDTO.FormulaText));
                    sqlString.Append("',");
                    sqlString.Append("Sheet");
                    // Here Sheet is written quoted, as '2', in the Set list, but bare in the Where
                    // clause below; the row is matched on both TemplateID and Sheet.
                    sqlString.Append("='");
                    sqlString.Append(_ReportTemplateFormulasDTO.Sheet);
                    sqlString.Append("',");
                    sqlString.Append("UpdateID");
                    sqlString.Append("='");
                    sqlString.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.UpdateID));
                    sqlString.Append("',");
                    sqlString.Append("SheetName");
                    sqlString.Append("='");
                    sqlString.Append(EscapeSqlText(_ReportTemplateFormulasDTO.SheetName));
                    sqlString.Append("',");
                    sqlString.Append("UpdateFlag");
                    sqlString.Append("='");
                    // The cast sends UpdateFlag through the object overload, so it is converted
                    // with Convert.ToString, and if it is null it is written as ''.
                    sqlString.Append(EscapeSqlValue((object)_ReportTemplateFormulasDTO.UpdateFlag));
                    sqlString.Append("'");

                    sqlString.Append(" Where ");
                    sqlString.Append("TemplateID");
                    sqlString.Append("='");
                    sqlString.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID));
                    sqlString.Append("' And ");
                    sqlString.Append("Sheet");
                    sqlString.Append("=");
                    sqlString.Append(_ReportTemplateFormulasDTO.Sheet);

                    sql = sqlString.ToString();
                    break;
                case BEOperateType.Delete:
                    break;
            }
            return sql;
        }

        #endregion

        /// <summary>
        /// Lists the six columns and the From clause with no Where; GetTemplateFormulasByID and the
        /// Select case of the Guid overload append their own filter.
        /// </summary>
        private static string GetSelectSqlMain()
        {
            StringBuilder sqlString = new StringBuilder();
            string sql = "";

            sqlString.Append(" Select ");

            sqlString.Append("TemplateID");
            sqlString.Append(",");
            sqlString.Append("FormulaText");
            sqlString.Append(",");
            sqlString.Append("Sheet");
            sqlString.Append(",");
            sqlString.Append("UpdateID");
            sqlString.Append(",");
            sqlString.Append("SheetName");
            sqlString.Append(",");
            sqlString.Append("UpdateFlag");

            sqlString.Append(" From ");
            sqlString.Append("EAP_ReportTemplateFormulas");

            sql = sqlString.ToString();
            return sql;
        }
    }
}
