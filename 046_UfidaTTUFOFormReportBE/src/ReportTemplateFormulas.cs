/*
 * Stores the formula text of each sheet of a report template in TUFO_ReportTemplateFormulas, with
 * rows addressed by TemplateID and Sheet. Create and Update both hand the DTO list to DealNewData,
 * which runs one If Not Exists upsert per DTO inside a single transaction on Command and rolls
 * back on the first failure. The upsert text comes from SqlStringHelper, which writes values as
 * escaped literals, while CreateSqlParameter binds a matching parameter set. Reads use
 * GetSelectSqlMain with a TemplateID filter. UpgradeTemplateFormula rewrites each sheet's stored
 * formula through TUFOCommonUtil.GetNewXML and then sets UpdateFlag to 2 on the template's rows.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.FormReport.DTO;
using Ufida.T.TUFO.FormReport.Upgrade;
using System.Data.SqlClient;
using Ufida.T.EAP.Dal;
using System.Data;

namespace Ufida.T.TUFO.FormReport.BE
{
	[Serializable]
	public class ReportTemplateFormulas : ReportBusinessEntity
	{
		public ReportTemplateFormulas()
		{}
		/// <summary>
		/// Doubles each single quote so the value fits inside an N'...' literal; a null value
		/// returns null, which concatenates as empty.
		/// </summary>
		private static string EscapeSqlValue(object value)
		{
			return value == null ? null : value.ToString().Replace("'", "''");
		}
		/// <summary>
		/// Create and Update share DealNewData, so both insert missing rows and overwrite existing
		/// ones.
		/// </summary>
		public bool Create(List<ReportTemplateFormulasDTO> formulasDTOList)
		{
		    return this.DealNewData(formulasDTOList);
		}
        /// <summary>
        /// Returns false for a null or empty list. For example, with three DTOs where the second
        /// affects no rows, the transaction is rolled back, the failing SQL is logged, the loop
        /// stops and false is returned.
        /// </summary>
        private bool DealNewData(List<ReportTemplateFormulasDTO> formulasDTOList)
        {
            if (formulasDTOList == null || formulasDTOList.Count < 1)
		    {
		        return false;
		    }
		    int intResult = -1;
            StringBuilder strAppend = new StringBuilder();
            string strSQL = string.Empty;
             // This session carries the transaction for the whole list, and the finally block
             // closes it whatever the outcome.
             DBSession PartContext = Command;
            try
            {
                PartContext.beginTransaction();
                foreach (ReportTemplateFormulasDTO _ReportTemplateFormulasDTO in formulasDTOList)
                {
                    // strAppend is cleared at the start of each pass, so each execute carries only
                    // the current DTO's upsert; the existence test matches TemplateID and Sheet,
                    // like the update branch.
                    strAppend.Length = 0;
                    // Sheet is appended as a bare number, while TemplateID goes through
                    // EscapeSqlValue before being quoted.
                    strAppend.Append(" If Not Exists(Select TemplateID From TUFO_ReportTemplateFormulas Where TemplateID= N'" + EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID) + "' And Sheet=" + _ReportTemplateFormulasDTO.Sheet + ")\r\n  Begin \r\n");
                    strAppend.Append(ReportTemplateFormulas.SqlStringHelper(global::Ufida.T.TUFO.FormReport.BE.ReportBusinessEntity.BEOperateType.Create, _ReportTemplateFormulasDTO)).Append("\r\n");
                    strAppend.Append("End \r\n Else \r\n Begin\r\n");
                    strAppend.Append(ReportTemplateFormulas.SqlStringHelper(global::Ufida.T.TUFO.FormReport.BE.ReportBusinessEntity.BEOperateType.Update, _ReportTemplateFormulasDTO)).Append("\r\n");
                    strAppend.Append("End \r\n");
                    strSQL = strAppend.ToString();
                    // Only the current DTO's parameters are bound.
                    SqlParameter[] sqlPara = CreateSqlParameter(_ReportTemplateFormulasDTO);
                     
                    intResult = Command.executeNonQuery(strSQL, sqlPara);
                    // The affected-row count comes from whichever branch of the If ran; zero means
                    // the upsert changed nothing and is treated as failure.
                    if (intResult < 1)
                    {
                        PartContext.rollback();
                        // Parameters are cleared on every exit path so later commands on the same
                        // session start without this DTO's bindings.
                        PartContext.Command.Parameters.Clear();
                        WiteLog(strSQL + " Execute Error ");
                        intResult = -1;
                        break;
                    }
                }
                PartContext.commit();
                PartContext.Command.Parameters.Clear();
            }
            catch (Exception ex)
            {
                // An exception anywhere in the loop also rolls back, and the log line carries the
                // SQL of the DTO being processed.
                intResult = -1;
                PartContext.rollback();
                PartContext.Command.Parameters.Clear();
                WiteLog(strSQL + " Execute: " + ex.Message);
            }
            finally
            {
                PartContext.close();
            }
		    // intResult holds the count from the last statement run, or -1 after any failure, so
		    // true means every DTO's upsert affected at least one row.
		    if (intResult <= 0)
			{
				return false;
			}
			return true;
        }
		
		/// <summary>
		/// Binds six fields, including UpdateFlag; FormulaText is typed NText, Sheet Int and the
		/// rest VarChar.
		/// </summary>
		public SqlParameter[] CreateSqlParameter(ReportTemplateFormulasDTO _ReportTemplateFormulasDTO)
		{
            SqlParameter[] parameters = {
					  new SqlParameter("@TemplateID",SqlDbType.VarChar),
                      new SqlParameter("@FormulaText",SqlDbType.NText),
                      new SqlParameter("@Sheet",SqlDbType.Int),
                      new SqlParameter("@UpdateID",SqlDbType.VarChar),
                      new SqlParameter("@SheetName",SqlDbType.VarChar),
                      new SqlParameter("@UpdateFlag", System.Data.SqlDbType.VarChar)
                      };
            parameters[0].Value = _ReportTemplateFormulasDTO.TemplateID;
            parameters[1].Value = _ReportTemplateFormulasDTO.FormulaText;
            parameters[2].Value = _ReportTemplateFormulasDTO.Sheet;
            parameters[3].Value = _ReportTemplateFormulasDTO.UpdateID;
            parameters[4].Value = _ReportTemplateFormulasDTO.SheetName;
            parameters[5].Value = _ReportTemplateFormulasDTO.UpdateFlag;
				
			return parameters;
		}
		
		public bool onCreate(ReportTemplateFormulasDTO _ReportTemplateFormulasDTO)
		{
			return true;
		}
		public bool Update(List<ReportTemplateFormulasDTO> formulasDTOList)
		{
            return this.DealNewData(formulasDTOList);
		}
		/// <summary>
		/// Returns true only when onDelete allows it and at least one row is removed; the statement
		/// removes every sheet of the template.
		/// </summary>
		public bool Delete(object templateID)
		{
			int intResult = -1;
			if (this.onDelete(templateID))
			{
				string strSqlDelete = " Delete From TUFO_ReportTemplateFormulas where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
				intResult = this.Del(strSqlDelete);
			}
			if (intResult <= 0)
			{
				return false;
			}
			return true;
		}
		public bool onDelete(object templateID)
		{
			return false;
		}
        /// <summary>
        /// Returns an empty list rather than null when no row matches; the adapter runs only when
        /// rows exist.
        /// </summary>
        public List<ReportTemplateFormulasDTO> GetTemplateFormulasByID(string templateID)
        {
            string strSQL = GetSelectSqlMain() + " where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
            new ReportTemplateFormulasDTO();
            List<ReportTemplateFormulasDTO> _List = new List<ReportTemplateFormulasDTO>();
            UFTable _UFTable = GetData(strSQL);
            if (_UFTable.DataTable.Rows.Count > 0)
            {
                _List = FormReportAdapter<ReportTemplateFormulasDTO>.AdaptToList(_UFTable);
            }
            return _List;
        }
		
		/// <summary>
		/// Delete or Select text filtered on TemplateID, with quotes doubled; any other operation
		/// yields an empty string.
		/// </summary>
		public static string SqlStringHelper(object templateID, BEOperateType _BEOperateType)
		{
			switch (_BEOperateType)
			{
                case BEOperateType.Delete:
                    return " Delete From TUFO_ReportTemplateFormulas Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
                case BEOperateType.Select:
                    return GetSelectSqlMain() + " Where TemplateID=N'" + EscapeSqlValue(templateID) + "'";
			}
			return string.Empty;
		}
		/// <summary>
		/// Values are inlined as N'...' literals with quotes doubled rather than bound as
		/// parameters. The insert lists five columns; the Update also sets UpdateFlag and filters
		/// on TemplateID and Sheet, e.g. TemplateID A'1 with Sheet 3 ends in "Where
		/// TemplateID=N'A''1' And Sheet=3".
		/// </summary>
		public static string SqlStringHelper(BEOperateType _BEOperateType, ReportTemplateFormulasDTO _ReportTemplateFormulasDTO)
		{
			StringBuilder strBuilder = new StringBuilder();
			string strReturn = string.Empty;
			switch (_BEOperateType)
			{
				case BEOperateType.Create:
					strBuilder.Append("Insert Into ");
                    strBuilder.Append("TUFO_ReportTemplateFormulas");
					strBuilder.Append(" ( ");
					strBuilder.Append("TemplateID");
					strBuilder.Append(",");
					strBuilder.Append("FormulaText");
					strBuilder.Append(",");
					strBuilder.Append("Sheet");
					strBuilder.Append(",");
					strBuilder.Append("UpdateID");
					strBuilder.Append(",");
					strBuilder.Append("SheetName");
					strBuilder.Append(" ) ");
					strBuilder.Append(" Values(N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID));
					strBuilder.Append("',N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.FormulaText));
					strBuilder.Append("',");
					strBuilder.Append(_ReportTemplateFormulasDTO.Sheet);
					strBuilder.Append(",N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.UpdateID));
					strBuilder.Append("',N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.SheetName));
					strBuilder.Append("') ");
					strReturn = strBuilder.ToString();
					break;
				case BEOperateType.Update:
					strBuilder.Append("Update ");
					strBuilder.Append("TUFO_ReportTemplateFormulas");
					strBuilder.Append(" Set ");
					strBuilder.Append("TemplateID");
					strBuilder.Append("=N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID));
					strBuilder.Append("',");
					strBuilder.Append("FormulaText");
					strBuilder.Append("=N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.FormulaText));
					strBuilder.Append("',");
					strBuilder.Append("Sheet");
					// In the Set list Sheet is written quoted, as N'3', while the Where clause
					// compares it unquoted.
					strBuilder.Append("=N'");
					strBuilder.Append(_ReportTemplateFormulasDTO.Sheet);
					strBuilder.Append("',");
					strBuilder.Append("UpdateID");
					strBuilder.Append("='");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.UpdateID));
					strBuilder.Append("',");
					strBuilder.Append("SheetName");
					strBuilder.Append("=N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.SheetName));
                    strBuilder.Append("',");
                    strBuilder.Append("UpdateFlag");
                    strBuilder.Append("=N'");
                    strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.UpdateFlag));
                    strBuilder.Append("'");
					strBuilder.Append(" Where ");
					strBuilder.Append("TemplateID");
					strBuilder.Append("=N'");
					strBuilder.Append(EscapeSqlValue(_ReportTemplateFormulasDTO.TemplateID));
					strBuilder.Append("' And "); 
					strBuilder.Append("Sheet");
					strBuilder.Append("=");
					strBuilder.Append(_ReportTemplateFormulasDTO.Sheet);
					strReturn = strBuilder.ToString();
					break;
				case BEOperateType.Delete:
					break;
			}
			return strReturn;
		}
		/// <summary>
		/// Yields the six-column Select on TUFO_ReportTemplateFormulas with no Where clause;
		/// callers append the filter.
		/// </summary>
		private static string GetSelectSqlMain()
		{
			StringBuilder strBuilder = new StringBuilder();
			string strReturn = string.Empty;
			strBuilder.Append(" Select ");
			strBuilder.Append("TemplateID");
			strBuilder.Append(",");
			strBuilder.Append("FormulaText");
			strBuilder.Append(",");
			strBuilder.Append("Sheet");
			strBuilder.Append(",");
			strBuilder.Append("UpdateID");
			strBuilder.Append(",");
			strBuilder.Append("SheetName");
            strBuilder.Append(",");
            strBuilder.Append("UpdateFlag");
			strBuilder.Append(" From ");
            strBuilder.Append("TUFO_ReportTemplateFormulas");
			return strBuilder.ToString();
		}

        /// <summary>
        /// Returns false when the template has no formula rows or when any step throws.
        /// </summary>
        public bool UpgradeTemplateFormula(string templateID)
        {
            string selcetSql = "select TemplateID,FormulaText,Sheet from TUFO_ReportTemplateFormulas where TemplateID ='" + EscapeSqlValue(templateID) + "'";
            var dataTable = GetData(selcetSql);
            if (dataTable.DataTable != null && dataTable.DataTable.Rows.Count > 0)
            {
                // The converted text and the sheet number are bound per row, so the escaped
                // TemplateID is the only inlined value.
                var updateSql = "update TUFO_ReportTemplateFormulas set  FormulaText =@formulatxt where TemplateID ='" + EscapeSqlValue(templateID) + "' and Sheet=@sheet";
                try
                {

                    // Each row is written separately with no enclosing transaction, so an
                    // exception midway leaves earlier sheets converted, leaves UpdateFlag unset
                    // and returns false.
                    foreach (DataRow row in dataTable.DataTable.Rows)
                    {
                        var sqlPara = new SqlParameter[]
                        {
                            new SqlParameter("@formulatxt",SqlDbType.NText,-1),
                            new SqlParameter("@sheet",SqlDbType.Int)
                        };
                        // Each row's FormulaText is converted and written back to its own sheet.
                        sqlPara[0].Value = TUFOCommonUtil.GetNewXML(row["FormulaText"].ToString());
                        sqlPara[1].Value = row["Sheet"];
                        this.ExecuteQuery(updateSql, sqlPara);
                    }

                    // Runs only after every selected row was rewritten and sets UpdateFlag to 2 on
                    // all rows of the template.
                    selcetSql = "update TUFO_ReportTemplateFormulas set UpdateFlag=2 where TemplateID ='" + EscapeSqlValue(templateID) + "'";
                    Execute(selcetSql);

                    return true;
                }
                catch
                {
                    return false;
                }
            }
            else return false;
        }
	}
}
